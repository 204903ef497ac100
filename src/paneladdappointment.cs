/*
 * Drives an add/edit appointment panel. It holds the date as a yyyyMMdd number and the start and
 * end as HHmm numbers, with 0 or -1 meaning unset, which the user fills through NativePicker. Two
 * alert slots in _alertCells use a negative duration to mark themselves empty. Setup fills the
 * panel either as a blank new appointment (id 0) or from rrm_LocalDatabase. Alert edits pass
 * through a shared _currentAlertCell and the small add-alert panel, and each alert fires a number
 * of minutes before the start, recomputed whenever the date or start changes. Add and
 * DeleteAppointment validate, flush queued alert deletions and then start rrm_Database coroutines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
    /// <summary>
    /// Inherits from panel, which supplies _headingSTR and setPosition.
    /// </summary>
    public class paneladdappointment : panel
    {
        public GameObject _addAlertPNL;

        public Dropdown _alertunitDD;
        public InputField _alertdurationIF;

        public Text _dateTXT;
        public Text _startTXT;
        public Text _endTXT;
        public Text _btnTXT;

        public InputField _typeIF;
        public InputField _commentsIF;

        public GameObject _filler;

        public GameObject _deleteBTN;

        public Button _deleteAlertBTN;
        public Button _addAlertBTN;

        /// <summary>
        /// Appointment date as a yyyyMMdd number, for example 8 digits with the year first; 0 means
        /// none has been picked, which Add and AddAlert reject.
        /// </summary>
        public int _date;
        /// <summary>
        /// Start and end are HHmm numbers without leading zeros, so 09:30 is stored as 930; -1
        /// means unset. Because hours sit in the higher digits, comparing the ints orders them like
        /// times of day.
        /// </summary>
        public int _start;
        public int _end;

        /// <summary>
        /// Stored id of the appointment being edited; 0 marks a new appointment.
        /// </summary>
        public int _currentAppointment;

        /// <summary>
        /// Record whose _ID DeleteAppointment uses; when it is null, DeleteAppointment does
        /// nothing.
        /// </summary>
        public dataappointments _currentAppointmentData;

        /// <summary>
        /// Slot currently open in the add-alert panel. While it is null, ShowAddAlert(false) only
        /// hides the panel and commits no input.
        /// </summary>
        public alertCell _currentAlertCell;

        /// <summary>
        /// Two alert slots. Duration -1 (slot 0) or -2 (slot 1) means empty, and 0 or more means a
        /// set alert. _alertID 0 means the alert has not been stored yet.
        /// </summary>
        public alertCell [] _alertCells;

        /// <summary>
        /// Stored alert ids removed during this edit. They are only deleted in the database when
        /// Add runs on an existing appointment or DeleteAppointment runs; SetupData empties the
        /// list.
        /// </summary>
        public List<int> _alertsToDelete = new List<int>();

        public int editoraddday;

        public Button _addBTN;
        public Button _delBTN;


        /// <summary>
        /// With true, loads _currentAlertCell into the panel, so it must be non-null, as
        /// PressedAlert ensures. With false, commits the panel's input into that cell if one is
        /// selected, then hides the panel.
        /// </summary>
        public void ShowAddAlert(bool v)
        {
            if (v)
            {
                // Both empty sentinels open a blank form with unit 0 and no delete button, since
                // there is nothing stored to remove.
                if( _currentAlertCell._duration == -1 )
                {
                    _alertdurationIF.text = string.Empty;
                    _alertunitDD.value = 0;
                    _deleteAlertBTN.interactable = false;
                }
                else if( _currentAlertCell._duration == -2 )
                {
                    _alertdurationIF.text = string.Empty;
                    _alertunitDD.value = 0;
                    _deleteAlertBTN.interactable = false;
                }
                else
                {
                    _alertdurationIF.text = _currentAlertCell._duration.ToString();
                    _alertunitDD.value = _currentAlertCell._unit;
                    // Delete is offered only for a set alert, and then only while
                    // _currentAppointment is 0 or more.
                    if (_currentAppointment >= 0)
                    {
                        _deleteAlertBTN.interactable = true;
                    }
                    else
                    {
                        _deleteAlertBTN.interactable = false;
                    }
                }
            }
            else 
            {
                // The commit uses int.Parse, which throws on text that is not a number.
                // CancelAlert and UpdateDeletedAlertCell therefore null the cell before calling
                // here, and AddAlert calls here only after TryParse has accepted the text.
                if(_currentAlertCell != null)
                {
                    _currentAlertCell._duration = int.Parse(_alertdurationIF.text);
                    _currentAlertCell._unit = _alertunitDD.value;
                    _currentAlertCell._unitSTR = _alertunitDD.captionText.text;

                    // A duration of exactly 1 drops the caption's last character, so a caption
                    // such as "Days" gives the label "1 Day before.", while 2 gives "2 Days
                    // before.".
                    if (_currentAlertCell._duration == 1)
                    {
                        _currentAlertCell._unitSTR = _currentAlertCell._unitSTR.Substring(0, _currentAlertCell._unitSTR.Length - 1);
                    }

                    _currentAlertCell._label.text = _currentAlertCell._duration.ToString() + " "+ _currentAlertCell._unitSTR + " before.";

                    // Clearing the selection ends the edit, so a later hide will not commit to
                    // this slot again.
                    _currentAlertCell = null;
                }
            }

            _addAlertPNL.SetActive(v);
        }

        /// <summary>
        /// Rebuilds a slot's label from its stored _unit by reading the dropdown option at that
        /// index rather than the current caption, which suits slots loaded from the database. Empty
        /// slots get a blank label.
        /// </summary>
        public void SetAlertLabel(alertCell ac)
        {
            if (ac._duration < 0)
            {
                ac._label.text = string.Empty;
                return;
            }

            ac._unitSTR = _alertunitDD.options[ac._unit].text;

            if (ac._duration == 1)
            {
                ac._unitSTR = ac._unitSTR.Substring(0, ac._unitSTR.Length - 1);
            }

            ac._label.text = ac._duration.ToString() + " " + ac._unitSTR + " before.";
        }

        /// <summary>
        /// Starts one DeleteAlert coroutine per queued id, all tied to the current appointment and
        /// project; the list itself is left as is.
        /// </summary>
        void DeleteFlaggedAlerts()
        {
            for (int a = 0; a < _alertsToDelete.Count; a++)
            {
                StartCoroutine(rrm_Database.instance.DeleteAlert(_alertsToDelete[a],_currentAppointment,rr_manager.instance._currentProjectID, null)) ;
            }
        }

        /// <summary>
        /// An alert never stored (id 0) only needs its slot cleared. A stored one is also queued,
        /// so the database delete waits until the appointment is saved or deleted.
        /// </summary>
        public void DeleteAlert()
        {
            rr_manager.instance.DebugLog("DeleteAlert " + _currentAlertCell._alertID);
            if (_currentAlertCell._alertID == 0)
            {
                    UpdateDeletedAlertCell();
            }
            else
            {
              _alertsToDelete.Add(_currentAlertCell._alertID);
                UpdateDeletedAlertCell();
            }
          
        }

        /// <summary>
        /// Clears the selected slot. Because the selection is nulled before ShowAddAlert(false),
        /// the panel hides without parsing the input box.
        /// </summary>
        public void UpdateDeletedAlertCell()
        {
            if (_currentAlertCell != null)
            {
                // The cell goes back to its empty sentinel duration (-1 or -2) with no id or
                // minutes, so it is treated as unused again.
                _currentAlertCell._duration = _currentAlertCell._resetDuration;
                _currentAlertCell._alertID = 0;
                _currentAlertCell._minutes = 0;
                _currentAlertCell._unit = 0;
                _currentAlertCell._label.text = string.Empty;

                _currentAlertCell = null;

                ShowAddAlert(false);
            }
        }

        /// <summary>
        /// Recomputes a set slot's fire time from the current _date and _start: _date gets the
        /// formatted time, _seconds the signed seconds from now, and _minutes the offset. Empty
        /// slots are skipped. Example: duration 2 with unit 2 gives 2 × 1440 = 2880 minutes before
        /// the start.
        /// </summary>
        void UpdateAlertSecs(alertCell ac)
        {
            if ( ac._duration < 0 )
           {
                return;
           }

            // Unit index to minutes: 0 is minutes (1), 1 hours (60), 2 days (1440), 3 weeks
            // (10080). Any other index falls back to 1.
            int toMins = 1;

            if (ac._unit == 1)
            {
                toMins = 60;
            }
            else if (ac._unit == 2)
            {
                toMins = 1440;
            }
            else if (ac._unit == 3)
            {
                toMins = 10080;
            }
            // Appends the HHmm start to the yyyyMMdd date as four trailing digits, for example a
            // start of 930 ends the number in 0930. The long cast keeps the 12-digit result from
            // overflowing an int.
            long longdate = (long)_date*10000+_start; 

            DateTime newDate = rr_manager.instance.getDateFromLong(longdate).AddMinutes(-ac._duration * toMins);
            ac._date = rr_manager.instance.getStringFromDatetime(newDate);

            // _seconds is measured against the current clock, so it goes stale as time passes; Add
            // refreshes it for stored alerts before saving.
            System.TimeSpan untilAlert = newDate - System.DateTime.Now;
            ac._seconds = (int)untilAlert.TotalSeconds;

            ac._minutes = ac._duration * toMins;
    
            rr_manager.instance.DebugLog("--------------------------------------UpdateAlertSecs alert date is " + ac._date + ":" + ac._alertID);
    
        }

        /// <summary>
        /// Confirms the typed alert in the panel. An alert is an offset before the start, so the
        /// date, start and end must all be set first. The input must parse as a number, and the
        /// resulting time must not lie in the past.
        /// </summary>
        public void AddAlert()
        {
             if( _date == 0 )
            {
                rr_manager.instance.ShowPopup("Error", "Please enter a date for this appointment.");
                return;
            }

             if( _start == -1 )
            {
                rr_manager.instance.ShowPopup("Error", "Please enter a start time for this appointment.");
                return;
            }
             if( _end == -1 )
            {
                rr_manager.instance.ShowPopup("Error", "Please enter an end time for this appointment.");
                return;
            }

            int toMins = 1;

            // Reads the unit from the dropdown directly; the slot's _unit is only written
            // afterwards, by ShowAddAlert(false).
            if (_alertunitDD.value == 1)
            {
                toMins = 60;
            }
            else if ( _alertunitDD.value == 2)
            {
                toMins = 1440;
            }
            else if ( _alertunitDD.value == 3)
            {
                toMins = 10080;
            }

            int durationValue;
            if (!int.TryParse(_alertdurationIF.text, out durationValue))
            {
                rr_manager.instance.ShowPopup("Error", "Please enter a number for this alert.");
                return;
            }
            long longdate = (long)_date*10000+_start; 

            DateTime newDate = rr_manager.instance.getDateFromLong(longdate).AddMinutes(-durationValue * toMins);
            rr_manager.instance.DebugLog( longdate.ToString() + ":" + newDate);
            // Example: a start two hours from now with a 3-hour alert gives a time one hour ago,
            // so it is rejected.
            if (newDate < DateTime.Now)
            {
                rr_manager.instance.ShowPopup("Error", "Alerts can't be in the past.");
                return;
            }
            else
            {
                if(_currentAlertCell != null)
                {
                    _currentAlertCell._date = rr_manager.instance.getStringFromDatetime(newDate);
                    System.TimeSpan untilAlert = newDate - System.DateTime.Now;
                    _currentAlertCell._seconds = (int)untilAlert.TotalSeconds;

                    _currentAlertCell._minutes = durationValue * toMins;
                }
                rr_manager.instance.DebugLog("--------------------------------------AddAlert alert date is " + _currentAlertCell._date);
                // Hiding with a cell still selected commits the duration, unit and label into it
                // and clears the selection.
                ShowAddAlert(false);
          
            }



        }

        /// <summary>
        /// Called from a slot with that slot; opening the panel loads the slot's current values.
        /// </summary>
        public void PressedAlert(alertCell ac)
        {
            _currentAlertCell = ac;
            ShowAddAlert(true);
        }

        public void CancelAlert()
        {
            // Nulling first makes the hide discard the typed input instead of committing it.
            _currentAlertCell = null;
            ShowAddAlert(false);
        }

        /// <summary>
        /// Resets the panel for _currentAppointment. Queued deletions from an earlier edit are
        /// dropped, and the alert panel is hidden. A nonzero id whose record is not found locally
        /// falls back to a new appointment.
        /// </summary>
        public void SetupData()
        {

            _alertsToDelete.Clear();

          ShowAddAlert(false);
            if( _currentAppointment == 0 )
            {
                SetupNew();
            }
            else 
            {
                
                // The lookup leaves its result in rrm_appointments, and element 0 is read below as
                // the appointment.
                rrm_LocalDatabase.instance.GetLocalAppointment(_currentAppointment);
                if (rrm_LocalDatabase.instance.rrm_appointments.Count == 0)
                {

                    SetupNew();
                }
                else
                {

                    // The slots are first reset to their empty sentinels with no id or minutes.
                    // GetLocalAlerts below is expected to overwrite them with stored alerts.
                    _alertCells[0]._duration = -1;
                    _alertCells[1]._duration = -2;
                    _alertCells[0]._alertID = 0;
                    _alertCells[1]._alertID = 0;
                    _alertCells[0]._minutes = 0;
                    _alertCells[1]._minutes = 0;
                    _headingSTR = "EDIT APPOINTMENT";
                    _date = rrm_LocalDatabase.instance.rrm_appointments[0].date;
                    _start = rrm_LocalDatabase.instance.rrm_appointments[0].start;
                    _end = rrm_LocalDatabase.instance.rrm_appointments[0].end;

                    _typeIF.text = rrm_LocalDatabase.instance.rrm_appointments[0].type;

                    _commentsIF.text = rrm_LocalDatabase.instance.rrm_appointments[0].comment;


                    // Reorders yyyyMMdd into dd/MM/yyyy by character position, for example digits
                    // 6-7 become the day.
                    _dateTXT.text = _date.ToString().Substring(6,2) + "/" + _date.ToString().Substring(4,2) + "/"+ _date.ToString().Substring(0,4);

                    // Turns the HHmm number into text: 5 gives "00:05", 45 gives "00:45", 930
                    // gives "9:30", and 1415 gives "14:15". A one-digit hour gets no leading zero
                    // here, unlike the pickers' "HH:mm".
                    if (_start < 10)
                    {
                        _startTXT.text = "00:0"+_start.ToString();
                    }
                    else if (_start < 100)
                    {
                        _startTXT.text = "00:"+_start.ToString().Substring(0,2);
                    }
                    else if (_start < 1000)
                    {
                        _startTXT.text = _start.ToString().Substring(0,1) +":"+_start.ToString().Substring(1,2) ;
                    }
                    else 
                    {
                        _startTXT.text = _start.ToString().Substring(0,2)+":"+_start.ToString().Substring(2,2)  ;
                    }

                    if (_end < 10)
                    {
                        _endTXT.text = "00:0"+_end.ToString();
                    }
                    else if (_end < 100)
                    {
                        _endTXT.text = "00:"+_end.ToString().Substring(0,2);
                    }
                    else if (_end < 1000)
                    {
                        _endTXT.text = _end.ToString().Substring(0,1) +":"+_end.ToString().Substring(1,2) ;
                    }
                    else 
                    {
                        _endTXT.text = _end.ToString().Substring(0,2)+":"+_end.ToString().Substring(2,2)  ;
                    }

                    _btnTXT.text = "UPDATE";
                    _filler.SetActive(false);
                    _deleteBTN.SetActive(true);

                    rrm_LocalDatabase.instance.GetLocalAlerts(_currentAppointment);

                    // Labels and fire times are rebuilt after GetLocalAlerts so they reflect
                    // whatever it loaded into the slots.
                    SetAlertLabel(_alertCells[0] );
                    SetAlertLabel(_alertCells[1] );

                    UpdateAlertSecs(_alertCells[0]);
                    UpdateAlertSecs(_alertCells[1]);
                }
            }
        }

        /// <summary>
        /// Loads the data before positioning the panel, so it appears already filled.
        /// </summary>
        public void Setup()
        {
            SetupData();
            setPosition(true,true,false);
        }

        void SetupNew()
        {
            _headingSTR = "ADD APPOINTMENT";
            _dateTXT.text = "SELECT DATE" ;
            // An id of 0 marks a new appointment for Add and SetupData.
            _currentAppointment = 0;


            _typeIF.text = string.Empty;

            _commentsIF.text = string.Empty;

            // These sentinels are what Add, AddAlert, OnDate and OnTime test to tell unset values
            // apart.
            _start = -1;
            _end = -1;
            _date = 0;
            _startTXT.text = string.Empty;
            _endTXT.text = string.Empty;
            _btnTXT.text = "ADD";
            _filler.SetActive(true);
            _deleteBTN.SetActive(false);

            _alertCells[0]._alertID = 0;
            _alertCells[1]._alertID = 0;

                // Each slot gets its own empty sentinel, matching the values SetupData uses.
                _alertCells[0]._duration = -1;
                _alertCells[1]._duration = -2;
            _alertCells[0]._label.text = string.Empty;
             _alertCells[1]._label.text = string.Empty;
             _alertCells[0]._seconds = 0;
            _alertCells[1]._seconds = 0;
            _alertCells[0]._minutes = 0;
            _alertCells[1]._minutes = 0 ;
        }


        public void Back()
        {
            // Clearing the id means the next Setup starts a new appointment unless an id is
            // assigned first.
            _currentAppointment = 0;
            rr_manager.instance._aptm.Setup(true);
        }

        /// <summary>
        /// Builds the alert's notification text from the appointment type, start time and date, for
        /// example "&lt;type&gt; at &lt;time&gt; on &lt;date&gt;". The date and time use the
        /// current culture's long-date and short-time formats.
        /// </summary>
        string GetLocalMessage(alertCell ac)
        {
            string midSTR = _alertunitDD.options[ac._unit].text;

            if (ac._duration == 1)
            {
                    midSTR = midSTR.Substring(0, midSTR.Length - 1);
            }

            //yyyymmddhhmm

            string datetimeSTR = (_date).ToString()+_start.ToString("D4");
            rr_manager.instance.DebugLog(datetimeSTR);

            DateTime apptTime = rr_manager.instance.getDatetimeFromString(datetimeSTR);

            string dateName = apptTime.ToLongDateString();
            string timeName = apptTime.ToShortTimeString();

            return _typeIF.text+ " at "+ timeName+  " on " + dateName;
        }

        /// <summary>
        /// Saves both set slots under the given appointment id rather than _currentAppointment.
        /// Slots without an id are added, and slots with one are edited, each with its duration,
        /// unit, fire time, message and seconds.
        /// </summary>
        public void AddAlerts(int appointmentid)
        {
            rr_manager.instance.DebugLog("PART OF CALENDAR NOW");
            // Each slot is saved when its duration is 0 or more.
            if (_alertCells[0]._duration >= 0)
            {
                if (_alertCells[0]._alertID == 0)
                {
                    string localMessage = GetLocalMessage(_alertCells[0]);
                    StartCoroutine(rrm_Database.instance.AddAlert(rr_manager.instance._currentProjectID, appointmentid, _alertCells[0]._duration, _alertCells[0]._unit, _alertCells[0]._date, localMessage, _alertCells[0]._seconds, _addBTN));

                }
                else
                {
                        string localMessage = GetLocalMessage(_alertCells[0]);
                        StartCoroutine(rrm_Database.instance.EditAlert(_alertCells[0]._alertID, rr_manager.instance._currentProjectID, appointmentid, _alertCells[0]._duration, _alertCells[0]._unit, _alertCells[0]._date, localMessage, _alertCells[0]._seconds, _addBTN));
                }
            }

            if (_alertCells[1]._duration >= 0)
            {
                if (_alertCells[1]._alertID == 0)
                {
                    string localMessage = GetLocalMessage(_alertCells[1]);
                    StartCoroutine(rrm_Database.instance.AddAlert(rr_manager.instance._currentProjectID, appointmentid, _alertCells[1]._duration, _alertCells[1]._unit, _alertCells[1]._date, localMessage, _alertCells[1]._seconds, _addBTN));
                }
                else
                {
                        string localMessage = GetLocalMessage(_alertCells[1]);
                        StartCoroutine(rrm_Database.instance.EditAlert(_alertCells[1]._alertID, rr_manager.instance._currentProjectID, appointmentid, _alertCells[1]._duration, _alertCells[1]._unit, _alertCells[1]._date, localMessage, _alertCells[1]._seconds, _addBTN));
                }
            }
        }

        /// <summary>
        /// Validates the form, then either creates the appointment or updates the existing one.
        /// Each alert slot's _minutes is passed along; empty slots send 0.
        /// </summary>
        public void Add()
        {
            //Create the appointment
            if( _date == 0 )
            {
                rr_manager.instance.ShowPopup("Appointment Error", "Please choose an appointment date.");
                return;
            }
            if( _start < 0 )
            {
                rr_manager.instance.ShowPopup("Appointment Error", "Please choose an appointment start time.");
                return;
            }
            if( _end < 0 )
            {
                rr_manager.instance.ShowPopup("Appointment Error", "Please choose an appointment end time.");
                return;
            }
            // Equal start and end pass; only an end earlier than the start, as HHmm numbers, is
            // refused.
            if( _end < _start )
            {
                rr_manager.instance.ShowPopup("Appointment Error", "Start time cannot be past end time.");
                return;
            }
            if (string.IsNullOrEmpty(_typeIF.text))
            {
                rr_manager.instance.ShowPopup("Appointment Error", "Please enter some details for the appointment.");
                return;
            }

            rr_manager.instance.DebugLog("Lets add the appointment here "+_currentAppointment.ToString());
            if (_currentAppointment == 0)
            {

                StartCoroutine(rrm_Database.instance.AddAppointment(rr_manager.instance._currentProjectID, _typeIF.text, _commentsIF.text, _date, _start, _end, _alertCells[0]._minutes, _alertCells[1]._minutes, _addBTN, true));

            }
            else
            {
                // On edit, queued alert removals are sent before the update.
                DeleteFlaggedAlerts();

                // Stored alerts are refreshed so their seconds-until-alert are measured from now;
                // newly added ones were computed moments ago in AddAlert.
                if (_alertCells[0]._alertID != 0)
                {
                    UpdateAlertSecs(_alertCells[0]);
                }

                if (_alertCells[1]._alertID != 0)
                {
                    UpdateAlertSecs(_alertCells[1]);
                }

                StartCoroutine(rrm_Database.instance.EditAppointment( _currentAppointment, rr_manager.instance._currentProjectID, _typeIF.text, _commentsIF.text, _date, _start, _end, _alertCells[0]._minutes, _alertCells[1]._minutes, _addBTN, true));

            }
        }

        /// <summary>
        /// Deletes the appointment identified by _currentAppointmentData._ID together with its
        /// queued and still-set stored alerts. All requests are separate coroutines started in the
        /// same frame, so their completion order is not fixed.
        /// </summary>
        public void DeleteAppointment()
        {
            if(_currentAppointmentData != null)
            {
                    DeleteFlaggedAlerts();

                    StartCoroutine(rrm_Database.instance.DeleteAppointment(_currentAppointmentData._ID, rr_manager.instance._currentProjectID, _delBTN, true));

      
                // The alerts that AddAlerts saves (from duration 0) and that have a stored id are
                // deleted alongside the appointment.
                if ( (_alertCells[0]._duration >= 0) && (_alertCells[0]._alertID != 0) )
                {
                    StartCoroutine(rrm_Database.instance.DeleteAlert(_alertCells[0]._alertID, _currentAppointmentData._ID, rr_manager.instance._currentProjectID, _delBTN));
                }

                if ( (_alertCells[1]._duration >= 0) && (_alertCells[1]._alertID != 0) )
                {
                    StartCoroutine(rrm_Database.instance.DeleteAlert(_alertCells[1]._alertID, _currentAppointmentData._ID, rr_manager.instance._currentProjectID, _delBTN));
                }
            }
        }

        /// <summary>
        /// Opens the date picker, preset to the current date when one is set. The yyyyMMdd number
        /// is split by position into year, month and day.
        /// </summary>
        public void OnDate(UnityEngine.Object button)
        {
            if( _date == 0 )
                OnDateFirst(button);
            else
            {
                int y = int.Parse( _date.ToString().Substring(0,4) );
                int m = int.Parse(_date.ToString().Substring(4, 2));
                int d = int.Parse(_date.ToString().Substring(6, 2));

                OnDatePredefined( button, y,m,d );
            }
        }

        /// <summary>
        /// On pick, shows the date in rr_manager's format and stores it as yyyyMMdd, then re-times
        /// both alerts since they hang off the date. Cancelling clears the date back to unset.
        /// </summary>
        public void OnDateFirst(UnityEngine.Object button)
        {
            NativePicker.Instance.ShowDatePicker( rr_manager.instance.GetScreenRect(button as GameObject) , (val) => {
                _dateTXT.text= NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
                _date = int.Parse( NativePicker.ConvertToDateTime (val).ToString ("yyyyMMdd") );

                UpdateAlertSecs(_alertCells[0]);
                UpdateAlertSecs(_alertCells[1]);

            }, () => {
                _date = 0;
                _dateTXT.text = "SELECT DATE";
            });
        }


        /// <summary>
        /// Cancelling restores only the old text; _date is still the old value because it is
        /// written only on a successful pick.
        /// </summary>
        public void OnDatePredefined( UnityEngine.Object button, int y, int m, int d )
        {
            var olddate = _dateTXT.text;
            NativePicker.Instance.ShowDatePicker( rr_manager.instance.GetScreenRect(button as GameObject) , NativePicker.DateTimeForDate( y,m,d ), (val) => {
                _dateTXT.text= NativePicker.ConvertToDateTime (val).ToString (rr_manager.instance._dateformatstring);
                _date = int.Parse( NativePicker.ConvertToDateTime (val).ToString ("yyyyMMdd") );

                UpdateAlertSecs(_alertCells[0]);
                UpdateAlertSecs(_alertCells[1]);

            }, () => {
                _dateTXT.text = olddate;
            });
        }

        /// <summary>
        /// Splits the HHmm start into hour and minute for the picker: 5 gives 0 and 5, 45 gives 0
        /// and 45, 930 gives 9 and 30, and 1415 gives 14 and 15.
        /// </summary>
        public void OnTime(UnityEngine.Object button)
        {
            if( _start < 0 )
                OnTimeFirst(button);
            else if( _start < 10 )
                OnTimePredefined(button, 0, _start );
            else if( _start < 100 )
                OnTimePredefined(button, 0, int.Parse(_start.ToString().Substring(0,2)) );
            else if( _start < 1000 )
                OnTimePredefined(button, int.Parse(_start.ToString().Substring(0,1)) , int.Parse(_start.ToString().Substring(1,2)) );
            else
                OnTimePredefined(button, int.Parse(_start.ToString().Substring(0,2)) , int.Parse(_start.ToString().Substring(2,2)) );
        }


        /// <summary>
        /// Stores the picked start both as "HH:mm" text and as an HHmm number, then re-times the
        /// alerts, which count back from the start. Cancelling marks the start unset.
        /// </summary>
        public void OnTimeFirst(UnityEngine.Object button)
        {
            NativePicker.Instance.ShowTimePicker( rr_manager.instance.GetScreenRect(button as GameObject) , (val) => {
                _startTXT.text= NativePicker.ConvertToDateTime(val).ToString ("HH:mm");

                _start = int.Parse( NativePicker.ConvertToDateTime(val).ToString ("HHmm") );

                UpdateAlertSecs(_alertCells[0]);
                UpdateAlertSecs(_alertCells[1]);

            }, () => {
                _start = -1;
            } );
        }


        /// <summary>
        /// Cancelling keeps the earlier _start and restores its text.
        /// </summary>
        public void OnTimePredefined(UnityEngine.Object button, int h, int m)
        {
            var oldtime = _startTXT.text;

            NativePicker.Instance.ShowTimePicker(  rr_manager.instance.GetScreenRect(button as GameObject) , NativePicker.DateTimeForTime( h,m,0 ), (val) => {
                _startTXT.text= NativePicker.ConvertToDateTime(val).ToString ("HH:mm");

                _start = int.Parse( NativePicker.ConvertToDateTime(val).ToString ("HHmm") );

                UpdateAlertSecs(_alertCells[0]);
                UpdateAlertSecs(_alertCells[1]);

            }, () => {
                _startTXT.text = oldtime;
            } );
        }
/// <summary>
/// Same splitting as OnTime, applied to _end.
/// </summary>
public void OnTimeEnd(UnityEngine.Object button)
        {
            if( _end < 0 )
                OnTimeFirstEnd(button);
            else if( _end < 10 )
                OnTimePredefinedEnd(button, 0, _end );
            else if( _end < 100 )
                OnTimePredefinedEnd(button, 0, int.Parse(_end.ToString().Substring(0,2)) );
            else if( _end < 1000 )
                OnTimePredefinedEnd(button, int.Parse(_end.ToString().Substring(0,1)) , int.Parse(_end.ToString().Substring(1,2)) );
            else
                OnTimePredefinedEnd(button, int.Parse(_end.ToString().Substring(0,2)) , int.Parse(_end.ToString().Substring(2,2)) );
        }


        /// <summary>
        /// End picks do not touch the alerts, which depend only on the date and start.
        /// </summary>
        public void OnTimeFirstEnd(UnityEngine.Object button)
        {
            NativePicker.Instance.ShowTimePicker( rr_manager.instance.GetScreenRect(button as GameObject) , (val) => {
                _endTXT.text= NativePicker.ConvertToDateTime (val).ToString ("HH:mm");
                _end = int.Parse( NativePicker.ConvertToDateTime(val).ToString ("HHmm") );
            }, () => {
                _end = -1;
            } );
        }

        /// <summary>
        /// Cancelling keeps the earlier _end and restores its text.
        /// </summary>
        public void OnTimePredefinedEnd(UnityEngine.Object button, int h, int m)
        {
            var oldtime = _endTXT.text;

            NativePicker.Instance.ShowTimePicker(  rr_manager.instance.GetScreenRect(button as GameObject) , NativePicker.DateTimeForTime( h,m,0 ), (val) => {
                _endTXT.text= NativePicker.ConvertToDateTime (val).ToString ("HH:mm");
                _end = int.Parse( NativePicker.ConvertToDateTime(val).ToString ("HHmm") );
            }, () => {
                _endTXT.text = oldtime;
            } );
        }

    }
