/*
 * Holds Inspector references for a week grid, week label, placeholder, day objects and day labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeekViewState : MonoBehaviour {
	
	public GameObject UIGrid;
	public UILabel WeekLabel;
	public GameObject Placeholder;
	public List<GameObject> TheseDaysOfTheWeek;
	public List<UILabel> DaysOfTheWeekLabel;
}
