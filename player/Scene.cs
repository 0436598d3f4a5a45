// The scene that Unity would load, built in code: the roots, their components and public fields as the editor
// would have set them, and the prefabs (under an inactive root, as assets are outside the scene). Each part of
// the app builds its own objects in a Scene.*.cs file.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	/// <summary>Every root object of the scene.</summary>
	public static readonly List<GameObject> Roots = new List<GameObject> ();

	/// <summary>Overlays and shared buttons that `show` lists, when open, after the top state.</summary>
	public static readonly List<GameObject> Overlays = new List<GameObject> ();

	static readonly List<GameObject> active = new List<GameObject> ();
	static GameObject prefabs;
	static UIFont font;

	public static void Build ()
	{
		Roots.Clear ();
		Overlays.Clear ();
		active.Clear ();
		prefabs = new GameObject ("Prefabs");
		prefabs.SetActive (false);
		font = prefabs.AddComponent<UIFont> ();
		BuildMain ();
		BuildText ();
		BuildSeeAndDo ();
		BuildMyEvents ();
		BuildCreate ();
		BuildMantra ();
		BuildLog ();
		BuildOthers ();
		foreach (GameObject root in active) root.SetActive (true);
	}

	static partial void BuildText ();
	static partial void BuildSeeAndDo ();
	static partial void BuildMyEvents ();
	static partial void BuildCreate ();
	static partial void BuildMantra ();
	static partial void BuildLog ();
	static partial void BuildOthers ();

	/// <summary>A root object; those not inactive from the start are activated once the whole scene stands.</summary>
	static GameObject Root (string name, bool startActive = true)
	{
		GameObject go = new GameObject (name);
		go.SetActive (false);
		Roots.Add (go);
		if (startActive) active.Add (go);
		return go;
	}

	static GameObject Child (GameObject parent, string name, bool startActive = true)
	{
		GameObject go = new GameObject (name);
		go.SetActive (startActive);
		go.transform.SetParent (parent.transform, false);
		return go;
	}

	/// <summary>A prefab: an asset that the code instantiates, outside the scene.</summary>
	static GameObject Prefab (string name)
	{
		return Child (prefabs, name);
	}

	static T Add<T> (GameObject go) where T : Component
	{
		return go.AddComponent<T> ();
	}

	static UILabel Label (GameObject parent, string name, string text = "")
	{
		UILabel label = Add<UILabel> (Child (parent, name));
		label.font = font;
		label.text = text;
		return label;
	}

	/// <summary>A button: a collider, and a UIButtonMessage that sends OnButtonPressed (or the function named) to the target.</summary>
	static GameObject Button (GameObject parent, string name, GameObject target, string function = "OnButtonPressed")
	{
		return Button (Child (parent, name), target, function);
	}

	static GameObject Button (GameObject button, GameObject target, string function = "OnButtonPressed")
	{
		Add<BoxCollider> (button);
		UIButtonMessage message = Add<UIButtonMessage> (button);
		message.target = target;
		message.functionName = function;
		return button;
	}

	/// <summary>A text input: a collider, a UIInput and its label.</summary>
	static UIInput TextInput (GameObject parent, string name, string labelName)
	{
		GameObject go = Child (parent, name);
		Add<BoxCollider> (go);
		UIInput input = Add<UIInput> (go);
		input.label = Label (go, labelName);
		return input;
	}

	/// <summary>A state: a root object, inactive until pushed, with its component and the buttons its OnButtonPressed names.</summary>
	static T State<T> (string name, params string[] buttons) where T : Component
	{
		GameObject state = Root (name, false);
		T control = Add<T> (state);
		foreach (string button in buttons) Button (state, button, state);
		return control;
	}

	/// <summary>
	/// Does what Unity's deserialization does for the fields the scene leaves unset: strings empty, lists empty;
	/// and wires a plain child object (with its widget) to each GameObject and widget field still unset.
	/// </summary>
	static void Fill (Component component)
	{
		for (Type type = component.GetType (); type != typeof (MonoBehaviour); type = type.BaseType)
			foreach (FieldInfo field in type.GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (field.GetValue (component) != null) continue;
				Type t = field.FieldType;
				if (t == typeof (string)) field.SetValue (component, string.Empty);
				else if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) field.SetValue (component, Activator.CreateInstance (t));
				else if (t == typeof (GameObject)) field.SetValue (component, Child (component.gameObject, field.Name));
				else if (t == typeof (UILabel)) field.SetValue (component, Label (component.gameObject, field.Name));
				else if (typeof (UIWidget).IsAssignableFrom (t)) field.SetValue (component, Child (component.gameObject, field.Name).AddComponent (t));
			}
	}
}
