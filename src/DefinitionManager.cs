/*
 * Builds the built-in definitions at Awake from the JSON array in MantraData, one child GameObject
 * with a Definition per entry, and files each into a list by its difficulty; GetDefinition later
 * searches one of those lists by title or ID.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The mantra and session definitions, one GameObject with a Definition each, by level. The built-in mantras are
/// read at start from their data file (MantraData); their clips are blank placeholders of the clip's length.
/// </summary>
public class DefinitionManager : MonoBehaviour {
	
	public static DefinitionManager Instance;
	
	public TextAsset MantraData;
	public List<GameObject> BeginnerDefs = new List<GameObject>();
	public List<GameObject> IntermediateDefs = new List<GameObject>();
	public List<GameObject> AdvancedDefs = new List<GameObject>();
	public List<GameObject> SessionDefs = new List<GameObject>();
	
	void Awake () {
		Instance = this;
		// Each entry must carry title, id, difficulty, beads, malas, affirmation and clip_length;
		// a missing key throws.
		foreach (object item in JsonReader.Deserialize<System.Array>(MantraData.text)) {
			Dictionary<string, object> mantra = (Dictionary<string, object>)item;
			GameObject defObject = new GameObject(mantra["title"].ToString());
			defObject.transform.parent = transform;
			Definition def = defObject.AddComponent<Definition>();
			def.ID = mantra["id"].ToString();
			def.Title = mantra["title"].ToString();
			def.Difficulty = mantra["difficulty"].ToString();
			// These casts unbox, so beads and malas must deserialize as int, or
			// InvalidCastException follows.
			def.MaxBeads = (int)mantra["beads"];
			def.MaxMalas = (int)mantra["malas"];
			def.Affirmation = mantra["affirmation"].ToString();
			// Samples are seconds times 44100 Hz, mono: a clip_length of 2.5 gives 110250 samples,
			// so Clip.length reads 2.5.
			def.Clip = AudioClip.Create(def.Title, (int)(System.Convert.ToSingle(mantra["clip_length"]) * 44100), 1, 44100, false);
			GetDefs(def.Difficulty).Add(defObject);
		}
	}
	
	private List<GameObject> GetDefs (string difficulty) {
		switch (difficulty) {
		case "Beginner": return BeginnerDefs;
		case "Intermediate": return IntermediateDefs;
		case "Advanced": return AdvancedDefs;
		// Any other difficulty, "Custom" included, lands in SessionDefs.
		default: return SessionDefs;
		}
	}
	
	/// <summary>
	/// Searches only the list of that difficulty, and the first definition whose title or ID
	/// matches wins; null when none does.
	/// </summary>
	public Definition GetDefinition (string titleOrID, string difficulty, bool session) {
		GameObject found = GetDefs(difficulty).Find(def => def.GetComponent<Definition>().Title == titleOrID || def.GetComponent<Definition>().ID == titleOrID);
		return found != null ? found.GetComponent<Definition>() : null;
	}
}
