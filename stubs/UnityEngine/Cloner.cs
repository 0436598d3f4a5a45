// Stand-in for the Unity engine (not the engine): Object.Instantiate. A deep copy of the object, its children
// and their components with their serialized fields (public or [SerializeField]: values, Unity structs, strings,
// object references, lists and arrays of them); references into the copied tree point to the copies, the
// others stay. Awake and OnEnable run on the copy once it is whole, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone (Object original)
		{
			GameObject source = original as GameObject ?? ((Component) original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = Copy (source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList ())
				if (pair.Key is Component c && !(c is Transform)) CopyFields (c, (Component) pair.Value, map);
			if (source.activeSelf) copy.SetActive (true);
			return map[original];
		}

		static GameObject Copy (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (source.name) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
			copy.SetActiveQuietly (false);
			copy.transform.SetParent (parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.localRotation = source.transform.localRotation;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (var c in source.components.Where (c => !(c is Transform)))
			{
				var added = copy.AddComponent (c.GetType ());
				if (c is Behaviour b) ((Behaviour) added).enabled = b.enabled;
				if (c is BoxCollider box)
				{
					((BoxCollider) added).center = box.center;
					((BoxCollider) added).size = box.size;
					((BoxCollider) added).enabled = box.enabled;
				}
				map[c] = added;
			}
			foreach (Transform child in source.transform)
				Copy (child.gameObject, copy.transform, map).SetActiveQuietly (child.gameObject.activeSelf);
			return copy;
		}

		static void CopyFields (Component source, Component copy, Dictionary<Object, Object> map)
		{
			for (Type type = source.GetType (); type.Assembly != typeof (Object).Assembly; type = type.BaseType)
				foreach (var field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (field.IsPublic && !field.IsDefined (typeof (NonSerializedAttribute), false)) || field.IsDefined (typeof (SerializeField), false);
					if (serialized && !field.IsInitOnly && Serializable (field.FieldType)) field.SetValue (copy, Remap (field.GetValue (source), map));
				}
		}

		/// <summary>
		/// Fields of other types, such as the program's own [Serializable] classes and structs, are
		/// not copied and keep what the copy's constructor set; Unity copies those too.
		/// </summary>
		static bool Serializable (Type type)
		{
			if (type.IsArray) return Serializable (type.GetElementType ());
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (List<>)) return Serializable (type.GetGenericArguments ()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof (string) || typeof (Object).IsAssignableFrom (type)
				|| (type.IsValueType && type.Namespace == "UnityEngine");
		}

		static object Remap (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue (o, out Object mapped) ? mapped : o;
			// A null array or list stays null on the copy, where Unity gives the copy an empty
			// one.
			if (value is Array array)
			{
				var copy = Array.CreateInstance (array.GetType ().GetElementType (), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue (Remap (array.GetValue (i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				var copy = (IList) Activator.CreateInstance (value.GetType ());
				foreach (object item in list) copy.Add (Remap (item, map));
				return copy;
			}
			return value;
		}
	}
}
