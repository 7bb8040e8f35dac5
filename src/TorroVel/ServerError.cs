using System;

namespace TorroVel
{
	// An error the server answered with, as opposed to a request that never got an answer.
	public class ServerError : Exception
	{
		public ServerError(string serverMessage) : base("Server error: " + serverMessage)
		{
			ServerMessage = serverMessage;
		}

		public string ServerMessage { get; private set; }
	}
}
