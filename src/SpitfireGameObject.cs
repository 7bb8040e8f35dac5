/*
 * Keeps one persistent Spitfire object that owns the file persistence and the QueueExecutor used
 * by the rest of the client. Awake runs first: the first copy becomes the instance, chooses the
 * host from the server setting, and builds persistence and the executor with the shared key, while
 * later copies destroy themselves. Start runs the Init calls, listens for login responses and
 * copies the stored user id and device details to the executor. Update drives the executor every
 * frame.
 */
using UnityEngine;
using System;
using TorroVel;
using Spitfire;

/** Mothership for all the Spitfire. Needs to be registered with the GameObject using the Unity Editor. */
public class SpitfireGameObject : MonoBehaviour
{
	/******
	 * 
	 * Note that the shared key needs to match the one registered for this client on the server.
	 * 
	 ******/
	private static byte[] sharedKey = TorroVel.Encryption.StringToByteArray("dee3723575bb0a3e23bddc6ece8e0c5dd675bc21fe5ca41deb8dd5c455c0cbb7");
	
	/** Name of the application. Used in the User Agent sent to the server. */
	public String applicationName;
	public enum Server {
		Production,
		Beta, 
		Staging
	}
	/** Server to connect to. **/
	public Server server;
	
	/** Application key. Used in setting up the xml .net connection. */
	public String applicationKey;
	
	QueueExecutor queueExecutor;
	public QueueExecutor QueueExecutor { 
		get { return this.queueExecutor; }
		private set { this.queueExecutor = value; }
	}
	
	IPersistence persistence;
	public IPersistence Persistence { 
		get { return this.persistence; }
		private set { this.persistence = value; }
	}

	private static object syncRoot = new object();

	private static SpitfireGameObject _instance;
	
	/// <summary>
	/// Runs after Awake, so the QueueExecutor and Persistence it uses already exist.
	/// </summary>
	void Start () { 
		UserMethods.Init();
		Spitfire.Common.Init();
		CommerceMethods.Init();
		QueueExecutor.ListenToRequests(OnLogin, typeof(TorroVel.RequestLogin));

		User user = Persistence.Get<User>("player", null);
		QueueExecutor.UserId = user.userId;
		QueueExecutor.DeviceModel = SystemInfo.deviceModel;
		QueueExecutor.OSVersion = SystemInfo.operatingSystem;
	}
	
	public String GetUserId() {
		return QueueExecutor.UserId.ToString();
	}
	
	void OnLogin(Type request, Response response)
	{
		// The cast assumes that a listener registered for RequestLogin receives a SessionUser.
		SessionUser loggedInUser = (SessionUser)response;
		this.QueueExecutor.UserId = loggedInUser.userId;
		this.QueueExecutor.Session = loggedInUser.session;
		// Persisted requests are queued only after the user id and session are set.
		this.QueueExecutor.QueuePersistedRequests();
		Spitfire.Common.InitOnLogin();
		CommerceMethods.InitOnLogin();
	}
	
	void Update () {
		QueueExecutor.Update();
	}
	
	/** Singleton. */
	public static SpitfireGameObject Instance
	{
		get
		{
			if (_instance == null)
			{
				// Checked a second time under syncRoot. The first SpitfireGameObject found in the
				// scene is kept across scene loads.
				lock (syncRoot) {
				if (_instance == null) {
					_instance = FindObjectOfType(typeof (SpitfireGameObject)) as SpitfireGameObject;
					DontDestroyOnLoad(_instance.gameObject);
				}
				}
			}

			return _instance;
		}
	}

	void Awake () {
		DebugLog.Log("Spitfire initiating...");
		if(_instance == null) {
			_instance = this;
			DontDestroyOnLoad( this );
			string host;
			// Production is also the default branch for any other enum value.
			switch(this.server) {
				default:
				case Server.Production:
					host = "https://gameserver.example/api/";
					break;
				case Server.Beta:
					host = "https://beta.gameserver.example/api/";
					break;
				case Server.Staging:
					host = "https://staging.gameserver.example/api/";
					break;
			}
			
			this.Persistence = new FilePersistence(DataPathResolver.persistentDataPath + "/spitfire/", sharedKey);
			QueueExecutor = new QueueExecutor(host, applicationKey, Persistence, new UnityHttpExecutor (), sharedKey);
			QueueExecutor.Version = SpitfireUtils.GetVersion ();
			QueueExecutor.Locale = SpitfireUtils.GetPhoneLocale ();
			// Only the platform name depends on the store: Google Play builds report "android" and
			// every other store reports "amazon". The user agent has the same form in both cases.
			if (ZalviZo.Singleton<BuildConfig>.Instance.GetCurrentBuildProfile ().m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay) {
				QueueExecutor.Platform = "android";
				QueueExecutor.UserAgent = "Android/"+applicationName+"/" + QueueExecutor.Version;
			} else {
				QueueExecutor.Platform = "amazon";
				QueueExecutor.UserAgent = "Android/"+applicationName+"/" + QueueExecutor.Version;
			}

		} else if(this != _instance) {
			DebugLog.LogWarning("Spitfire: There can be only one Spitfire! Destroying copy!");
			Destroy(this.gameObject);
		}
	}
}
