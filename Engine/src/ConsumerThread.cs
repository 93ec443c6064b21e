/*
 * Keeps the unmanaged consumer pointer given at construction so the thread worker can use it.
 */
namespace Engine
{
	internal partial class ConsumerThread
	{
		private unsafe AbstractConsumer* MyConsumer;

		public unsafe ConsumerThread(AbstractConsumer* consumer)
		{
			MyConsumer = consumer;
		}
	}
}
