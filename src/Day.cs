/*
 * Stores a day number and a day-of-week name, set in the Inspector.
 */
using UnityEngine;

public class Day : MonoBehaviour {
	
	public int thisDay;
	public string DayOfWeek;
	
}
