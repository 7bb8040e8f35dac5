/*
 * Marker attribute for string fields that name an attribution event; it carries no data.
 */
using UnityEngine;

namespace ZalviZo
{
	public class AdjustEventReferenceAttribute : PropertyAttribute {}
}
