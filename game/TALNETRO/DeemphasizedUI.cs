using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO {
	// Class that manages a specific UI elements placement and movement of its button
	public class DeemphasizedUI : MonoBehaviour {
		// Shown position of this UI object 
		[SerializeField] private Vector3 _openPos;
		// Hidden position of this UI object, calculated inside Awake ()
		private Vector3 _hiddenPos;
		// Direction this UI object slides towards to be open, e.g. Vector3(0, -1, 0) is down
		[SerializeField] private Vector3 _slideInDirection;
		// Distance this UI object should be moved by to be hidden compared to the initial open position
		[SerializeField] private Vector3 _distanceToHide;
		// Speed calulated from moving the distance assigned in the specified time or default time if none specified
		private float _speed;
		// RectTransform component
		private RectTransform _myRect;
		// Button used to change the state of this UI object
		[SerializeField] private Button _activateButton;
		// if this button belongs on the top of UI
		[SerializeField] private bool _slideDownButton;
		// if this button belongs on the bottom of UI
		[SerializeField] private bool _slideUpButton;
		// Bool to allow an object to ignore the placement if resolution is too long 
		[SerializeField] private bool _ignoreLongerReference;
		/// <summary>
		/// When set, the activate button stays hidden while the UI is open and is not re-shown by
		/// SlideOut, only when the slide out completes.
		/// </summary>
		[SerializeField] private bool _hideActiveButtonWhenUIOpen;
		// Flag for checking whether this UI object is moving to be open
		private bool _slideIn;
		// Flag for checking whether this UI object is moving to be closed
		private bool _slideOut;
		// Default transition time if not specified when slide is called
		private float _chosenTransitionTime = 2.0f;
		// Vector3 for last screen touch press
		private Vector3 _downPos = Vector3.zero;

		public Vector3 OpenPos {
			get {
				return _openPos;
			}
		}

		private void Awake() {
			// With the feature off, every method here does nothing and Start destroys the
			// component.
			if (MiniGameProperties.Instance.DeemphasizedUI()) {
				_myRect = gameObject.GetComponent<RectTransform>();
				if (_myRect != null) {
					// Move to the open position
					_myRect.anchoredPosition3D = _openPos;

					// Without an activate button there is no button height to allow for.
					if (_activateButton == null || _activateButton.GetComponent<RectTransform>() != null) {
						float activateButtonHeight = _activateButton == null ? 0 : _activateButton.GetComponent<RectTransform>().sizeDelta.y;
						// Find screen reference resolution
						Vector2 screenRef = ResolutionManager.Instance.ReferenceResolution;
						// Check if the screen is longer than the reference resolution
						if (ResolutionManager.Instance.LongerThanReference() && !_ignoreLongerReference) {
							GameObject midgroundGameObject = GameObject.Find("MidgroundCanvas");
							if (midgroundGameObject != null) {
								RectTransform midgroundRect = midgroundGameObject.GetComponent<RectTransform>();
								if (midgroundRect != null) {
									float midgroundCanvasHeight = midgroundRect.sizeDelta.y;
									// Get Midground canvas scaler 
									if (midgroundGameObject.GetComponent<CanvasScaler>() != null) {
										float midgroundCanvasScalerRefHeight = midgroundGameObject.GetComponent<CanvasScaler>().referenceResolution.y;
										float borderHeight = ForegroundManager.Instance.BorderHeight;
										// Calculate the chosen screens height
										float chosenScreenHeight = midgroundCanvasHeight - midgroundCanvasScalerRefHeight;
										// Calcualte how much we need to move the object to compensate for it being too long
										_distanceToHide.y += chosenScreenHeight - _myRect.sizeDelta.y - borderHeight + activateButtonHeight;
									}
								}
							}
						}
						// Set the hidden position of this UI object using the a provided distance
						_hiddenPos = new Vector3(_openPos.x, _openPos.y - _distanceToHide.y, _openPos.z);
						// Move it in to the hidden position, this will not be animated
						_myRect.anchoredPosition3D = _hiddenPos;
						// Calculate the speed. We move and animate based off speed
						CalculateSpeed();
					}
				}
				// Turn off animator when sliding the UI object around manually
				Animator myAnim = gameObject.GetComponent<Animator>();
				if (myAnim != null) {
					myAnim.enabled = false;
				}
				ShowActivateButton();
			} else {
				// Turn off button if not in use
				if (_activateButton != null) {
					_activateButton.gameObject.SetActive(false);
				}
			}
		}

		// Calculate speed from distance to move and how long in seconds we want to move in
		private void CalculateSpeed() {
			// E.g. a hide distance of 600 over 2 seconds moves at 300 units per second.
			_speed = Mathf.Abs(_distanceToHide.y) / _chosenTransitionTime;
		}

		private void Start() {
			// If the UI object is not in use, discard the component
			if (!MiniGameProperties.Instance.DeemphasizedUI()) {
				Destroy(this);
			}
		}

		private void OnEnable() {
			if (MiniGameProperties.Instance.DeemphasizedUI()) {
				// Add to button listeners
				_myRect.anchoredPosition3D = _hiddenPos;
				if (_activateButton != null) {
					// Registered on every enable; OnDisable removes all listeners from the button,
					// including ones added elsewhere.
					_activateButton.onClick.AddListener(DeemphasizedUIManager.Instance.CommandSlideIn);
					ShowActivateButton();
				}
				// Register the UI with its manager
				DeemphasizedUIManager.Instance.AddCurrentUI(this);
			}
		}

		private void OnDisable() {
			if (MiniGameProperties.Instance.DeemphasizedUI()) {
				// Remove the UI from the manager so no other method calls can currsor duing that it should not be
				DeemphasizedUIManager.Instance.RemoveCurrentUI(this);
				// Move it in to the hidden position, this will not be animated
				_myRect.anchoredPosition3D = _hiddenPos;
				// Remove from button listeners
				if (_activateButton != null) {
					_activateButton.onClick.RemoveAllListeners();
				}
			}
		}

		// Update is called once per frame
		private void Update() {
			if (MiniGameProperties.Instance.DeemphasizedUI()) {
				// Move opening or closing
				if (_slideIn) {
					if (!CheckSlideInComplete()) {
						// Moved in anchored units, as the completion checks and the speed are.
						_myRect.anchoredPosition3D += _slideInDirection * _speed * Time.deltaTime;
					}
				} else if (_slideOut) {
					if (!CheckSlideOutComplete()) {
						_myRect.anchoredPosition3D += -1.0f * _slideInDirection * _speed * Time.deltaTime;
					}
				}

				// Check for if touch/mouse button down on this UI object's button
				if (_activateButton != null) {
					// if the game has button interaction priority then hide the button unimportant buttons
					if (_activateButton.gameObject.activeInHierarchy && ExclusiveConstants.SINGLE_GAME_PLATFORM && TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() && TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed()) {
						_activateButton.gameObject.SetActive(false);
					}
					// Have to check mouse/touch interaction for all UI elements in case they are too close or so for the all enclosing button functionality
					if (_slideDownButton) {
						if (Input.GetMouseButtonDown(0)) {
							_downPos = Input.mousePosition;
						}

						if (Input.GetMouseButtonUp(0)) {
							// Only releases of a press started in the top 30% of the screen count
							// as a swipe for a top panel.
							if(_downPos.y > Screen.height * 0.70f) {
								Vector3 upPos = Input.mousePosition;
								Vector3 clamped = upPos - _downPos;
								clamped.Normalize();
								// Snaps a mostly vertical swipe to exactly -1 or 1 so it can match
								// a unit slide direction.
								if(Math.Abs(_slideInDirection.y) == 1 && Math.Abs(clamped.y) > 0.5) {
									// Force direction
									if(clamped.y < 0.0f) {
										clamped.y = -1.0f;
									} else if(clamped.y > 0.0f) {
										clamped.y = 1.0f;
									}
								}
								if (Math.Abs(clamped.y) == Math.Abs(_slideInDirection.y)) {
									if(clamped.y < 0.0f && _slideInDirection.y < 0.0f) {
										// For a top panel that opens downwards, a downward swipe
										// opens all current UIs and an upward swipe closes them.
										DeemphasizedUIManager.Instance.SlideInCurrentUIs(2.0f);
									} else if (clamped.y > 0.0f && _slideInDirection.y < 0.0f) {
										DeemphasizedUIManager.Instance.SlideOutCurrentUIs(2.0f);
									}
								}
							}
						}
					} else if(_slideUpButton) {
						if (Input.GetMouseButtonDown(0)) {
							_downPos = Input.mousePosition;
						}

						if (Input.GetMouseButtonUp(0)) {
							// Mirror of the top case: presses start in the bottom 30% and a panel
							// opening upwards uses upward to open.
							if(_downPos.y < Screen.height * 0.30f) {
								Vector3 upPos = Input.mousePosition;
								Vector3 clamped = upPos - _downPos;
								clamped.Normalize();
								if(Math.Abs(_slideInDirection.y) == 1 && Math.Abs(clamped.y) > 0.5) {
									// Force direction
									if(clamped.y < 0.0f) {
										clamped.y = -1.0f;
									} else if(clamped.y > 0.0f) {
										clamped.y = 1.0f;
									}
								}
								if (Math.Abs(clamped.y) == Math.Abs(_slideInDirection.y)) {
									if(clamped.y < 0.0f && _slideInDirection.y > 0.0f) {
										DeemphasizedUIManager.Instance.SlideOutCurrentUIs(2.0f);
									} else if (clamped.y > 0.0f && _slideInDirection.y > 0.0f) {
										DeemphasizedUIManager.Instance.SlideInCurrentUIs(2.0f);
									}
								}
							}
						}
					}
				}
			}
		}
		// Event for manager to call so this UI object can open or close its button if it wants to always have one
		public void ShowActivateButton() {
			if (_activateButton != null) {
				_activateButton.gameObject.SetActive(true);
			}
		}

		// Command to make this UI object slide in with the defined transition time
		public void SlideIn(float transitionTime) {
			_slideIn = true;
			_slideOut = false;
			_chosenTransitionTime = transitionTime;
			CalculateSpeed();
			if (_hideActiveButtonWhenUIOpen) {
				if (_activateButton != null) {
					_activateButton.gameObject.SetActive(false);
				}
			}
			// The button is always hidden while the pause panel is open, whatever the hide flag
			// says.
			if (PanelManager.Instance.currentPanel != null) {
				if (PanelManager.Instance.currentPanel.type == PANEL.PAUSE) {
					if (_activateButton != null) {
						_activateButton.gameObject.SetActive(false);
					}
				}
			}
		}

		// Command to make this UI object slide out with the defined transition time
		public void SlideOut(float transitionTime) {
			_slideOut = true;
			_slideIn = false;
			if (!_hideActiveButtonWhenUIOpen) {
				ShowActivateButton();
			}
			_chosenTransitionTime = transitionTime;
			CalculateSpeed();
		}
		// Check If the object has reached the open position
		private bool CheckSlideInComplete() {
			if (_myRect != null) {
				bool con = false;
				if (_slideInDirection.y < 0.0f) {
					// The open position counts as reached once the panel passes it, then it snaps
					// back; a zero y direction never completes, so the slide never stops.
					if (_openPos.y >= _myRect.anchoredPosition3D.y) {
						con = true;
					}
				}
				if (_slideInDirection.y > 0.0f) {
					if (_openPos.y <= _myRect.anchoredPosition3D.y) {
						con = true;
					}
				}
				if (con) {
					// Snap to the open position
					_myRect.anchoredPosition3D = _openPos;
					// Turn off moving animaiton
					_slideIn = false;
					// Begin open time count down 
					DeemphasizedUIManager.Instance.StartOpenTime();
					return true;
				}
			}
			return false;
		}

		// Check If the object has reached the hidden position
		private bool CheckSlideOutComplete() {
			if (_myRect != null) {
				bool con = false;
				// Slide out moves opposite to the slide in direction, so the hidden position is
				// passed from that side.
				if (-1.0f * _slideInDirection.y > 0.0f) {
					if (_hiddenPos.y <= _myRect.anchoredPosition3D.y) {
						con = true;
					}
				}
				if (-1.0f * _slideInDirection.y < 0.0f) {
					if (_hiddenPos.y >= _myRect.anchoredPosition3D.y) {
						con = true;	
					}
				}
				if (con) {
					// Snap to the hidden position
					_myRect.anchoredPosition3D = _hiddenPos;
					// Show the button to re-open this UI object
					ShowActivateButton();
					// Turn off moving animaiton
					_slideOut = false;
					return true;
				}
			}
			return false;
		}
	}
}
