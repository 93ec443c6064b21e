namespace Engine
{
	internal partial class ConsumerThread
	{
		/// <summary>
		/// Runs until the pair's abort flag is set.
		/// </summary>
		public unsafe void Consume()
		{
			USBEngine.consume(MyConsumer);
		}
	}
}
