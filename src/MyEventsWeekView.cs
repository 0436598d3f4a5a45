/*
 * Only holds public references, which Unity serializes for Inspector assignment; it runs no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyEventsWeekView : MonoBehaviour
{
	public GameObject UIGrid;
	public UILabel WeekLabel;
	public GameObject Placeholder;
	/// <summary>
	/// Nothing here keeps this list and DaysOfTheWeekLabel the same length or order.
	/// </summary>
	public List<GameObject> TheseDaysOfTheWeek;
	public List<UILabel> DaysOfTheWeekLabel;
}
