using UnityEngine;

// An alpha that animations or SetAlpha drive; it is handed on as the detail alpha of every
// AnimateMaterialTintAlpha and AnimateTextMeshAlpha on this object and below.
public class AnimateDetailAlpha : MonoBehaviour
{
	[SerializeField] private float m_alpha = 1.0f;
	private float m_appliedAlpha = -1.0f;

	public void SetAlpha(float alpha)
	{
		m_alpha = alpha;
		Apply();
	}

	// Late, so a value written by an animation this frame is passed on.
	private void LateUpdate()
	{
		if (m_alpha != m_appliedAlpha)
		{
			Apply();
		}
	}

	private void Apply()
	{
		m_appliedAlpha = m_alpha;
		foreach (AnimateMaterialTintAlpha tint in GetComponentsInChildren<AnimateMaterialTintAlpha>(true))
		{
			tint.SetDetailAlpha(m_alpha);
		}
		foreach (AnimateTextMeshAlpha text in GetComponentsInChildren<AnimateTextMeshAlpha>(true))
		{
			text.SetDetailAlpha(m_alpha);
		}
	}
}
