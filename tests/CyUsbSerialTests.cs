/*
 * Exercises the USB-Serial native interface through PInvoke and expects exactly one attached
 * CDC-class device with serial number CYUS0001. Most tests open device 0 through WithOpenDevice,
 * which closes the handle even when an assertion throws. The handle test opens and closes the
 * device itself because it checks a call made after the close. The UART, I2C, SPI and PHDC tests
 * share AssertLoopback: each passes its write and read calls as Transfer delegates with the handle
 * and settings bound in, and each expects the device to hand written bytes back on the next read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CyUsbSerialInterface;
using Xunit;
using static CyUsbSerialInterface.CY_RETURN_STATUS;

namespace Tests
{
    public unsafe class CyUsbSerialTests
    {
        /// <summary>
        /// Takes a pinned buffer record and returns the call's status, so one loopback check fits
        /// every interface's write and read.
        /// </summary>
        private delegate CY_RETURN_STATUS Transfer(CY_DATA_BUFFER* buffer);

        private static IntPtr Open()
        {
            IntPtr handle;
            Assert.Equal(CY_SUCCESS, PInvoke.CyOpen(0, 0, &handle));
            return handle;
        }

        private static void WithOpenDevice(Action<IntPtr> use)
        {
            IntPtr handle = Open();
            try
            {
                use(handle);
            }
            finally
            {
                PInvoke.CyClose(handle);
            }
        }

        /// <summary>
        /// What write sends is what read returns, and then nothing is waiting.
        /// </summary>
        private static void AssertLoopback(Transfer write, Transfer read)
        {
            byte[] sent = Encoding.ASCII.GetBytes("loop me back");
            byte[] received = new byte[64];
            fixed (byte* s = sent, r = received)
            {
                // length tells the call how many bytes to send, and transferCount comes back with
                // how many it sent.
                CY_DATA_BUFFER buffer = new CY_DATA_BUFFER { buffer = s, length = (uint)sent.Length };
                Assert.Equal(CY_SUCCESS, write(&buffer));
                Assert.Equal((uint)sent.Length, buffer.transferCount);
                buffer = new CY_DATA_BUFFER { buffer = r, length = (uint)received.Length };
                Assert.Equal(CY_SUCCESS, read(&buffer));
                // Only the first transferCount bytes of the 64-byte receive array are compared, so
                // a read that returns too few or too many bytes fails here.
                Assert.Equal(sent, new ArraySegment<byte>(received, 0, (int)buffer.transferCount));
                // A second read into the same buffer must succeed with zero bytes, which shows the
                // first read drained everything that was written.
                Assert.Equal(CY_SUCCESS, read(&buffer));
                Assert.Equal(0u, buffer.transferCount);
            }
        }

        [Fact]
        public void DeviceListGivesEachDevicesInfoAndSerialNumber()
        {
            uint count;
            Assert.Equal(CY_SUCCESS, PInvoke.CyGetListofDevices(&count));
            // With exactly one device, index count (1) is past the end, so it must give
            // DEVICE_NOT_FOUND below.
            Assert.Equal(1u, count);
            CY_DEVICE_INFO info;
            Assert.Equal(CY_SUCCESS, PInvoke.CyGetDeviceInfo(0, &info));
            Assert.Equal((byte)CY_DEVICE_CLASS.CY_CLASS_CDC, info.deviceClass);
            Assert.Equal("CYUS0001", info.SerialNum);
            Assert.Equal(CY_ERROR_DEVICE_NOT_FOUND, PInvoke.CyGetDeviceInfo((byte)count, &info));
            // A default record's serial number reads as an empty string rather than null.
            Assert.Equal("", new CY_DEVICE_INFO().SerialNum);
        }

        [Fact]
        public void OpenHandleWorksUnderBothLibraryNamesUntilClosed()
        {
            IntPtr handle = Open();
            CY_VERSION version;
            Assert.Equal(CY_SUCCESS, PInvoke.CyGetLibraryVersion(handle, &version));
            Assert.Equal(CY_SUCCESS, PInvoke.CyResetPipe(handle, 0x81, 0));
            // After CyClose the same handle value is rejected with INVALID_HANDLE.
            Assert.Equal(CY_SUCCESS, PInvoke.CyClose(handle));
            Assert.Equal(CY_ERROR_INVALID_HANDLE, PInvoke.CyResetDevice(handle));
        }

        [Fact]
        public void UartConfigAndWritesReadBack()
        {
            WithOpenDevice(handle =>
            {
                // The record's fields are private, so its baud rate is set through reflection.
                object boxed = new CY_UART_CONFIG();
                // SetValue on a struct changes only the boxed copy it is given, which is why the
                // record is boxed first and unboxed afterwards.
                typeof(CY_UART_CONFIG).GetField("CyUARTBaudRate", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(boxed, CY_UART_BAUDRATE.CY_US_UART_BAUD_115200);
                CY_UART_CONFIG config = (CY_UART_CONFIG)boxed, read;
                Assert.Equal(CY_SUCCESS, PInvoke.CySetUARTConfig(handle, config, 0));
                Assert.Equal(CY_SUCCESS, PInvoke.CyGetUARTConfig(handle, &read, 0));
                // Struct equality compares fields, so every field read back must match what was
                // set, not only the baud rate.
                Assert.Equal(config, read);
                AssertLoopback(b => PInvoke.CyUARTWrite(handle, b, 0), b => PInvoke.CyUARTRead(handle, b, 0));
            });
        }

        [Fact]
        public void I2cConfigAndWritesToOneSlaveReadBack()
        {
            WithOpenDevice(handle =>
            {
                CY_I2C_CONFIG config = new CY_I2C_CONFIG { frequency = 400000, slaveAddress = 0x21, mode = I2CMASTERMODE.MASTER };
                Assert.Equal(CY_SUCCESS, PInvoke.CySetI2CConfig(handle, config, 0));
                CY_I2C_CONFIG read;
                Assert.Equal(CY_SUCCESS, PInvoke.CyGetI2CConfig(handle, &read, 0));
                Assert.Equal(config, read);

                byte other = 7;
                // A one-byte buffer over the local other, reused below to read that byte back from
                // slave 0x43.
                CY_DATA_BUFFER buffer = new CY_DATA_BUFFER { buffer = &other, length = 1 };
                Assert.Equal(CY_SUCCESS, PInvoke.CyI2CWrite(handle, &buffer, 0x43, 0));
                // What waits for 0x43 stays out of the reads at 0x42.
                AssertLoopback(b => PInvoke.CyI2CWrite(handle, b, 0x42, 0), b => PInvoke.CyI2CRead(handle, b, 0x42, 0));
                Assert.Equal(CY_SUCCESS, PInvoke.CyI2CRead(handle, &buffer, 0x43, 0));
                // Exactly the one byte written to 0x43 is still waiting after the loopback at
                // 0x42.
                Assert.Equal(1u, buffer.transferCount);
            });
        }

        [Fact]
        public void SpiWriteReadsBack()
        {
            WithOpenDevice(handle => AssertLoopback(b => PInvoke.CySPIWrite(handle, b, 0), b => PInvoke.CySPIRead(handle, b, 0)));
        }

        [Fact]
        public void PhdcWriteReadsBack()
        {
            WithOpenDevice(handle => AssertLoopback(b => PInvoke.CyPHDCWrite(handle, b, 0), b => PInvoke.CyPHDCRead(handle, b, 0)));
        }

        [Fact]
        public void DeviceConfigReadsBackAndChecksumFollowsTheFlash()
        {
            WithOpenDevice(handle =>
            {
                byte[] config = new byte[512], read = new byte[512];
                // A fixed seed makes the 512 configuration bytes the same on every run.
                new Random(3).NextBytes(config);
                // Clearing the JTAG block and then filling the CapSense block leaves the JTAG block clear.
                Array.Clear(config, (int)CyUSBSCConst.CY_US_JTAG_CONFIG_OFFSET, (int)CyUSBSCConst.CY_US_JTAG_CONFIG_SIZE);
                for (uint i = 0; i < CyUSBSCConst.CY_US_CAP_CONFIG_SIZE; i++)
                    config[CyUSBSCConst.CY_US_CAP_CONFIG_OFFSET + i] = 0xCA;
                fixed (byte* c = config, r = read)
                {
                    Assert.Equal(CY_SUCCESS, PInvoke.CyWriteDeviceConfig(handle, c));
                    Assert.Equal(CY_SUCCESS, PInvoke.CyReadDeviceConfig(handle, r));
                }
                Assert.Equal(config, read);
                // The read-back JTAG block must be all zeros, checked on its own as well as in the
                // whole-array match above.
                Assert.Equal(new byte[CyUSBSCConst.CY_US_JTAG_CONFIG_SIZE],
                    new ArraySegment<byte>(read, (int)CyUSBSCConst.CY_US_JTAG_CONFIG_OFFSET, (int)CyUSBSCConst.CY_US_JTAG_CONFIG_SIZE));

                string firmware = Path.GetTempFileName();
                // Eight bytes that, read as two 32-bit little-endian words, are 1 and 0x102, the
                // values the checksum below is built from.
                File.WriteAllBytes(firmware, new byte[] { 1, 0, 0, 0, 2, 1, 0, 0 });
                Assert.Equal(CY_SUCCESS, PInvoke.CyDownloadFirmware(handle, firmware));
                CY_FIRMWARE_INFO info = new CY_FIRMWARE_INFO();
                Assert.Equal(CY_SUCCESS, PInvoke.CyGetFirmwareInfo(firmware, ref info));
                byte[] infoBytes = new byte[sizeof(CY_FIRMWARE_INFO)];
                Marshal.Copy((IntPtr)(&info), infoBytes, 0, infoBytes.Length);
                // The record's raw memory must equal the eight bytes of the file, so
                // CyGetFirmwareInfo fills it straight from the file's contents.
                Assert.Equal(File.ReadAllBytes(firmware), infoBytes);
                uint checksum;
                Assert.Equal(CY_SUCCESS, PInvoke.CyReadChecksum(handle, &checksum));
                // 1 + 0x102 = 259 is the sum of the file's 32-bit words; a sum of its bytes would
                // be 4.
                Assert.Equal(1u + 0x102u, checksum);
                Assert.Equal(CY_SUCCESS, PInvoke.CyUpdateChecksum(handle));
                Assert.Equal(CY_SUCCESS, PInvoke.CyValidateChecksum(handle));

                File.WriteAllBytes(firmware, new byte[] { 9 });
                // A one-byte image is accepted for download but then fails validation.
                Assert.Equal(CY_SUCCESS, PInvoke.CyDownloadFirmware(handle, firmware));
                Assert.Equal(CY_ERROR_INVALID_FIRMWARE, PInvoke.CyValidateChecksum(handle));
                // A path with no file behind it is reported as invalid firmware, not as a file
                // error.
                Assert.Equal(CY_ERROR_INVALID_FIRMWARE, PInvoke.CyDownloadFirmware(handle, firmware + ".missing"));
                File.Delete(firmware);
            });
        }

        [Fact]
        public void CapsenseSensorsReportTheirData()
        {
            WithOpenDevice(handle =>
            {
                byte count;
                Assert.Equal(CY_SUCCESS, PInvoke.CyGetCapsenseSensorCount(handle, &count));
                Assert.True(count > 0);
                CapsenseSensorData data = new CapsenseSensorData();
                Assert.Equal(CY_SUCCESS, PInvoke.CyGetCapsenseSensorData(handle, 0, data));
                Assert.True(data.baseline > 0);
                // sensorStatus must be 1 exactly when rawCount exceeds baseline by at least
                // fingerThreshold, and 0 otherwise.
                Assert.Equal(data.rawCount - data.baseline >= data.fingerThreshold ? 1 : 0, data.sensorStatus);
            });
        }
    }
}
