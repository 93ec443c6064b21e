/*
 * Stand-in for the Windows USB-Serial bridge library (cyusbserial.dll) and one device behind it.
 * It exports the entry points that CyUsbSerialInterface/src/PInvoke.cs declares, taking that
 * project's records in their C# layouts. The device is plain: UART, SPI and PHDC loop back what is
 * written, I2C loops back per slave address, settings and configuration blocks read back as written,
 * and the bootloader keeps its memory and flash rows here.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

enum {
    CY_SUCCESS = 0,
    CY_ERROR_ACCESS_DENIED = 1,
    CY_ERROR_INVALID_PARAMETER = 5,
    CY_ERROR_REQUEST_FAILED = 6,
    CY_ERROR_INVALID_FIRMWARE = 9,
    CY_ERROR_DEVICE_NOT_FOUND = 10,
    CY_ERROR_INVALID_HANDLE = 14,
};

#define NUM_DEVICES 1
#define MAX_DEVICE_INTERFACE 3 /* CyUSBSCConst.MAX_DEVICE_INTERFACE */
#define FIFO_SIZE 4096
#define I2C_ADDRESSES 128 /* 7-bit slave addresses */
#define BOOT_CONFIG_SIZE 64
#define DEVICE_CONFIG_SIZE 512
#define FLASH_ROWS 128 /* CY_BOOTLD_BUFFER holds 128 rows */
#define SENSOR_COUNT 4
#define SERIAL_NUMBER "CYUS0001"

#pragma pack(push, 1)
typedef struct {
    uint16_t vidPid;
    uint8_t firmwareRevisionMajor, firmwareRevisionMinor;
    uint8_t deviceClass, deviceType, deviceBlock, protocol, serialNumConfig, serialNumLength;
    uint8_t serialNum[254];
} CY_DEVICE_INFO;

typedef struct { uint8_t major, minor, patch, build; } CY_VERSION;

typedef struct {
    uint8_t *buffer;
    uint32_t length;
    uint32_t transferCount;
} CY_DATA_BUFFER;

typedef struct {
    uint32_t numRows;
    uint32_t rows[FLASH_ROWS];
} CY_BOOTLD_BUFFER;

/* CY_UART_CONFIG as CySetUARTConfig gets it by value: the marshaller makes the bool a four-byte BOOL. */
typedef struct {
    uint8_t gpio[4];
    int32_t baudRate, mode, dataWidth, bitPos, stopBits, parityMode;
    int32_t txRetryOnNack;
    uint8_t dropOnRxErrors;
    int32_t flowControl;
} CY_UART_CONFIG_BOOL4;

/* CY_UART_CONFIG as CyGetUARTConfig gets it by pointer: the runtime's own layout, bool one byte. */
typedef struct {
    uint8_t gpio[4];
    int32_t baudRate, mode, dataWidth, bitPos, stopBits, parityMode;
    uint8_t txRetryOnNack;
    uint8_t dropOnRxErrors;
    int32_t flowControl;
} CY_UART_CONFIG_BOOL1;

typedef struct {
    uint32_t frequency;
    uint8_t slaveAddress;
    int32_t mode;
} CY_I2C_CONFIG;

typedef struct { uint8_t bytes[39]; } CY_SPI_CONFIG;

typedef struct {
    uint8_t type, firmwareVerMajor, firmwareVerMinor;
    uint16_t vid, pid;
    uint8_t configType;
} CY_FIRMWARE_INFO;

typedef struct { uint16_t values[5]; } CapsenseSensorData; /* in the order of CapsenseParamType */
#pragma pack(pop)

typedef struct {
    uint8_t data[FIFO_SIZE];
    uint32_t count;
} fifo_t;

