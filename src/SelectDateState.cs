using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The date state to pick the date for the group meditation session event on the Schedule Event screen of the game flow.
/// </summary>
public class SelectDateState : MonoBehaviour, IStateControl
{
	public GameObject SelectTime;

	public GameObject WeekViewOverlay;
	public GameObject WeekView_DayHilight_Weekend;
	public GameObject WeekView_DayHilight_MidWeek;

	public List<GameObject> ConstDaysOfTheWeek;

	public List<UILabel> DaysOftheWeekLabels;

	public DateTime currentDate;

	public UILabel WeekLabel;								//!< The week label in the middle of the week view overlay
	private GameObject thisWeekView;						//!< The current week view object
	private GameObject newHilight;							//!< The object to hilight the event's day in
	private bool Created;									//!< Whether or not the week has already been created.  Use this check to prevent the week view object from being created more than once at the predefined timer delay
	private bool SavedDate;									//!< If the date has already been saved, use this check to prevent multiple saves and multiple state pushes of select time state.
	private DateTime firstDayOfWeek = DateTime.Now;			//!< The first DateTime of the current week.
	private DateTime lastDayOfWeek = DateTime.Now;   		//!< The last DateTime of the week.

	// Initializes the week view overlay on screen.
	/// <summary>
	/// Initializes the state.
	/// </summary>
	public void InitializeWeekView()
	{
		//Instantiate and Set the Week View on Screen
		thisWeekView = Instantiate(WeekViewOverlay) as GameObject;												//Instantiate the WeekViewOverlay object
		thisWeekView.transform.parent = gameObject.transform;													//Parent the new Week View object to the Overlay so that it can be adjusted accordingly in the editor
		thisWeekView.transform.localPosition = new Vector3( 0,0,-50 );											//Make sure that the position of the new object is in line with the overlay.
		thisWeekView.transform.localScale = new Vector3( 0.001f,0.001f,0.001f );                                              //Start scale out really small for scale animation upward.
		
		SelectDateWeekView thisView = thisWeekView.GetComponent<SelectDateWeekView>();												//Access the SelectDateWeekView that holds every object I need for this state.
		//Basically, when I needed public accessible objects, I would parent it to this view so that I could have an easy class access to retrieve any object needed
		WeekLabel = thisView.WeekLabel;																//Get the UILabel component on the text label object for the week.
		// Replaces any lists set in the editor with the instantiated view's own.
		ConstDaysOfTheWeek = thisView.TheseDaysOfTheWeek;
		DaysOftheWeekLabels = thisView.DaysOfTheWeekLabel;
		
		//Start the storyboard animation scale up animation
		UtilitiesManager.Instance.ScaleTo(thisWeekView, true, 0.001f, 1, gameObject, 0.5f);									//Call the UtilitiesManager Instance to scale up the object.
	}
	
	//Controls what happens when the arrow button is pushed to move back one week.
	/// <summary>
	/// Processes the left arrow.  Shows last week.
	/// </summary>
	public void ProcessLeftArrow()
	{
		AdjustWeek(-7);
	}
	
	//Controls what happens when the arrow button is pushed to move up one week.
	/// <summary>
	/// Processes the right arrow.  Shows Next Week
	/// </summary>
	public void ProcessRightArrow()
	{
		AdjustWeek(7);
	}
	
