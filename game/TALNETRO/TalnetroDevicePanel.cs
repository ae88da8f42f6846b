using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Linq;

namespace TALNETRO
{
	//
	// This class can help us configure a UI Panel so that we can have
	// mulitple devices that need different forms of output.  The main purpose
	// of this was to configure Google and Amazon.  They needed actual black bars
	// at the start and end of the game's playable window.  So to make this work for other games
	// but still allow us to make the most of our art, you can say that the gameObject that contains
	// this script is a panel that can be configured to make sure that the UI can be on another device
	//

	public class TalnetroDevicePanel : MonoBehaviour
	{
		//Properties of the game object we can use to configure our panel
		[SerializeField]
		private bool setCanvasScaleMatch;

		[SerializeField]
		private bool hideUIUntilReady;

		//Hide the panel till the black bars show on changes, if the device needs black bars
		[SerializeField]
		private bool _showUIAfterPadding;


		//Global properties that was read in for this device
		private RectTransform _myRect;
		private RectTransform _parentCanvasRect;
		private bool _setPanelPadding;
		private bool _setRatio;
		private Vector2 _lastCanvasSize;

		//This variable should always be the last to be set
		private bool _meSet;

		//We want to set the panel after a certain amount of time
		private float _waitTime;
		private float _startTime;

		//For controller scale 
		private Canvas _parentCanvas;
		private CanvasScaler _parentCanvasScaler;
		private bool _initialized;
		private bool _startRoutineRunning = true;

		//Whether the panel is set and padded
		public bool PanelSet { get { return _meSet && _setPanelPadding; } }

		void Awake()
		{
			// Scaling to zero keeps the panel invisible until onPanelChanged adds the black bars
			// and scales it back to one.
			if(_showUIAfterPadding && ResolutionManager.Instance.AppNeedsVerticalBars())
			{
				transform.localScale = Vector3.zero;
			}
			Init();
		}

		/// <summary>
		/// Runs once; Awake and PreparePanel both call it, so _initialized guards against repeating
		/// the lookups.
		/// </summary>
		void Init()
		{
			if(!_initialized)
			{
				_lastCanvasSize = Vector2.zero;
				//
				//Resolution check to setup the button
				//
				//We want to make sure the image is transparent for background
				Image img = GetComponent<Image>();
				if (img != null)
				{
					// The panel's own image is made fully transparent and stops catching taps so
					// it never blocks the UI beneath.
					img.color = new Color(0, 0, 0, 0);
					img.raycastTarget = false;
				}

				_myRect = GetComponent<RectTransform>();
				if (transform.parent != null)
				{
					_parentCanvasRect = transform.parent.GetComponent<RectTransform>();
					_parentCanvas = transform.parent.GetComponent<Canvas>();
					_lastCanvasSize = _parentCanvasRect.sizeDelta;

					_parentCanvasScaler = transform.parent.GetComponent<CanvasScaler>();
					if (!MiniGameProperties.Instance.KeepGameCameraBackground() && _parentCanvas != null && _parentCanvas.worldCamera != null)
					{
						Camera camera = _parentCanvas.worldCamera;
						if (camera != null)
						{
							camera.backgroundColor = Color.black;
						}
					}
				}
				_initialized = true;
			}
		}
		void Start()
		{
			StartCoroutine("SetUpPanel");
		}

