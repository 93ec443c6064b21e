/*
 * Declares the native entry points of the cyusbserial library and the user32 device-notification
 * calls, all returning either CY_RETURN_STATUS or a Win32 handle. The calls fit together in this
 * order: CyGetListofDevices gives a count, CyGetDeviceInfo describes a device by its number,
 * CyOpen turns that number into a handle, the configuration and transfer calls act on that handle,
 * and CyClose releases it. Pointer parameters pass through without marshaling, so the caller must
 * keep the target in a fixed block or on the stack for the whole call. By-value structs and
 * formatted classes go through the marshaler instead.
 */
using System;
using System.Runtime.InteropServices;

namespace CyUsbSerialInterface;

public static class PInvoke
{
    /// <summary>
    /// The count is written through NumberOfDevice, so the caller passes the address of a local
    /// uint rather than a value.
    /// </summary>
    [DllImport("cyusbserial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyGetListofDevices([In, Out] uint* NumberOfDevice);
    
    /// <summary>
    /// Fills a caller-owned CY_DEVICE_INFO in place; its SerialNum property later reads
    /// serialNumLength bytes out of the 254-byte serialNum buffer this call writes.
    /// </summary>
    [DllImport("cyusbserial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyGetDeviceInfo([In] byte DeviceNumber,[In, Out] CY_DEVICE_INFO* pDeviceInfo);

    /// <summary>
    /// The handle comes back through hHandle. That IntPtr is the first argument of every later call
    /// on the device, and CyClose releases it.
    /// </summary>
    [DllImport("cyusbserial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyOpen([In] byte DeviceNumber, [In] byte interfaceNum,[In, Out] IntPtr* hHandle);
    
    [DllImport("cyusbserial.dll")]
    public static extern CY_RETURN_STATUS CyClose([In] IntPtr hHandle);

    [DllImport("cyusbserial.dll")]
    public static extern CY_RETURN_STATUS CyResetDevice([In] IntPtr hHandle);

    /// <summary>
    /// IoTimeOut is a byte here and in CyResetPipe, so it only spans 0–255, unlike the uint
    /// timeouts of the transfer calls.
    /// </summary>
    [DllImport("cyusbserial.dll")]
    public static extern CY_RETURN_STATUS CyAbortPipe([In] IntPtr hHandle, [In] byte EndPointAddress, [In] byte IoTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyResetPipe([In] IntPtr hHandle, [In] byte endPointAddress, [In] byte IoTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyCyclePort([In] IntPtr hHandle);

    /// <summary>
    /// Writes four bytes into the caller's CY_VERSION; CY_LIBRARY_VERSION has the same four-byte
    /// shape.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyGetLibraryVersion([In] IntPtr hHandle, [Out] CY_VERSION* LibraryVersion);

    #region Bootloader running mode functions

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyGetBootLoaderVersion(IntPtr hHandle, CYBOOTLOADER_VERSION* pReadBuffer);

    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyGetSiliconID(IntPtr hHandle, uint* pSiliconId);

    /// <summary>
    /// Verify, read and write of flash or memory all share CY_BOOTLD_BUFFER: a uint row count
    /// followed by a fixed 128-entry uint array, 4 + 512 = 516 bytes with Pack=1.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyVerifyFlash(IntPtr hHandle, CY_BOOTLD_BUFFER* pVerifyBuffer, uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyReadFlash(IntPtr hHandle, CY_BOOTLD_BUFFER* pReadBuffer, uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyReadMemory(IntPtr hHandle, CY_BOOTLD_BUFFER* pReadBuffer, uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyWriteMemory(IntPtr hHandle, CY_BOOTLD_BUFFER* pWriteBuffer, uint ioTimeOut);

    /// <summary>
    /// Writes one uint through checksum, while the validate and update calls below act on the
    /// device and return only a status.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyReadChecksum(IntPtr hHandle, uint* checksum);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyValidateChecksum(IntPtr hHandle);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyUpdateChecksum(IntPtr hHandle);

    /// <summary>
    /// Boot and device configuration move raw bytes through an unsized pointer, so the caller's
    /// buffer must be large enough for whatever the library copies into or out of it.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyReadBootConfig(IntPtr hHandle, byte* pBootConfig);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyWriteBootConfig(IntPtr hHandle, byte* pBootConfig);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyReadDeviceConfig(IntPtr hHandle, byte* pDevConfig);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyWriteDeviceConfig(IntPtr hHandle, byte* pDevConfig);

    /// <summary>
    /// CharSet.Ansi sends the path as a single-byte, null-terminated ANSI string.
    /// </summary>
    [DllImport("CyUSBSerial.dll", CharSet = CharSet.Ansi)]
    public static extern CY_RETURN_STATUS CyDownloadFirmware(IntPtr hHandle, string filePath);

    /// <summary>
    /// ref passes the address of the caller's CY_FIRMWARE_INFO, an 8-byte packed struct (three
    /// bytes, two ushorts, one byte), for the library to fill.
    /// </summary>
    [DllImport("CyUSBSerial.dll", CharSet = CharSet.Ansi)]
    public static extern CY_RETURN_STATUS CyGetFirmwareInfo(string filepath, ref CY_FIRMWARE_INFO pFirmwareInfo);

    /// <summary>
    /// pSignature is a raw unmanaged pointer, so the caller allocates and frees the memory behind
    /// it.
    /// </summary>
    [DllImport("CyUSBSerial.dll", CharSet = CharSet.Ansi)]
    public static extern CY_RETURN_STATUS CyGetSignature(IntPtr hHandle, IntPtr pSignature);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyJumpToMfgMode(IntPtr hHandle);

    #endregion

    /// <summary>
    /// deviceInstanceID is a byte buffer that the caller sizes and the library writes.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS GetDeviceInstanceID(IntPtr handle, byte* deviceInstanceID);

    /// <summary>
    /// By default a bool parameter marshals as a four-byte Win32 BOOL.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyFlashConfigEnable(IntPtr handle, bool enable);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyGetFirmwareVersion(IntPtr handle, CyFirmwareVersion pFirmwareVersion);

    #region Public functions for UART data transfer

    /// <summary>
    /// Get passes a pointer so the library can fill the struct, while CySetUARTConfig below takes
    /// the struct by value, so a copy is sent.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyGetUARTConfig([In] IntPtr hHandle, CY_UART_CONFIG* pUARTConfig, uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CySetUARTConfig([In] IntPtr hHandle, CY_UART_CONFIG pUARTConfig, uint ioTimeOut);

    /// <summary>
    /// The CY_DATA_BUFFER's buffer pointer must stay pinned until the call returns, and
    /// transferCount is read back from the same struct afterwards.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyUARTRead(
        [In] IntPtr hHandle,
        [In, Out] CY_DATA_BUFFER* DataBuffer,
        uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyUARTWrite(
        [In] IntPtr cyHandle,
        [In, Out] CY_DATA_BUFFER* DataBuffer,
        uint ioTimeOut);

    /// <summary>
    /// true turns hardware flow control on, and false turns it off.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyUARTSetHwFlowControl([In] IntPtr hHandle, bool SetFlowControl);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyUARTSetDTR([In] IntPtr hHandle);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyUARTClearDTR([In] IntPtr hHandle);

    #endregion

    #region Public functions for I2C data transfer

    /// <summary>
    /// I2C configuration follows the UART pattern: it is read through a pointer and written by
    /// value, and CY_I2C_CONFIG is 9 packed bytes.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyGetI2CConfig([In] IntPtr hHandle, [In, Out] CY_I2C_CONFIG* I2CConfig, [In] uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CySetI2CConfig([In] IntPtr hHandle, [In] CY_I2C_CONFIG I2CConfig, [In] uint ioTimeOut);

    /// <summary>
    /// The slave address is given with each transfer as a ushort.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyI2CRead([In] IntPtr hHandle, CY_DATA_BUFFER* ReadBuffer, [In] ushort SlaveAddress, [In] uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyI2CWrite([In] IntPtr hHandle, CY_DATA_BUFFER* WriteBuffer, [In] ushort SlaveAddress, [In] uint ioTimeOut);

    #endregion

    #region Public function for SPI data transfer

    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyGetSPIConfig([In] IntPtr hHandle, [In, Out] CY_SPI_CONFIG* SPIConfig, [In] uint ioTimeOut);

    /// <summary>
    /// EntryPoint binds this managed name to the native CySetSPIConfig. Because its parameter is a
    /// CY_SPI_CONFIG, it is a separate overload from the I2C setter above, so a call with an SPI
    /// config reaches the SPI function.
    /// </summary>
    [DllImport("CyUSBSerial.dll", EntryPoint = "CySetSPIConfig")]
    public static extern CY_RETURN_STATUS CySetI2CConfig([In] IntPtr hHandle, [In] CY_SPI_CONFIG SPIConfig, [In] uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CySPIRead([In] IntPtr hHandle, [In, Out] CY_DATA_BUFFER* ReadBuffer, [In] uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CySPIWrite([In] IntPtr hHandle, [In, Out] CY_DATA_BUFFER* WriteBuffer, [In] uint ioTimeOut);

    #endregion

    #region PHDC data transfer functions

    /// <summary>
    /// PHDC transfers use the same CY_DATA_BUFFER pattern as UART, I2C and SPI: a pinned buffer,
    /// its length, and a transferCount filled on return.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyPHDCRead([In] IntPtr hHandle, 
        [In, Out] CY_DATA_BUFFER* ReadBuffer, 
        [In] uint ioTimeOut);

    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyPHDCWrite([In] IntPtr hHandle, 
        [In, Out] CY_DATA_BUFFER* WriteBuffer, 
        uint ioTimeOut);

    #endregion

    #region CapSense functions

    /// <summary>
    /// The count is written as a single byte, and the sensorNum taken by the next call is also a
    /// byte.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static unsafe extern CY_RETURN_STATUS CyGetCapsenseSensorCount(IntPtr deviceHandle, byte* sensorCount);

    /// <summary>
    /// CapsenseSensorData is a formatted class, so the marshaler passes its address, and [Out]
    /// copies the five values back after the call.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern CY_RETURN_STATUS CyGetCapsenseSensorData(IntPtr deviceHandle, byte sensorNum, [Out] CapsenseSensorData sensorData);

    /// <summary>
    /// paramType, a CapsenseParamType value from 0 to 4, selects which value the library writes
    /// into buffer.
    /// </summary>
    [DllImport("CyUSBSerial.dll")]
    public static extern unsafe CY_RETURN_STATUS CyGetCapsenseSensorParamData(IntPtr deviceHandle, CapsenseParamType paramType, byte* buffer);

    #endregion

    #region Device Notification

    //A declaration for RegisterDeviceNotification - uses the unmanaged DEV_BROADCAST_DEVICEINTERFACE structure

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern IntPtr RegisterDeviceNotification(
        [In] IntPtr h,
        [In] DEV_BROADCAST_DEVICEINTERFACE dFilter,
        [In] uint flags);


    //A declaration for RegisterDeviceNotification - uses the unmanaged DEV_BROADCAST_HANDLE structure

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern IntPtr RegisterDeviceNotification(
        [In] IntPtr h,
        [In] DEV_BROADCAST_HANDLE dFilter,
        [In] uint flags);
    #endregion

    #region Device Un-Notification

    //A declaration for UnregisterDeviceNotification

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern IntPtr UnregisterDeviceNotification([In] IntPtr h);
    #endregion
}

/// <summary>
/// With Pack=1 and two IntPtr fields, this header is 16 bytes in a 32-bit process and 24 in a
/// 64-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct DEV_BROADCAST_HDR
{
    public int dbch_size;
    public uint dbch_devicetype;
    public IntPtr dbch_reserved;
    public IntPtr dbch_handle;
}

/// <summary>
/// Being a class, this filter is passed to RegisterDeviceNotification by reference. Marshal.SizeOf
/// gives 28 bytes: three 4-byte fields plus a 16-byte Guid.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal class DEV_BROADCAST_DEVICEINTERFACE
{
    /// <summary>
    /// Windows reads the structure's length from this field, so set it before registering, e.g. to
    /// Marshal.SizeOf of the instance.
    /// </summary>
    public int dbcc_size;
    public uint dbcc_devicetype;
    public uint dbcc_reserved;
    /// <summary>
    /// Only arrivals and removals for interfaces of this class GUID are reported.
    /// </summary>
    public Guid dbcc_classguid;
}

/// <summary>
/// This handle-based filter packs to 20 bytes in a 32-bit process and 28 in a 64-bit one: three
/// 4-byte fields plus two pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal class DEV_BROADCAST_HANDLE
{
    public int dbch_size;
    public uint dbch_devicetype;
    public uint dbch_reserved;
    /// <summary>
    /// The handle of the opened device whose events are watched.
    /// </summary>
    public IntPtr dbch_handle;
    public IntPtr dbch_hdevnotify;
}
