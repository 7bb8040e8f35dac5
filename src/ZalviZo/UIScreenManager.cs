/*
 * Keeps one UIScreen active at a time among the screens under this object, switching by reference
 * or by object name. Awake collects and hides the child screens, keeps the manager across scene
 * loads, and shows the initial screen if one is set. A switch deactivates the current screen,
 * either instantly or through CustomActivate, and then ChangeScreen records the previous screen,
 * activates the new one with the completion callback and raises OnScreenShown.
 */
using UnityEngine;
using System;
using System.Linq;

namespace ZalviZo
{
	public class UIScreenManager : Singleton< UIScreenManager > {
		
		UIScreen m_activeScreen;
		public UIScreen ActiveScreen
		{
			get { return m_activeScreen; }
		}
		UIScreen m_previousScreen;
		public UIScreen PreviousScreen
		{
			get { return m_previousScreen; }
		}
		UIScreen[] m_displayableScreens;
		public event ScreenEventDelegate OnScreenShown;

		[SerializeField] UIScreen m_initialScreen;

		public void ShowScreen(string screenName, ActivatorCallback onDone = null, bool instant = false)
		{
			DebugLog.Log("SHOW SCREEN: " + screenName);
			
			// The first screen whose object name compares equal is used; no match logs an error,
			// and several matches also log a warning.
			UIScreen[] screens = (from s in m_displayableScreens
			                          select s).Where( s => s.name.CompareTo(screenName) == 0 ).ToArray();
			
			if(screens.Length > 0)
			{
				ShowScreen(screens[0], onDone, instant);
			}
			else
			{
				DebugLog.LogError("[UIScreenManager] No screen found with name: " + screenName);
			}
			
			if(screens.Length > 1)
			{
				DebugLog.LogWarning("[UIScreenManager] More than one matching screen found with name " + screenName);
			}
		}
		
		public UIScreen GetScreen(string screenName)
		{
			UIScreen[] screens = (from s in m_displayableScreens
			                          select s).Where( (UIScreen s) => s.name.CompareTo(screenName) == 0 ).ToArray();
			
			if(screens.Length > 0)
			{
				return screens[0];
			}
			
			return null;
		}
		
		public void ShowScreen( UIScreen screen, ActivatorCallback onDone = null, bool instant = false )
		{
			// Switches only to a non-null screen different from the active one; if the requested
			// screen is already active, onDone runs at once without reactivating it.
			if( m_activeScreen != screen && screen != null )
			{
				if( m_activeScreen != null )
				{
					if (instant)
					{
						m_activeScreen.gameObject.SetActive (false);
						ChangeScreen( screen, onDone );
					}
					else
					{
						// ChangeScreen is run from the callback given to CustomActivate rather
						// than straight away.
						m_activeScreen.gameObject.CustomActivate(false, null, () => {
							ChangeScreen( screen, onDone );
						});
					}
				}
				else
				{
					ChangeScreen( screen, onDone );
				}
			}
			else if( m_activeScreen == screen && onDone != null )
			{
				onDone();
			}
		}
		
		void ChangeScreen( UIScreen screen, ActivatorCallback onDone = null )
		{
			// The outgoing screen is recorded before being replaced. OnScreenShown is raised right
			// after CustomActivate is called, apart from onDone.
			m_previousScreen = m_activeScreen;
			
			m_activeScreen = screen;
			if( m_activeScreen != null )
			{
				m_activeScreen.gameObject.CustomActivate( true, null, onDone );
			}
			
			if( OnScreenShown != null )
			{
				OnScreenShown( m_activeScreen );
			}
		}
		
		void Awake()
		{
			// Inactive children are included, so screens disabled in the scene are still
			// registered, and all of them are then deactivated.
			m_displayableScreens = GetComponentsInChildren<UIScreen>( true );
			
			// For some reason the screens are still visible when changing scenes, so deactivating all of them at first
			foreach(UIScreen screen in m_displayableScreens)
			{
				screen.gameObject.SetActive(false);
			}
			
			GameObject.DontDestroyOnLoad( this );

			if (m_initialScreen != null) {
				// No screen is active yet, so this goes straight to ChangeScreen.
				ShowScreen(m_initialScreen);
			}
			
			tk2dCameraAnchor[] anchors = GetComponentsInChildren<tk2dCameraAnchor>( true );
			foreach (tk2dCameraAnchor anchor in anchors)
			{
				anchor.ForceUpdateTransform();
			}
		}
	}
}
