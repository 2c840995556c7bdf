namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
	/// <summary>
	/// Response kinds the AppLauncher broker sends, with the values of the broker's own
	/// ServerResponseType (they travel as numbers).
	/// </summary>
	public enum ServerResponseType
	{
		CommandLineArgs,
		Ack,
		Nak,
		Test,
		None
	}
}
