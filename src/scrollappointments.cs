/*
 * Fills a scroll list with rows cloned from a prefab under _appPRT, using either rrm_LocalDatabase
 * project data or appointments and skipping records whose synced value is 2. In appointment mode a
 * date panel is inserted whenever a row's date differs from the one tracked in _lastdate. _appDTA
 * and _datePNL hold the spawned objects, and a clear destroys them before a reload. After every
 * change SortAndAssignPos renumbers _posInList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class scrollappointments : MonoBehaviour
{

	public dataappointments _aptDTA_prefab;
	public datepanel _date_prefab;
	public Transform _appPRT;
	public List<dataappointments> _appDTA = new List<dataappointments>();
	public List<datepanel> _datePNL = new List<datepanel>();
	/// <summary>
	/// Cap on appointment rows. A value of 0 or below means no cap, and a cap above the record
	/// count is cut down to it, so a cap of 5 with 3 records shows 3.
	/// </summary>
	public int _maxAppointments = -1;
	/// <summary>
	/// Date of the last row that received a date panel; reset to 0 on clear.
	/// </summary>
	public int _lastdate;

	void Awake()
	{

		// The prefabs are only templates and are hidden so the template itself is not shown in the
		// list.
		_aptDTA_prefab.gameObject.SetActive(false);

		if (_date_prefab) {
		
			_date_prefab.gameObject.SetActive (false);
		}

	}

	//for projects
	public void AddScrollDatas(bool clear = false)
	{

		if (clear) {

			for (int f = 0; f < _appDTA.Count; f++) {

				Destroy (_appDTA [f].gameObject);

			}

			_appDTA.Clear ();
		}

		rrm_LocalDatabase.instance.GetLocalDatas (false);

		int maxprojectscount = rrm_LocalDatabase.instance.rrm_projectdatas.Count;

		for (int f = 0; f < maxprojectscount; f++) {

			if(rrm_LocalDatabase.instance.rrm_projectdatas[f].synced != 2){

				dataappointments obj = Instantiate (_aptDTA_prefab);

				obj.Setup (_appPRT, 
					rrm_LocalDatabase.instance.rrm_projectdatas [f].roomid,
					rrm_LocalDatabase.instance.rrm_projectdatas [f].length,
					rrm_LocalDatabase.instance.rrm_projectdatas [f].width,
					rrm_LocalDatabase.instance.rrm_projectdatas [f].height,
					rrm_LocalDatabase.instance.rrm_projectdatas [f].comment,
					rrm_LocalDatabase.instance.rrm_projectdatas [f].projectdataid);
			
				_appDTA.Add (obj);
			}


		}

		SortAndAssignPos ();

	}

	//for local appointments
	public void AddScrollAppointments(bool clear = false)
	{

		if (clear) {

			for (int f = 0; f < _appDTA.Count; f++) {

				Destroy (_appDTA [f].gameObject);

			}

			_appDTA.Clear ();

			for (int f = 0; f < _datePNL.Count; f++) {

				Destroy (_datePNL [f].gameObject);

			}

			_datePNL.Clear ();

			_lastdate = 0;
		}

		rrm_LocalDatabase.instance.GetLocalAppointments ();

		int maxappointmentscount = rrm_LocalDatabase.instance.rrm_appointments.Count;

		if (_maxAppointments > 0) {
		
			maxappointmentscount = _maxAppointments;

			if (maxappointmentscount > rrm_LocalDatabase.instance.rrm_appointments.Count) {
			
				maxappointmentscount = rrm_LocalDatabase.instance.rrm_appointments.Count;
			}
		}

		for (int f = 0; f < maxappointmentscount; f++) {

			if(rrm_LocalDatabase.instance.rrm_appointments[f].synced != 2){

				dataappointments obj = Instantiate (_aptDTA_prefab);

				int cDate = rrm_LocalDatabase.instance.rrm_appointments [f].date;

				// A panel is made only when the date differs from the previous panel's date. Rows
				// sharing a date fall under one panel only if GetLocalAppointments returns them in
				// date order.
				if (cDate != _lastdate) {
				
					if (_date_prefab) {
					
						datepanel dp = Instantiate (_date_prefab);

						// Panels go under the prefab's own parent, not under _appPRT.
						dp.transform.SetParent (_date_prefab.transform.parent, false);

						dp._label.text = rr_manager.instance.getDateFromInt (cDate).ToLongDateString ();

						_lastdate = cDate;

						dp.gameObject.SetActive (true);

						_datePNL.Add (dp);
					}
				}

				obj.Setup (_appPRT, 
					rrm_LocalDatabase.instance.rrm_appointments [f].date,
					rrm_LocalDatabase.instance.rrm_appointments [f].start,
					rrm_LocalDatabase.instance.rrm_appointments [f].end,
					rrm_LocalDatabase.instance.rrm_appointments [f].type,
					rrm_LocalDatabase.instance.rrm_appointments [f].comment,
					rrm_LocalDatabase.instance.rrm_appointments [f].appointmentid);

				_appDTA.Add (obj);
			}
		}

		SortAndAssignPos ();

	}

	public void AddScrollAppointment(int d, int st, int en, string ty, string cm, int id)
	{
		dataappointments obj = Instantiate (_aptDTA_prefab);

		obj.Setup (_appPRT, d, st, en, ty, cm, id);

		_appDTA.Add (obj);

		SortAndAssignPos ();

		// Adds one row without rebuilding, then closes the add screen.
		rr_manager.instance._aapt.Back ();
	}

	public void UpdateScrollAppointment(int d, int st, int en, string ty, string cm, int id)
	{
		// Updates the first row with a matching _ID. If none matches, nothing changes, but the
		// list is still renumbered and the screen still closes.
		for (int f = 0; f < _appDTA.Count; f++) {
		
			if (_appDTA [f]._ID == id) {
			
				_appDTA [f].Setup (null, d, st, en, ty, cm, id);

				break;
			}
		}

		SortAndAssignPos ();

		rr_manager.instance._aapt.Back ();
	}

	public void SortAlpha()
	{
		// Orders rows by their _dateTXT text as strings, then sets sibling order and _posInList to
		// match.
		_appDTA.Sort(delegate(dataappointments x, dataappointments y) { 
			return x._dateTXT.text.CompareTo(y._dateTXT.text);
		});

		for (int i = 0; i < _appDTA.Count; i++) {
			_appDTA [i].transform.SetSiblingIndex (i);
			_appDTA [i]._posInList = i;
		}
	}

	/// <summary>
	/// Does not sort; it only writes each row's list index into _posInList.
	/// </summary>
	public void SortAndAssignPos()
	{
		for (int i = 0; i < _appDTA.Count; i++) {
			_appDTA [i]._posInList = i;
		}
	}
}
