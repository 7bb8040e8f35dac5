/*
 * Arranges the active child transforms in a grid that fills rows left to right and top to bottom,
 * with fixed cell size and padding. Each child can be aligned inside its cell using its renderer
 * bounds, and the whole grid can be aligned around this transform's origin.
 * CalculateMaximumCellDimensions can derive the cell size from the children, and
 * SetNumberOfColumns re-runs the layout.
 */
using UnityEngine;

public class FixedLayout : LayoutController
{
	public enum VerticalAlignment    { Top, Middle, Bottom }
	public enum HorizontalAlignment  { Left, Centre, Right }
	
	[SerializeField] private VerticalAlignment m_verticalAlignment;
	[SerializeField] private HorizontalAlignment m_horizontalAlignment;

	[SerializeField] private VerticalAlignment m_cellVerticalAlignment = VerticalAlignment.Middle;
	[SerializeField] private HorizontalAlignment m_cellHorizontalAlignment = HorizontalAlignment.Centre;

	[SerializeField] private bool m_ignoreBounds;

	[SerializeField] private Vector2 m_cellDimensions;
	[SerializeField] private Vector2 m_cellPadding;

	[SerializeField] private int m_numberOfColumns;

	/// <summary>
	/// Returns the pitch of one cell (cell size plus padding), not the size of the whole grid.
	/// </summary>
	public override Vector2 GetBounds()
	{
		return m_cellDimensions + m_cellPadding;
	}

	/// <summary>
	/// Repositions all child objects based on # of columns and their size.
	/// </summary>
	public override void RepositionChildren()
	{
		int childCount = GetNumberOfActiveChildren( );
		// Columns are capped at the active child count so that a short single row is not widened
		// by empty columns; for example, 5 children in 3 columns give 2 rows and a width of 3
		// cells plus 2 paddings.
		int columns = ( childCount < m_numberOfColumns ) ? childCount : m_numberOfColumns;
		int rows = Mathf.CeilToInt((float)childCount / (float)columns);
		Vector2 totalDimensions = Vector2.zero;
		totalDimensions.x = columns * m_cellDimensions.x + ((columns - 1) * m_cellPadding.x);
		totalDimensions.y = rows * m_cellDimensions.y + ((rows - 1) * m_cellPadding.y);

		int activeChildIndex = -1;	// Get the index of active objects, not all objects

		for(int i = 0; i < transform.childCount; i++)
		{	
			Transform t = transform.GetChild(i);
			if(t.gameObject.activeSelf)
			{
				activeChildIndex++;
				
				int column = activeChildIndex % columns;
				int row = activeChildIndex / columns;

				Vector3 position = Vector3.zero;
				// Cell centres are measured from the grid's top-left corner, with x growing right
				// and y growing down as negative values; with 10x4 cells, 2x2 padding and 3
				// columns, active index 4 is column 1, row 1, giving x = 5+10+2 = 17 and y =
				// -(2+4+2) = -8.
				position.x = 0.5f * m_cellDimensions.x + m_cellDimensions.x * column + m_cellPadding.x * column;
				position.y -= 0.5f * m_cellDimensions.y + m_cellDimensions.y * row + m_cellPadding.y * row;

				// Subtracting the scaled bounds centre puts the child's rendered bounds on the
				// cell centre; each cell alignment then moves it by half the gap between cell and
				// item, so Left brings the item's left edge to the cell's left edge.
				if(!m_ignoreBounds)
				{
					Bounds itemBounds = DisplayUtils.GetRendererBoundsInChildren(t);
					Vector2 itemDimensions = Vector2.zero;
					itemDimensions.x = itemBounds.size.x * t.localScale.x;
					itemDimensions.y = itemBounds.size.y * t.localScale.y;
					Vector3 itemOffset = itemBounds.center;
					itemOffset.x *= t.localScale.x;
					itemOffset.y *= t.localScale.y;
					itemOffset.z *= t.localScale.z;

					position = position - itemOffset;

					switch( m_cellHorizontalAlignment )
					{
					case HorizontalAlignment.Left:
						position.x += 0.5f * (itemDimensions.x - m_cellDimensions.x);
						break;
					case HorizontalAlignment.Centre:
						break;
					case HorizontalAlignment.Right:
						position.x += 0.5f * (m_cellDimensions.x - itemDimensions.x);
						break;
					}

					switch( m_cellVerticalAlignment )
					{
					case VerticalAlignment.Top:
						position.y += 0.5f * (m_cellDimensions.y - itemDimensions.y);
						break;
					case VerticalAlignment.Middle:
						break;
					case VerticalAlignment.Bottom:
						position.y += 0.5f * (itemDimensions.y -  m_cellDimensions.y);
						break;
					}
				}

				// Grid alignment runs after cell alignment: Left and Top keep the grid's corner at
				// the origin, Centre and Middle shift it by half the total size, and Right and
				// Bottom by the full size.
				switch( m_horizontalAlignment )
				{
				case HorizontalAlignment.Left:
					break;
				case HorizontalAlignment.Centre:
					position.x -= 0.5f * totalDimensions.x;
					break;
				case HorizontalAlignment.Right:
					position.x -= totalDimensions.x;
					break;
				}
				
				switch( m_verticalAlignment )
				{
				case VerticalAlignment.Top:
					break;
				case VerticalAlignment.Middle:
					position.y += 0.5f * totalDimensions.y;
					break;
				case VerticalAlignment.Bottom:
					position.y += totalDimensions.y;
					break;
				}

				t.localPosition = position;
			}
		}
	}

	public void SetNumberOfColumns( int columns )
	{
		m_numberOfColumns = columns;
		RepositionChildren( );
	}

	/// <summary>
	/// Counts children by activeSelf, the same test RepositionChildren uses, so the row and column
	/// count matches the indices it assigns.
	/// </summary>
	public int GetNumberOfActiveChildren()
	{
		int activeChildCount = 0;
		foreach(Transform t in transform)
		{
			if(t.gameObject.activeSelf)
			{
				activeChildCount++;
			}
		}
		return activeChildCount;
	}

	/// <summary>
	/// An item replaces the current pick only when it is at least as large on both axes, so sizes
	/// (2,1) then (1,3) leave the cells at (2,1). The layout is not re-run here; call
	/// RepositionChildren afterwards.
	/// </summary>
	public void CalculateMaximumCellDimensions()
	{
		Vector2 maximumCellDimensions = Vector2.zero;
		foreach(Transform t in transform)
		{	
			if(t.gameObject.activeSelf)
			{
				Bounds itemBounds = DisplayUtils.GetRendererBoundsInChildren(t);
				Vector2 itemSize = Vector2.zero;
				itemSize.x = itemBounds.size.x * t.localScale.x;
				itemSize.y = itemBounds.size.y * t.localScale.y;

				if(itemSize.x >= maximumCellDimensions.x && itemSize.y >= maximumCellDimensions.y)
				{
					maximumCellDimensions.x = itemSize.x;
					maximumCellDimensions.y = itemSize.y;
				}
			}
		}

		m_cellDimensions = maximumCellDimensions;
	}
}
