using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	[RequireComponent(typeof(Image))]
	public abstract class AnimatedUIBase : MonoBehaviour 
	{
		//Determines if this object will start animating as soon as it is created
		public bool AutoPlaying = true;

		//Determines if this object is supposed to stop animating
		public bool IsLoop = true;

		//Sets what's the up time for the image when it is animating
		[Range(0f,10f)]
		public float StopFor = .5f;

		//Determine if this object is animating backward
		public bool IsBackward;

		//sets the private variable to stop animating the frames
		protected bool _isStopPlaying = true;

		//Pauses the current object from animating
		protected bool _pause = true;

		//the image for the animation
		protected Image _image;

		//track change of time
		protected float _deltaTime;

		//Has start been called
		protected bool _isStart;

		/**************************************************************
		 * 										Methods
		 *==============================================================
		 * These methods allow the subtype to update and reset how it animtion will
		 * update
		 *************************************************************/
		protected abstract void UpdateData();
		protected abstract void UpdateDataAfterPause();

		/**************************************************************
		 * 										Monobehaviour
		 *==============================================================
		 * These methods allow us to intialize our base methods for our animtion UI
		 *************************************************************/
		void OnEnable()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}
		}

		void Awake()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}
		}

		void Start()
		{
			ResetData();
			_isStopPlaying = !AutoPlaying;
		}

		/// <summary>
		/// While paused, time builds up until it exceeds StopFor, then frames advance again.
		/// </summary>
		void Update()
		{
			if (!_isStopPlaying)
			{
				if (!_pause)
				{
					if (_image != null && _isStart)
					{
						UpdateData();
					}
				}
				else
				{
					_deltaTime += Time.deltaTime;
					if (_deltaTime > StopFor)
					{
						_pause = false;
						_deltaTime = 0f;
						UpdateDataAfterPause();
					}
				}
			}
		}

		/**************************************************************
		 * 										Monobehaviuor
		 *==============================================================
		 * These method allows us to start, stop and reset this animation loop for
		 * our UI animation
		 *************************************************************/
		public void StartUpdate()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}
			ResetData();

			_isStopPlaying = false;
		}

		public void StopUpdate()
		{
			_isStopPlaying = true;
		}

		/// <summary>
		/// With StopFor above zero every run begins with a hold of that length.
		/// </summary>
		protected virtual void ResetData()
		{
			_deltaTime = 0f;
			if (StopFor > 0f)
			{
				_pause = true;
			}
			else
			{
				_pause = false;
			}
			_isStart = true;
		}
	}
}
