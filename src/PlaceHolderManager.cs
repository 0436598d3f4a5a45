using UnityEngine;

/// <summary>
/// Place holder manager.  Basically useful when a text label is need in a view and its scripted
/// </summary>
public class PlaceHolderManager : MonoBehaviour 
{
	public UILabel Label;															//The text label needing access
}
