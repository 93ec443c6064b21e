namespace Engine
{
	/// <summary>
	/// Native classes of the data acquisition library; C# only ever holds them by pointer.
	/// </summary>
	internal struct CCyUSBDevice
	{
	}

	internal struct AbstractProducer
	{
	}

	internal struct AbstractConsumer
	{
	}
}
