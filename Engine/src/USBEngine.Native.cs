using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Engine
{
	public partial class USBEngine
	{
		private const string DataAcquisitionLibrary = "DataAcquisition.dll";

		[DllImport(DataAcquisitionLibrary)]
		private static extern unsafe CCyUSBDevice* GetCypressDevice();

		[DllImport(DataAcquisitionLibrary)]
		private static extern unsafe void cypressDestroy(CCyUSBDevice* device);

		/// <summary>
		/// Creates the producer and the consumer of one pipe, joined by a queue; false when the
		/// pipe's file can't be opened.
		/// </summary>
		[DllImport(DataAcquisitionLibrary, CharSet = CharSet.Ansi)]
		private static extern unsafe bool createPair(CCyUSBDevice* device, byte endpointAddress, string filePath,
			int transferSize, int* abortFlag, AbstractProducer** producer, AbstractConsumer** consumer);

		[DllImport(DataAcquisitionLibrary)]
		internal static extern unsafe void produce(AbstractProducer* producer);

		[DllImport(DataAcquisitionLibrary)]
		internal static extern unsafe void consume(AbstractConsumer* consumer);

		[DllImport(DataAcquisitionLibrary)]
		private static extern unsafe long consumedUnits(AbstractConsumer* consumer);

		[DllImport(DataAcquisitionLibrary)]
		internal static extern unsafe void destroyPair(AbstractProducer* producer, AbstractConsumer* consumer);

		private unsafe void CreateFactories(SourceSinkPair pipe)
		{
			ProducerConsumerPair pair = new ProducerConsumerPair();
			AbstractProducer* producer;
			AbstractConsumer* consumer;
			if (!createPair(CypressDevice, pipe.EndpointAddress, pipe.FilePath, LinkParameters.TransferSize,
				pair.abortFlag, &producer, &consumer))
			{
				pair.Dispose();
				throw new IOException("Cannot open " + pipe.FilePath);
			}
			pair.producer = producer;
			pair.consumer = consumer;
			Factories.Add(pair);
		}

		/// <summary>
		/// Fires factoryEvent with the units consumed by every pair, about every 100 ms, while the
		/// engine runs.
		/// </summary>
		private unsafe void ReportProgress()
		{
			while (Volatile.Read(ref running))
			{
				long consumed = 0;
				foreach (ProducerConsumerPair pair in Factories)
					consumed += consumedUnits(pair.consumer);
				fireFactoryUpdate(consumed);
				Thread.Sleep(100);
			}
		}
	}
}
