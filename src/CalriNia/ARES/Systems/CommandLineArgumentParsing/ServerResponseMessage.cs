/*
 * A serializable broker reply, read by ClientHost: its Type picks how Content is interpreted, and
 * ToString formats it for logs.
 */
using System;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
	[Serializable]
	public struct ServerResponseMessage
	{
		// Id of the request msg
		public int MessageId;
		public ServerResponseType Type;
		public string Content;

		public override string ToString()
		{
			return $"Id:{MessageId}, T:{Type}, C:{Content}";
		}
	}
}
