/*
 * An AdPlacement used for banners that adds no members of its own.
 */
using System;

using UnityEngine;

namespace ObvoTec
{
	[Serializable]
	public class BannerPlacement : AdPlacement
	{
	}
}
