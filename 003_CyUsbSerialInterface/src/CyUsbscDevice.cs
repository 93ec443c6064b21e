namespace CyUsbSerialInterface;

/// <summary>
/// Maps a device to an integer sequence number.
/// </summary>
public delegate int GetDeviceSeqNum(CyUsbscDevice device);