static struct {
    int open[MAX_DEVICE_INTERFACE];
    fifo_t uart, spi, phdc, i2c[I2C_ADDRESSES];
    CY_UART_CONFIG_BOOL4 uartConfig;
    CY_I2C_CONFIG i2cConfig;
    CY_SPI_CONFIG spiConfig;
    int dtr, flashConfigEnable;
    uint8_t bootConfig[BOOT_CONFIG_SIZE], deviceConfig[DEVICE_CONFIG_SIZE];
    uint32_t memory[FLASH_ROWS], flash[FLASH_ROWS], recordedChecksum;
    uint32_t capsenseScan;
} dev;

static const CY_VERSION firmwareVersion = { 1, 0, 3, 42 };

/* A handle is the address of its interface's open flag. */
static int is_open(void *handle)
{
    int *flag = (int *)handle;
    return flag >= dev.open && flag < dev.open + MAX_DEVICE_INTERFACE && *flag;
}

#define CHECK_HANDLE(h) do { if (!is_open(h)) return CY_ERROR_INVALID_HANDLE; } while (0)

static uint32_t fifo_write(fifo_t *f, const uint8_t *src, uint32_t len)
{
    uint32_t n = len < FIFO_SIZE - f->count ? len : FIFO_SIZE - f->count;
    memcpy(f->data + f->count, src, n);
    f->count += n;
    return n;
}

static uint32_t fifo_read(fifo_t *f, uint8_t *dst, uint32_t len)
{
    uint32_t n = len < f->count ? len : f->count;
    memcpy(dst, f->data, n);
    memmove(f->data, f->data + n, f->count - n);
    f->count -= n;
    return n;
}

static int transfer(void *h, fifo_t *f, CY_DATA_BUFFER *b, int write)
{
    CHECK_HANDLE(h);
    b->transferCount = write ? fifo_write(f, b->buffer, b->length) : fifo_read(f, b->buffer, b->length);
    return CY_SUCCESS;
}

int CyGetListofDevices(uint32_t *numberOfDevices)
{
    *numberOfDevices = NUM_DEVICES;
    return CY_SUCCESS;
}

int CyGetDeviceInfo(uint8_t deviceNumber, CY_DEVICE_INFO *info)
{
    if (deviceNumber >= NUM_DEVICES)
        return CY_ERROR_DEVICE_NOT_FOUND;
    memset(info, 0, sizeof *info);
    info->vidPid = 0x04B4;
    info->firmwareRevisionMajor = firmwareVersion.major;
    info->firmwareRevisionMinor = firmwareVersion.minor;
    info->deviceClass = 0x02; /* CY_CLASS_CDC */
    info->deviceType = 1;     /* CY_TYPE_UART */
    info->serialNumConfig = 0x01;
    info->serialNumLength = sizeof SERIAL_NUMBER - 1;
    memcpy(info->serialNum, SERIAL_NUMBER, sizeof SERIAL_NUMBER - 1);
    return CY_SUCCESS;
}

int CyOpen(uint8_t deviceNumber, uint8_t interfaceNum, void **handle)
{
    if (deviceNumber >= NUM_DEVICES)
        return CY_ERROR_DEVICE_NOT_FOUND;
    if (interfaceNum >= MAX_DEVICE_INTERFACE)
        return CY_ERROR_INVALID_PARAMETER;
    if (dev.open[interfaceNum])
        return CY_ERROR_ACCESS_DENIED;
    dev.open[interfaceNum] = 1;
    *handle = &dev.open[interfaceNum];
    return CY_SUCCESS;
}

int CyClose(void *h)
{
    CHECK_HANDLE(h);
    *(int *)h = 0;
    return CY_SUCCESS;
}

int CyResetDevice(void *h) { CHECK_HANDLE(h); return CY_SUCCESS; }
int CyAbortPipe(void *h, uint8_t endPoint, uint8_t timeout) { CHECK_HANDLE(h); return CY_SUCCESS; }
int CyResetPipe(void *h, uint8_t endPoint, uint8_t timeout) { CHECK_HANDLE(h); return CY_SUCCESS; }
int CyCyclePort(void *h) { CHECK_HANDLE(h); return CY_SUCCESS; }

