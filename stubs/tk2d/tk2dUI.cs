// Stands in for 2D Toolkit's UI components: tk2dUIItem, tk2dUIToggleButton, tk2dUIScrollableArea, tk2dUICamera.
using System;
using UnityEngine;

// A tap (the host's, or SimulateClick from the game) raises OnDown, OnUp and OnClick in that order, then sends
// the click's method name, set in the scene, to the target object with the item.
public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public void SimulateClick()
	{
		OnDown?.Invoke();
		OnUp?.Invoke();
		OnClick?.Invoke();
		if (sendMessageTarget != null && SendMessageOnClickMethodName.Length > 0)
		{
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
		}
	}
}

// A click on its uiItem flips IsOn and raises OnToggle.
public class tk2dUIToggleButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	[field: SerializeField] public bool IsOn { get; set; }
	public event Action<tk2dUIToggleButton> OnToggle;

	private void OnEnable() => uiItem.OnClick += Toggle;
	private void OnDisable() => uiItem.OnClick -= Toggle;

	private void Toggle()
	{
		IsOn = !IsOn;
		OnToggle?.Invoke(this);
	}
}

// Value (0..1) places contentContainer along the axis at Value * (ContentLength - VisibleAreaLength).
public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public tk2dUIItem backgroundUIItem;
	public float VisibleAreaLength;
	[SerializeField] private float m_value;

	[field: SerializeField] public float ContentLength { get; set; }
	public bool VelocitySwipeActive { get; set; }

	public float Value
	{
		get => m_value;
		set
		{
			m_value = Mathf.Clamp01(value);
			float offset = m_value * Math.Max(0f, ContentLength - VisibleAreaLength);
			Vector3 p = contentContainer.transform.localPosition;
			contentContainer.transform.localPosition = scrollAxes == Axes.XAxis ? new Vector3(-offset, p.y, p.z) : new Vector3(p.x, offset, p.z);
		}
	}

	// The extent, along the scroll axis, of the renderers under the content container.
	public float MeasureContentLength()
	{
		Renderer[] renderers = contentContainer.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
		{
			return 0f;
		}
		Bounds b = renderers[0].bounds;
		foreach (Renderer r in renderers)
		{
			b.Encapsulate(r.bounds);
		}
		Vector3 scale = contentContainer.transform.lossyScale;
		return scrollAxes == Axes.XAxis ? b.size.x / scale.x : b.size.y / scale.y;
	}
}

public class tk2dUICamera : MonoBehaviour { }
