// Stand-in for the Unity engine (not the engine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// with only what Mantra calls. Lifecycle, messages and the frame loop live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class SerializeField : Attribute { }

	public class HideInInspector : Attribute { }

	public class AddComponentMenu : Attribute { public AddComponentMenu (string menuName) { } }

	/// <summary>
	/// The type is ignored, and AddComponent does not read this attribute, so adding a component
	/// does not also add the required one, unlike Unity, which adds it.
	/// </summary>
	public class RequireComponent : Attribute { public RequireComponent (Type type) { } }

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// Only the name is returned here, while Unity also appends the type in parentheses.
		/// </summary>
		public override string ToString () { return name; }

		static bool IsNull (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b)
		{
			if (IsNull (a) || IsNull (b)) return IsNull (a) && IsNull (b);
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static implicit operator bool (Object o) { return !IsNull (o); }

		public override bool Equals (object other) { return other is Object o ? this == o : other == null && IsNull (this); }

		public override int GetHashCode () { return base.GetHashCode (); }

		public static Object Instantiate (Object original) { return Cloner.Clone (original); }

		public static void Destroy (Object obj) { Engine.DestroyLater (obj); }

		public static void DestroyImmediate (Object obj) { Engine.DestroyNow (obj); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		bool self = true;

		public GameObject (string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			this.components.Add (transform);
			Engine.objects.Add (this);
			foreach (Type type in components) AddComponent (type);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get; private set; }

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public Collider collider { get { return GetComponent<Collider> (); } }

		public bool activeSelf { get { return self; } }

		public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) Engine.Activation (this, !was);
		}

		internal void SetActiveQuietly (bool value) { self = value; }

		public T AddComponent<T> () where T : Component { return (T) AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			var c = (Component) Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			Engine.Added (c);
			return c;
		}

		public Component GetComponent (Type type) { return components.FirstOrDefault (c => type.IsInstanceOfType (c)); }

		public T GetComponent<T> () { return (T) (object) GetComponent (typeof (T)); }

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> (false).FirstOrDefault (); }

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			var found = new List<T> ();
			Collect (transform, found, includeInactive);
			return found.ToArray ();
		}

		static void Collect<T> (Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange (t.gameObject.components.OfType<T> ());
			foreach (Transform child in t.children.ToArray ()) Collect (child, found, includeInactive);
		}

		public void SendMessage (string methodName) { Engine.Send (this, methodName, null, false, SendMessageOptions.RequireReceiver); }

		public void SendMessage (string methodName, SendMessageOptions options) { Engine.Send (this, methodName, null, false, options); }

		public void SendMessage (string methodName, object value) { Engine.Send (this, methodName, value, true, SendMessageOptions.RequireReceiver); }

		public void SendMessage (string methodName, object value, SendMessageOptions options) { Engine.Send (this, methodName, value, true, options); }

		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (var go in Engine.Subtree (this).Where (g => g.activeInHierarchy).ToList ())
				any |= Engine.Send (go, methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError ("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find (string name)
		{
			string[] path = name.Trim ('/').Split ('/');
			foreach (var go in Engine.objects.ToArray ())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--) t = t.parent;
				if (i < 0 && (!name.StartsWith ("/") || t.parent == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Collider collider { get { return gameObject.collider; } }

		public Component GetComponent (Type type) { return gameObject.GetComponent (type); }

		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }

		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return gameObject.GetComponentsInChildren<T> (includeInactive); }

		public void SendMessage (string methodName) { gameObject.SendMessage (methodName); }

		public void SendMessage (string methodName, object value) { gameObject.SendMessage (methodName, value); }

		public void SendMessage (string methodName, object value, SendMessageOptions options) { gameObject.SendMessage (methodName, value, options); }

		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage (methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				Engine.EnabledChanged (this);
			}
		}
	}

	public sealed class Coroutine
	{
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;
		internal readonly List<Engine.Routine> routines = new List<Engine.Routine> ();

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.Start (this, routine, null); }

		public Coroutine StartCoroutine (string methodName, object value = null)
		{
			var method = Engine.FindMethod (GetType (), methodName, value != null);
			object[] args = method.GetParameters ().Length == 1 ? new[] { value } : null;
			return Engine.Start (this, (IEnumerator) method.Invoke (this, args), methodName);
		}

		public void StopCoroutine (string methodName) { routines.RemoveAll (r => r.name == methodName && r.Finish ()); }

		public void StopAllCoroutines () { routines.RemoveAll (r => r.Finish ()); }
	}
}
