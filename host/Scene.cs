// Builds, as code, the objects the game's scene would hold, after starting the loopback stand-in server.
using System.IO;
using UnityEngine;

namespace Host
{
	// Scene.Build(options) makes the whole scene; each screen, popup and prefab has its builder in
	// Scene.Screens.cs, Scene.Prefabs.cs or the Scene.<Area>.cs of its issue, the scene-wide systems are in
	// Scene.Systems.cs. A builder makes objects with the helpers below and sets serialized fields by
	// name (Fields.Set); the engine wakes everything once Build has made it.
	public partial class Scene
	{
		// The hosts the game names, pointed at the stand-in server.
		public const string BackendHost = "https://gameserver.example/api/";
		public const string GraphHost = "https://graph.facebook.com/";
		public const string ContentHost = "https://content.gameserver.example/";

		public HostOptions Options { get; private set; }
		public string ServerUrl { get; private set; }

		public GameObject ScreenManager { get; private set; }
		public GameObject StartScreen { get; private set; }
		public GameObject CategorySelectScreen { get; private set; }
		public GameObject LevelSelectScreen { get; private set; }
		public GameObject InGameScreen { get; private set; }
		public GameObject StatusBar { get; private set; }
		public GameObject PopupManager { get; private set; }
		public GameObject Systems { get; private set; }

		// Forgets any earlier scene (a restart of the app), then builds this one; Start runs with the
		// first frame.
		public static Scene Build(HostOptions options)
		{
			EngineLoop.Reset();
			// The store plugins' listeners end with the app they were registered in.
			GoogleIAB.TestReset();
			com.amazon.device.iap.cpt.AmazonIapV2Impl.TestReset();
			string url = Server.StandInServer.Start();
			Server.UrlMap.Set(BackendHost, url + "api/");
			Server.UrlMap.Set(GraphHost, url + "graph/");
			Server.UrlMap.Set(ContentHost, url + "content/");

			Directory.CreateDirectory(options.DataDir);
			Application.persistentDataPath = options.DataDir;
			Application.platform = options.Platform == "webgl" ? RuntimePlatform.WebGLPlayer : RuntimePlatform.Android;
			Application.systemLanguage = options.Language;
			PlayerPrefs.Reload();

			Scene scene = new Scene { Options = options, ServerUrl = url };
			EngineLoop.BuildScene(scene.BuildObjects);
			return scene;
		}

		// Popups are on a layer of their own, seen by a UI camera of its own.
		public const int PopupLayer = 5;

		private void BuildObjects()
		{
			UICamera("UICamera", 1 << 0);
			UICamera("PopupCamera", 1 << PopupLayer);

			// The screens exist before their content, since buttons and back handlers point at them.
			ScreenManager = Obj("UIScreenManager");
			StartScreen = NewScreen("StartScreen");
			CategorySelectScreen = NewScreen("CategorySelectScreen");
			LevelSelectScreen = NewScreen("LevelSelectScreen");
			InGameScreen = NewScreen("InGame");
			ScreenManager.Add<ZalviZo.UIScreenManager>();
			BuildStartScreen(StartScreen);
			BuildCategorySelectScreen(CategorySelectScreen);
			BuildLevelSelectScreen(LevelSelectScreen);
			BuildInGameScreen(InGameScreen);

			StatusBar = Obj("StatusBar");
			BuildStatusBar(StatusBar);
			PopupManager = Obj("UIPopupManager");
			PopupManager.layer = PopupLayer;
			PopupManager.Add<ZalviZo.UIPopupManager>();

			Systems = Obj("Systems");
			BuildSystems(Systems);
			BuildThemes();
			BuildLoadingScreen(Obj("LoadingScreen"));
		}

		private static void UICamera(string name, int layers)
		{
			GameObject camera = Obj(name);
			camera.Add<Camera>(("orthographicSize", 960f), ("cullingMask", layers));
			camera.Add<tk2dCamera>();
			camera.Add<tk2dUICamera>();
		}

		// Screens are built inactive; UIScreenManager shows one at a time.
		private GameObject NewScreen(string name)
		{
			GameObject screen = Obj(name, ScreenManager, false);
			screen.Add<ZalviZo.UIScreen>();
			return screen;
		}

		public static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			go.SetActive(active);
			return go;
		}

		public static GameObject Obj(string name, GameObject parent, Vector3 position)
		{
			GameObject go = Obj(name, parent);
			go.transform.localPosition = position;
			return go;
		}

		// A text mesh holding the text set in the scene (code may replace it).
		public static tk2dTextMesh Text(GameObject parent, string name, string text = "")
		{
			return Obj(name, parent).Add<tk2dTextMesh>(("text", text));
		}

		// A sprite whose renderer covers width x height, for layouts and scroll areas to measure.
		public static tk2dSprite Sprite(GameObject parent, string name, float width, float height)
		{
			GameObject go = Obj(name, parent);
			go.Add<MeshRenderer>(("localBounds", new Bounds(Vector3.zero, new Vector3(width, height, 0f))));
			return go.Add<tk2dSprite>();
		}

		// A tappable item with its collider.
		public static tk2dUIItem Button(GameObject parent, string name, float width, float height)
		{
			GameObject go = Obj(name, parent);
			go.Add<BoxCollider>(("size", new Vector3(width, height, 1f)));
			return go.Add<tk2dUIItem>();
		}

		public static GameObject Prefab(System.Func<GameObject> build)
		{
			return EngineLoop.BuildPrefab(build);
		}

		// A popup's prefab, and one a popup shows inside itself, is on the popups' layer.
		public static GameObject PopupPrefab(System.Func<GameObject> build)
		{
			GameObject prefab = Prefab(build);
			LayerHelpers.SetLayerInChildren(PopupLayer, prefab.transform);
			return prefab;
		}

		// The click wiring a scene gives an item: the method called on the target's components.
		public static void OnClick(tk2dUIItem item, GameObject target, string method)
		{
			item.sendMessageTarget = target;
			item.SendMessageOnClickMethodName = method;
		}
	}

	public static class SceneExtensions
	{
		// Adds a component with its serialized fields set: go.Add<T>(("m_field", value), ...).
		public static T Add<T>(this GameObject go, params (string field, object value)[] fields) where T : Component
		{
			T component = go.AddComponent<T>();
			foreach ((string field, object value) in fields)
			{
				component.Set(field, value);
			}
			return component;
		}
	}
}
