/*
 * Shows how many public parties on a chosen day start in each of six four-hour windows, then lets
 * the user pick one. Activate hides the badges, zeroes the counts and asks APIManager for that
 * day's parties, naming this GameObject as the receiver. PartyReady later sorts the reply and
 * fills in the badges. A window button stores its hour range in PersistenceManager and pushes
 * FindAnEvent.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SelectATimeState : MonoBehaviour, IPartyControl, IStateControl {

    public GameObject FindAnEvent;
    public GameObject BadgeOne, BadgeTwo, BadgeThree, BadgeFour, BadgeFive, BadgeSix;
    public UILabel CountOneLabel, CountTwoLabel, CountThreeLabel, CountFourLabel, CountFiveLabel, CountSixLabel;
    /// <summary>
    /// Per-window tallies are reset only in Initialize, so they add up if PartyReady runs more than
    /// once per activation.
    /// </summary>
    public int CountOne, CountTwo, CountThree, CountFour, CountFive, CountSix;
 
    private List<Party> Parties = new List<Party>();
    private List<Party> FilteredParties = new List<Party>();

    private void Initialize() {
        TurnOffBadges();
        CountOne = CountTwo = CountThree = CountFour = CountFive = CountSix = 0;
        PrepareTime();
    }

    private void TurnOffBadges () {
        BadgeOne.SetActive(false);
        BadgeTwo.SetActive(false);
        BadgeThree.SetActive(false);
        BadgeFour.SetActive(false);
        BadgeFive.SetActive(false);
        BadgeSix.SetActive(false);
    }

    /// <summary>
    /// Both bounds are inclusive hours, matching the windows used in SetTimeBadges.
    /// </summary>
    private void SetTime(int Start, int End) {
        PersistenceManager.Instance.TempStartHour = Start;
        PersistenceManager.Instance.TempEndHour = End;
    }

    /// <summary>
    /// Places each party in a window by its start hour. The windows are numbered out of clock
    /// order: One is 0-3, Four 4-7, Two 8-11, Five 12-15, Three 16-19, Six 20-23.
    /// </summary>
    private void SetTimeBadges() {
        for(var x = 0; x < FilteredParties.Count; x++) {
            Party thisParty = FilteredParties[x];
            DateTime localTime = thisParty.StartTime;

            // A DateTime's minute and second never exceed 59, so the hour alone decides the
            // window; for example, a party at 14:30 has hour 14, lands in 12..15 and raises
            // CountFive.
            if(localTime.Hour >= 0 && localTime.Hour <= 3 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeOne.SetActive(true);
                CountOne++;
            } if(localTime.Hour >= 8 && localTime.Hour <= 11 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeTwo.SetActive(true);
                CountTwo++;
            } if(localTime.Hour >= 16 && localTime.Hour <= 19 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeThree.SetActive(true);
                CountThree++;
            } if(localTime.Hour >= 4 && localTime.Hour <= 7 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeFour.SetActive(true);
                CountFour++;
            } if(localTime.Hour >= 12 && localTime.Hour <= 15 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeFive.SetActive(true);
                CountFive++;
            } if(localTime.Hour >= 20 && localTime.Hour <= 23 && localTime.Minute <= 59 && localTime.Second <= 59) {
                BadgeSix.SetActive(true);
                CountSix++;
            }



            // The labels are rewritten on every pass, so they end on the final totals; windows
            // with no party keep any earlier label text.
            CountOneLabel.text = CountOne.ToString();
            CountTwoLabel.text = CountTwo.ToString();
            CountThreeLabel.text = CountThree.ToString();
            CountFourLabel.text = CountFour.ToString();
            CountFiveLabel.text = CountFive.ToString();
            CountSixLabel.text = CountSix.ToString();
        }
    }

    private void PrepareTime() {
        System.DateTime StartTime = PersistenceManager.Instance.TempDateTime;
        // The query spans from TempDateTime up to 23:59:59 of that same day, so parties after
        // midnight are not included.
        var endDate = new System.DateTime(StartTime.Year, StartTime.Month, StartTime.Day, 23, 59, 59);
        int intDifficulty = PersistenceManager.Instance.GetDifficulty(PersistenceManager.Instance.TempDifficulty);
        APIManager.Instance.GetPublicParties(false, true, false, gameObject, StartTime, endDate, intDifficulty.ToString(), false);
    }

    /// <summary>
    /// Callback for the request made in PrepareTime; an empty list changes nothing, so all badges
    /// stay hidden.
    /// </summary>
    public void PartyReady(List<Party> newParties) {
        if(newParties.Count > 0) {
            Parties = newParties;
            // Both fields refer to the same list, so the sort below also reorders Parties and the
            // list passed in.
            FilteredParties = Parties;
            FilteredParties.Sort( (Party a, Party b) => { return a.StartTime.CompareTo(b.StartTime); }  );
            SetTimeBadges();
        }
    }

    public void ErrorRetrievingParty() {

    }

    /// <summary>
    /// Dispatches on the pressed object's name; names other than those listed are ignored.
    /// </summary>
    private void OnButtonPressed(GameObject thisButton) {

        switch (thisButton.name) {

            case "Exit":
                StopAllCoroutines();
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;

            case "Back":
                StopAllCoroutines();
                AppStateManager.Instance.PopState();
                break;

            case "One":
                SetTime(0, 3);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

            case "Two":
                SetTime(8, 11);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

            case "Three":
                SetTime(16, 19);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

            case "Four":
                SetTime(4, 7);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

            case "Five":
                SetTime(12, 15);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

            case "Six":
                SetTime(20, 23);
                AppStateManager.Instance.PushState(FindAnEvent);
                break;

        }
    }

    public void Activate() {
        Initialize();
    }

    public void Deactivate() {

    }

    public void CompletedTransition() {

    }

    public void SeeAndDoPush() {}
}
