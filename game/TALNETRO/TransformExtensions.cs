using UnityEngine;

namespace TALNETRO
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Moves the transform along its local x only; y and z stay.
		/// </summary>
		public static void SetLocalX(this Transform transform, float x)
		{
			Vector3 position = transform.localPosition;
			position.x = x;
			transform.localPosition = position;
		}
	}
}
