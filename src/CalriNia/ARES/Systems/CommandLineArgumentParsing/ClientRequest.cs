/*
 * Request messages the client sends to the broker. The static factories set only Type, plus JSON
 * Content for registration, so MessageId and ClientId keep their default values.
 */
using System;
using Newtonsoft.Json;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
	[Serializable]
	public class RegistrationContent
	{
		public int MinSignalingPort;
		public int MaxSignalingPort;
	}

	[Serializable]
	public class ClientRequestMessage
	{
		public int MessageId;
        
		/// <summary>
		/// Do not used atm
		/// </summary>
		public string ClientId;
		
		public ClientRequestType Type;
		public string Content;

		/// <summary>
		/// Serializes with Newtonsoft.Json default settings. Registration uses it to embed
		/// RegistrationContent as a JSON string inside Content.
		/// </summary>
		public static string Serialize<T>(T data)
		{
			return JsonConvert.SerializeObject(data);
		}

		public static ClientRequestMessage FocusMessage()
		{
			return new ClientRequestMessage()
			{
				Type = ClientRequestType.Focus
			};
		}

		public static ClientRequestMessage RegistrationMessage(RegistrationContent content)
		{
			return new ClientRequestMessage()
			{
				Type = ClientRequestType.Registration,
				Content = Serialize(content)
			};
		}

		public static ClientRequestMessage ServerShutdownMessage()
		{
			return new ClientRequestMessage()
			{
				Type = ClientRequestType.ServerShutdown,
			};
		}

		/// <summary>
		/// Compact form for log output. A null field shows as empty.
		/// </summary>
		public override string ToString()
		{
			return $"Id:{MessageId}, T:{Type}, Client:{ClientId}, C:{Content}";
		}
	}
}
