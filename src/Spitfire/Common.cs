using TorroVel;

namespace Spitfire
{
	// The game's server settings: kept from the last login, fetched again at each login.
	public class Common : Methods
	{
		private const string PersistenceSettings = "settings";

		public static Settings Settings { get; private set; }

		public static void Init()
		{
			Settings = Persistence.Get<Settings>(PersistenceSettings, null);
		}

		public static void InitOnLogin()
		{
			QueueExecutor.QueueRequest(new RequestSettings() { user = UserMethods.Player },
			                           new RequestReceiver<Settings>((settings, error) => {
				if (error == null)
				{
					Settings = settings;
					Persistence.Put(PersistenceSettings, settings);
				}
			}));
		}
	}
}
