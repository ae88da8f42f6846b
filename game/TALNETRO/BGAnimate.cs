/*
 * Scrolls this RectTransform right by 0.5 every 0.01 seconds, starting after half a second, and
 * wraps from 300 back to -304.
 */
using UnityEngine;

namespace TALNETRO
{
	[RequireComponent(typeof(RectTransform))]
	public class BGAnimate : MonoBehaviour
	{
		const float START_X = -304f;
		const float LIMIT_X = 300f;
		private RectTransform _rectTransForm;
		private float _currentX;

		void OnDestroy()
		{
			// Stops the repeated MoveBG calls begun in Start.
			CancelInvoke("MoveBG");
		}

		void Awake()
		{
			_rectTransForm = GetComponent<RectTransform>();
			_currentX = START_X;
		}

		void Start()
		{
			_rectTransForm.SetLocalX(_currentX);

			InvokeRepeating("MoveBG", 0.5f, 0.01f);
		}

		void MoveBG()
		{
			if(_currentX >= LIMIT_X)
			{
				_currentX = START_X;
			}
			else
			{
				_currentX += 0.5f;
			}
			_rectTransForm.SetLocalX(_currentX);
		}
	}
}
