using UnityEngine;

/// <summary>
/// A day of a week view, with its date and its party and participant counts.
/// </summary>
public class DateButton : MonoBehaviour {
	
	public int Day;
	public int Month;
	public int Year;
	public string DayOfWeek;
	public UILabel DayLabel;
	public UILabel NumOfSessions;
	public UILabel NumOfPart;
	public UILabel Sessions;
	public UILabel Participants;
}
