/*
 * Keeps a tk2d text mesh's alpha at m_alpha times a detail factor set by SetDetailAlpha, applied
 * at once and rechecked each frame; the other color channels are kept.
 */
using UnityEngine;

public class AnimateTextMeshAlpha : MonoBehaviour {
	
	[SerializeField] private tk2dTextMesh m_textMesh;
	[SerializeField] private float m_alpha = 1.0f;
	
	private float m_detailAlpha = 1.0f;
	
	private void OnEnable () {
	
		Update();

	}
	
	private void Update () {
	
		if(m_textMesh.color.a != m_alpha * m_detailAlpha) {
		
			Color newColor = m_textMesh.color;
			newColor.a = m_alpha * m_detailAlpha;
			m_textMesh.color = newColor;
		
		}
	
	}
	
	public void SetDetailAlpha (float alpha) {
	
		m_detailAlpha = alpha;
		
		Update();
	
	}
}
