using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The state stack. A state is a GameObject with a component implementing IStateControl; the top one is shown.
/// A state pushed over stays active (Deactivate suspends it); a popped state goes inactive once its transition is over,
/// and the state on top hears OnComplete (as from its tween) and CompletedTransition.
/// </summary>
public class AppStateManager : MonoBehaviour
{
	public static AppStateManager Instance;

	public GameObject MainMenu;					//The root state (MainState)
	public GameObject SeeAndDo;					//The See & Do root state (SDMain)
	public GameObject SeeAndDoBack;				//The See & Do back button, sent on to the top state
	public GameObject thisNote;					//The Note prefab
	public GameObject Target;
	public float TransitionTime = 1.2f;

	public bool Transitioning;
	public bool TransitioningToMantra;
	public bool MantraActive;

	private List<GameObject> States = new List<GameObject> ();
	private int TransitionsUnderWay;

	private void Awake ()
	{
		Instance = this;
	}

	private void Start ()
	{
		PushState (MainMenu);
		MainMenu.SendMessage ("Login");
	}

	private IStateControl Control (GameObject state)
	{
		return state.GetComponent (typeof (IStateControl)) as IStateControl;
	}

	private GameObject Top
	{
		get { return States.Count > 0 ? States[States.Count - 1] : null; }
	}

	public void PushState (GameObject state)
	{
		if (state == Top)
		{
			return;
		}
		if (Top != null)
		{
			Control (Top).Deactivate ();
		}
		States.Add (state);
		state.SetActive (true);
		Control (state).Activate ();
		StartCoroutine (Transition (new List<GameObject> ()));
	}

	public void PopState ()
	{
		if (States.Count > 1)
		{
			PopTo (States[States.Count - 2]);
		}
	}

	public void PopToRoot ()
	{
		PopTo (SeeAndDo != null && States.Contains (SeeAndDo) ? SeeAndDo : MainMenu);
	}

	public void PopTo (GameObject state)
	{
		if (!States.Contains (state) || state == Top)
		{
			return;
		}
		List<GameObject> popped = States.GetRange (States.IndexOf (state) + 1, States.Count - States.IndexOf (state) - 1);
		foreach (GameObject above in popped)
		{
			Control (above).Deactivate ();
			States.Remove (above);
		}
		Control (state).Activate ();
		StartCoroutine (Transition (popped));
	}

	public void InitializeSeeAndDo ()
	{
		PushState (SeeAndDo);
		Control (SeeAndDo).SeeAndDoPush ();
	}

	public void ReturnToMantra ()
	{
		SeeAndDoBack.SetActive (false);
		PersistenceManager.Instance.DeactivateExitButton ();
		PopTo (MainMenu);
	}

	private void OnButtonPressed (GameObject button)
	{
		Top.SendMessage ("OnButtonPressed", button);
	}

	private IEnumerator Transition (List<GameObject> popped)
	{
		GameObject top = Top;
		MantraActive = top.GetComponent<MantraState> () != null;
		Transitioning = true;
		TransitioningToMantra = MantraActive;
		TransitionsUnderWay++;
		yield return new WaitForSeconds (TransitionTime);
		TransitionsUnderWay--;
		foreach (GameObject state in popped)
		{
			if (!States.Contains (state))
			{
				state.SetActive (false);
			}
		}
		if (top == Top && TransitionsUnderWay == 0)
		{
			Transitioning = false;
			TransitioningToMantra = false;
			top.SendMessage ("OnComplete", SendMessageOptions.DontRequireReceiver);
			Control (top).CompletedTransition ();
		}
	}
}
