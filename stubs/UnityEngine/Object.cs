// Stand-in for the Unity engine: the scene objects. Object (Unity's null semantics: a destroyed
// object == null), GameObject, Component, Behaviour, MonoBehaviour (coroutines, Invoke), Transform
// and RectTransform. The runtime that drives them (lifecycle messages, frames) is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		private string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroyed at the end of the current frame (at once when called between frames).</summary>
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		/// <summary>
		/// This stub does nothing here, while Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.Objects())
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var go in Engine.Objects())
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (c is T t) list.Add(t);
			return list.ToArray();
		}

		/// <summary>Clones the object's whole GameObject tree; for a component, returns the clone's matching one.</summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool _activeSelf = true;

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			this.components.Add(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			this.components[0].gameObject = this;
			Engine.Register(this);
			foreach (var t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf) return false;
				var p = transform.parent;
				return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, true); }

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		private static void Collect<T>(GameObject go, bool includeInactive, List<T> into)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (var c in go.components) if (c is T t) into.Add(t);
			foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, into);
		}

		/// <summary>Among the active objects, the first one with that name.</summary>
		public static GameObject Find(string name)
		{
			foreach (var go in Engine.Objects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		/// <summary>The name of its GameObject.</summary>
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && !ReferenceEquals(_gameObject, null)) Engine.RefreshBehaviour(mb);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
	}

	/// <summary>Position, scale and parenting; no rotation (nothing here rotates).</summary>
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 lossyScale
		{
			get { return ReferenceEquals(_parent, null) ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}
		public Vector3 position
		{
			get { return ReferenceEquals(_parent, null) ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set
			{
				if (ReferenceEquals(_parent, null)) { localPosition = value; return; }
				// an axis the parent scales to zero keeps its local value
				var s = _parent.lossyScale;
				var d = value - _parent.position;
				var lp = localPosition;
				localPosition = new Vector3(Keep(d.x, s.x, lp.x), Keep(d.y, s.y, lp.y), Keep(d.z, s.z, lp.z));
			}
		}
		private static float Keep(float a, float b, float old) { return b == 0f ? old : a / b; }

		public void Translate(Vector3 translation) { position = position + translation; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			var pos = position;
			var scale = lossyScale;
			if (!ReferenceEquals(_parent, null)) _parent.children.Remove(this);
			_parent = p;
			if (!ReferenceEquals(p, null)) p.children.Add(this);
			if (worldPositionStays)
			{
				// an axis the new parent scales to zero keeps its local value
				var ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
				var pp = ReferenceEquals(p, null) ? Vector3.zero : p.position;
				Vector3 lp = localPosition, ls = localScale;
				localPosition = new Vector3(Keep(pos.x - pp.x, ps.x, lp.x), Keep(pos.y - pp.y, ps.y, lp.y), Keep(pos.z - pp.z, ps.z, lp.z));
				localScale = new Vector3(Keep(scale.x, ps.x, ls.x), Keep(scale.y, ps.y, ls.y), Keep(scale.z, ps.z, ls.z));
			}
			Engine.Refresh(gameObject);
		}

		/// <summary>A child by name (inactive ones too); "a/b" walks down a path.</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
	}

	/// <summary>
	/// A rect with its pivot in the middle and centred anchors: anchoredPosition is the local
	/// position's x and y, offsetMin/offsetMax are the corners (position -/+ half the size).
	/// </summary>
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - sizeDelta * 0.5f; }
			set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = (max + value) * 0.5f; }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + sizeDelta * 0.5f; }
			set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = (min + value) * 0.5f; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var s = sizeDelta;
			if (axis == Axis.Horizontal) s.x = size; else s.y = size;
			sizeDelta = s;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yield it to wait until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		// what it waits for
		internal int waitKind; // 0 next frame, 1 seconds, 2 end of frame, 3 www, 4 coroutine
		internal float waitUntil;
		internal int waitFrame;
		internal object waitFor;
		internal Coroutine() { }
	}
}
