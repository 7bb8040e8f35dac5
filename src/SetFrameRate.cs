/*
 * Applies a serialized target frame rate, 60 by default, on Awake, and lets other code change it
 * at runtime with a log line.
 */
using UnityEngine;
using ZalviZo;

public class SetFrameRate : Singleton< SetFrameRate >  {

	[SerializeField] private int m_targetFrameRate = 60;

	// Use this for initialization
	void Awake () {
		Application.targetFrameRate = m_targetFrameRate;
	}
	
	public void SetTargetFrameRate(int targetFramerate)
	{
		Application.targetFrameRate = targetFramerate;
		DebugLog.Log("Setting target framerate to: " + targetFramerate);
	}
}
