/*
 * Only holds scene references: a week label, day objects and labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectADayWeekView : MonoBehaviour {

    public UILabel WeekLabel;
    public List<GameObject> TheseDaysOfTheWeek;
    public List<UILabel> DaysOfTheWeekLabel;
}
