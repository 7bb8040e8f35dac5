/*
 * Layout contract: RepositionChildren places children, GetBounds reports a size, read by
 * ScrollViewScaler.
 */
using UnityEngine;

public abstract class LayoutController : MonoBehaviour
{
	public abstract void RepositionChildren();
	public abstract Vector2 GetBounds();
}
