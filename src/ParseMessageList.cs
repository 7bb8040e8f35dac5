/*
 * Abstract component that records messages and answers whether a message is recorded.
 */
using UnityEngine;

public abstract class ParseMessageList : MonoBehaviour {
	public abstract bool AddMessageToList( ParseMessage pm );
	public abstract bool ContainsMessage( ParseMessage pm );
}
