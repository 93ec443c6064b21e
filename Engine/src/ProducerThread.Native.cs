namespace Engine
{
	internal partial class ProducerThread
	{
		/// <summary>
		/// Runs until the pair's abort flag is set.
		/// </summary>
		public unsafe void Produce()
		{
			USBEngine.produce(MyProducer);
		}
	}
}
