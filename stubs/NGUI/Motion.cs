// Replacement for NGUI's panels and tweens and for iTween (not those libraries), written from Mantra's calls:
// UIPanel, UIDraggablePanel, UICenterOnChild, UICenterOnClick, SpringPanel, UITweener, TweenColor, NGUITools, iTween. Values move
// over their time frame by frame, and iTween sends its oncomplete message at the end.
using System.Collections;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour
{
	public void ResetPosition () { transform.localPosition = Vector3.zero; }

	public void Scroll (float delta) { transform.localPosition += new Vector3 (0f, delta, 0f); }
}

/// <summary>
/// This class is empty, so nothing recentres; NGUI's version centres its draggable panel on the
/// nearest child once a drag ends.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
}

// A click on a child of a vertical draggable panel scrolls the panel so that the child sits at the panel's centre:
// the place of the panel at rest (where ResetPosition puts it).
public class UICenterOnClick : MonoBehaviour
{
	void OnClick ()
	{
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel> (gameObject);
		if (panel != null) panel.Scroll (panel.transform.parent.position.y - transform.position.y);
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update ()
	{
		transform.localPosition = Vector3.Lerp (transform.localPosition, target, strength * Time.deltaTime);
		if (Vector3.Distance (transform.localPosition, target) < 0.01f)
		{
			transform.localPosition = target;
			enabled = false;
		}
	}

	public static SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel> () ?? go.AddComponent<SpringPanel> ();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

public class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public enum Style { Once, Loop, PingPong }

	/// <summary>
	/// method is never read, so all tweens run linearly; NGUI's UITweener eases the factor by it.
	/// </summary>
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	float mFactor;

	void Update ()
	{
		mFactor += Time.deltaTime / Mathf.Max (duration, 1e-5f);
		if (mFactor >= 1f && style == Style.Once)
		{
			OnUpdate (1f);
			enabled = false;
			return;
		}
		float f = style == Style.PingPong ? 1f - Mathf.Abs (mFactor % 2f - 1f) : mFactor % 1f;
		OnUpdate (f);
	}

	protected virtual void OnUpdate (float factor) { }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void OnUpdate (float factor)
	{
		UIWidget widget = GetComponent<UIWidget> ();
		if (widget != null) widget.color = new Color (from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}

	public static TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor tween = go.GetComponent<TweenColor> () ?? go.AddComponent<TweenColor> ();
		UIWidget widget = go.GetComponent<UIWidget> ();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		tween.duration = duration;
		tween.enabled = true;
		return tween;
	}
}

public static class NGUITools
{
	public static void SetActive (GameObject go, bool state)
	{
		if (go != null) go.SetActive (state);
	}

	/// <summary>
	/// The layer is ignored and UICamera.mainCamera is returned; NGUITools picks a camera whose
	/// culling mask includes the layer.
	/// </summary>
	public static Camera FindCameraForLayer (int layer) { return UICamera.mainCamera; }

	public static T FindInParents<T> (GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T> ();
			if (found != null) return found;
		}
		return null;
	}

	public static T AddWidget<T> (GameObject go) where T : UIWidget
	{
		GameObject child = new GameObject (typeof (T).Name);
		child.layer = go.layer;
		child.transform.SetParent (go.transform, false);
		return child.AddComponent<T> ();
	}

	public static BoxCollider AddWidgetCollider (GameObject go)
	{
		return go.GetComponent<BoxCollider> () ?? go.AddComponent<BoxCollider> ();
	}

	public static void Destroy (Object obj) { Object.Destroy (obj); }
}

public class iTween : MonoBehaviour
{
	Hashtable args;
	string kind;
	Vector3 from, to;
	float time, elapsed;

	public static Hashtable Hash (params object[] args)
	{
		var table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch (target, "move", args, false); }

	public static void MoveBy (GameObject target, Hashtable args) { Launch (target, "move", args, true); }

	public static void ScaleTo (GameObject target, Hashtable args) { Launch (target, "scale", args, false); }

	static void Launch (GameObject target, string kind, Hashtable args, bool by)
	{
		// Each call adds another iTween and stops none already running on the object; real iTween
		// removes an older tween of the same kind.
		iTween tween = target.AddComponent<iTween> ();
		tween.args = args;
		tween.kind = kind;
		bool local = args.ContainsKey ("islocal") && (bool) args["islocal"];
		tween.from = kind == "scale" ? target.transform.localScale : local ? target.transform.localPosition : target.transform.position;
		Vector3 to = args.ContainsKey (kind == "scale" ? "scale" : "position") ? (Vector3) args[kind == "scale" ? "scale" : "position"] : by ? Vector3.zero : tween.from;
		if (args.ContainsKey ("x")) to.x = System.Convert.ToSingle (args["x"]);
		if (args.ContainsKey ("y")) to.y = System.Convert.ToSingle (args["y"]);
		if (args.ContainsKey ("z")) to.z = System.Convert.ToSingle (args["z"]);
		tween.to = by ? tween.from + to : to;
		tween.time = args.ContainsKey ("time") ? System.Convert.ToSingle (args["time"]) : 1f;
	}

	void Update ()
	{
		elapsed += Time.deltaTime;
		float f = Mathf.Clamp01 (elapsed / Mathf.Max (time, 1e-5f));
		// Progress is linear here; real iTween eases by default (easeOutExpo) unless an easetype
		// is given.
		Vector3 value = Vector3.Lerp (from, to, f);
		bool local = args.ContainsKey ("islocal") && (bool) args["islocal"];
		if (kind == "scale") transform.localScale = value;
		else if (local) transform.localPosition = value;
		else transform.position = value;
		if (f < 1f) return;
		Destroy (this);
		if (!args.ContainsKey ("oncomplete")) return;
		GameObject target = args.ContainsKey ("oncompletetarget") ? (GameObject) args["oncompletetarget"] : gameObject;
		target.SendMessage ((string) args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}
}
