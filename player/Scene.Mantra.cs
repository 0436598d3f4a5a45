// The scene: mantra practice. The mantra state is a prefab, instantiated for each practice by the mantra list
// (MantraSelectState) and for a joined party's session (APIManager); its completion overlay is a prefab too.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildMantra ()
	{
		GameObject mantra = Prefab ("MantraState");
		mantra.SetActive (false);
		MantraState state = Add<MantraState> (mantra);
		state.thisAudioSource = Add<AudioSource> (mantra);
		state.BackButton = Button (mantra, "Back", mantra);

		//Flame and title swap places; the affirmation shows with the big flame
		state.LerpFlame = Button (mantra, "Flame", mantra);
		Add<GlowScript> (state.LerpFlame).Glow = state.FlameGlow = Child (state.LerpFlame, "FlameGlow");
		state.LerpTitle = Button (mantra, "Title", mantra);
		state.Title = Label (state.LerpTitle, "MantraTitle");
		state.LerpTitleLabel = state.Title.gameObject;
		state.Affirmative = Label (mantra, "Affirmation");
		state.Affirmative.enabled = false;
		state.FlameLocUp = Location (mantra, "FlameLocUp", 0f, 300f);
		state.FlameLocDown = Location (mantra, "FlameLocDown", 0f, 100f);
		state.TitleLocUp = Location (mantra, "TitleLocUp", 420f, 400f);
		state.TitleLocDown = Location (mantra, "TitleLocDown", 0f, 150f);
		state.TitleLocDownSeeNDo = Location (mantra, "TitleLocDownSeeNDo", 0f, 385f);
		state.LerpFlame.transform.position = state.FlameLocUp.transform.position;
		state.LerpTitle.transform.position = state.TitleLocDown.transform.position;

		//Counts and setting
		state.CurrentBeads = Label (mantra, "CurrentBeads");
		state.MaxBeads = Label (mantra, "MaxBeads");
		state.CurrentMala = Label (mantra, "CurrentMala");
		state.MaxMalas = Label (mantra, "MaxMalas");
		state.SettingState = Label (mantra, "SettingState");
		state.MantraPaused = Label (mantra, "MantraPaused", "Paused");
		state.MantraPaused.gameObject.SetActive (false);
		state.CountDownObject = Child (mantra, "CountDown");
		state.CountDownLabel = Label (state.CountDownObject, "CountDownLabel");

		//Controls
		state.ButtonPanel = Child (mantra, "ButtonPanel");
		state.MAButton = Button (state.ButtonPanel, "Gear", mantra);
		state.Resume = Button (state.ButtonPanel, "Resume", mantra);
		state.Pause = Button (state.ButtonPanel, "Pause", mantra);
		state.Stop = Button (state.ButtonPanel, "Stop", mantra);

		//The beads: five come in from the right, the one in front is dragged (or moves by itself) to the left
		state.SwipeParent = Child (mantra, "SwipeParent");
		state.ParentHolder = Child (mantra, "ParentHolder");
		state.SpawnLoc = Location (mantra, "SpawnLoc", 300f, 0f);
		state.RightShiftLocs = new System.Collections.Generic.List<GameObject> ();
		state.LeftShiftLocs = new System.Collections.Generic.List<GameObject> ();
		for (int i = 0; i < 5; i++)
		{
			state.RightShiftLocs.Add (Location (mantra, "RightShiftLoc", 250f - 50f * i, 0f));
			state.LeftShiftLocs.Add (Location (mantra, "LeftShiftLoc", -250f + 50f * i, 0f));
		}
		GameObject bead = Prefab ("Bead");
		Add<BoxCollider> (bead);
		Add<UIButtonColor> (bead);
		Add<BeadBehavior> (bead);
		state.BeadPrefab1 = state.BeadPrefab2 = state.BeadPrefab3 = state.BeadPrefab4 = bead;
		Add<BoxCollider> (state.InitialBeadCollider = Child (mantra, "InitialBeadCollider"));

		//A party session shows the participants on the map
		state.EarthMap = Child (mantra, "EarthMap", false);

		//The completion overlay; Done slides its panel away and closes it
		GameObject complete = Prefab ("MantraComplete");
		MantraCompleteState completeState = Add<MantraCompleteState> (complete);
		GameObject panel = Child (complete, "ResumePanel");
		Add<TweenResumeSelection> (panel);
		Label (panel, "Complete", "Mantra Complete");
		completeState.Title = Label (panel, "CompletedTitle");
		completeState.Summary = Label (panel, "Summary");
		Add<NoButtonBehavior> (Button (panel, "Done", complete)).ResumePanel = panel;
		state.MantraComplete = complete;
		Fill (state);

		//The list of mantras, from the main menu's Mantra button
		MantraSelectState select = State<MantraSelectState> ("MantraSelectState", "Back");
		select.Mantra = mantra;
		select.ThisUIGrid = Child (select.gameObject, "Mantras");
		select.MantraButton = Button (Prefab ("MantraButton"), null);
		Add<UILabel> (select.MantraButton).font = font;
		Main.MantraSelect = select.gameObject;
		Button (MainButtons, "Mantra", Main.gameObject);

		Manager<APIManager> ().Mantra = mantra;
		AudioManager audio = Manager<AudioManager> ();
		audio.audioSource_Party = Add<AudioSource> (audio.gameObject);
	}

	/// <summary>A place things move to.</summary>
	static GameObject Location (GameObject parent, string name, float x, float y)
	{
		return At (Child (parent, name), x, y, 0f);
	}
}