int CyGetLibraryVersion(void *h, CY_VERSION *version)
{
    static const CY_VERSION libraryVersion = { 1, 0, 0, 1 };
    CHECK_HANDLE(h);
    *version = libraryVersion;
    return CY_SUCCESS;
}

/* ---- bootloader ---- */

int CyGetBootLoaderVersion(void *h, CY_VERSION *version)
{
    static const CY_VERSION bootloaderVersion = { 1, 1, 0, 0 };
    CHECK_HANDLE(h);
    *version = bootloaderVersion;
    return CY_SUCCESS;
}

int CyGetSiliconID(void *h, uint32_t *siliconId)
{
    CHECK_HANDLE(h);
    *siliconId = 0xE2072B00;
    return CY_SUCCESS;
}

static int rows_io(void *h, CY_BOOTLD_BUFFER *b, uint32_t *rows, int write)
{
    CHECK_HANDLE(h);
    if (b->numRows > FLASH_ROWS)
        return CY_ERROR_INVALID_PARAMETER;
    if (write)
        memcpy(rows, b->rows, b->numRows * sizeof *rows);
    else
        memcpy(b->rows, rows, b->numRows * sizeof *rows);
    return CY_SUCCESS;
}

int CyReadFlash(void *h, CY_BOOTLD_BUFFER *b, uint32_t timeout) { return rows_io(h, b, dev.flash, 0); }
int CyReadMemory(void *h, CY_BOOTLD_BUFFER *b, uint32_t timeout) { return rows_io(h, b, dev.memory, 0); }
int CyWriteMemory(void *h, CY_BOOTLD_BUFFER *b, uint32_t timeout) { return rows_io(h, b, dev.memory, 1); }

int CyVerifyFlash(void *h, CY_BOOTLD_BUFFER *b, uint32_t timeout)
{
    CHECK_HANDLE(h);
    if (b->numRows > FLASH_ROWS)
        return CY_ERROR_INVALID_PARAMETER;
    return memcmp(b->rows, dev.flash, b->numRows * sizeof *dev.flash) ? CY_ERROR_REQUEST_FAILED : CY_SUCCESS;
}

static uint32_t flash_checksum(void)
{
    uint32_t sum = 0;
    for (int i = 0; i < FLASH_ROWS; i++)
        sum += dev.flash[i];
    return sum;
}

int CyReadChecksum(void *h, uint32_t *checksum)
{
    CHECK_HANDLE(h);
    *checksum = flash_checksum();
    return CY_SUCCESS;
}

int CyUpdateChecksum(void *h)
{
    CHECK_HANDLE(h);
    dev.recordedChecksum = flash_checksum();
    return CY_SUCCESS;
}

int CyValidateChecksum(void *h)
{
    CHECK_HANDLE(h);
    return flash_checksum() == dev.recordedChecksum ? CY_SUCCESS : CY_ERROR_INVALID_FIRMWARE;
}

static int config_io(void *h, uint8_t *config, uint8_t *block, size_t size, int write)
{
    CHECK_HANDLE(h);
    if (write)
        memcpy(block, config, size);
    else
        memcpy(config, block, size);
    return CY_SUCCESS;
}

int CyReadBootConfig(void *h, uint8_t *c) { return config_io(h, c, dev.bootConfig, BOOT_CONFIG_SIZE, 0); }
int CyWriteBootConfig(void *h, uint8_t *c) { return config_io(h, c, dev.bootConfig, BOOT_CONFIG_SIZE, 1); }
int CyReadDeviceConfig(void *h, uint8_t *c) { return config_io(h, c, dev.deviceConfig, DEVICE_CONFIG_SIZE, 0); }
int CyWriteDeviceConfig(void *h, uint8_t *c) { return config_io(h, c, dev.deviceConfig, DEVICE_CONFIG_SIZE, 1); }

