/*
 * Drives a fill-circle material. Awake takes the renderer's material instance and copies its
 * current _Circle x, y and z and _EdgePower into serialized fields. The setters change only those
 * fields, and LateUpdate pushes all of them back to the material every frame, so a field change
 * shows on the next LateUpdate.
 */
using UnityEngine;

public class AnimateFillShader : MonoBehaviour {
	
	[SerializeField] private Renderer m_renderer;
	[SerializeField] private Animation m_animation;
	[SerializeField] private float m_circleX;
	[SerializeField] private float m_circleY;
	[SerializeField] private float m_fillProgress;
	[SerializeField] private float m_edgePower;
	
	private Material m_material;
	private Vector4 m_circleVector;
	
	private void Awake () {
	
		m_material = m_renderer.material;
		
		// The z of _Circle carries fill progress, and w is always written as 0.
		m_circleVector = new Vector4(
			m_material.GetVector("_Circle").x,
			m_material.GetVector("_Circle").y,
			m_material.GetVector("_Circle").z,
			0.0f
		);
		
		m_circleX = m_circleVector.x;
		m_circleY = m_circleVector.y;
		m_fillProgress = m_circleVector.z;
		
		m_edgePower = m_material.GetFloat("_EdgePower");
	
	}
	
	public void SetFillProgress (float fillProgress) {
	
		m_fillProgress = fillProgress;
	
	}
	
	public void SetFillPosition (Vector2 position) {
	
		m_circleX = position.x;
		m_circleY = position.y;
	
	}
	
	private void LateUpdate () {
	
		m_circleVector.x = m_circleX;
		m_circleVector.y = m_circleY;
		m_circleVector.z = m_fillProgress;
	
		m_material.SetVector("_Circle", m_circleVector);
		
		m_material.SetFloat("_EdgePower", m_edgePower);
	
	}
	
	public void SetColors (Color innerColor, Color outerColor) {
	
		m_material.SetColor("_Tint", outerColor);
		m_material.SetColor("_CircleTint", innerColor);
	
	}
	
}