	//Calculates the next week or last week depending on the direction of the push
	/// <summary>
	/// Adjusts the week negative or positive to display last or next week.
	/// </summary>
	/// <param name="WeekAdjustment">The amount of days to adjust by.</param>
	private void AdjustWeek(int WeekAdjustment)
	{
		//Prepare the days of the week for iteration and set all week labels accordingly.
		DateTime currentDate;																//Preset the currentdate so it can be applied to the first day of the week incase the day selected is in the first or last day of the previous or next week.
		// After the first call firstDayOfWeek is a Sunday, so a step of plus or minus seven lands
		// on the neighbouring Sunday and both walks below exit at once. Zero re-anchors on the
		// current moment, time of day included.
		if(WeekAdjustment != 0)																//reset the date if there is no adjustment being done
		{
			currentDate = firstDayOfWeek.AddDays(WeekAdjustment);                         							//If there is an adjustment, apply it to the firstDayOfWeek and start the currentDate object from there.
			firstDayOfWeek = currentDate;													//firstDayOfWeek is referenced again because it now should equal the currentDate and will be used in the next methods.
			lastDayOfWeek = currentDate;													//lastDayOfWeek will also be determined moving forward and the firstDayOfWeek is representative of the adjusted currentDate DateTime object.
		}
		else
		{
			currentDate = DateTime.Now;														//If there are no adjustments, reset and start all data from the DateTime.Now.
			firstDayOfWeek = currentDate;													//Reset beginning date to the current day.
			lastDayOfWeek = currentDate;													//Reset Ending date to the current day.
		}
		int DateAdjustment = 0;																//Figure out the starting day of the week (Sunday)
		// Walks back one day at a time to the Sunday on or before currentDate. The first pass adds
		// zero, so it only re-reads currentDate. From a Wednesday the loop runs four times and
		// ends three days back; a Sunday start skips it. DayOfWeek.ToString gives the fixed
		// English enum names, so "Sun" matches only Sunday.
		while(!firstDayOfWeek.DayOfWeek.ToString().Contains("Sun"))							//Start incrementing the DateTime object by one until it reaches Sunday
		{
			firstDayOfWeek = currentDate.AddDays(DateAdjustment);							//Add the date adjustment of 0 for the first iteration on def
			DateAdjustment--;																//decrement the DateAdjustment so that the findFirstDay will go back one each consecutive loop until it reaches Sunday.
		}
		DateAdjustment = 0;																	//Reset the date adjustment for reuse
		// Same walk forward to the Saturday on or after currentDate; from a Wednesday it ends
		// three days ahead.
		while(!lastDayOfWeek.DayOfWeek.ToString().Contains("Sat"))							//Next determine the last day of the week by first starting at Sunday and adding the days until it reaches Saturday
		{
			lastDayOfWeek = currentDate.AddDays(DateAdjustment);							//Add the date adjustment of 0 for the first iteration on def
			DateAdjustment++;																//Increment the DateAdjustment so that the findLastDay will start incrementing to the last day of the week once it reaches Saturday
		}
		
		DateAdjustment = 1;																	//Because I need a base starting point, the day adjustment will always be +1 on start.
		//Then set each label with the next date
		if(newHilight != null)
		{
			Destroy(newHilight);
		}
		SetDays ();
	}
	
	private void SetDays()
	{
		DateTime thisDate = firstDayOfWeek;
		string thisDayLabel = firstDayOfWeek.DayOfWeek.ToString ();
		int thisDayInt = thisDate.Day;
		string thisDayOfWeek = null;
		// Index i is the day offset from Sunday, so both lists need at least seven entries in
		// Sunday-to-Saturday order.
		for(int i=0;i<7;i++)
		{
			thisDate = firstDayOfWeek.AddDays(i);
			thisDayLabel = thisDate.DayOfWeek.ToString();
			thisDayInt = thisDate.Day;
			thisDayOfWeek = GetLetter (thisDayLabel);
			// Date buttons are named after the full day name, which never matches a command case
			// in OnButtonPressed, so their presses reach the default branch.
			ConstDaysOfTheWeek [i].name = thisDayLabel;
			// For example "wed", then the day number on the next line.
			DaysOftheWeekLabels[i].text = (thisDayOfWeek.ToLower() + "\n" + thisDayInt);
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Year = thisDate.Year;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Month = thisDate.Month;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Day = thisDayInt;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().DayOfWeek = thisDayLabel;																//Make sure we know what day we're dealing with
		}
		                                          
		string month = GetMonth (firstDayOfWeek.Month);	
		// Built from the full month name, day and year of the week's Sunday.
		WeekLabel.text = "Week of " + month + " " + firstDayOfWeek.Day + ", " + firstDayOfWeek.Year;
		
		//Check the date against the current date available to schedule events and remove date times before now and times that are later than a week...
		currentDate = DateTime.Now;
		DateTime currentDateSet = firstDayOfWeek;
		for(int i=0;i<7;i++)
		{
			currentDateSet = firstDayOfWeek.AddDays(i);
			// Each entry keeps the time of day captured when the week was last anchored to now,
			// and that time is never later than the now read above. So today never passes this
			// test and is handled by the same-day branch below, while the day seven days ahead
			// still passes. Together the branches enable today and the next seven days.
			if(currentDateSet > currentDate && currentDateSet <= currentDate.AddDays(7))
			{
				DateButton thisButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
				ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = true;
				thisButton.DayLabel.color = Color.black;
			}
			// Compared part by part because entries carry a time of day. Only today's button gets
			// the highlight, and at most one day in the week can match.
			if (currentDateSet.Day == currentDate.Day && currentDateSet.Month == currentDate.Month && currentDateSet.Year == currentDate.Year)
			{
				//Get the new object hilight color and prep for the development of edit manager...
				SetHilight(currentDateSet.Month, currentDateSet.Day, ConstDaysOfTheWeek[i]);
				DateButton thisButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
				ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = true;
				thisButton.DayLabel.color = Color.black;
			}
			else if(currentDateSet < currentDate || currentDateSet > currentDate.AddDays(7))
			{
				DateButton thisButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
				ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = false;
				thisButton.DayLabel.color = Color.gray;
			}
		}
	}
	
