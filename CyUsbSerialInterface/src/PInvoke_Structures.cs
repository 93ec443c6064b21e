/*
 * Defines the packed layouts, enums and constants that the PInvoke declarations exchange with the
 * native library. Pack=1 removes padding, so each field sits at the offset its declaration order
 * gives, and enum fields, being int-based, take four bytes each. Description attributes carry
 * display text for enum values, and the NUM_ members count the valid values that precede them.
 */
namespace CyUsbSerialInterface;
using System.Runtime.InteropServices;
using System.ComponentModel;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CY_VID_PID
{
    public ushort vid, pid;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CY_VERSION
{
    byte MajorVersion, MinorVersion, Patch, BuildNumber;
}

/// <summary>
/// Filled in by CyGetFirmwareVersion, which takes it by value: a class, so the library gets its address.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class CyFirmwareVersion
{
    public byte majorVersion, minorVersion, patch, build;
}

/// <summary>
/// One transfer: the caller's buffer and its length; the library reports the bytes moved in transferCount.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct CY_DATA_BUFFER
{
    /// <summary>
    /// Must point at memory of at least length bytes that stays pinned, e.g. by fixed or
    /// stackalloc, until the native call returns.
    /// </summary>
    public byte* buffer;
    /// <summary>
    /// The number of bytes the library may read from or write into buffer.
    /// </summary>
    public uint length;
    public uint transferCount;
}

#region UART DEFINITION
public enum CY_UART_BAUDRATE
{
    [Description("100")]
    CY_US_UART_BAUD_100 = 100,
    [Description("300")]
    CY_US_UART_BAUD_300 = 300,
    [Description("600")]
    CY_US_UART_BAUD_600 = 600,
    [Description("1200")]
    CY_US_UART_BAUD_1200 = 1200,
    [Description("2400")]
    CY_US_UART_BAUD_2400 = 2400,
    [Description("4800")]
    CY_US_UART_BAUD_4800 = 4800,
    [Description("9600")]
    CY_US_UART_BAUD_9600 = 9600,
    [Description("14400")]
    CY_US_UART_BAUD_14400 = 14400,
    [Description("19200")]
    CY_US_UART_BAUD_19200 = 19200,
    [Description("38400")]
    CY_US_UART_BAUD_38400 = 38400,
    [Description("56000")]
    CY_US_UART_BAUD_56000 = 56000,
    [Description("57600")]
    CY_US_UART_BAUD_57600 = 57600,
    [Description("115200")]
    CY_US_UART_BAUD_115200 = 115200,
    [Description("230400")]
    CY_US_UART_BAUD_230400 = 230400,
    [Description("460800")]
    CY_US_UART_BAUD_460800 = 460800,
    [Description("921600")]
    CY_US_UART_BAUD_921600 = 921600,
    [Description("1000000")]
    CY_US_UART_BAUD_1000000 = 1000000,
    [Description("3000000")]
    CY_US_UART_BAUD_3000000 = 3000000,

    /// <summary>
    /// MIN and MAX reuse the values of the 100 and 3000000 entries, so Enum.ToString on those
    /// values may print either name; compare these by value, not by name.
    /// </summary>
    CY_US_UART_MIN_BAUD = 100,
    CY_US_UART_MAX_BAUD = 3000000
}

public enum CY_UART_MODE
{
    [Description("Standard")]
    CY_US_UART_MODE_STANDARD = 0x00,
    [Description("Smart card")]
    CY_US_UART_MODE_SMART_CARD = 0x01,
    [Description("IRDA")]
    CY_US_UART_MODE_IRDA = 0x02,

    /// <summary>
    /// Counts the modes 0–2 and is not itself a mode.
    /// </summary>
    CY_US_UART_NUM_MODES = 0x03
}

public enum CY_UART_DATA_WIDTH
{
    [Description("7 bits")]
    CY_DATA_WIDTH_7 = 0x07,
    [Description("8 bits")]
    CY_DATA_WIDTH_8 = 0x08
}

/// <summary>
/// Having no access modifier, this enum is internal; OFF is 0 and ON is 1.
/// </summary>
enum CY_UART_FLOW_CONTROL
{
    CY_UART_FLOW_CONTROL_OFF,
    CY_UART_FLOW_CONTROL_ON
}

public enum CY_UART_STOP_BITS
{
    [Description("1 bit")]
    CY_UART_STOP_BIT_1 = 0x01,
    [Description("2 bits")]
    CY_UART_STOP_BIT_2 = 0x02
}

public enum CY_BIT_POS
{
    [Description("LSB first")]
    CY_BIT_POS_LSB_FIRST = 0x00,
    [Description("MSB first")]
    CY_BIT_POS_MSB_FIRST = 0x01
}

public enum CY_UART_PARITY_MODE
{
    [Description("None")]
    CY_US_UART_PARITY_NONE = 0x00,
    [Description("Odd")]
    CY_US_UART_PARITY_ODD = 0x01,
    [Description("Even")]
    CY_US_UART_PARITY_EVEN = 0x02,
    [Description("Mark")]
    CY_US_UART_PARITY_MARK = 0x03,
    [Description("Space")]
    CY_US_UART_PARITY_SPACE = 0x04,

    /// <summary>
    /// Counts the parity modes, so the valid values run from 0 to 4.
    /// </summary>
    CY_US_UART_NUM_PARITY = 0x05
};

public enum CY_UART_TYPE
{
    [Description("2 pin")]
    CY_US_UART_2_PIN = 0x00,
    [Description("4 pin")]
    CY_US_UART_4_PIN = 0x01,
    [Description("6 pin")]
    CY_US_UART_6_PIN = 0x02,
    [Description("8 pin")]
    CY_US_UART_8_PIN = 0x03,

    /// <summary>
    /// Counts the pin configurations, so the valid values run from 0 to 3.
    /// </summary>
    CY_US_UART_NUM_PIN_CFG = 0x04
};

/// <summary>
/// After the four GPIO bytes, each enum field takes four bytes, so CyUARTBaudRate starts at offset
/// 4 and CyUARTParityMode at offset 24.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CY_UART_CONFIG
{
    byte CyTXGPIO;
    byte CyRXGPIO;
    byte CyCTSGPIO;
    byte CyRTSGPIO;
    /// <summary>
    /// Holds the numeric rate itself, e.g. 115200, not an index into a table.
    /// </summary>
    CY_UART_BAUDRATE CyUARTBaudRate;
    CY_UART_MODE CyUARTMode;
    CY_UART_DATA_WIDTH CyUARTDataWidth;
    CY_BIT_POS CyUARTBitPos;
    CY_UART_STOP_BITS CyUARTStopBits;
    CY_UART_PARITY_MODE CyUARTParityMode;

    bool CyTXRetryOnNack;
    byte CyDropOnRXErrors;
    CY_UART_FLOW_CONTROL CyUARTFlowControl;
};

#endregion


#region I2C definitions
public enum I2CMASTERMODE
{
    [Description("Slave")]
    SLAVE = 0,
    [Description("Master")]
    MASTER = 1
}

/// <summary>
/// Packs to 9 bytes: a 4-byte frequency, one address byte, and the 4-byte mode enum at offset 5.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CY_I2C_CONFIG
{
    public uint frequency;
    /// <summary>
    /// Being a byte, this field holds addresses up to 255, while CyI2CRead and CyI2CWrite take a
    /// ushort address.
    /// </summary>
    public byte slaveAddress;
    public I2CMASTERMODE mode;
}
#endregion

#region SPI definitions
public enum SPI_RXTXMODES
{
    [Description("Both Tx & Rx")]
    CY_US_SPI_XFER_MODE_TX_RX = 0,
    [Description("Tx only")]
    CY_US_SPI_XFER_MODE_TX_ONLY = 1,
    [Description("Rx only")]
    CY_US_SPI_XFER_MODE_RX_ONLY = 2,
    CY_US_SPI_NUM_XFER_MODES = 3
}
#endregion

#region CapSense definitions

/// <summary>
/// Values 0–4 are the paramType argument of CyGetCapsenseSensorParamData.
/// </summary>
public enum CapsenseParamType
{
    RAW_COUNT = 0,
    BASELINE,
    FINGER_THRESHOLD,
    NOISE_THRESHOLD,
    SENSOR_STATUS
};

/// <summary>
/// One sensor's values, in the order of CapsenseParamType; a class, so the library fills it through its address.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class CapsenseSensorData
{
    public ushort rawCount;
    public ushort baseline;
    public ushort fingerThreshold;
    public ushort noiseThreshold;
    public ushort sensorStatus;
}

public static class CyUSBSCConst
{
    /// <summary>
    /// Offset plus size gives each block's byte range: SCB 0x20–0x2F, JTAG 0x33–0x34 and CapSense
    /// 0x35–0x44, so the three ranges do not overlap.
    /// </summary>
    public const uint CY_US_SCB_CONFIG_SIZE = 0x10;
    public const uint CY_US_SCB_CONFIG_OFFSET = 0x20;
    public const uint CY_US_JTAG_CONFIG_SIZE = 0x02;
    public const uint CY_US_JTAG_CONFIG_OFFSET = 0x33;
    public const uint CY_US_CAP_CONFIG_SIZE = 0x10;
    public const uint CY_US_CAP_CONFIG_OFFSET = 0x35;
    public const int MAX_DEVICE_INTERFACE = 3;
}

#endregion
