using System;
using System.Runtime.InteropServices;

namespace Engine
{
	/// <summary>
	/// One producer and one consumer of the native library, joined by a queue, with the abort flag
	/// that both poll.
	/// </summary>
	internal unsafe class ProducerConsumerPair : IDisposable
	{
		public AbstractProducer* producer;
		public AbstractConsumer* consumer;
		public int* abortFlag;

		public ProducerConsumerPair()
		{
			abortFlag = (int*)Marshal.AllocHGlobal(sizeof(int));
			*abortFlag = 0;
		}

		public void Dispose()
		{
			if (producer != null)
				USBEngine.destroyPair(producer, consumer);
			Marshal.FreeHGlobal((IntPtr)abortFlag);
		}
	}
}
