/*
 * On start, when the display is wider than 768 pixels, switches to the widest listed resolution no
 * wider than 768, or, if none exists, to 768 wide at the current aspect ratio.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour 
{
	public SetResolution()
	{
	}

	// Use this for initialization
	void Start () 
	{
		if ( Screen.currentResolution.width > 768 )
		{
			DebugLog.Log( "Switching resolution..." );
			int bestResolutionIndex = -1;
			
			int index = 0;
			foreach ( Resolution current in Screen.resolutions )
			{
				if ( current.width <= 768 )
				{
					// Keeps the first candidate and then any wider one, so equal widths keep the
					// earlier entry.
					if ( bestResolutionIndex == -1 
					    || current.width > Screen.resolutions[ bestResolutionIndex ].width )
					{
						bestResolutionIndex = index;
					}
				}
				index++;
			}
			
			if ( bestResolutionIndex != -1 )
			{
				DebugLog.Log( "Switching resolution to ..." + bestResolutionIndex + " " + Screen.resolutions[ bestResolutionIndex ].width + "x" + Screen.resolutions[ bestResolutionIndex ].height );
				Screen.SetResolution( Screen.resolutions[ bestResolutionIndex ].width,
				                     Screen.resolutions[ bestResolutionIndex ].height,
				                     Screen.fullScreen );
			}
			else
			{
				// Height follows the current aspect ratio: 1920×1080 gives 0.5625 and so a 768×432
				// resolution.
				float ratio = (float) Screen.currentResolution.height / Screen.currentResolution.width;
				DebugLog.Log( "Switching resolution to ..." + 768 + "x" + (int) ( ratio * 768 ) );
				
				Screen.SetResolution( 768, (int) ( ratio * 768 ), Screen.fullScreen );
			}
		} 
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
