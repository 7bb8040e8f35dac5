/*
 * Turns a Task into a Unity coroutine by polling it once per frame, then calls the completion
 * callback on the coroutine's thread.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

public static class ParseExtensions {
	
	public static IEnumerator ContinueWithCoroutine<T> (this Task<T> task, Action<Task<T>> onCompletion)
	{
		while (!task.IsCompleted) {
			yield return null;
		}
		
		DebugLog.Log("Continue with Coroutine -> task completed! ");

		// Execute the action 
		onCompletion(task);
	}
}
