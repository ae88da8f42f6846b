using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Slides the registered deemphasized UIs in together and closes them again once they have been
	/// open for the open time.
	/// </summary>
	public class DeemphasizedUIManager : Singleton<DeemphasizedUIManager>
	{
		[SerializeField] private float _openTime = 3.0f;
		[SerializeField] private float _transitionTime = 2.0f;

		private List<DeemphasizedUI> _currentUIs = new List<DeemphasizedUI>();
		private Coroutine _openTimer;

		public void AddCurrentUI(DeemphasizedUI ui)
		{
			if (!_currentUIs.Contains(ui))
			{
				_currentUIs.Add(ui);
			}
		}

		public void RemoveCurrentUI(DeemphasizedUI ui)
		{
			_currentUIs.Remove(ui);
		}

		public void CommandSlideIn()
		{
			SlideInCurrentUIs(_transitionTime);
		}

		public void SlideInCurrentUIs(float transitionTime)
		{
			foreach (DeemphasizedUI ui in _currentUIs.ToArray())
			{
				ui.SlideIn(transitionTime);
			}
		}

		public void SlideOutCurrentUIs(float transitionTime)
		{
			StopOpenTime();
			foreach (DeemphasizedUI ui in _currentUIs.ToArray())
			{
				ui.SlideOut(transitionTime);
			}
		}

		/// <summary>
		/// Each UI reaching its open position restarts the count, so all close together.
		/// </summary>
		public void StartOpenTime()
		{
			StopOpenTime();
			_openTimer = StartCoroutine(CloseAfterOpenTime());
		}

		private void StopOpenTime()
		{
			if (_openTimer != null)
			{
				StopCoroutine(_openTimer);
				_openTimer = null;
			}
		}

		private IEnumerator CloseAfterOpenTime()
		{
			yield return new WaitForSeconds(_openTime);
			_openTimer = null;
			SlideOutCurrentUIs(_transitionTime);
		}
	}
}
