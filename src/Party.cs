/*
 * Builds party records from dictionaries of string fields: Party parses its fields, wraps the
 * product name in a Product and starts an empty Rsvps list, while Rsvp parses a single reservation
 * row.
 */
using System;
using System.Collections.Generic;

public class Party
{

	public Party ()
	{
	}
	
	/// <summary>
	/// Every key is required: a missing one throws KeyNotFoundException, and a non-numeric value
	/// for an int field throws FormatException.
	/// </summary>
	public Party (Dictionary<string, string> partyDef)
	{
		Id = int.Parse (partyDef["id"]);
		Name = partyDef["name"];
		Description = partyDef["description"];
		Difficulty = int.Parse (partyDef["difficulty"]);
		Duration = int.Parse (partyDef["duration"]);
		// The parsed time is labelled UTC and then converted to the machine's local time.
		StartTime = DateTime.SpecifyKind (DateTime.Parse (partyDef["start_time"]), DateTimeKind.Utc).ToLocalTime ();
		Capacity = int.Parse (partyDef["capacity"]);
		// bool.Parse accepts only true or false text, in any case, so a value of 1 would throw
		// here, unlike the Rsvp flags.
		Public = bool.Parse (partyDef["public"]);
		Agenda = partyDef["agenda"];
		Product = new Product (partyDef["product"]);
		CreatedBy = int.Parse (partyDef["created_by_user_id"]);
		NumberParticipants = int.Parse (partyDef["number_participants"]);
		// This sets capacity only: the list starts with zero Rsvps, and a negative participant
		// count would throw.
		Rsvps = new List<Rsvp> (NumberParticipants);
	}

	public int Id { get; set; }
	
	public string Name { get; set; }
	
	public string Description { get; set; }
	
	public int Difficulty { get; set; }
	
	public int Duration { get; set; }
	
	public DateTime StartTime { get; set; }
	
	public int Capacity { get; set; }
	
	public bool Public { get; set; }
	
	public string Agenda { get; set; }
	
	public Product Product { get; set; }
	
	public int CreatedBy { get; set; }
	
	public int NumberParticipants { get; set; }
	
	public List<Rsvp> Rsvps { get; set; }
}
public class Product
{
	public Product ()
	{		
	}
	
	public Product (string name)
	{
		this.name = name;
	}
	
	public string name { get; set; }
}
public class Rsvp
{
	public Rsvp ()
	{		
	}
	
	public Rsvp (Dictionary<string, string> rsvpDef)
	{
		this.id = int.Parse (rsvpDef["id"]);
		this.userId = int.Parse (rsvpDef["user_id"]);
		this.partyId = int.Parse (rsvpDef["party_id"]);
		this.sessionServer = rsvpDef["session_server"];
		this.accepted = int.Parse (rsvpDef["accepted"]);
		// Only the exact string 1 counts as true; any other value, such as 0 or true, gives false.
		this.arrived = rsvpDef["arrived"].Equals ("1");
		this.host = rsvpDef["host"].Equals ("1");
		this.firstName = rsvpDef["first_name"];
		this.lastName = rsvpDef["last_name"];
		this.email = rsvpDef["email"];
	}
	
	public int id { get; set; }
	
	public int userId { get; set; }
	
	public int partyId { get; set; }
	
	public string sessionServer { get; set; }
	
	public int accepted { get; set; }
	
	public bool arrived { get; set; }
	
	public bool host { get; set; }
	
	public string firstName { get; set; }
	
	public string lastName { get; set; }
	
	public string email { get; set; }
}