/* A firmware image is the file's bytes as flash rows; one that does not exist or does not fit is invalid. */
static int load_firmware(const char *path, uint32_t rows[FLASH_ROWS])
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return CY_ERROR_INVALID_FIRMWARE;
    memset(rows, 0, FLASH_ROWS * sizeof *rows);
    size_t n = fread(rows, 1, FLASH_ROWS * sizeof *rows, f);
    int tooLarge = n == FLASH_ROWS * sizeof *rows && fgetc(f) != EOF;
    fclose(f);
    return tooLarge ? CY_ERROR_INVALID_FIRMWARE : CY_SUCCESS;
}

int CyDownloadFirmware(void *h, const char *filePath)
{
    uint32_t rows[FLASH_ROWS];
    CHECK_HANDLE(h);
    int status = load_firmware(filePath, rows);
    if (status == CY_SUCCESS)
        memcpy(dev.flash, rows, sizeof rows);
    return status;
}

/* An image begins with its CY_FIRMWARE_INFO record. */
int CyGetFirmwareInfo(const char *filePath, CY_FIRMWARE_INFO *info)
{
    uint32_t rows[FLASH_ROWS];
    int status = load_firmware(filePath, rows);
    if (status == CY_SUCCESS)
        memcpy(info, rows, sizeof *info);
    return status;
}

int CyGetSignature(void *h, uint8_t *signature)
{
    CHECK_HANDLE(h);
    memcpy(signature, "CYUS", 4);
    return CY_SUCCESS;
}

int CyJumpToMfgMode(void *h) { CHECK_HANDLE(h); return CY_SUCCESS; }

int GetDeviceInstanceID(void *h, uint8_t *deviceInstanceID)
{
    CHECK_HANDLE(h);
    strcpy((char *)deviceInstanceID, "USB\\VID_04B4\\" SERIAL_NUMBER);
    return CY_SUCCESS;
}

int CyFlashConfigEnable(void *h, int enable)
{
    CHECK_HANDLE(h);
    dev.flashConfigEnable = enable;
    return CY_SUCCESS;
}

int CyGetFirmwareVersion(void *h, CY_VERSION *version)
{
    CHECK_HANDLE(h);
    *version = firmwareVersion;
    return CY_SUCCESS;
}

/* ---- UART ---- */

int CyGetUARTConfig(void *h, CY_UART_CONFIG_BOOL1 *c, uint32_t timeout)
{
    const CY_UART_CONFIG_BOOL4 *s = &dev.uartConfig;
    CHECK_HANDLE(h);
    memcpy(c->gpio, s->gpio, sizeof c->gpio);
    c->baudRate = s->baudRate;
    c->mode = s->mode;
    c->dataWidth = s->dataWidth;
    c->bitPos = s->bitPos;
    c->stopBits = s->stopBits;
    c->parityMode = s->parityMode;
    c->txRetryOnNack = s->txRetryOnNack != 0;
    c->dropOnRxErrors = s->dropOnRxErrors;
    c->flowControl = s->flowControl;
    return CY_SUCCESS;
}

int CySetUARTConfig(void *h, CY_UART_CONFIG_BOOL4 c, uint32_t timeout)
{
    CHECK_HANDLE(h);
    dev.uartConfig = c;
    return CY_SUCCESS;
}

int CyUARTRead(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.uart, b, 0); }
int CyUARTWrite(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.uart, b, 1); }

int CyUARTSetHwFlowControl(void *h, int setFlowControl)
{
    CHECK_HANDLE(h);
    dev.uartConfig.flowControl = setFlowControl != 0;
    return CY_SUCCESS;
}

int CyUARTSetDTR(void *h) { CHECK_HANDLE(h); dev.dtr = 1; return CY_SUCCESS; }
int CyUARTClearDTR(void *h) { CHECK_HANDLE(h); dev.dtr = 0; return CY_SUCCESS; }

/* ---- I2C ---- */

int CyGetI2CConfig(void *h, CY_I2C_CONFIG *c, uint32_t timeout)
{
    CHECK_HANDLE(h);
    *c = dev.i2cConfig;
    return CY_SUCCESS;
}

