using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CyUsbSerialInterface;

/// <summary>
/// Values are compared against the raw deviceClass byte in CY_DEVICE_INFO, so they must stay equal
/// to the byte the native library reports.
/// </summary>
public enum CY_DEVICE_CLASS
{
    CY_CLASS_DISABLED = 0x00,	// Vendor class
    CY_CLASS_CDC = 0x02,		// CDC class
	CY_CLASS_PHDC = 0x0F		// Personal Healthcare Device class
}

public enum CY_DEVICE_TYPE
{
    CY_TYPE_DISABLED = 0,	// Disabled
	CY_TYPE_UART,		// UART type
	CY_TYPE_SPI,		// SPI type
	CY_TYPE_I2C,		// I2C type
	CY_TYPE_JTAG, 		// JTAG type
	CY_TYPE_MFG,		// MFG type
	CY_TYPE_USBUART,	// USB-UART type
	CY_TYPE_USBI2C,		// USB-I2C type
	CY_TYPE_USBSPI,		// USB-SPI type
	CY_TYPE_HID,		// USB-HID
	CY_TYPE_MAX		// Reserved
}

/// <summary>
/// Bits combine; the zero member means no bit is set rather than being a flag that can be tested
/// with HasFlag.
/// </summary>
[Flags]
public enum CY_SERIALNUM_CONFIG_BITMAP
{
    CY_CFG_PROD_SERIAL_NUM_DISABLE = 0x00, /* Disable Serial number and default Serial
                                      Number enumerates as blank string. */
    CY_CFG_PROD_SERIAL_NUM_ENABLE = 0x01, /* Serial Number Enable bit */
    CY_CFG_ADD_MFG_DATE_IN_SERIAL_NUM_ENABLE = 0x02, /* Append MFG date to the device serial number on
                                             all configurations. This will work on top of the 
                                             Enable Serial bit feature.  */
    CY_CFG_USE_DCD_FILE = 0x04  /* Use DCD configuration for serial number. This is 
                          valid only for types having DCD support. */
}

[Flags]
public enum CY_JTAG_SEL_CONFIG_BITMAP
{
    CY_CFG_ENABLE_UART_GPIOPROT = 0x00, /* Disable JTAG Mode on UART(GPIO)*/
    CY_CFG_ENABLE_JTAG_GPIOPROT = 0x01 /* Enable JTAG Mode on UART(GPIO)*/
}

[Flags]
public enum CY_CFG_ENABLE_UART_BITMAP
{
    CY_CFG_ENABLE_UART_DISABLE = 0x00, /* Disable UART (UARt tab on device configurator) */
    CY_CFG_ENABLE_UART_ENABLE = 0x01   /* Enable UART */
}

[Flags]
public enum QUAVAREN_CONFIG_BITMAP
{
    QUAVAREN_SELF_MUTUAL = 0x00, /* Enable Self/Mutual */
    QUAVAREN_SELF = 0x01,        /* Self Only */
}

[Flags]
public enum CY_PROTO_CONFIG_BITMAP 
{
    /// <summary>
    /// The values are single bits of one protocol byte, so several may be set at once.
    /// </summary>
    CY_PROTO_ALTMODE_ON_RESET = 0x80,
    CY_PROTO_CYPRESS_MODE = 0x40,
    CY_PROTO_MSA_MODE = 0x20, /* Mass storage All if bit is set.
                              Mass storage Custom if bit is clear. */
    CY_PROTO_PHDC_MODE = 0x10,
}

/// <summary>
/// Pack = 1 with four bytes gives a four-byte layout that matches the native version record field
/// for field.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public struct CY_LIBRARY_VERSION
{
    public byte majorVersion, minorVersion, patch, build;
};

/// <summary>
/// Passed by pointer to CyGetDeviceInfo, so field order, widths and Pack = 1 must match the native
/// record exactly; reordering or widening any field shifts everything after it.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_DEVICE_INFO
{
    public ushort vidPid;
    public byte firmwareRevisionMajor, firmwareRevisionMinor;
    public byte deviceClass;
    public byte deviceType;
    public byte deviceBlock;
    public byte protocol;
    public byte serialNumConfig;
    public byte serialNumLength;
    /// <summary>
    /// Fixed 254-byte buffer; only the first serialNumLength bytes hold the serial number.
    /// </summary>
    public fixed byte serialNum[254];

    /// <summary>
    /// Decodes only serialNumLength bytes as ASCII, so a zero length yields an empty string, and a
    /// length past 254 reads beyond the buffer.
    /// </summary>
    public string SerialNum
    {
        get
        {
            // Pinning is needed to take a pointer to the fixed buffer for GetString.
            fixed (byte* ptr = serialNum)
                return ASCIIEncoding.ASCII.GetString(ptr, serialNumLength);
        }
    }
};

/// <summary>
/// Layout must match the native SPI configuration record byte for byte; only DataWidth is exposed,
/// and the remaining fields keep their positions.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_SPI_CONFIG
{
    byte protocol;
    byte mode;
    byte selectPrecode;
    byte isMsbFirst;

    public byte DataWidth;

    byte isMaster;
    byte isContinuousMode;
    byte isSelectPreconfigured;
    ushort bitratePrecnfg;
    ushort timeoutPrecnfg;
    /// <summary>
    /// An eight-byte field; changing its width moves every later field.
    /// </summary>
    ulong frameSize;
    fixed byte txnSSelPrecnfg[16];
    byte isLsbPreconfigured;
    byte cpha;
    byte cpol;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_FIRMWARE_INFO
{
    byte Type;
    byte FirmwareVerMajor;
    byte FirmwareVerMinor;
    ushort VID;
    ushort PID;
    byte ConfigType;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_BOOTLD_BOOTROW
{
    ushort startRow;
    ushort endRow;
    uint checksum;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_BOOTLD_FLSROW
{
    byte arrayId;
    ushort rowNum;
    uint checksum;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CYBOOTLOADER_VERSION
{
    public byte bootloader; 
    public byte majorVer;
    public byte minorVer; 
    public byte patch;
};

/// <summary>
/// numRows is followed by a fixed array of 128 uints, so the record is 4 + 128 * 4 = 516 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
public unsafe struct CY_BOOTLD_BUFFER
{
    uint numRows;
    fixed uint rows[128];

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public unsafe struct CY_BOOTLD_BOOTROW
    {
        ushort startRow;
        ushort endRow;
        uint checksum;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public unsafe struct CY_BOOTLD_FLSROW
    {
        byte arrayId;
        ushort rowNum;
        uint checksum;
    }
};
