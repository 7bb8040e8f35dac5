/*
 * Restarts the assigned Animation from its beginning each time the object becomes enabled.
 */
using UnityEngine;

public class PlayAnimationOnEnable : MonoBehaviour 
{
	[SerializeField]
	private Animation m_animation;

	public PlayAnimationOnEnable()
	{
	}

	void OnEnable()
	{
		m_animation.Rewind();
		m_animation.Play();
	}
}
