using TorroVel;

namespace Spitfire
{
	// Base of the Spitfire method groups: hands out the SpitfireGameObject's executor and persistence,
	// or null while there is no SpitfireGameObject.
	public class Methods
	{
		private static SpitfireGameObject host;

		private static SpitfireGameObject Host
		{
			get
			{
				if (host == null && UnityEngine.Object.FindObjectOfType(typeof(SpitfireGameObject)) != null)
				{
					host = SpitfireGameObject.Instance;
				}
				return host;
			}
		}

		public static QueueExecutor QueueExecutor
		{
			get { return Host != null ? Host.QueueExecutor : null; }
		}

		public static IPersistence Persistence
		{
			get { return Host != null ? Host.Persistence : null; }
		}
	}
}
