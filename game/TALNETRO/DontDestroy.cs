using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// This simple script allows you to take any gameobject and activate this script for it to not destroy when you go to the next scene.
	/// </summary>
	public class DontDestroy : MonoBehaviour
	{
		/// <summary>
		/// Keeps this object across scene loads.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
