namespace CyUsbSerialInterface;

/// <summary>
/// Maps a device to an integer sequence number.
/// </summary>
public delegate int GetDeviceSeqNum(CyUsbscDevice device);

public class CyUsbscDevice
{
    /// <summary>
    /// The device's number in the list, as CyGetDeviceInfo and CyOpen take it.
    /// </summary>
    public byte DeviceNumber;
}
