// Stand-in for the native data acquisition library that USBEngine drives, and for the Cypress USB
// device behind it. It exports only what Engine calls. The device is a loopback: the bytes
// written to its OUT endpoint are the bytes its IN endpoint reads, in order.
#include <chrono>
#include <condition_variable>
#include <cstdio>
#include <deque>
#include <mutex>
#include <thread>
#include <vector>

typedef std::vector<unsigned char> Transfer;

class CCyUSBDevice
{
public:
	void Write(const Transfer &data)
	{
		std::lock_guard<std::mutex> lock(mutex);
		loop.insert(loop.end(), data.begin(), data.end());
	}

	// Reads up to size bytes; an empty endpoint reads nothing.
	Transfer Read(size_t size)
	{
		std::lock_guard<std::mutex> lock(mutex);
		size_t n = size < loop.size() ? size : loop.size();
		Transfer data(loop.begin(), loop.begin() + n);
		loop.erase(loop.begin(), loop.begin() + n);
		return data;
	}

private:
	std::mutex mutex;
	std::deque<unsigned char> loop;
};

// The queue that joins the producer and the consumer of one pair.
class TransferQueue
{
public:
	void Push(Transfer data)
	{
		{
			std::lock_guard<std::mutex> lock(mutex);
			transfers.push_back(std::move(data));
		}
		ready.notify_one();
	}

	bool Pop(Transfer &data)
	{
		std::unique_lock<std::mutex> lock(mutex);
		if (!ready.wait_for(lock, std::chrono::milliseconds(10), [this] { return !transfers.empty(); }))
			return false;
		data = std::move(transfers.front());
		transfers.pop_front();
		return true;
	}

private:
	std::mutex mutex;
	std::condition_variable ready;
	std::deque<Transfer> transfers;
};

class AbstractProducer
{
public:
	AbstractProducer(TransferQueue *queue, size_t transferSize, volatile int *abortFlag)
		: queue(queue), transferSize(transferSize), abortFlag(abortFlag) {}
	virtual ~AbstractProducer() {}

	void Produce()
	{
		while (!*abortFlag)
		{
			Transfer data = ReadSource(transferSize);
			if (data.empty())
				std::this_thread::sleep_for(std::chrono::milliseconds(1));
			else
				queue->Push(std::move(data));
		}
	}

	TransferQueue *const queue;

protected:
	virtual Transfer ReadSource(size_t size) = 0;

private:
	const size_t transferSize;
	volatile int *const abortFlag;
};

class AbstractConsumer
{
public:
	AbstractConsumer(TransferQueue *queue, volatile int *abortFlag) : queue(queue), abortFlag(abortFlag), consumed(0) {}
	virtual ~AbstractConsumer() {}

	void Consume()
	{
		Transfer data;
		while (!*abortFlag)
		{
			if (!queue->Pop(data))
				continue;
			WriteSink(data);
			consumed++;
		}
	}

	long long Consumed() const { return consumed; }

protected:
	virtual void WriteSink(const Transfer &data) = 0;

private:
	TransferQueue *const queue;
	volatile int *const abortFlag;
	volatile long long consumed;
};

class FileProducer : public AbstractProducer
{
public:
	FileProducer(FILE *file, TransferQueue *queue, size_t transferSize, volatile int *abortFlag)
		: AbstractProducer(queue, transferSize, abortFlag), file(file) {}
	~FileProducer() { fclose(file); }

protected:
	Transfer ReadSource(size_t size) override
	{
		Transfer data(size);
		data.resize(fread(data.data(), 1, size, file));
		return data;
	}

private:
	FILE *const file;
};

class EndpointProducer : public AbstractProducer
{
public:
	EndpointProducer(CCyUSBDevice *device, TransferQueue *queue, size_t transferSize, volatile int *abortFlag)
		: AbstractProducer(queue, transferSize, abortFlag), device(device) {}

protected:
	Transfer ReadSource(size_t size) override { return device->Read(size); }

private:
	CCyUSBDevice *const device;
};

class FileConsumer : public AbstractConsumer
{
public:
	FileConsumer(FILE *file, TransferQueue *queue, volatile int *abortFlag) : AbstractConsumer(queue, abortFlag), file(file) {}
	~FileConsumer() { fclose(file); }

protected:
	void WriteSink(const Transfer &data) override
	{
		fwrite(data.data(), 1, data.size(), file);
		fflush(file);
	}

private:
	FILE *const file;
};

class EndpointConsumer : public AbstractConsumer
{
public:
	EndpointConsumer(CCyUSBDevice *device, TransferQueue *queue, volatile int *abortFlag)
		: AbstractConsumer(queue, abortFlag), device(device) {}

protected:
	void WriteSink(const Transfer &data) override { device->Write(data); }

private:
	CCyUSBDevice *const device;
};

extern "C"
{
	CCyUSBDevice *GetCypressDevice() { return new CCyUSBDevice(); }

	void cypressDestroy(CCyUSBDevice *device) { delete device; }

	// An IN endpoint (0x80 set) is read into the file; otherwise the file is written to the endpoint.
	int createPair(CCyUSBDevice *device, unsigned char endpointAddress, const char *filePath, int transferSize,
		volatile int *abortFlag, AbstractProducer **producer, AbstractConsumer **consumer)
	{
		bool download = (endpointAddress & 0x80) != 0;
		FILE *file = fopen(filePath, download ? "wb" : "rb");
		if (!file)
			return 0;
		TransferQueue *queue = new TransferQueue();
		if (download)
		{
			*producer = new EndpointProducer(device, queue, transferSize, abortFlag);
			*consumer = new FileConsumer(file, queue, abortFlag);
		}
		else
		{
			*producer = new FileProducer(file, queue, transferSize, abortFlag);
			*consumer = new EndpointConsumer(device, queue, abortFlag);
		}
		return 1;
	}

	void produce(AbstractProducer *producer) { producer->Produce(); }

	void consume(AbstractConsumer *consumer) { consumer->Consume(); }

	long long consumedUnits(AbstractConsumer *consumer) { return consumer->Consumed(); }

	void destroyPair(AbstractProducer *producer, AbstractConsumer *consumer)
	{
		TransferQueue *queue = producer->queue;
		delete producer;
		delete consumer;
		delete queue;
	}
}
