// The scene: the text controls. The text menu (a popup list with UITextMenu, its drop-down list opening beside it)
// and the text cursor sprite that the extended inputs and labels use, and the login form's inputs made extended.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildText ()
	{
		GameObject menus = Root ("TextMenu");
		GameObject menu = Child (menus, "Menu");
		Add<UIPopupList> (menu);
		Add<UITextMenu> (menu);
		Overlays.Add (menus);

		UISprite cursor = Add<UISprite> (Root ("TextCursor"));
		cursor.atlas = Add<UIAtlas> (Prefab ("CursorAtlas"));
		Add<UITextCursor> (cursor.gameObject);

		Data form = Manager<LoginManager> ().LoginForm.GetComponent<Data> ();
		ExtendInput (form.Input1.GetComponent<UIInput> ());
		ExtendInput (form.Input2.GetComponent<UIInput> ());
	}

	/// <summary>
	/// Makes a TextInput an extended input (caret, selection, copy, cut, paste, the text menu): its box is width by
	/// height (in its label's units; a line is 1 high, a glyph 0.5 wide) with the label at the top left, multi-line
	/// when more than a line high.
	/// </summary>
	public static UIInputExtended ExtendInput (UIInput input, float width = 40f, float height = 1f)
	{
		input.GetComponent<BoxCollider> ().size = new Vector3 (width, height, 1f);
		input.label.transform.localPosition = new Vector3 (-width / 2f, height / 2f, 0f);
		input.label.multiLine = height > 1f;
		UIInputExtended extended = Add<UIInputExtended> (input.gameObject);
		extended.selectionShader = Shader.Find ("Particles/Multiply");
		return extended;
	}

	/// <summary>Makes a label selectable (caret, selection, copy, the text menu); it gets a collider.</summary>
	public static UILabelExtended ExtendLabel (UILabel label)
	{
		return Add<UILabelExtended> (label.gameObject);
	}
}
