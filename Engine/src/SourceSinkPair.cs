namespace Engine
{
	/// <summary>
	/// The two ends of one pipe. An IN endpoint (0x80 set) is read into the file (download);
	/// otherwise the file is written to the endpoint (upload).
	/// </summary>
	public class SourceSinkPair
	{
		public byte EndpointAddress;
		public string FilePath;

		public SourceSinkPair(byte endpointAddress, string filePath)
		{
			EndpointAddress = endpointAddress;
			FilePath = filePath;
		}
	}
}
