// Stand-in for the Unity engine's UI and services modules: UnityEngine.Events (UnityEvent),
// UnityEngine.UI (Image, Text, Button: they hold their values, nothing is drawn; CanvasScaler
// sizes its canvas from the screen), UnityEngine.EventSystems.StandaloneInputModule,
// UnityEngine.U2D.SpriteAtlas (a blank Sprite per name) and UnityEngine.Analytics (CustomEvent
// logs the event and keeps it in Analytics.Events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (var l in listeners.ToList()) l(); }
		/// <summary>A new event of the same kind with the same listeners (what a cloned object gets).</summary>
		internal UnityEvent Copy()
		{
			var e = (UnityEvent)Activator.CreateInstance(GetType());
			e.listeners.AddRange(listeners);
			return e;
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		/// <summary>Blank sprites have no size, so this leaves the rect as it is.</summary>
		public void SetNativeSize() { }
	}

	public class Text : Behaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.black;
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	/// <summary>
	/// Scale with screen size: each frame its canvas is sized to the screen divided by the scale
	/// factor 2^lerp(log2(screen width / reference width), log2(screen height / reference
	/// height), matchWidthOrHeight).
	/// </summary>
	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }

		private void Update()
		{
			var canvas = transform as RectTransform;
			if (canvas == null) return;
			double log = Math.Log2(Screen.width / referenceResolution.x) * (1 - matchWidthOrHeight) + Math.Log2(Screen.height / referenceResolution.y) * matchWidthOrHeight;
			float scale = (float)Math.Pow(2, log);
			canvas.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : Behaviour { }
}

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		/// <summary>A blank Sprite with that name.</summary>
		public Sprite GetSprite(string name) { return new Sprite { name = name }; }
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>Every custom event sent, in order (cleared by Host.Reset).</summary>
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Events.Add((customEventName, eventData));
			Debug.Log("Analytics.CustomEvent " + customEventName + " {" +
				string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + ": " + p.Value)) + "}");
		}
	}
}
