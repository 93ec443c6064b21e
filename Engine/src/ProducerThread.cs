/*
 * Keeps the unmanaged producer pointer given at construction so the thread worker can use it.
 */
namespace Engine
{
	internal partial class ProducerThread
	{
		private unsafe AbstractProducer* MyProducer;

		public unsafe ProducerThread(AbstractProducer* Producer)
		{
			MyProducer = Producer;
		}
	}
}
