/*
 * Draws an immediate-mode debug menu: while closed, a single DEBUG button sits on the bottom edge
 * of the screen, and once pressed, a scaled scroll panel calls every registered callback so each
 * can lay out its own controls. Opening the panel disables all input layers and closing it enables
 * them again. Registrations and removals are queued and applied in Update, so callbacks can
 * register or deregister from inside the panel's drawing loop without changing the list while it
 * is being iterated.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

using WingroveAudio;

public class DebugPanel : Singleton< DebugPanel >
{
	[SerializeField]
	private Vector2 m_buttonSize;

	private bool m_isShowingPanel;
	private Vector2 m_scrollPosition = Vector2.zero;
	private float m_defaultAmountToScaleAllElements = 1.8f;

	private List< System.Action > m_callbacks = new List< System.Action>();
	private List< System.Action > m_toRemove = new List< System.Action>();
	private List< System.Action > m_toAdd = new List< System.Action>();

	public DebugPanel()
	{
	}

	private void OnGUI()
	{
		// Nothing is drawn at all unless the current build profile enables the debug menu.
		if ( BuildConfig.Instance.GetCurrentBuildProfile().m_debugMenu == false )
		{
			return;
		}

		if ( !m_isShowingPanel )
		{
			// The button area uses the serialized button size, anchored to the bottom edge at 30%
			// of the screen width.
			GUILayout.BeginArea(new Rect(Screen.width * 0.3f, Screen.height - m_buttonSize.y, m_buttonSize.x, m_buttonSize.y) );	
			if ( GUILayout.Button( "DEBUG", GUILayout.Width( m_buttonSize.x ), GUILayout.Height( m_buttonSize.y ) ) )
			{
				m_isShowingPanel = true;

                InputLayerInterface.Instance.DisableAllLayers();

			}
			GUILayout.EndArea();
		}
		else
		{
			Matrix4x4 originalMatrix = GUI.matrix;
			
			// Scales the panel by 1.8 relative to screen size; the original matrix is restored
			// afterwards so later GUI drawing is unaffected.
			GUI.matrix = GUIUtils.GetGUIMatrixForScreenSize( m_defaultAmountToScaleAllElements );
			
			GUILayout.BeginArea(new Rect(30, 50, 350, 500) );

			GUILayout.BeginVertical( "box" );
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if ( GUILayout.Button( "CLOSE" ) )
			{
				CloseDebugPanel();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label( "DEBUG MENU" );
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space( 5 );
			
			m_scrollPosition = GUILayout.BeginScrollView( m_scrollPosition );
			
			foreach ( System.Action callback in m_callbacks )
			{
				callback();
				GUILayout.Space( 15 );
			}
			
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
			
			
			
			GUI.matrix = originalMatrix;
		}
	}

	void Update()
	{
		foreach ( System.Action add in m_toAdd )
		{
			m_callbacks.Add( add );
		}

		m_toAdd.Clear();

		// Removals run after additions, so a callback queued for both in the same frame ends up
		// removed.
		foreach ( System.Action remove in m_toRemove )
		{
			m_callbacks.Remove( remove );
		}
		
		m_toRemove.Clear();
	}

	public void RegisterCallback( System.Action callback )
	{
		m_toAdd.Add( callback );
	}

	public void DeRegisterCallback( System.Action callback )
	{
		m_toRemove.Add( callback );
	}

	public void CloseDebugPanel()
	{
        InputLayerInterface.Instance.EnableAllLayers();

		m_isShowingPanel = false;
	}

}
