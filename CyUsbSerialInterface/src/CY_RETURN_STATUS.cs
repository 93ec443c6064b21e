namespace CyUsbSerialInterface;

/// <summary>
/// Values are read positionally from the native library's status codes, so members must stay in
/// this order; inserting one shifts every later code and misreports errors.
/// </summary>
public enum CY_RETURN_STATUS {
    /// <summary>
    /// Zero is the only success value; every other member reports a failure.
    /// </summary>
    CY_SUCCESS = 0,
    CY_ERROR_ACCESS_DENIED,		// Access denied for given handle
    CY_ERROR_DRIVER_INIT_FAILED,	// Driver initializatioin failed
    CY_ERROR_DEVICE_INFO_FETCH_FAILED,	// Device information fetch failed
    CY_ERROR_DRIVER_OPEN_FAILED,	// Driver open failed
    CY_ERROR_INVALID_PARAMETER,		// Invalid parameter
    CY_ERROR_REQUEST_FAILED,		// Request failed
    CY_ERROR_DOWNLOAD_FAILED,		// Firmware download failed
    CY_ERROR_FIRMWARE_INVALID_SIGNATURE,// Invalid firmware signature in hex file
    CY_ERROR_INVALID_FIRMWARE,		// Firmware is not valid
    CY_ERROR_DEVICE_NOT_FOUND,		// Device not found
    CY_ERROR_IO_TIMEOUT,		// I/O operation timed out
    CY_ERROR_PIPE_HALTED,		// Pipe is stalled
    CY_ERROR_BUFFER_OVERFLOW,		// Buffer overflow
    CY_ERROR_INVALID_HANDLE,		// Invalid handle
    CY_ERROR_ALLOCATION_FAILED,		// Buffer allocation failed
    CY_ERROR_I2C_DEVICE_BUSY,		// I2C bus busy
    CY_ERROR_I2C_NAK_ERROR,		// NAK received during I2C operation
    CY_ERROR_I2C_ARBITRATION_ERROR,	// I2C bus error
    CY_ERROR_I2C_BUS_ERROR,		// I2C bus error
    CY_ERROR_I2C_BUS_BUSY,		// I2C bus busy
    CY_ERROR_I2C_STOP_BIT_SET,		// I2C Stop bit set
    CY_ERROR_STATUS_MONITOR_EXIST 	// Thread to monitor for the status of CyUSBSerial driver 				does already exist
}
