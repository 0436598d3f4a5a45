using System;
using UnityEngine;

/// <summary>
/// A party or a logged practice as a list row, icon or featured item: a NoteButton with the sort labels.
/// </summary>
public class Note : NoteButton {
	
	public int numAttending;
	public DateTime Date;
	public bool MantraNote;
	public UILabel PartyTitle;
	public UILabel SortTime;
	public UILabel SortDuration;
	public UILabel SortNumOfPeople;
}
