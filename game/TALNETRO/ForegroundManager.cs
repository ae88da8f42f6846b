using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	/// <summary>
	/// The platform's foreground: the popup, the loader, the ticket strip, the ad backdrop and the
	/// touch effect. Parts the scene does not set are built at Awake.
	/// </summary>
	public class ForegroundManager : Singleton<ForegroundManager>
	{
		public PopupView popup;
		public StripPanel stripPanel;
		public GameObject loader;
		public GameObject loaderBackground;
		public GameObject loaderMessage;
		public TalnetroAdForeground adForeground;

		[SerializeField] private Canvas _particleCameraCanvas;
		[SerializeField] private ParticleSystem _touchEffect;

		private List<string> _readyCanvases = new List<string>();

		public Canvas ParticleCameraCanvas
		{
			get
			{
				return _particleCameraCanvas;
			}
		}

		/// <summary>
		/// The canvases whose device panels reported ready, in order.
		/// </summary>
		public List<string> ReadyCanvases
		{
			get
			{
				return _readyCanvases;
			}
		}

		/// <summary>
		/// The black bar height, in reference units, on a screen that needs bars; 0 otherwise.
		/// </summary>
		public float BorderHeight
		{
			get
			{
				if (!ResolutionManager.Instance.AppNeedsVerticalBars())
				{
					return 0f;
				}
				Vector2 reference = ResolutionManager.Instance.ReferenceResolution;
				float canvasHeight = Screen.height * reference.x / Screen.width;
				return (canvasHeight - reference.y) / 2f;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (popup == null)
			{
				BuildPopup();
			}
			if (stripPanel == null)
			{
				BuildStrip();
			}
			if (loader == null)
			{
				BuildLoader();
			}
			if (adForeground == null)
			{
				adForeground = AddChild<Image>(transform, "TalnetroAdForeground").gameObject.AddComponent<TalnetroAdForeground>();
				adForeground.Init();
			}
		}

		public void OpenPopup1Btn(POPUP type, string message, string title, string button, Action<string> callback, TextAnchor alignment = TextAnchor.MiddleCenter)
		{
			popup.Open(type, title, message, new[] { button }, new[] { callback }, alignment);
		}

		public void OpenPopup2Btn(POPUP type, string message, string title, string button1, string button2, Action<string> callback1, Action<string> callback2, TextAnchor alignment = TextAnchor.MiddleCenter)
		{
			popup.Open(type, title, message, new[] { button1, button2 }, new[] { callback1, callback2 }, alignment);
		}

		/// <summary>
		/// Texts from Constants.GetSpecialInfo; the message's places are filled with the texts, or
		/// with the values when there are no texts. The first callback goes with the first button.
		/// </summary>
		public void OpenPopupSpecial(POPUP type, PopupInfo info, long[] values, string[] texts, Action<string> callback1 = null, Action<string> callback2 = null, TextAnchor alignment = TextAnchor.MiddleCenter)
		{
			popup.Open(type, info.title, FillMessage(info.message, values, texts), info.buttons, new[] { callback1, callback2 }, alignment);
		}

		public void OpenPopupSimple(POPUP type, PopupInfo info, long[] values, string[] texts, Action<string> callback)
		{
			popup.Open(type, info.title, FillMessage(info.message, values, texts), info.buttons, new[] { callback }, TextAnchor.MiddleCenter);
		}

		private static string FillMessage(string message, long[] values, string[] texts)
		{
			if (texts != null)
			{
				return string.Format(message, texts);
			}
			if (values != null)
			{
				return string.Format(message, Array.ConvertAll(values, value => (object)Conversion.AddCommas(value)));
			}
			return message;
		}

		public void ShowLoader(bool showBackground, bool showMessage)
		{
			loader.SetActive(true);
			loaderBackground.SetActive(showBackground);
			loaderMessage.SetActive(showMessage);
		}

		public void HideLoader()
		{
			loader.SetActive(false);
		}

		public void RecordCanvasReady(string canvasName)
		{
			PlatformDebugConsole.Print("Canvas ready " + canvasName);
			_readyCanvases.Add(canvasName);
		}

		public void PlayTouchEffectAtPosition(Vector2 position)
		{
			if (_touchEffect != null)
			{
				_touchEffect.transform.position = position;
				_touchEffect.Play();
			}
		}

		private void BuildPopup()
		{
			GameObject popupObject = AddChild<RectTransform>(transform, "Popup").gameObject;
			popupObject.SetActive(false);
			popup = popupObject.AddComponent<PopupView>();
			popup.title = AddChild<Text>(popupObject.transform, "Title");
			popup.message = AddChild<Text>(popupObject.transform, "Message");
			popup.buttons = new Button[2];
			popup.buttonLabels = new Text[2];
			for (int i = 0; i < popup.buttons.Length; i++)
			{
				popup.buttons[i] = AddChild<Button>(popupObject.transform, "Button" + (i + 1));
				popup.buttonLabels[i] = AddChild<Text>(popup.buttons[i].transform, "Label");
			}
		}

		/// <summary>
		/// The strip is coloured by ColourUI from Resources/UIColours/StripPanel.
		/// </summary>
		private void BuildStrip()
		{
			GameObject strip = AddChild<RectTransform>(transform, "StripPanel").gameObject;
			AddChild<Image>(strip.transform, "Background");
			AutoUpdateTextField ticketCounter = AddChild<AutoUpdateTextField>(strip.transform, "TicketCount");
			GameObject drawMessage = AddChild<Text>(strip.transform, "DrawMessage").gameObject;
			drawMessage.SetActive(false);

			OnlineMarkers online = AddChild<OnlineMarkers>(strip.transform, "Online");
			online.noConnectionAlert1 = AddChild<RectTransform>(online.transform, "NoConnectionAlert1").gameObject;
			online.noConnectionAlert2 = AddChild<RectTransform>(online.transform, "NoConnectionAlert2").gameObject;
			online.ticketLock = AddChild<RectTransform>(online.transform, "TicketLock").gameObject;
			online.noConnectionAlert1.SetActive(false);
			online.noConnectionAlert2.SetActive(false);
			online.ticketLock.SetActive(false);
			online.ticketSize = ticketCounter.textField;

			strip.AddComponent<ColourUI>();
			stripPanel = strip.AddComponent<StripPanel>();
			stripPanel.ticketCounter = ticketCounter;
			stripPanel.drawMessage = drawMessage;
			stripPanel.Online = online;
		}

		private void BuildLoader()
		{
			loader = AddChild<RectTransform>(transform, "Loader").gameObject;
			loaderBackground = AddChild<Image>(loader.transform, "Background").gameObject;
			loaderMessage = AddChild<Text>(loader.transform, "Message").gameObject;
			loader.SetActive(false);
		}

		private static T AddChild<T>(Transform parent, string childName) where T : Component
		{
			GameObject child = new GameObject(childName, typeof(RectTransform));
			child.transform.SetParent(parent, false);
			return child.AddComponent<T>();
		}
	}

	/// <summary>
	/// The one popup: a click on a button closes it, then calls that button's callback with the
	/// popup's type.
	/// </summary>
	public class PopupView : MonoBehaviour
	{
		public POPUP type;
		public Text title;
		public Text message;
		public Button[] buttons;
		public Text[] buttonLabels;

		private Action<string>[] _callbacks;

		public void Open(POPUP popupType, string titleText, string messageText, string[] buttonTexts, Action<string>[] callbacks, TextAnchor alignment)
		{
			type = popupType;
			title.text = titleText;
			message.text = messageText;
			message.alignment = alignment;
			_callbacks = callbacks;
			for (int i = 0; i < buttons.Length; i++)
			{
				int index = i;
				buttons[i].onClick.RemoveAllListeners();
				buttons[i].onClick.AddListener(() => Click(index));
				buttons[i].gameObject.SetActive(i < buttonTexts.Length);
				if (i < buttonTexts.Length)
				{
					buttonLabels[i].text = buttonTexts[i];
				}
			}
			gameObject.SetActive(true);
		}

		private void Click(int index)
		{
			gameObject.SetActive(false);
			if (index < _callbacks.Length && _callbacks[index] != null)
			{
				_callbacks[index](type.ToString());
			}
		}
	}

	/// <summary>
	/// The ticket strip at the top: the ticket counter, the draw message and the offline markers.
	/// </summary>
	public class StripPanel : MonoBehaviour
	{
		public AutoUpdateTextField ticketCounter;
		public GameObject drawMessage;
		public OnlineMarkers Online;

		void Start()
		{
			UpdateTicketOnly(true);
		}

		/// <summary>
		/// Shows the ticket balance kept in PlayerProfile.DrawPoints.
		/// </summary>
		public void UpdateTicketOnly(bool isShow)
		{
			long tickets = Encryption.DecryptLong("<ENCRYPTION_KEY>", "<APP_KEY>", PlayerProfile.DrawPoints);
			ticketCounter.UpdateAverageTicket(tickets, isShow);
		}

		/// <summary>
		/// The single-game build keeps no player level, so the strip has no level bar to fill.
		/// </summary>
		public void UpdateLevelBar()
		{
		}

		public void ShowDrawMessage()
		{
			drawMessage.SetActive(Constants.IS_DRAWING);
		}
	}

	/// <summary>
	/// The strip's offline markers; NetworkListener shows them and sizes the lock by ticketSize.
	/// </summary>
	public class OnlineMarkers : MonoBehaviour
	{
		public GameObject noConnectionAlert1;
		public GameObject noConnectionAlert2;
		public GameObject ticketLock;
		public Text ticketSize;
	}
}
