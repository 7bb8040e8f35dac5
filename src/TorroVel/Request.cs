using System;
using System.Collections.Generic;

namespace TorroVel
{
	// Any request the QueueExecutor can send. Its public properties make the body.
	public abstract class Request
	{
		public Dictionary<string, object> trackVars { get; set; }

		internal abstract Type ResponseType { get; }

		public void AddTrackVarsFromDictionary(Dictionary<string, object> vars)
		{
			if (trackVars == null)
			{
				trackVars = new Dictionary<string, object>();
			}
			foreach (KeyValuePair<string, object> pair in vars)
			{
				trackVars[pair.Key] = pair.Value;
			}
		}
	}

	// A request whose reply is read as T.
	public abstract class Request<T> : Request where T : Response
	{
		internal override Type ResponseType { get { return typeof(T); } }
	}
}
