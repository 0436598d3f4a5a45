using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An hour row of a week view: a spawn location and a time label for each day of the week.
/// </summary>
public class FieldManager : MonoBehaviour {
	
	public List<GameObject> SpawnLocs;
	public List<GameObject> DaysOfTheWeek;
	public List<GameObject> ActiveNotes = new List<GameObject>();
	public bool SundayTaken;
	public bool MondayTaken;
	public bool TuesdayTaken;
	public bool WednesdayTaken;
	public bool ThursdayTaken;
	public bool FridayTaken;
	public bool SaturdayTaken;
	
	public GameObject GetSpawnLoc (string dayOfWeek) {
		return SpawnLocs.Find(spawnLoc => spawnLoc.name.Contains(dayOfWeek));
	}
	
	//Shows the hour over the day's spawn location
	public void TurnOnTime (string dayOfWeek, string time, int hour) {
		GameObject day = DaysOfTheWeek.Find(dayTime => dayTime.name.Contains(dayOfWeek));
		day.SetActive(true);
		day.GetComponent<UILabel>().text = time;
	}
}