	/// <summary>
	/// Sets the week.
	/// </summary>
	/// <param name="WeekAdjustment">The amount of days to adjust by.</param>
	private void SetWeek(int WeekAdjustment)
	{
		//Prepare the days of the week for iteration and set all week labels accordingly.
		DateTime currentDate;															//Preset the currentdate so it can be applied to the first day of the week incase the day selected is in the first or last day of the previous or next week.
		// Same computation as AdjustWeek; DelayInit calls it with zero to show the week containing
		// today.
		if(WeekAdjustment != 0)															//reset the date if there is no adjustment being done
		{
			currentDate = firstDayOfWeek.AddDays(WeekAdjustment);						//If there is an adjustment, apply it to the firstDayOfWeek and start the currentDate object from there.
			firstDayOfWeek = currentDate;												//firstDayOfWeek is referenced again because it now should equal the currentDate and will be used in the next methods.
			lastDayOfWeek = currentDate;												//lastDayOfWeek will also be determined moving forward and the firstDayOfWeek is representative of the adjusted currentDate DateTime object.
		}
		else
		{
			currentDate = DateTime.Now;													//If there are no adjustments, reset and start all data from the DateTime.Now.
			firstDayOfWeek = currentDate;												//Reset beginning date to the current day.
			lastDayOfWeek = currentDate;												//Reset Ending date to the current day.
		}
		int DateAdjustment = 0;															//Figure out the starting day of the week (Sunday)
		while(!firstDayOfWeek.DayOfWeek.ToString().Contains("Sun"))						//Start incrementing the DateTime object by one until it reaches Sunday
		{
			firstDayOfWeek = currentDate.AddDays(DateAdjustment);						//Add the date adjustment of 0 for the first iteration on def
			DateAdjustment--;															//decrement the DateAdjustment so that the findFirstDay will go back one each consecutive loop until it reaches Sunday.
		}
		DateAdjustment = 0;																//Reset the date adjustment for reuse
		while(!lastDayOfWeek.DayOfWeek.ToString().Contains("Sat"))						//Next determine the last day of the week by first starting at Sunday and adding the days until it reaches Saturday
		{
			lastDayOfWeek = currentDate.AddDays(DateAdjustment);						//Add the date adjustment of 0 for the first iteration on def
			DateAdjustment++;															//Increment the DateAdjustment so that the findLastDay will start incrementing to the last day of the week once it reaches Saturday
		}
		
		DateAdjustment = 1;																//Because I need a base starting point, the day adjustment will always be +1 on start.
		//Then set each label with the next date
		if(newHilight != null)
		{
			Destroy(newHilight);
		}
		SetDays();
	}
	
	//Based on the date passed in, prepare the label text...
	/// <summary>
	/// Gets the 3 letter abbreviation of the day of the week.
	/// </summary>
	/// <param name="newDay">New day.</param>
	private string GetLetter(string newDay)
	{
		switch (newDay) 
		{
		case "Sunday": return "Sun";
		case "Monday": return "Mon";
		case "Tuesday": return "Tue";
		case "Wednesday": return "Wed";
		case "Thursday": return "Thu";
		case "Friday": return "Fri";
		case "Saturday": return "Sat";
		}
		
		// Not reached from SetDays, since DayOfWeek.ToString always returns one of the seven names
		// above.
		return "None";
	}
	
	/// <summary>
	/// Gets the month.
	/// </summary>
	/// <param name="newMonth">New month.</param>
	private string GetMonth(int newMonth)
	{
		switch (newMonth) 
		{
		case 1: return "January";
		case 2: return "February";
		case 3: return "March";
		case 4: return "April";
		case 5: return "May";
		case 6: return "June";
		case 7: return "July";
		case 8: return "August";
		case 9: return "September";
		case 10: return "October";
		case 11: return "November";
		case 12: return "December";
		}
		
		// DateTime.Month is always 1 to 12, so SetDays never reaches this fallback.
		return "January";
	}
	
	private void EditEventNote(GameObject thisButton)
	{
		// Only the first date press after each activation writes the date; Initialize clears the
		// flag.
		if(!SavedDate)
		{
			SavedDate = true;
			int thisYear = thisButton.GetComponent<DateButton>().Year;
			int thisMonth = thisButton.GetComponent<DateButton>().Month;
			int thisDay = thisButton.GetComponent<DateButton>().Day;
			// Built from year, month and day only, so the stored date is at midnight.
			PersistenceManager.Instance.currentParty.Date = new DateTime(thisYear,thisMonth,thisDay);
		}
	}
	
