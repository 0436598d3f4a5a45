// Stand-in for the Unity engine (not the engine): the frame loop, the lifecycle messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy), SendMessage by reflection, coroutines, Destroy and
// Instantiate. The player calls Engine.Step once a frame; tests may call it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<Object> doomed = new List<Object> ();
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Runs one frame: Start where due, Update, the coroutines, LateUpdate, then the pending Destroys.</summary>
		public static void Step (float deltaTime)
		{
			// deltaTime is used as given, with no cap; Unity limits Time.deltaTime to
			// Time.maximumDeltaTime.
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			foreach (var b in Running ())
				if (!b.started && Running (b))
				{
					b.started = true;
					Call (b, "Start");
				}
			foreach (var b in Running ()) if (b.started && Running (b)) Call (b, "Update");
			foreach (var b in Running ())
				foreach (var r in b.routines.ToArray ())
					if (b.live && b.routines.Contains (r) && r.frame < Time.frameCount && r.Advance ()) b.routines.Remove (r);
			foreach (var b in Running ()) if (b.started && Running (b)) Call (b, "LateUpdate");
			foreach (var o in doomed.ToArray ()) DestroyNow (o);
			doomed.Clear ();
			Input.EndFrame ();
		}

		/// <summary>Empties the scene and restarts the clock (for tests).</summary>
		public static void Reset ()
		{
			foreach (var go in objects.ToArray ()) if (go.transform.parent == null) DestroyNow (go);
			objects.Clear ();
			doomed.Clear ();
			Time.time = 0f;
			Time.frameCount = 0;
		}

		static List<MonoBehaviour> Running ()
		{
			return objects.SelectMany (g => g.components).OfType<MonoBehaviour> ().Where (b => b.awoken && b.live).ToList ();
		}

		static bool Running (MonoBehaviour b) { return b.live && b.enabled && b.gameObject.activeInHierarchy; }

		internal static IEnumerable<GameObject> Subtree (GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform)
				foreach (var go in Subtree (child.gameObject)) yield return go;
		}

		internal static void Added (Component c)
		{
			if (c is MonoBehaviour b && c.gameObject.activeInHierarchy) Wake (b);
		}

		static void Wake (MonoBehaviour b)
		{
			b.live = true;
			if (!b.awoken)
			{
				b.awoken = true;
				Call (b, "Awake");
			}
			if (b.enabled && b.live) Call (b, "OnEnable");
		}

		internal static void Activation (GameObject root, bool active)
		{
			foreach (var go in Subtree (root).ToList ())
			{
				if (go.activeInHierarchy != active) continue;
				foreach (var b in go.components.OfType<MonoBehaviour> ().ToList ())
				{
					if (active) Wake (b);
					else if (b.live)
					{
						b.live = false;
						b.StopAllCoroutines ();
						if (b.enabled) Call (b, "OnDisable");
					}
				}
			}
		}

		internal static void EnabledChanged (Behaviour behaviour)
		{
			if (behaviour is MonoBehaviour b && b.live) Call (b, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void DestroyLater (Object obj)
		{
			if (!ReferenceEquals (obj, null) && !doomed.Contains (obj)) doomed.Add (obj);
		}

		internal static void DestroyNow (Object obj)
		{
			if (ReferenceEquals (obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.children.ToArray ()) DestroyNow (t.gameObject);
				foreach (var c in go.components.ToArray ()) if (!(c is Transform)) DestroyNow (c);
				go.transform.parent?.children.Remove (go.transform);
				go.transform.destroyed = true;
				objects.Remove (go);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b && b.awoken)
				{
					if (b.live && b.enabled) Call (b, "OnDisable");
					b.live = false;
					b.StopAllCoroutines ();
					Call (b, "OnDestroy");
				}
				c.gameObject.components.Remove (c);
			}
			obj.destroyed = true;
		}

		internal static MethodInfo FindMethod (Type type, string name, bool withArgument)
		{
			for (; type != null && type != typeof (MonoBehaviour); type = type.BaseType)
			{
				var methods = type.GetMethods (Instance | BindingFlags.DeclaredOnly).Where (m => m.Name == name).ToList ();
				var method = methods.FirstOrDefault (m => m.GetParameters ().Length == (withArgument ? 1 : 0))
					?? methods.FirstOrDefault (m => m.GetParameters ().Length <= 1);
				if (method != null) return method;
			}
			return null;
		}

		static void Call (MonoBehaviour b, string name)
		{
			var method = FindMethod (b.GetType (), name, false);
			if (method != null && method.GetParameters ().Length == 0) Invoke (b, method, null);
		}

		static void Invoke (MonoBehaviour b, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke (b, args);
				if (result is IEnumerator routine) b.StartCoroutine (routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException (e.InnerException);
			}
		}

		internal static bool Send (GameObject go, string name, object value, bool withArgument, SendMessageOptions options)
		{
			bool received = false;
			if (go != null && go.activeInHierarchy)
				foreach (var b in go.components.OfType<MonoBehaviour> ().ToList ())
				{
					var method = FindMethod (b.GetType (), name, withArgument);
					if (method == null) continue;
					var parameters = method.GetParameters ();
					if (parameters.Length == 1 && !(withArgument ? Fits (parameters[0].ParameterType, value) : !parameters[0].ParameterType.IsValueType)) continue;
					received = true;
					Invoke (b, method, parameters.Length == 1 ? new[] { value } : null);
				}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError ("SendMessage " + name + " has no receiver!");
			return received;
		}

		static bool Fits (Type type, object value) { return value == null ? !type.IsValueType : type.IsInstanceOfType (value); }

		internal static Coroutine Start (MonoBehaviour owner, IEnumerator body, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var routine = new Routine { name = name, frame = Time.frameCount };
			routine.stack.Push (body);
			if (!routine.Advance ()) owner.routines.Add (routine);
			return routine.handle;
		}

		internal sealed class Routine
		{
			internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
			internal readonly Coroutine handle = new Coroutine ();
			internal string name;
			internal int frame;
			object waitingFor;
			float until;

			/// <summary>Runs the routine up to its next wait; true once it has ended.</summary>
			internal bool Advance ()
			{
				if (waitingFor is WaitForSeconds && Time.time < until) return false;
				if (waitingFor is WWW www && !www.isDone) return false;
				if (waitingFor is Coroutine c && !c.done) return false;
				frame = Time.frameCount;
				waitingFor = null;
				while (stack.Count > 0)
				{
					bool more;
					try
					{
						more = stack.Peek ().MoveNext ();
					}
					catch (Exception e)
					{
						Debug.LogException (e);
						return Finish ();
					}
					if (stack.Count == 0) return true;	// it stopped itself (StopCoroutine by its name)
					if (!more)
					{
						stack.Pop ();
						continue;
					}
					object current = stack.Peek ().Current;
					if (current is IEnumerator nested)
					{
						stack.Push (nested);
						continue;
					}
					waitingFor = current;
					if (current is WaitForSeconds wait) until = Time.time + wait.seconds;
					return false;
				}
				return Finish ();
			}

			internal bool Finish ()
			{
				stack.Clear ();
				handle.done = true;
				return true;
			}
		}
	}
}
