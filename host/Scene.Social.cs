// Facebook, Google Play Games and Parse: their managers, and the start screen's login and achievements buttons.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		/// <summary>
		/// Both panels are assigned in BuildSocialButtons; before that they are null.
		/// </summary>
		public GameObject FacebookPanel { get; private set; }
		public GameObject GooglePlayPanel { get; private set; }
		/// <summary>
		/// These are filled by BuildSocialButtons and read by BuildSocialSystems. They are null
		/// until BuildSocialButtons has run, so it has to run first for the clicks and the picture
		/// handler to have their objects.
		/// </summary>
		private FacebookTextureQuadController m_playerPicture;
		private tk2dUIItem m_facebookLogin, m_facebookLogout;

		// The managers (GooglePlayServicesManager is among the systems); the player's picture is asked for each time the login completes.
		private void BuildSocialSystems(GameObject root)
		{
			FacebookManager facebook = Obj("FacebookManager", root).Add<FacebookManager>();
			// The start screen's login and logout buttons are routed to the manager's object by
			// method name.
			OnClick(m_facebookLogin, facebook.gameObject, "FacebookLogin");
			OnClick(m_facebookLogout, facebook.gameObject, "FacebookLogout");
			Obj("FacebookAppRequestFetcher", root).Add<FacebookAppRequestFetcher>();
			Obj("DownloadedTextureCache", root).Add<DownloadedTextureCache>();
			Obj("ParseConfigManager", root).Add<ParseConfigManager>();
			GameObject messages = Obj("ParseMessageManager", root);
			// The dismissed-message list is added on the same object and passed to the message
			// manager as its store.
			messages.Add<ParseMessageManager>(("m_dismissedMessages", messages.Add<PlayerPrefsParseMessageList>()));

			// The handler reads the m_playerPicture field when the event fires, not when the
			// handler is attached. It acts only on a login; a logout leaves the picture as it is.
			facebook.OnLogInStateChanged += loggedIn =>
			{
				if (loggedIn)
				{
					m_playerPicture.SetUp(facebook.Profile.ProfileData.RawId);
				}
			};
		}

		// One of log in / logging in / logged out (with the player's picture) shows for Facebook, and one of
		// signed out / signing in / signed in (with the achievements) for Google Play Games.
		private void BuildSocialButtons(GameObject screen)
		{
			FacebookPanel = Obj("Facebook", screen, new Vector3(0f, -400f, 0f));
			// Each state is created inactive. The panel's selector component activates the one
			// matching the current login state.
			GameObject loggedOut = Obj("LoggedOut", FacebookPanel, false);
			m_facebookLogin = Button(loggedOut, "FacebookLogin", 600f, 120f);
			Text(m_facebookLogin.gameObject, "Label", "LOG IN WITH FACEBOOK");
			GameObject loggingIn = Obj("LoggingIn", FacebookPanel, false);
			Text(loggingIn, "Label", "CONNECTING...");
			GameObject loggedIn = Obj("LoggedIn", FacebookPanel, false);
			GameObject picture = Obj("PlayerPicture", loggedIn, new Vector3(-360f, 0f, 0f));
			// A MeshRenderer with a fresh PlayerPicture material is added and handed to the
			// controller. SetUp later gives the controller the profile's raw id.
			m_playerPicture = picture.Add<FacebookTextureQuadController>(("m_renderer", picture.Add<MeshRenderer>(("sharedMaterial", new Material { name = "PlayerPicture" }))));
			m_facebookLogout = Button(loggedIn, "FacebookLogout", 600f, 120f);
			Text(m_facebookLogout.gameObject, "Label", "LOG OUT OF FACEBOOK");
			FacebookPanel.Add<FacebookStateSelection>(("m_showIfLoggedIn", loggedIn), ("m_showIfLoggedOut", loggedOut),
				("m_showIfLoggingIn", loggingIn));

			GooglePlayPanel = Obj("GooglePlay", screen, new Vector3(0f, -600f, 0f));
			GameObject signedOut = Obj("SignedOut", GooglePlayPanel, false);
			GooglePlayButton(signedOut, "GooglePlaySignIn", "SIGN IN WITH GOOGLE", GooglePlayServicesLoginButton.Action.LogIn);
			GameObject signingIn = Obj("SigningIn", GooglePlayPanel, false);
			Text(signingIn, "Label", "SIGNING IN...");
			GameObject signedIn = Obj("SignedIn", GooglePlayPanel, false);
			// Achievements exist only under SignedIn, so they show only while signed in.
			tk2dUIItem achievements = Button(signedIn, "Achievements", 400f, 120f);
			Text(achievements.gameObject, "Label", "ACHIEVEMENTS");
			achievements.gameObject.Add<GooglePlayAchievementsButton>(("m_uiItem", achievements));
			GooglePlayButton(signedIn, "GooglePlaySignOut", "SIGN OUT", GooglePlayServicesLoginButton.Action.LogOut);
			GooglePlayPanel.Add<GooglePlayHierarchyActivator>(("m_loggedInHierarchy", signedIn), ("m_loggedOutHierarchy", signedOut),
				("m_busyHierarchy", signingIn));
		}

		/// <summary>
		/// This builds a 400×120 labelled button whose login component performs the given action.
		/// It is used for both sign-in and sign-out.
		/// </summary>
		private static void GooglePlayButton(GameObject parent, string name, string label, GooglePlayServicesLoginButton.Action action)
		{
			tk2dUIItem item = Button(parent, name, 400f, 120f);
			Text(item.gameObject, "Label", label);
			item.gameObject.Add<GooglePlayServicesLoginButton>(("m_uiItem", item), ("m_action", action));
		}
	}
}
