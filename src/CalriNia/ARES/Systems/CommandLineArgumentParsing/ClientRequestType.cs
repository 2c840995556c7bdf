namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
	/// <summary>
	/// Request kinds the app sends to the AppLauncher broker. The values are those of the broker's
	/// own ClientRequestType, because Json.NET writes enums as numbers; registering as a command-line
	/// client is the broker's Registration.
	/// </summary>
	public enum ClientRequestType
	{
		Registration = 0,
		RegisterCommandLineClient = Registration,
		Focus = 1,
		ServerShutdown = 2,
		Test = 3,
		None = 4
	}
}