	private void SetHilight(int Month, int Day, GameObject newObject)
	{
		// The year comes from the field set in SetDays; this is called only for today, so it
		// matches.
		DateTime thisDay = new DateTime(currentDate.Year, Month, Day);
		string thisDayOfTheWeek = thisDay.DayOfWeek.ToString ();
		GameObject thisPrefab = WeekView_DayHilight_Weekend;
		Vector3 newLocalPos = Vector3.zero;
		// Size for Monday to Saturday; Sunday overrides both size and offset.
		Vector3 newLocalScale = new Vector3 (18.487f, 3.915f, 0);
		
		if(thisDayOfTheWeek.Contains("Sun"))
		{
			newLocalPos = new Vector3(0.031f, 0.017f,0);
			newLocalScale = new Vector3(18.487f,4.208f,1);
		}
		else if(thisDayOfTheWeek.Contains("Mon"))
		{
			newLocalPos = new Vector3(0.094f, 0.017f,0);
		}
		else if(thisDayOfTheWeek.Contains("Tue"))
		{
			newLocalPos = new Vector3(0.033f, 0.017f,0);
		}
		else if(thisDayOfTheWeek.Contains("Wed"))
		{
			newLocalPos = new Vector3(-0.028f, 0.017f,0);
		}
		else if(thisDayOfTheWeek.Contains("Thu"))
		{
			newLocalPos = new Vector3(0, 0.017f,0);
		}
		else if(thisDayOfTheWeek.Contains("Fri"))
		{
			newLocalPos = new Vector3(-0.154f, 0.017f,0);
		}
		else if(thisDayOfTheWeek.Contains("Sat"))
		{
			newLocalPos = new Vector3(-0.216f, 0.017f,0);
		}
		
		newHilight = Instantiate(thisPrefab) as GameObject;													//Instantiate a copy of passed in object
		newHilight.name = thisDayOfTheWeek;
		// Parented to the day button, so the offsets above are local to it and the highlight moves
		// with it.
		newHilight.transform.parent = newObject.transform;								//Parent the new button to the grid
		newHilight.transform.localPosition = newLocalPos;
		newHilight.transform.Rotate(0,0,90);
		newHilight.transform.localScale = newLocalScale;
		newHilight.GetComponent<UISlicedSprite> ().color = new Color (0, 0, 0, 0.2f);
	}
	
	//!< Call this delegate from any UI Prefab that needs to return messages about what happens when buttons are clicked.
	/// <summary>
	/// Callback from UI Prefab when a button is pressed.
	/// </summary>
	/// <param name="thisButton">This button.</param>
	private void OnButtonPressed(GameObject thisButton)
	{
		switch(thisButton.name)
		{
		case "LeftArrow":
			ProcessLeftArrow();
			break;
		case "RightArrow":
			ProcessRightArrow();
			break;
		case "Exit":
			PersistenceManager.Instance.PopOutOfSeeAndDo ();
			break;
		case "Back":
			AppStateManager.Instance.PopState ();
			break;
		// Next moves on without writing currentParty.Date, which keeps whatever it already held.
		case "Next":
			AppStateManager.Instance.PushState (SelectTime);
			break;
		// Any other name is taken as a date button.
		default:
			EditEventNote(thisButton);
			AppStateManager.Instance.PushState (SelectTime);
			break;
		}
	}
	
	#region IStateControl methods
	/// <summary>
	/// Initialize date state. Works with IStateControl methods.
	/// </summary>
	public void Activate()
	{
		Initialize ();
	}
	
	/// <summary>
	/// Deactivate date state. Works with IStateControl methods.
	/// </summary>
	public void Deactivate()
	{
	}
	
	/// <summary>
	/// Completed state transition. Works with IStateControl methods.
	/// </summary>
	public void CompletedTransition()
	{
	}

	/// <summary>
	/// See and do push.  Works with IStateControl methods.
	/// </summary>
	public void SeeAndDoPush(){
	}
	#endregion 
	
	/// <summary>
	/// For initialization.
	/// </summary>
	private void Initialize()
	{
		SavedDate = false;
		// Waits half a second so the intro animations can finish before the week view appears.
		StartCoroutine (DelayInit (0.5f));
	}
	
	/// <summary>
	/// Use this IEnumerator to delay the initialization of this state so the Intro Animations can complete.
	/// </summary>
	/// <returns>The init.</returns>
	/// <param name="time">Time.</param>
	IEnumerator DelayInit (float time)
	{
		yield return new WaitForSeconds (time);
		// The overlay is built once per component lifetime. Later activations keep the week
		// already shown and only reset SavedDate.
		if (!Created) 
		{
			Created = true;
			// Must run before SetWeek, because it supplies the day lists and week label that
			// SetDays writes to.
			InitializeWeekView ();
			SetWeek (0);
		}
	}
}