		/// <summary>
		/// Waits for the resolution check before matching the canvas scale, then reports the parent
		/// canvas as ready. Clearing _startRoutineRunning lets Update mark the panel set.
		/// </summary>
		IEnumerator SetUpPanel()
		{
			if(!_meSet)
			{
				//wait till device runs the resolution check
				while (!ResolutionManager.Instance.ResolutionSet)
				{
					yield return null;
				}
				SetRatio();

				if(hideUIUntilReady)
				{
					yield return new WaitForSeconds(.5f);
				}

				if(transform.parent != null)
				{
					ForegroundManager.Instance.RecordCanvasReady(transform.parent.name);
				}
				yield return null;
			}

			_startRoutineRunning = false;
		}
		/// <summary>
		/// If the coroutine has not finished after 2 seconds, Update stops it and does the same
		/// setup itself each frame once the resolution is set. Afterwards any change in the parent
		/// canvas size reapplies the padding.
		/// </summary>
		void Update()
		{
			if(!_meSet)
			{
				_startTime += Time.deltaTime;
				if(!_startRoutineRunning)
				{
					_meSet = true;
					return;
				}
				else if (_startTime >= 2f)
				{
					StopCoroutine("SetUpPanel");
					// This loop runs at most once: it just leaves Update until the resolution is
					// set.
					while (!ResolutionManager.Instance.ResolutionSet)
					{
						return;
					}

					_waitTime += Time.deltaTime;
					SetRatio();

					// With hideUIUntilReady, waits another 0.5 seconds of frames before counting
					// the panel as set.
					if (hideUIUntilReady && _waitTime >= 0.5f)
					{
						_meSet = true;
					}
					else if(!hideUIUntilReady)
					{
						_meSet = true;
					}

					if(_meSet && transform.parent != null)
					{
						ForegroundManager.Instance.RecordCanvasReady(transform.parent.name);
					}
				}
			}

			if(_meSet && _parentCanvasRect != null && _lastCanvasSize != _parentCanvasRect.sizeDelta)
			{
				//resize the panel based on parent
				_lastCanvasSize = _parentCanvasRect.sizeDelta;
				// Clearing the flag forces SetPanelPadding to recompute for the new size.
				_setPanelPadding = false;
				onPanelChanged();
			}
		}

		/// <summary>
		/// Applies the match only once, and only when enabled and a CanvasScaler sits on the
		/// parent.
		/// </summary>
		void SetRatio()
		{
			if(!_setRatio)
			{
				//Increase Scale of a panel
				if(setCanvasScaleMatch && _parentCanvasScaler != null)
				{
					// Aspect ratio of the reference resolution as height over width, e.g.
					// 1920/1080 is about 1.78.
					float referenceRatio = _parentCanvasScaler.referenceResolution.y / _parentCanvasScaler.referenceResolution.x;
					_parentCanvasScaler.matchWidthOrHeight = ResolutionManager.Instance.GetWidthToHeightMatch(referenceRatio);
					_setRatio = true;
				}
			}
		}

		void SetPanelPadding()
		{
			if(!_setPanelPadding)
			{
				if(ResolutionManager.Instance.AppNeedsVerticalBars())
				{
					if (_myRect != null && _parentCanvasRect != null && _parentCanvasScaler != null)
					{
						// The bar height is added at the bottom and taken off the top, so the
						// panel shrinks on both ends.
						float barHeight = ResolutionManager.Instance.GetBorderHeightForDevice(_parentCanvasRect, _parentCanvasScaler.referenceResolution);
						_myRect.offsetMin = new Vector2(_myRect.offsetMin.x, barHeight);
						_myRect.offsetMax = new Vector2(_myRect.offsetMax.x, -1 * barHeight);
						_setPanelPadding = true;
					}
				}
				else
				{
					//restore padding
					if(_myRect != null)
					{
						_myRect.offsetMin = new Vector2(_myRect.offsetMin.x, 0);
						_myRect.offsetMax = new Vector2(_myRect.offsetMax.x, 0);
						_setPanelPadding = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets ratio and padding at once without waiting for Update or the coroutine.
		/// </summary>
		public void PreparePanel()
		{
			if(!_initialized)
			{
				//if it has not been initialized we want to make sure it's initialized when we start the game and the event system listeners has been acquired
				Init();
			}
			SetRatio();
			SetPanelPadding();
			_meSet = true;
		}
		
		/// <summary>
		/// Adding the same handler twice is ignored, and removing one never added does nothing.
		/// </summary>
		public event Action onPanelChangesEvent
		{
			add
			{
				// Ensure the action is not already registered.
				if (_onPanelChanges == null || !_onPanelChanges.GetInvocationList().Contains(value))
				{
					_onPanelChanges += value;
				}
			}
			remove
			{
				// Ensure the action has been registered before attempting to remove it.
				if (_onPanelChanges != null && _onPanelChanges.GetInvocationList().Contains(value))
				{
					_onPanelChanges -= value;
				}
			}
		}

		private event Action _onPanelChanges;

		/// <summary>
		/// Handlers run after the padding is applied, so they see the final panel size.
		/// </summary>
		public void onPanelChanged()
		{
			SetPanelPadding();
			if(_showUIAfterPadding && ResolutionManager.Instance.AppNeedsVerticalBars())
			{
				//let's reveal the panel if it has black bars
				transform.localScale = Vector3.one;
			}

			if(_onPanelChanges != null)
			{
				_onPanelChanges();
			}
		}
	}
}
