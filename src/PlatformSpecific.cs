using UnityEngine;

public class PlatformSpecific : MonoBehaviour
{
	[SerializeField] Transform m_hierarchy;
	[SerializeField] bool m_iOS;
	[SerializeField] bool m_Android;
	// Use this for initialization
	void Awake ()
	{
		// Active state follows only the Android flag.
		m_hierarchy.gameObject.SetActive(m_Android);
	}
}
