namespace Engine
{
	public class USBParameters
	{
		/// <summary>
		/// Bytes that a producer and a consumer move at a time.
		/// </summary>
		public int TransferSize;

		public USBParameters(int transferSize)
		{
			TransferSize = transferSize;
		}
	}
}
