/*
 * Keeps the alpha of a named material color at m_alpha times a detail factor, checking every frame
 * and writing only when the value differs. SetDetailAlpha and OnEnable apply a change at once
 * instead of waiting a frame.
 */
using UnityEngine;

public class AnimateMaterialTintAlpha : MonoBehaviour {

	[SerializeField] private Renderer m_renderer;
	[SerializeField] private string m_tintName = "_Tint";
	[SerializeField] private float m_alpha = 1.0f;
	private Color m_rendererTintColor;

	private float m_detailAlpha = 1.0f;

	private void OnEnable () {

		if(m_renderer != null) {
			m_rendererTintColor = m_renderer.material.GetColor(m_tintName);
		}
		Update();

	}

	private void Update()
	{
	if(m_renderer != null) {
	
			float targetAlpha = m_alpha * m_detailAlpha;
			
			if(m_renderer.material.GetColor(m_tintName).a != targetAlpha) {
				// The color is read again so that only alpha changes and the other tint channels
				// stay current.
				m_rendererTintColor = m_renderer.material.GetColor(m_tintName);
				m_rendererTintColor.a = targetAlpha;
				
				m_renderer.material.SetColor(m_tintName, m_rendererTintColor);
			}
	
		} else {
		
			DebugLog.LogWarning("AnimateMaterialTintAlpha trying to set alpha on missing material");
		
		}
	}
	
	public void SetDetailAlpha (float alpha) {
	
		m_detailAlpha = alpha;
		
		Update();
	
	}
}
