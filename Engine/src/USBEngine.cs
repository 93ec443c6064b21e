using System;
using System.Collections.Generic;
using System.Threading;

namespace Engine
{
	/// <summary>
	/// This class interfaces with the C/C++ Library for data acqusistion
	/// </summary>
	public partial class USBEngine : IDisposable
	{
		private readonly List<ProducerConsumerPair> Factories = new List<ProducerConsumerPair>();
		private readonly List<Thread> runningThreads = new List<Thread>();
		private bool running;
		private unsafe CCyUSBDevice* CypressDevice;
		private SourceSinkPair m_uploadPipe;
		private SourceSinkPair m_downloadPipe;
		private USBParameters m_USBParams;

		public delegate void FactoryUpdate(long consumedUnits);

		public event FactoryUpdate factoryEvent;

		private void fireFactoryUpdate(long consumedUnits)
		{
			// Copy to a local so a handler removed between the null check and the call cannot make
			// the invocation throw.
			FactoryUpdate handler = factoryEvent;
			if (handler != null)
				handler(consumedUnits);
		}

		public SourceSinkPair UploadPipe
		{
			get
			{
				return this.m_uploadPipe;
			}
			set
			{
				this.m_uploadPipe = value;
			}
		}

		public SourceSinkPair DownloadPipe
		{
			get
			{
				return this.m_downloadPipe;
			}
			set
			{
				this.m_downloadPipe = value;
			}
		}

		public USBParameters LinkParameters
		{
			get
			{
				return this.m_USBParams;
			}
			set
			{
				this.m_USBParams = value;
			}
		}

		/// <summary>
		/// Destroy relevant CypressDevice
		/// This function destroys the the relevant CypressDevice referenced by a pointer
		/// </summary>
		private unsafe void destroyCypressDevice()
		{
			// Null until Run has obtained a device, so disposing an engine that never ran skips
			// the destroy call.
			if (CypressDevice != null)
				cypressDestroy(CypressDevice);
			CypressDevice = null;
		}

		/// <summary>
		/// USBEngine's run function
		/// Called to start execution of the library; Starts the consumers and producers provided on creation
		/// </summary>
		public unsafe void Run()
		{
			// A second Run while running returns early instead of starting duplicate threads.
			if (running)
				return;
			running = true;
			//Retreve a pointer to the current device
			CypressDevice = GetCypressDevice();

			// Download pairs are created before upload pairs, and a null pipe adds no pairs.
			if (DownloadPipe != null)
				CreateFactories(DownloadPipe);
			if (UploadPipe != null)
				CreateFactories(UploadPipe);
			foreach (ProducerConsumerPair pair in Factories)
			{
				ConsumerThread consumer = new ConsumerThread(pair.consumer);
				ProducerThread producer = new ProducerThread(pair.producer);
				Thread consumerThread = new Thread(new ThreadStart(consumer.Consume));
				Thread producerThread = new Thread(new ThreadStart(producer.Produce));
				consumerThread.Start();
				producerThread.Start();
				runningThreads.Add(consumerThread);
				runningThreads.Add(producerThread);
			}
			// Stop joins this thread as well, so Stop blocks until ReportProgress returns.
			Thread progressThread = new Thread(new ThreadStart(ReportProgress));
			progressThread.Start();
			runningThreads.Add(progressThread);
		}

		/// <summary>
		/// USBEngines's stop funciton
		/// Called to stop the execution of the library - waits for consumers and producers to readable stopping state
		/// </summary>
		public unsafe void Stop()
		{
			if (!running)
				return;
			// Abort flags are set before joining because Join has no timeout.
			running = false;
			foreach (ProducerConsumerPair pair in Factories)
			{
				*pair.abortFlag = 1;
			}
			foreach (Thread thread in runningThreads)
			{
				thread.Join();//Wait until thread finishes executing
			}
			runningThreads.Clear();

			foreach (ProducerConsumerPair pair in Factories)
			{
				pair.Dispose();
			}

			// Emptied so the next Run builds fresh pairs instead of reusing released ones.
			Factories.Clear();
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Running threads are stopped before the device they use is destroyed.
				Stop();
				// The lists are cleared even if destroying the device throws.
				try
				{
					destroyCypressDevice();
				}
				finally
				{
					runningThreads.Clear();
					Factories.Clear();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
