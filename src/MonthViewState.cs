/*
 * Holds Inspector references for a month label, day-number objects and day objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonthViewState : MonoBehaviour {
	
	public UILabel MonthLabel;
	public List<GameObject> DayNumbers;
	public List<GameObject> Days;
}
