using System;

namespace TorroVel
{
	// Hears the reply of one request: the response, or the error and a null response.
	public class RequestReceiver<T> where T : Response
	{
		private Action<T, Exception> receiver;

		public RequestReceiver(Action<T, Exception> receiver)
		{
			this.receiver = receiver;
		}

		public void Receive(T response, Exception error)
		{
			receiver(response, error);
		}
	}
}
