using UnityEngine;

public class PlatformSpecific : MonoBehaviour
{
	[SerializeField] Transform m_hierarchy;
	[SerializeField] bool m_iOS;
	[SerializeField] bool m_Android;
	// Use this for initialization
	void Awake ()
	{
		// Active state follows the flag of the platform the game is built for.
		#if UNITY_IOS
		m_hierarchy.gameObject.SetActive(m_iOS);
		#else
		m_hierarchy.gameObject.SetActive(m_Android);
		#endif
	}
}
