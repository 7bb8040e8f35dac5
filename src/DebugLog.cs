/*
 * Wraps Unity's Debug logging behind one static switch, on by default: Log and LogWarning print
 * only while it is on, but LogError and LogException always print.
 */
using UnityEngine;

public static class DebugLog
{
	
	static bool m_debugLogsEnabled = true;
	
	public static void SetLogging(bool logging)
	{
		m_debugLogsEnabled = logging;
	}
	
	public static void Log(object message)
	{
		if(m_debugLogsEnabled)
		{
			Debug.Log(message);
		}
	}
	
	public static void Log(object message, Object context)
	{
		if(m_debugLogsEnabled)
		{
			Debug.Log(message, context);
		}
	}
	
	public static void LogWarning(object message)
	{
		if(m_debugLogsEnabled)
		{
			Debug.LogWarning(message);
		}
	}	
	
	public static void LogWarning(object message, Object context)
	{
		if(m_debugLogsEnabled)
		{
			Debug.LogWarning(message, context);
		}
	}
	
	/// <summary>
	/// Errors ignore the switch, so SetLogging(false) never hides them.
	/// </summary>
	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
	
	public static void LogError(object message, Object context)
	{
		Debug.LogError(message, context);
	}

	public static void LogException(System.Exception exception)
	{
		Debug.LogException(exception);
	}
}
