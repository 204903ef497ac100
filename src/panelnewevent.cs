/*
 * Drives the form for creating or editing one dated event of the current project, which has a
 * description and a single photo. Setup must run first: an _currentEventID of 0 gives a blank form
 * dated today, and any other value loads that event from the local database. Add uploads the photo
 * and starts the database add or edit coroutine, and Delete starts the delete coroutine. The date
 * picker keeps _date as a yyyyMMdd integer, the same encoding that Setup reads back through
 * getDateFromInt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class panelnewevent : panel
{
		public Text _dateTXT;
		public int _date;
		public photomanager _photomanager;
		public InputField _nameIF;
		public Text _addBTNTXT;
		public GameObject _deletBTN;
		/// <summary>
		/// 0 marks a new event in Setup and Add; any other value is used as the id of an existing
		/// event.
		/// </summary>
		public int _currentEventID = -1;
		public bool _removePhotos = false;
		public GameObject _filler;
		
		public Button _addBTN;
		public Button _delBTN;

	public void Setup()
	{
		_removePhotos = true;

		//NEW
		if (_currentEventID == 0)
		{
			_headingSTR = "NEW EVENT";
			_dateTXT.text = System.DateTime.Now.ToLongDateString();
			_date = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
			_photomanager.ClearImage();
			_nameIF.text = string.Empty;
			
			_addBTNTXT.text = "ADD";
			_deletBTN.SetActive(false);
			_filler.SetActive(true);
		}
		else
		{
			// After GetLocalEvent is called with the id, the event is read from the first entry of
			// rrm_events.
			rrm_LocalDatabase.instance.GetLocalEvent(_currentEventID);

			_headingSTR = "EDIT EVENT";
			_date = rrm_LocalDatabase.instance.rrm_events[0].date;
			_dateTXT.text = rr_manager.instance.getDateFromInt(_date).ToLongDateString();

			// _origimageSTR keeps the stored name, so UploadImage receives both the current and
			// the original image name.
			_photomanager._imageSTR = rrm_LocalDatabase.instance.rrm_events[0].image;
			_photomanager._origimageSTR = _photomanager._imageSTR;
			_nameIF.text = rrm_LocalDatabase.instance.rrm_events[0].description;
			
			_photomanager.CheckImage(_photomanager._imageSTR);

			_addBTNTXT.text = "UPDATE";
			_deletBTN.SetActive(true);
			_filler.SetActive(false);
		}
		setPosition(true,true,false);

	}

	public void Back()
	{
		// Reset to new-event mode before going back, so the next Setup call opens a blank form
		// unless the id is set again.
		_currentEventID = 0;
		rr_manager.instance.Back();
	}
		
	public void OnDate(UnityEngine.Object button) {

		if (_date == 0 )
		{
			OnDateFirst(button);
		}
		else
		{
			OnDatePredefined(button, int.Parse(_date.ToString().Substring(0,4)), int.Parse(_date.ToString().Substring(4,2)), int.Parse(_date.ToString().Substring(6,2)));
		}
	}
	

	/// <summary>
	/// Requires a non-empty description; the photo is uploaded with an empty sketch name.
	/// </summary>
	public void Add()
	{
		if(!string.IsNullOrEmpty(_nameIF.text))
		{
			_removePhotos = false;

			rr_manager.instance.UploadImage(_photomanager._imageSTR, _photomanager._origimageSTR, _photomanager.tempimage, string.Empty);

			if (_currentEventID == 0)
			{
				rr_manager.instance.DebugLog("Adding event");

				StartCoroutine (rrm_Database.instance.AddEvent(rr_manager.instance._currentProjectID, _nameIF.text, _date, _photomanager._imageSTR, _addBTN, true, 0, -1));
			}
			else
			{
				rr_manager.instance.DebugLog("Editing event");
				StartCoroutine (rrm_Database.instance.EditEvent(rr_manager.instance._currentProjectID, _currentEventID ,_nameIF.text, _date, _photomanager._imageSTR, _addBTN, true));
			}
		}
		else
		{
			rr_manager.instance.ShowPopup("Event Error","Please enter a description for this event.");
		}
	}

	public void Delete()
	{
		rr_manager.instance.DebugLog("DELETETING EVENT "+_currentEventID);
		StartCoroutine (rrm_Database.instance.DeleteEvent(rr_manager.instance._currentProjectID, _currentEventID, _photomanager._imageSTR, _delBTN, true));
	}

	public void OnDateFirst(UnityEngine.Object button) {
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), (val) => {
			_dateTXT.text = NativePicker.ConvertToDateTime(val).ToLongDateString();
			_date = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			// Cancelling the first pick clears _date to 0, while the label shows today's date.
			_date = 0;
			_dateTXT.text = System.DateTime.Now.ToLongDateString();
		});
	}
	
	public void OnDatePredefined(UnityEngine.Object button, int y, int m, int d) {
	string olddate = _dateTXT.text;
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y,m,d), (val) => {
			_dateTXT.text = NativePicker.ConvertToDateTime(val).ToLongDateString();	
			_date = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			_dateTXT.text = olddate;
		});
	}
}
