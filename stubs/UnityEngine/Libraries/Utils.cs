/*
 * Stand-in for the Utils helpers that the ball imports: GetTag gives a collider's tag.
 */
using UnityEngine;


namespace Utils
{
	public static class ColliderExtensions
	{
		public static string GetTag(this Collider collider)
		{
			return collider.tag;
		}
	}
}
