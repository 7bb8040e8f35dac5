/*
 * Lines children up one after another along a single direction, spaced by their rendered size plus
 * fixed padding. GetBounds reports the size of the largest child for use as a scroll-scaling
 * reference.
 */
using UnityEngine;

public class ScrollLayout : LayoutController
{
	private enum LayoutDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	[SerializeField] private LayoutDirection m_layoutDirection;
	[SerializeField] private int m_padding;

    /// <summary>
    /// Picks the child whose renderer bounds have the largest area (x times y) and returns that
    /// child's size, unscaled by its localScale; with no children it returns zero.
    /// </summary>
    public override Vector2 GetBounds()
    {
		Vector2 bounds = Vector2.zero;
		foreach(Transform t in transform)
		{
            Bounds b = DisplayUtils.GetRendererBoundsOfGameObjectAndAllChildren(t.gameObject);
            
			if(b.size.x * b.size.y > bounds.x * bounds.y)
			{
                bounds = new Vector2(b.size.x, b.size.y);
			}
		}

        return bounds;
    }

	/// <summary>
	/// Children are placed whether active or not, since iterating the transform includes inactive
	/// ones. The cursor moves half an item to reach its centre, then half an item plus padding to
	/// its far edge; moving Right with padding 2 and widths 4 and 6 puts centres at 2 and 9 and
	/// leaves the cursor at 14.
	/// </summary>
	public override void RepositionChildren()
	{
		Vector3 position = Vector3.zero;
		foreach(Transform t in transform)
		{	
			Bounds b = DisplayUtils.GetRendererBoundsInChildren(t);
			
			float itemSize = 0.0f;
			if(m_layoutDirection == LayoutDirection.Left || m_layoutDirection == LayoutDirection.Right)
			{
				itemSize = t.localScale.x * b.size.x;
			}
			else if(m_layoutDirection == LayoutDirection.Up || m_layoutDirection == LayoutDirection.Down)
			{
				itemSize = t.localScale.y * b.size.y;
			}
			
			// The scaled bounds centre is subtracted when placing the child, so its rendered
			// bounds rather than its pivot sit on the slot.
			Vector3 offset = b.center;
			offset.x *= t.localScale.x;
			offset.y *= t.localScale.y;
			offset.z *= t.localScale.z;
			
			switch(m_layoutDirection)
			{
				case LayoutDirection.Left:
					position.x -= 0.5f * itemSize;
					break;
				case LayoutDirection.Right:
					position.x += 0.5f * itemSize;
					break;
				case LayoutDirection.Up:
					position.y += 0.5f * itemSize;
					break;
				case LayoutDirection.Down:
					position.y -= 0.5f * itemSize;
					break;
			}
			
			t.localPosition = position - offset;
			
			switch(m_layoutDirection)
			{
				case LayoutDirection.Left:
					position.x -= 0.5f * itemSize + m_padding;
					break;
				case LayoutDirection.Right:
					position.x += 0.5f * itemSize + m_padding;
					break;
				case LayoutDirection.Up:
					position.y += 0.5f * itemSize + m_padding;
					break;
				case LayoutDirection.Down:
					position.y -= 0.5f * itemSize + m_padding;
					break;
			}
		}
	}
}
