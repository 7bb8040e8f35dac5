using UnityEngine;

// Hands the smart counters it knows of to displays such as SmartCounterDisplay, once they exist.
public abstract class SmartCounterFetch : MonoBehaviour
{
	public abstract SmartCounter[] GetSmartCounters();
	public abstract bool ReadyToFetch();
}
