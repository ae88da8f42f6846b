/*
 * Disables the assigned StandaloneInputModule as soon as this object awakes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TALNETRO
{
	public class EventSystemUncheck : MonoBehaviour 
	{
		public StandaloneInputModule standaloneInput;

		void Awake ()
		{
			standaloneInput.enabled = false;
		}
	}
}