int CySetI2CConfig(void *h, CY_I2C_CONFIG c, uint32_t timeout)
{
    CHECK_HANDLE(h);
    dev.i2cConfig = c;
    return CY_SUCCESS;
}

static int i2c_transfer(void *h, CY_DATA_BUFFER *b, uint16_t slaveAddress, int write)
{
    if (slaveAddress >= I2C_ADDRESSES)
        return CY_ERROR_INVALID_PARAMETER;
    return transfer(h, &dev.i2c[slaveAddress], b, write);
}

int CyI2CRead(void *h, CY_DATA_BUFFER *b, uint16_t slaveAddress, uint32_t timeout) { return i2c_transfer(h, b, slaveAddress, 0); }
int CyI2CWrite(void *h, CY_DATA_BUFFER *b, uint16_t slaveAddress, uint32_t timeout) { return i2c_transfer(h, b, slaveAddress, 1); }

/* ---- SPI ---- */

int CyGetSPIConfig(void *h, CY_SPI_CONFIG *c, uint32_t timeout)
{
    CHECK_HANDLE(h);
    *c = dev.spiConfig;
    return CY_SUCCESS;
}

int CySetSPIConfig(void *h, CY_SPI_CONFIG c, uint32_t timeout)
{
    CHECK_HANDLE(h);
    dev.spiConfig = c;
    return CY_SUCCESS;
}

int CySPIRead(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.spi, b, 0); }
int CySPIWrite(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.spi, b, 1); }

/* ---- PHDC ---- */

int CyPHDCRead(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.phdc, b, 0); }
int CyPHDCWrite(void *h, CY_DATA_BUFFER *b, uint32_t timeout) { return transfer(h, &dev.phdc, b, 1); }

/* ---- CapSense ---- */

/* Each read is a new scan: a sensor's raw count rises over its finger threshold every fourth scan,
   in turn, and its status says whether it does. */
static void scan_sensor(int sensor, uint32_t scan, uint16_t values[5])
{
    enum { RAW_COUNT, BASELINE, FINGER_THRESHOLD, NOISE_THRESHOLD, SENSOR_STATUS };
    values[BASELINE] = (uint16_t)(1000 + 50 * sensor);
    values[FINGER_THRESHOLD] = (uint16_t)(100 + 10 * sensor);
    values[NOISE_THRESHOLD] = (uint16_t)(values[FINGER_THRESHOLD] / 4);
    values[RAW_COUNT] = (uint16_t)(values[BASELINE] + ((scan + sensor) % 4 == 0 ? 2 * values[FINGER_THRESHOLD] : scan % values[NOISE_THRESHOLD]));
    values[SENSOR_STATUS] = values[RAW_COUNT] - values[BASELINE] >= values[FINGER_THRESHOLD];
}

int CyGetCapsenseSensorCount(void *h, uint8_t *sensorCount)
{
    CHECK_HANDLE(h);
    *sensorCount = SENSOR_COUNT;
    return CY_SUCCESS;
}

int CyGetCapsenseSensorData(void *h, uint8_t sensorNum, CapsenseSensorData *data)
{
    CHECK_HANDLE(h);
    if (sensorNum >= SENSOR_COUNT)
        return CY_ERROR_INVALID_PARAMETER;
    scan_sensor(sensorNum, dev.capsenseScan++, data->values);
    return CY_SUCCESS;
}

/* The buffer gets the chosen value of every sensor, two bytes each, little-endian. */
int CyGetCapsenseSensorParamData(void *h, int32_t paramType, uint8_t *buffer)
{
    uint16_t values[5];
    CHECK_HANDLE(h);
    if (paramType < 0 || paramType >= 5)
        return CY_ERROR_INVALID_PARAMETER;
    uint32_t scan = dev.capsenseScan++;
    for (int i = 0; i < SENSOR_COUNT; i++) {
        scan_sensor(i, scan, values);
        buffer[2 * i] = (uint8_t)values[paramType];
        buffer[2 * i + 1] = (uint8_t)(values[paramType] >> 8);
    }
    return CY_SUCCESS;
}
