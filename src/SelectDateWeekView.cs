using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Select date week view.  Use this script to easily store objects in the SelectDate state that need to be public accessible.
/// Basically, when I needed public accessible objects, I would parent it to this view so that I could have an easy class access to retrieve any object needed
/// </summary>
public class SelectDateWeekView : MonoBehaviour 
{
	public UILabel WeekLabel;
	public List<GameObject> TheseDaysOfTheWeek;
	public List<UILabel> DaysOfTheWeekLabel;
}
