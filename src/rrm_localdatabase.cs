/*
 * Keeps a per-user SQLite copy of projects, spaces, planning lines, costs, appointments, alerts
 * and events, and moves their changes to and from rrm_Database. Each row carries a synced code,
 * and the upload chain started by SyncProjects walks every table in turn: a row at 1 is sent as an
 * add, 3 as an edit and 2 as a delete. Each started coroutine is counted in a shared counter such
 * as npd, and the chain waits for that counter to reach zero before moving to the next table.
 * Incoming copies go through the singular Sync* methods, which add missing rows and overwrite only
 * rows at 0; CheckLocal* removes absent rows unless they are still at 1. The Restore chain resends
 * every row in a fixed order, and most query methods fill shared public lists that screens reached
 * through rr_manager.instance then read.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Runtime.InteropServices;

/// <summary>
/// One component is expected in the scene. Callers reach it through the static instance field,
/// which stays null until Awake has run, so nothing may call into it from an earlier Awake.
/// </summary>
public class rrm_LocalDatabase : MonoBehaviour {

	/// <summary>
	/// The three calendar entry points use Unity's "__Internal" library name, which binds them to
	/// native functions linked into the player build rather than to a separately loaded library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void EditCalendarEvent(string oldtitle,  string oldstart, string oldend, string title, string startdate, string enddate, int alarmtime1, int alarmtime2);

	[DllImport("__Internal")]
	private static extern void AddCalendarEvent(string title, string startdate, string enddate, int alarmtime1, int alarmtime2);

	[DllImport("__Internal")]
	private static extern void DeleteCalendarEvent(string title, string startdate, string enddate);

	/// <summary>
	/// Every query and write in this class goes through this one manager. Each row class below
	/// marks its key column with the manager's PrimaryKey attribute.
	/// </summary>
	public EasySQLiteManager dynamicDB;

	public static rrm_LocalDatabase instance;
	// Use this for initialization
	void Awake()
	{
		// The last component to wake becomes the target of every static caller, so a second copy
		// in the scene would silently take over.
		instance = this;
	}

	/// <summary>
	/// Doubles every q in v so the text can sit inside a SQL literal delimited by q. With a single
	/// quote, O'Neil becomes O''Neil; with a double quote, a"b becomes a""b. A null v comes
	/// straight back as null, and string concatenation then turns it into nothing between the
	/// quotes.
	/// </summary>
	static string SqlText(string v, char q){
		if(v==null){
			return v;
		}
		return v.Replace(q.ToString(), new string(q,2));
	}


	/// <summary>
	/// These are pending-operation counters, one per table: npd for project data, nppl plannings,
	/// nhc holding costs, nsc sell costs, nse supplier extras, npde data extras and nev events.
	/// Each Sync* or Restore* pass resets its counter and adds one per coroutine it starts. Its
	/// WaitFor* coroutine then spins until the counter is back at zero. The counter must fall
	/// exactly once per started operation, or the chain either stalls or moves on too early.
	/// </summary>
	public int npd, nppl, nhc, nsc, nse, npde, nev;
	/// <summary>
	/// These follow the same scheme for projects, appointments and alerts.
	/// </summary>
	public int npr,nap,nal;

	/// <summary>
	/// These are shared result lists. Most getters here assign a fresh query result to one of them
	/// instead of returning it, so a caller reads the list right after the call. Any later query on
	/// the same table replaces what an earlier caller was reading.
	/// </summary>
	public List<rrm_project> rrm_projects = new List<rrm_project>();
	public List<rrm_alert> rrm_alerts = new List<rrm_alert>();
	public List<rrm_appointment> rrm_appointments = new List<rrm_appointment>();
	public List<rrm_event> rrm_events = new List<rrm_event>();
	public List<rrm_projectdata> rrm_projectdatas = new List<rrm_projectdata>();
	public List<rrm_projectdataextra> rrm_projectdataextras = new List<rrm_projectdataextra>();
	public List<rrm_projectplanning> rrm_projectplannings = new List<rrm_projectplanning>();
	public List<rrm_projectsellcosts> rrm_projectsellcostings = new List<rrm_projectsellcosts>();
	public List<rrm_projectholdingcosts> rrm_projectholdingcostings = new List<rrm_projectholdingcosts>();
	public List<rrm_supplierextra> rrm_supplierextras = new List<rrm_supplierextra>();

	/// <summary>
	/// Gathers every image file name used by the current user's events, projects and project data.
	/// As a side effect it refills rrm_events, rrm_projects and rrm_projectdatas with all of that
	/// user's rows, including ones marked 2. Null or empty image fields are skipped, and duplicates
	/// are kept.
	/// </summary>
	public List<string> GetImageNames(){

		List<string> _images = new List<string>();
		rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < rrm_events.Count; i++) {
			if(!string.IsNullOrEmpty(rrm_events[i].image)){
				_images.Add(rrm_events[i].image);
			}
		}
		rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < rrm_projects.Count; i++) {
			if(!string.IsNullOrEmpty(rrm_projects[i].image)){
				_images.Add(rrm_projects[i].image);
			}
		}
		rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < rrm_projectdatas.Count; i++) {
			if(!string.IsNullOrEmpty(rrm_projectdatas[i].image)){
				// A project data image field can hold several names joined by "::". Each name is
				// listed together with its .png twin, so "a.jpg::b.jpg" yields a.jpg, a.png, b.jpg
				// and b.png. A name that already ends in .png is listed twice.
				string[] _imageNames = System.Text.RegularExpressions.Regex.Split(rrm_projectdatas[i].image, "\\:\\:");
				for(int j=0;j<_imageNames.Length;j++){
					_images.Add(_imageNames[j]);

					string _png = System.IO.Path.ChangeExtension(_imageNames[j],".png");
					_images.Add(_png);
				}			
			}
		}
		return _images;
	}

	/// <summary>
	/// The user table is kept to a single row, because sign-in and sign-up wipe it before
	/// inserting. These getters read row 0 and fall back to an empty string when no one is stored.
	/// </summary>
	public string GetLocalUserPostcode(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			return _rrm_users[0].postcode;
		}
		return string.Empty;
	}
	public string GetLocalUserContactEmail(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			return _rrm_users[0].contactemail;
		}
		return string.Empty;
	}
	public string GetLocalUserEmail(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			return _rrm_users[0].email;
		}
		return string.Empty;
	}
	/// <summary>
	/// Acts only when the postcode really changes. The row is updated, and the topic named
	/// activation code plus "_" plus postcode moves from the old value to the new one: with code
	/// AB, changing X1 to Y2 leaves AB_X1 and joins AB_Y2. The code comes from rr_manager, not from
	/// the row. v must not be null, because Equals is called on it.
	/// </summary>
	public void SetLocalUserPostcode(string v){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			string _oldp = _rrm_users[0].postcode;
			if(!v.Equals(_oldp)){
				_rrm_users[0].postcode =v;
				dynamicDB.UpdateRecord<rrm_user>(_rrm_users[0]);
				rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode+"_"+_oldp);
				rr_manager.instance._firebseAuth.SubscribeTopic(rr_manager.instance._currentActivationCode+"_"+v);
			}

		}
	}
	/// <summary>
	/// Writes whatever is passed, null included, without comparing against the stored value. No
	/// topic subscription depends on this field.
	/// </summary>
	public void SetLocalUserContactEmail(string v){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			_rrm_users[0].contactemail = v;
			dynamicDB.UpdateRecord<rrm_user>(_rrm_users[0]);
		}
	}
	/// <summary>
	/// Any non-empty table is enough here, while the setter below needs exactly one row.
	/// </summary>
	public string GetLocalUserContactPhone(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count>0){
			// No phone is stored at sign-up, so an unset phone reads as empty like a missing user.
			return _rrm_users[0].contactphone ?? string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Saves only when exactly one user row exists; with zero or several rows the phone number is
	/// dropped without notice.
	/// </summary>
	public void SetLocalUserContactPhone(string v){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count==1){
			_rrm_users[0].contactphone = v;
			dynamicDB.UpdateRecord<rrm_user>(_rrm_users[0]);
		}
	}

	/// <summary>
	/// Moves the bare activation-code topic from the code stored on the row to the one now held in
	/// rr_manager, then stores the new code. It needs exactly one user row and leaves the
	/// code_postcode topic as it was.
	/// </summary>
	public void UpdateLocalUserCode(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count==1){
			rr_manager.instance._firebseAuth.UnSubscribeTopic(_rrm_users[0].activationcode);
			_rrm_users[0].activationcode = rr_manager.instance._currentActivationCode;
			rr_manager.instance._firebseAuth.SubscribeTopic(_rrm_users[0].activationcode);
			dynamicDB.UpdateRecord<rrm_user>(_rrm_users[0]);
		}
	}

	/// <summary>
	/// Returns the stored user id and, as a side effect, copies the name and activation code into
	/// rr_manager. The string "-1" signals no row or more than one row, rather than null or empty.
	/// </summary>
	public string GetLocalUser(){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
rr_manager.instance.DebugLog("GetLocalUserGetLocalUserGetLocalUserGetLocalUserGetLocalUserGetLocalUserGetLocalUser Count "+_rrm_users.Count);
		if(_rrm_users.Count==1){
			rr_manager.instance.DebugLog("GetLocalUserGetLocalUserGetLocalUserGet "+_rrm_users[0].name+":"+_rrm_users[0].activationcode);
			rr_manager.instance._currentUserName = _rrm_users[0].name;
			rr_manager.instance._currentActivationCode = _rrm_users[0].activationcode;
			return _rrm_users[0].userid;
		}
		return "-1";
	}

	/// <summary>
	/// Replaces the activation code of the user whose userid is id, moving the bare-code topic
	/// subscription from the old code to mn. Nothing happens unless exactly one row matches.
	/// </summary>
	public void EditUser(string id, string mn){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user WHERE userid = '"+id+"'");
		if(_rrm_users.Count==1){
			rr_manager.instance._firebseAuth.UnSubscribeTopic(_rrm_users[0].activationcode);
			_rrm_users[0].activationcode = mn;
			rr_manager.instance._firebseAuth.SubscribeTopic(_rrm_users[0].activationcode);
			dynamicDB.UpdateRecord<rrm_user>(_rrm_users[0]);
		}
	}

	/// <summary>
	/// Creates the local user only when no row has this id yet. If a row for the same id exists, it
	/// is kept as it is, with its old activation code and postcode, and all parameters are ignored.
	/// When a user is created, any other user rows are wiped first so the table stays at one row.
	/// The contact email defaults to the sign-in email, and the user joins both the ac and ac_p
	/// topics.
	/// </summary>
	public void AddUserSignIn(string id, string n, string e, string p, string ac, int synced = 0){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user WHERE userid = '"+id+"'");
	rr_manager.instance.DebugLog("AddUserSignIn POSTCODE "+p);
		if(_rrm_users.Count==0){
	rr_manager.instance.DebugLog("AddUserSignIn POSTCODE"+p);
			dynamicDB.DeleteAll<rrm_user>();

			rrm_user _rrm_user = new rrm_user();
			_rrm_user.userid = id;
			_rrm_user.name = n;
			_rrm_user.email = e;
			_rrm_user.synced = synced;
			_rrm_user.postcode = p;
			rr_manager.instance._firebseAuth.SubscribeTopic(ac+"_"+p);
			rr_manager.instance._firebseAuth.SubscribeTopic(ac);
			_rrm_user.activationcode = ac;
			rr_manager.instance._currentActivationCode = ac;
			
			_rrm_user.contactemail = e;
			dynamicDB.Insert<rrm_user>(_rrm_user);
			// _userPath is built from rr_manager's _currentUserID, not from id, so that field must
			// already hold the signed-in user before this runs. Image files are later looked up
			// and deleted under this folder.
			rr_manager.instance._userPath = System.IO.Path.Combine(Application.persistentDataPath,rr_manager.instance._currentUserID.ToString()); 

		}
		else{
			rr_manager.instance.DebugLog("I HAVE USER WITH "+_rrm_users[0].activationcode);
		}
	}

	/// <summary>
	/// Unlike sign-in, this always replaces the stored user. If exactly one old row exists, its two
	/// topics are dropped first. The table is then wiped and the new row inserted, so signing up
	/// again under the same id simply overwrites it.
	/// </summary>
	public void AddUserSignUp(string id, string n, string e, string p, string ac, int synced = 0){
		List<rrm_user> _rrm_users = dynamicDB.Select<rrm_user>("Select * from rrm_user");
		if(_rrm_users.Count==1){
			rr_manager.instance._firebseAuth.UnSubscribeTopic(_rrm_users[0].activationcode+"_"+_rrm_users[0].postcode);
			rr_manager.instance._firebseAuth.UnSubscribeTopic(_rrm_users[0].activationcode);
		}
		dynamicDB.DeleteAll<rrm_user>();
		rrm_user _rrm_user = new rrm_user();
		_rrm_user.userid = id;
		_rrm_user.name = n;
		_rrm_user.email = e;
		_rrm_user.synced = synced;
		_rrm_user.postcode = p;
		_rrm_user.contactemail = e;
		_rrm_user.activationcode = ac;
		rr_manager.instance._firebseAuth.SubscribeTopic(ac+"_"+p);
		rr_manager.instance._firebseAuth.SubscribeTopic(ac);
		rr_manager.instance._currentActivationCode = ac;
		StartCoroutine(partners.instance.GetPartners(false,false,false));
		dynamicDB.Insert<rrm_user>(_rrm_user);
		rr_manager.instance._welcb.Setup();
		rr_manager.instance._userPath = System.IO.Path.Combine(Application.persistentDataPath,rr_manager.instance._currentUserID.ToString()); 

	}

	/// <summary>
	/// Empties all eleven local tables, including rows still waiting to be sent, then reloads scene
	/// 0. This method does not touch topic subscriptions or the files under _userPath.
	/// </summary>
	public void SignOut(){
		dynamicDB.DeleteAll<rrm_user>();
		dynamicDB.DeleteAll<rrm_project>();
		dynamicDB.DeleteAll<rrm_alert>();
		dynamicDB.DeleteAll<rrm_appointment>();
		dynamicDB.DeleteAll<rrm_event>();
		dynamicDB.DeleteAll<rrm_projectdata>();
		dynamicDB.DeleteAll<rrm_projectdataextra>();
		dynamicDB.DeleteAll<rrm_projectplanning>();
		dynamicDB.DeleteAll<rrm_supplierextra>();
		dynamicDB.DeleteAll<rrm_projectholdingcosts>();
		dynamicDB.DeleteAll<rrm_projectsellcosts>();

		SceneManager.LoadScene(0);
	}
	/// <summary>
	/// The single local user row, keyed by userid. activationcode and postcode together name the
	/// topics the user is subscribed to.
	/// </summary>
	public class rrm_user
	{
		[EasySQLiteManager.PrimaryKey]
		public string userid { get; set;}
	    public string name { get; set;}
	    public string email { get; set;}
		public string postcode { get; set;}
		public string contactemail { get; set;}
	    public string contactphone { get; set;}
		public string activationcode { get; set;}
		public int synced { get; set;}
	}

	/// <summary>
	/// Second stage of the upload chain. Each project data row of the current user is dispatched by
	/// its synced code: 3 to EditProjectData, 2 to DeleteProjectData and 1 to AddProjectData on
	/// rrm_Database, with npd counting the started coroutines. Rows at 0 are skipped. The wait
	/// coroutine then hands over to appointments.
	/// </summary>
	public void SyncProjectDatas(){

		npd = 0;
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_projectdatas.Count; i++) {
			if(_rrm_projectdatas[i].synced==3){
				npd++;				
				StartCoroutine(rrm_Database.instance.EditProjectData(_rrm_projectdatas[i].projectid, _rrm_projectdatas[i].projectdataid, _rrm_projectdatas[i].roomid,
				_rrm_projectdatas[i].length,
	            _rrm_projectdatas[i].width,
	            _rrm_projectdatas[i].height,
	            _rrm_projectdatas[i].comment,
	            _rrm_projectdatas[i].startdate,
				_rrm_projectdatas[i].enddate,
				_rrm_projectdatas[i].image, null,false));
			}
			else if(_rrm_projectdatas[i].synced==2){
				npd++;
				StartCoroutine(rrm_Database.instance.DeleteProjectData(_rrm_projectdatas[i].projectid, _rrm_projectdatas[i].projectdataid,false));
			}
			else if(_rrm_projectdatas[i].synced==1){				
				npd++;

	rr_manager.instance.DebugLog("SyncPJD "+_rrm_projectdatas[i].comment);		

				// For adds, the row's current local id and -1 are passed as the last two
				// arguments. The restore pass instead sends 0 followed by the id, so the two call
				// shapes must not be mixed up.
				StartCoroutine(rrm_Database.instance.AddProjectData(_rrm_projectdatas[i].projectid, _rrm_projectdatas[i].roomid,
				_rrm_projectdatas[i].length,
	            _rrm_projectdatas[i].width,
	            _rrm_projectdatas[i].height,
	            _rrm_projectdatas[i].comment,
	            _rrm_projectdatas[i].startdate,
				_rrm_projectdatas[i].enddate,
				_rrm_projectdatas[i].image, null,false,_rrm_projectdatas[i].projectdataid,-1));
			}

		}
		StartCoroutine(WaitForProjectDataSync());
	}

	/// <summary>
	/// Polls once per frame. If nothing needed sending, npd is already zero, so the loop never runs
	/// and SyncAppointments is called inside the StartCoroutine call itself, before
	/// SyncProjectDatas returns.
	/// </summary>
	IEnumerator WaitForProjectDataSync(){
		while(npd>0){
	rr_manager.instance.DebugLog("WaitForProjectDataSync");
			yield return null;
		}
		SyncAppointments();
	}

	/// <summary>
	/// Fills rrm_projectdatas with every space of the user across all projects, leaving out rows
	/// marked 2.
	/// </summary>
	public void GetAllLocalDatas(bool order = false){
		rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"'");
	}

	/// <summary>
	/// Limits the list to the current project. With order true the highest id comes first, so ids
	/// 12, 7, -1 and -2 appear in that order and locally allocated negative ids end up last.
	/// </summary>
	public void GetLocalDatas(bool order = false){
		if(order){
			rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" ORDER BY projectdataid DESC");
		}
		else{
			rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID);
		}
	}

	/// <summary>
	/// GetDataColor, GetDataRoom, GetDataComment and GetDataRoomComment each look up one
	/// non-deleted space of the current project by id. They return an empty string when zero or
	/// several rows match. Colour and space name come from rrm_guestlocal, keyed by the row's
	/// roomid.
	/// </summary>
	public string GetDataColor(int pdid){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid);
		rr_manager.instance.DebugLog("GetDataRoomComment "+_rrm_projectdatas.Count);
		if(_rrm_projectdatas.Count==1){
			return rrm_guestlocal.instance.GetColor(_rrm_projectdatas[0].roomid);
		}
		return string.Empty;
	}
	public string GetDataRoom(int pdid){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid  = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid);
		rr_manager.instance.DebugLog("GetDataRoomComment "+_rrm_projectdatas.Count);
		if(_rrm_projectdatas.Count==1){
			return rrm_guestlocal.instance.GetSpace(_rrm_projectdatas[0].roomid);
		}
		return string.Empty;
	}	

	public string GetDataComment(int pdid){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid);
		rr_manager.instance.DebugLog("GetDataRoomComment "+_rrm_projectdatas.Count);
		if(_rrm_projectdatas.Count==1){
			return _rrm_projectdatas[0].comment;
		}
		return string.Empty;
	}

	/// <summary>
	/// With sep " - ", a space Kitchen with the comment north wall gives "Kitchen - north wall". An
	/// empty comment returns just the space name, with no trailing separator.
	/// </summary>
	public string GetDataRoomComment(int pdid, string sep = " "){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid);
		rr_manager.instance.DebugLog("GetDataRoomComment "+_rrm_projectdatas.Count);
		if(_rrm_projectdatas.Count==1){
			if(string.IsNullOrEmpty(_rrm_projectdatas[0].comment)){
				return rrm_guestlocal.instance.GetSpace(_rrm_projectdatas[0].roomid);
			}
			return rrm_guestlocal.instance.GetSpace(_rrm_projectdatas[0].roomid) + sep + _rrm_projectdatas[0].comment;
		}
		return string.Empty;
	}

	/// <summary>
	/// Builds labels for a space picker. Entry 0 is the extra placeholder, followed by one entry
	/// per space of the current project in query order, with the comment in brackets when present,
	/// for example "Kitchen (north wall)". Because GetLocalDatas runs first and replaces
	/// rrm_projectdatas, label i+1 lines up with rrm_projectdatas[i].
	/// </summary>
	public List<string> GetDataSpaces(string extra = "SELECT SPACE/ROOM"){
GetLocalDatas(false);
		List<string> _spaces = new List<string>();
		_spaces.Add(extra);
		for(int i=0;i<rrm_projectdatas.Count;i++){
			string _space = rrm_guestlocal.instance.GetSpace(rrm_projectdatas[i].roomid);
			if(!string.IsNullOrEmpty(rrm_projectdatas[i].comment)){
				_space +=" ("+rrm_projectdatas[i].comment+")";
			}
			_spaces.Add(_space);
		}

		return _spaces;
	}

	/// <summary>
	/// Inserts one space row for the current user. A negative pdid asks for a fresh local id: if
	/// the lowest id in the whole table (all users) is at or below pdid, the new id becomes one
	/// below it. With existing ids -3, 2 and 9, a request for -1 yields -4; with only positive ids,
	/// -1 is used as given. Non-negative ids are stored unchanged.
	/// </summary>
	public void AddProjectData(int pid, int pdid, int r, float l, float w, float h, string c, string img, int sd, int ed, int synced, bool setup=true){
		if(pdid<0){
			List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata ORDER BY projectdataid ASC");
			if(_rrm_projectdatas.Count>0){
				if(_rrm_projectdatas[0].projectdataid<=pdid){
					pdid = _rrm_projectdatas[0].projectdataid-1;
				}
			}
		}
		rr_manager.instance.DebugLog("ADD DATA PROJECT ID = "+pdid);
		rrm_projectdata _rrm_projectdata = new rrm_projectdata();
		_rrm_projectdata.userid = rr_manager.instance._currentUserID;
		_rrm_projectdata.projectid = pid;
		_rrm_projectdata.projectdataid = pdid;
		_rrm_projectdata.roomid = r;
		_rrm_projectdata.length = l;
		_rrm_projectdata.height = h;
		_rrm_projectdata.width = w;
		_rrm_projectdata.comment = c;
		_rrm_projectdata.image = img;
		_rrm_projectdata.startdate = sd;
		_rrm_projectdata.enddate = ed;
		_rrm_projectdata.synced = synced;
		dynamicDB.Insert<rrm_projectdata>(_rrm_projectdata);

		// Sync paths pass setup false so no screen is rebuilt. With true, the shared list is
		// reloaded before _cldt.Setup(true) is called.
		if(setup){
			GetLocalDatas(false);
			rr_manager.instance._cldt.Setup(true);
		}
	}

	/// <summary>
	/// Finds the row by current user, project and id. With newpdid 0 the fields are overwritten in
	/// place. Otherwise the row is deleted and re-inserted under newpdid with synced 0, keeping the
	/// stored roomid rather than r. When no row matches, nothing happens, including the screen
	/// refresh.
	/// </summary>
	public void EditProjectData(int pid, int pdid, int r, float l, float w, float h, string c, string img, int sd, int ed, int synced, bool setup=true, int newpdid = 0){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		if(_rrm_projectdatas.Count>0){
			if(newpdid==0){
				_rrm_projectdatas[0].roomid = r;
				_rrm_projectdatas[0].length = l;
				_rrm_projectdatas[0].width = w;
				_rrm_projectdatas[0].height = h;
				_rrm_projectdatas[0].comment = c;
				_rrm_projectdatas[0].image = img;
				_rrm_projectdatas[0].startdate = sd;
				_rrm_projectdatas[0].enddate = ed;
				// A row still at 1 has never been sent, so an edit leaves it at 1 and it later
				// goes out as a single add carrying the new values. Changing it to 3 would make
				// SyncProjectDatas send it as an edit instead of an add.
				if(synced==3 && _rrm_projectdatas[0].synced==1){
					synced = 1;
				}
				_rrm_projectdatas[0].synced = synced;
				dynamicDB.UpdateRecord<rrm_projectdata>(_rrm_projectdatas[0]);
			}
			else{
				dynamicDB.Delete<rrm_projectdata>(_rrm_projectdatas[0]);
				// Passing newpdid through AddProjectData means a negative value still goes through
				// the fresh-id allocation.
				AddProjectData(pid, newpdid, _rrm_projectdatas[0].roomid, l, w, h, c, img, sd, ed, 0, false);
			}

			if(setup){
				GetLocalDatas(false);
				rr_manager.instance._cldt.Setup(true);
			}			
		}

	}

	/// <summary>
	/// Removes one space and everything that depends on it. Image files named in the row, split on
	/// "::", are deleted from _userPath together with their .png twins, and
	/// rrm_Database.DeleteImage is started for each file that was present. With synced 2, a row
	/// still at 1 is dropped outright, and any other row is kept but marked 2 so the next
	/// SyncProjectDatas sends a delete. Any other synced value deletes the row at once. It requires
	/// exactly one match.
	/// </summary>
	public void DeleteProjectData(int pid, int pdid, int synced, bool setup = true){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		if(_rrm_projectdatas.Count==1){			
			if(!string.IsNullOrEmpty(_rrm_projectdatas[0].image)){

				string[] _images = System.Text.RegularExpressions.Regex.Split(_rrm_projectdatas[0].image, "\\:\\:");
				for(int j=0;j<_images.Length;j++){
					string _f = System.IO.Path.Combine(rr_manager.instance._userPath,_images[j]);
					if(System.IO.File.Exists(_f))
					{
						System.IO.File.Delete(_f);
						 StartCoroutine(rrm_Database.instance.DeleteImage(_images[j]));
					}
					// ChangeExtension accepts "png" without the dot and still gives name.png.
					string _png = System.IO.Path.ChangeExtension(_images[j],"png");
					string _fpng = System.IO.Path.Combine(rr_manager.instance._userPath,_png);
					if(System.IO.File.Exists(_fpng))
					{
						System.IO.File.Delete(_fpng);
						 StartCoroutine(rrm_Database.instance.DeleteImage(_png));
					}
				}							
			}
			if(synced == 2){
				if(_rrm_projectdatas[0].synced==1){
					dynamicDB.Delete<rrm_projectdata>(_rrm_projectdatas[0]);
				}
				else{
					_rrm_projectdatas[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_projectdata>(_rrm_projectdatas[0]);
				}
			}
			else{
				dynamicDB.Delete<rrm_projectdata>(_rrm_projectdatas[0]);
			}
			// Runs for both hard and soft deletes. Extras, plannings and supplier extras of this
			// space are marked 2 rather than removed, which hides them from the != 2 queries and
			// queues them as deletes.
			DeleteProjectDataDependecies(pid, pdid);
			if(setup){
				GetLocalDatas(false);
				rr_manager.instance._cldt.Setup(false);
			}			
		}
	}

	/// <summary>
	/// Applies one incoming space. If it is missing locally, it is inserted with synced 0. An
	/// existing row is overwritten only while it is at 0, so local changes still waiting to go out
	/// (1, 2 or 3) take precedence over the incoming copy. Two or more matches leave everything
	/// unchanged.
	/// </summary>
	public void SyncProjectData(string uid, int pid, int pdid, int r, float l, float w, float h, string c, string img, int sd, int ed){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		if(_rrm_projectdatas.Count==0){
			AddProjectData(pid, pdid, r, l, w, h, c, img, sd, ed, 0, false);
		}
		else{
			if(_rrm_projectdatas.Count==1){
				if(_rrm_projectdatas[0].synced==0){
					EditProjectData(pid, pdid, r, l, w, h, c, img, sd, ed, 0, false);
				}
			}
		}
	}

	/// <summary>
	/// Removes the user's local spaces whose ids are not in projectdataids, except rows at 1, which
	/// have never been sent. Removal uses synced 0, so it is a hard delete that also erases image
	/// files and marks dependants 2. Rows at 2 or 3 that are missing from the list are dropped as
	/// well.
	/// </summary>
	public void CheckLocalProjectDatas(string uid, List<int> projectdataids){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_projectdatas.Count; i++) {
			if(!projectdataids.Contains(_rrm_projectdatas[i].projectdataid)){
				if(_rrm_projectdatas[i].synced!=1){
					DeleteProjectData(_rrm_projectdatas[i].projectid, _rrm_projectdatas[i].projectdataid,0, false);					
				}
			}
		}
	}

	public bool DoesProjectDataExist(string uid, int pid, int pdid){
		List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		if(_rrm_projectdatas.Count==0){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Planning stage of the upload chain, reached after data extras; supplier extras follow it. It
	/// uses the same 3/2/1 dispatch, counted in nppl. The add call lists bespoketree before actual
	/// while the edit call lists actual first, so keep each call's own order when changing one.
	/// </summary>
	public void SyncProjectPlannings(){

		nppl = 0;
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_projectplannings.Count; i++) {
			if(_rrm_projectplannings[i].synced==3){
				nppl++;
				StartCoroutine(rrm_Database.instance.EditProjectPlanning(_rrm_projectplannings[i].image,_rrm_projectplannings[i].supplier,_rrm_projectplannings[i].unit,
				_rrm_projectplannings[i].projectplanningid, _rrm_projectplannings[i].projectid, _rrm_projectplannings[i].projectdataid,
				_rrm_projectplannings[i].plan,
	            _rrm_projectplannings[i].elementproductid,
				_rrm_projectplannings[i].supplierid,
	            _rrm_projectplannings[i].product,
	            _rrm_projectplannings[i].quantity,
	           _rrm_projectplannings[i].sku,
				_rrm_projectplannings[i].price,
				_rrm_projectplannings[i].actual,
				_rrm_projectplannings[i].bespoketree, null,false));
			}
			else if(_rrm_projectplannings[i].synced==2){
				nppl++;
				StartCoroutine(rrm_Database.instance.DeleteProjectPlanning(_rrm_projectplannings[i].projectplanningid, _rrm_projectplannings[i].projectid, _rrm_projectplannings[i].plan, false));
			}
			else if(_rrm_projectplannings[i].synced==1){
				nppl++;
				StartCoroutine(rrm_Database.instance.AddProjectPlanning(
				_rrm_projectplannings[i].image,_rrm_projectplannings[i].supplier,_rrm_projectplannings[i].unit, _rrm_projectplannings[i].projectid,
				_rrm_projectplannings[i].projectdataid,
				_rrm_projectplannings[i].plan,
	            _rrm_projectplannings[i].elementproductid,
				_rrm_projectplannings[i].supplierid,
	            _rrm_projectplannings[i].product,
	            _rrm_projectplannings[i].quantity,
                _rrm_projectplannings[i].sku,
				_rrm_projectplannings[i].price,
				_rrm_projectplannings[i].bespoketree,
				_rrm_projectplannings[i].actual,
				 null,false,_rrm_projectplannings[i].projectplanningid,-1));
			}
		}
		StartCoroutine(WaitForProjectPlanningSync());
	}
	IEnumerator WaitForProjectPlanningSync(){
		while(nppl>0){
	rr_manager.instance.DebugLog("WaitForProjectPlanningSync");
			yield return null;
		}
		SyncSupplierExtras();
	}

	/// <summary>
	/// Leaves at most the one non-deleted planning with this id and plan of the current project in
	/// rrm_projectplannings. An empty list means no match.
	/// </summary>
	public void GetProjectPlanningFromID(int p,int _projectplanningid){
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND projectplanningid = "+_projectplanningid);
rr_manager.instance.DebugLog("GetProjectPlanningFromID NUMBER PRODUCT PLANNING IS "+rrm_projectplannings.Count+":"+p+_projectplanningid);

	}

		/// <summary>
		/// Matches on the full bespoketree text. Its single quotes are doubled by SqlText because
		/// the value sits inside a single-quoted literal.
		/// </summary>
		public void GetProjectPlanningFromBespoke(int p,string _bespoketree){
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND bespoketree = '"+SqlText(_bespoketree,'\'')+"'");
rr_manager.instance.DebugLog("GetProjectPlanningFromBespoke NUMBER PRODUCT PLANNING IS "+rrm_projectplannings.Count+":"+_bespoketree);

	}

	/// <summary>
	/// Builds a display name for rrm_projectplannings[i] from its product and its colon-separated
	/// bespoketree. With more than four parts, part 3 and, when it is not empty, part 4 are put in
	/// front: tree w:x:y:Oak:Matt with product Door gives "Oak Matt Door", and w:x:y:Oak: gives
	/// "Oak Door". Shorter trees leave the product name as it is. The list must already be filled
	/// and i must lie within it.
	/// </summary>
	public string GetFullProductName(int i){
		if(rrm_projectplannings.Count==0){
			return string.Empty;
		}
		string _name = rrm_projectplannings[i].product;

		if(!string.IsNullOrEmpty(rrm_projectplannings[i].bespoketree)){
			string[] sd = rrm_projectplannings[i].bespoketree.Split(':');
// Reading part 3 here needs a non-empty tree to have at least four parts.
rr_manager.instance.DebugLog("bespoketree "+sd.Length+":"+sd[3]);
			if(sd.Length>4){
				if(string.IsNullOrEmpty(sd[4])){
					_name = sd[3]+" "+_name;
				}
				else{
					_name = sd[3]+" "+sd[4]+" "+_name;
				}
			}
		}
		else{
			rr_manager.instance.DebugLog("NO bespoketree");
		}		
		return _name;
	}

	/// <summary>
	/// Feeds the product list of one space to _npln. For each non-deleted planning of plan p in
	/// space pdid, it resolves the element id and finish from the element product id through
	/// rrm_guestlocal, builds a display name and passes the row's values to AddSpaceProductData.
	/// ShowSpaceProducts(true) is called once, and only when there is at least one row. Results
	/// stay in a local list, so rrm_projectplannings is not changed.
	/// </summary>
	public void GetProjectPlannings(int p, int pdid){
		
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND projectdataid = "+pdid);
rr_manager.instance.DebugLog("NUMBER PRODUCT PLANNING IS "+_rrm_projectplannings.Count+":PROJECT DATA ID IS "+pdid);
		if(_rrm_projectplannings.Count>0){
			rr_manager.instance._npln.ShowSpaceProducts(true);
			for (int i = 0; i < _rrm_projectplannings.Count; i++) {
				int _epid = _rrm_projectplannings[i].elementproductid;

				int _eid = rrm_guestlocal.instance.GetElementIDFromElementProduct(_epid);
				int _ef =  rrm_guestlocal.instance.GetElementFinishFromElementProduct(_epid);
				string _name = _rrm_projectplannings[i].product;
				
rr_manager.instance.DebugLog("ELEMENT PRODUCT ID = "+_epid+" :ELEMENT ID "+_eid+" FINISH: "+_ef+" :NAME "+_name+":"+_rrm_projectplannings[i].bespoketree);
				// An empty stored product name falls back to the name rrm_guestlocal gives for the
				// element product id and sku. The bespoke prefix is then applied the same way as
				// in GetFullProductName.
				if(string.IsNullOrEmpty(_name)){
					_name = rrm_guestlocal.instance.GetProductNameFromElementProductID(_epid,_rrm_projectplannings[i].sku);
				}

				if(!string.IsNullOrEmpty(_rrm_projectplannings[i].bespoketree)){
					string[] sd = _rrm_projectplannings[i].bespoketree.Split(':');
rr_manager.instance.DebugLog("bespoketree "+sd.Length+":"+sd[3]);
					if(sd.Length>4){
						if(string.IsNullOrEmpty(sd[4])){
							_name = sd[3]+" "+_name;
						}
						else{
							_name = sd[3]+" "+sd[4]+" "+_name;
						}
					}
				}
				else{
					rr_manager.instance.DebugLog("NO bespoketree");
				}

				rr_manager.instance._npln.AddSpaceProductData(_eid, _ef, _name, _rrm_projectplannings[i].quantity,
				_rrm_projectplannings[i].price, _epid,
				_rrm_projectplannings[i].bespoketree,
				_rrm_projectplannings[i].sku,
				_rrm_projectplannings[i].projectplanningid,
				_rrm_projectplannings[i].projectdataid,
				_rrm_projectplannings[i].supplierid);
			}
		}
	}

	/// <summary>
	/// Fills rrm_projectplannings for supplier views. With s left at "Local Supplier", it keeps
	/// rows whose supplier is anything other than providername; with any other s, it keeps rows
	/// whose supplier equals s. A negative pdid covers all spaces of the current project. Supplier
	/// text is wrapped in double quotes, so SqlText doubles double quotes here.
	/// </summary>
	public void GetProjectPlanningProjectDataSupplier(string providername, int pdid,int p = 1, string s = "Local Supplier"){
rr_manager.instance.DebugLog("GetProjectPlanningProjectDataSupplier:"+pdid);

		if(s.Equals("Local Supplier")){
			if(pdid<0){
				rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND supplier != \""+SqlText(providername,'"')+"\"");
			}
			else{
			rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND projectdataid = "+pdid+" AND supplier != \""+SqlText(providername,'"')+"\"");
			}
		}
		else{
			if(pdid<0){
				rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND supplier = \""+SqlText(s,'"')+"\"");
			}
			else{
				rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND projectdataid = "+pdid+" AND  supplier = \""+SqlText(s,'"')+"\"");
			}
		}
	}
	/// <summary>
	/// Loads both the plannings and the data extras of plan p for the current project into the
	/// shared lists, then refreshes whichever budget screen is open. _npln is checked first and
	/// returns early, so _bugt and _prgs are refreshed only when it is inactive. Those two are
	/// checked independently and can both run.
	/// </summary>
	public void GetProjectPlannings(int p){
		
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);
		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);

rr_manager.instance.DebugLog("NUMBER OF PLANNING IS "+rrm_projectplannings.Count+":EXTRA "+rrm_projectdataextras.Count);
		if(rr_manager.instance._npln.active){
			for (int i = 0; i < rrm_projectplannings.Count; i++) {
				// Each planning's own space row supplies its label, for example "Kitchen (north
				// wall)". Row 0 is read directly, so the planning's space must exist and must not
				// be marked 2.
				List<rrm_projectdata> _rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+rrm_projectplannings[i].projectdataid);				
				
				 string _sname = rrm_guestlocal.instance.GetSpaceName(_rrm_projectdatas[0].roomid);
				 if(!string.IsNullOrEmpty(_rrm_projectdatas[0].comment)){
	 				_sname = _sname+" ("+_rrm_projectdatas[0].comment +")";
	 			}

				// The budget for a line is unit price times quantity, so 12.5 times 4 gives 50. It
				// is passed together with the actual spend for that line.
				float _calc = rrm_projectplannings[i].price * rrm_projectplannings[i].quantity;
				float _act = rrm_projectplannings[i].actual;



				 rr_manager.instance.DebugLog("GetProjectPlannings ProjectDATA ID is "+rrm_projectplannings[i].projectdataid);
				 rr_manager.instance._npln.AddProjectDataBudget(_sname,_calc,_act,rrm_projectplannings[i].projectdataid);				
			}
			return;
		}
		if(rr_manager.instance._bugt.active){
			rr_manager.instance._bugt.ClearData();
			// The budget page warns whenever there are no plannings. The progress page below also
			// counts data extras and warns only when both lists are empty.
			if(rrm_projectplannings.Count==0){
				rr_manager.instance.ShowPopup("Budget Warning","Please add some project planning to this plan.");
			}
			rr_manager.instance._bugt.SetValues(p, true);
		}
		if(rr_manager.instance._prgs.active){
			rr_manager.instance._prgs.ClearData();
			if(rrm_projectplannings.Count==0 && rrm_projectdataextras.Count == 0){
				rr_manager.instance.ShowPopup("Budget Progress Warning","Please add some project planning to this plan.");
			}
			rr_manager.instance._prgs.GetSpaceData(p);
			rr_manager.instance._prgs.UpdateLists();
		}
	}

	/// <summary>
	/// Narrows the shared planning list to one space, one element product and one plan of the
	/// current project.
	/// </summary>
	public void GetProjectPlanning(int pdid, int epid,int p){
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid+" AND elementproductid = "+epid+" AND plan = "+p);
	}

	/// <summary>
	/// Deletes the row outright whatever its synced value; unlike DeleteProjectPlanning, it never
	/// marks a row 2. The product and option dropdowns of _npln are then reset to their first
	/// entry.
	/// </summary>
	public void RemoveProjectPlanning(int ppid){
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectplanningid = "+ppid);
		if(rrm_projectplannings.Count>0){
			dynamicDB.Delete<rrm_projectplanning>(rrm_projectplannings[0]);
			rr_manager.instance._npln._optionDD.value = 0;
			rr_manager.instance._npln._productDD.value = 0;

		}
	}

	/// <summary>
	/// Inserts one planning line. bspkimage, bspksupplier and bspkunit go to image, supplier and
	/// unit; pr goes to product, ed to sku, prc to price, act to actual, epid to element product
	/// and spid to supplier id. A negative ppid gets a fresh local id below the lowest existing
	/// one, as in AddProjectData.
	/// </summary>
	public void AddProjectPlanning(string bspkimage, string bspksupplier, string bspkunit, int ppid, int pid, string pr, int pdid, int p, int q, string ed, float prc,float act, int epid, string _bespoketree, int spid, int synced, bool setup=true){
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND projectdataid = "+pdid );

		// The first planning line in a space records when planning started. The check counts rows
		// in every synced state, for the current project rather than pid. It sends an analytics
		// event with the space name, saves the current time in PlayerPrefs under
		// code_startplan_space, and subscribes to a topic with that same name.
		if(_rrm_projectplannings.Count==0){
			string _sp = GetDataRoom(pdid);
			rr_manager.instance._firebseAuth.SetEvent("started_planning",_sp,rr_manager.instance._currentUserEmail);
			string _sT = rr_manager.instance.getStringFromDatetime(System.DateTime.Now);
			string _topic = rr_manager.instance._currentActivationCode+"_startplan_"+_sp;
				rr_manager.instance.DebugLog("topic AddProjectPlanning "+_topic);
			PlayerPrefs.SetString(_topic,_sT);
			rr_manager.instance._firebseAuth.SubscribeTopic(_topic);
			PlayerPrefs.Save();
		}

		if(ppid<0){
			List<rrm_projectplanning> _ppd = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning ORDER BY projectplanningid ASC");
			if(_ppd.Count>0){
				if(_ppd[0].projectplanningid<=ppid){
					ppid = _ppd[0].projectplanningid-1;
				}
			}
		}
		rrm_projectplanning _rrm_projectplanning = new rrm_projectplanning();
		_rrm_projectplanning.userid = rr_manager.instance._currentUserID;
		_rrm_projectplanning.projectid = pid;
		_rrm_projectplanning.projectdataid = pdid;
		_rrm_projectplanning.projectplanningid = ppid;
		_rrm_projectplanning.plan = p;
		_rrm_projectplanning.elementproductid = epid;
		_rrm_projectplanning.supplierid = spid;
		_rrm_projectplanning.product = pr;
		_rrm_projectplanning.supplier = bspksupplier;
		_rrm_projectplanning.unit = bspkunit;
		_rrm_projectplanning.image = bspkimage;
		_rrm_projectplanning.sku = ed;
		_rrm_projectplanning.quantity = q;
		_rrm_projectplanning.price = prc;
		_rrm_projectplanning.bespoketree = _bespoketree;
		_rrm_projectplanning.actual = act;
		_rrm_projectplanning.synced = synced;
		dynamicDB.Insert<rrm_projectplanning>(_rrm_projectplanning);

		// With setup, the planning screen is pointed at the stored ppid and reloads the chosen
		// product and bespoke tree.
		if(setup){
			rr_manager.instance._npln.UpdatePP (ppid);
			rr_manager.instance._npln.ReloadProduct(0,epid,pdid,ppid,_bespoketree);
		}

	}

	/// <summary>
	/// Finds the row by current user, project, planning id and plan. The in-place path overwrites
	/// every field, storing an empty string instead of null for product and bespoketree. synced
	/// follows the same rule as EditProjectData: a row at 1 stays at 1 when asked for 3. With
	/// newppid set, the row is deleted and re-added under newppid with synced 0.
	/// </summary>
	public void EditProjectPlanning(string bspkimage, string bspksupplier, string bspkunit, int ppid, int pid, string pr, int pdid, int p, int q, string ed, float prc,float act, int epid, string _bespoketree, int spid, int synced, bool setup = true, int newppid = 0){
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectplanningid = "+ppid+" AND plan = "+p);
		if(_rrm_projectplannings.Count>0){
			if(newppid==0){
				_rrm_projectplannings[0].projectdataid = pdid;
				_rrm_projectplannings[0].elementproductid = epid;
				_rrm_projectplannings[0].supplierid = spid;
				if(string.IsNullOrEmpty(pr)){
					_rrm_projectplannings[0].product = string.Empty;
				}
				else{
					_rrm_projectplannings[0].product = pr;
				}
				_rrm_projectplannings[0].supplier = bspksupplier;
				_rrm_projectplannings[0].unit = bspkunit;
				_rrm_projectplannings[0].image = bspkimage;
				_rrm_projectplannings[0].quantity = q;
				_rrm_projectplannings[0].sku = ed;
				_rrm_projectplannings[0].price = prc;
				_rrm_projectplannings[0].actual = act;
				if(string.IsNullOrEmpty(_bespoketree)){
					_rrm_projectplannings[0].bespoketree = string.Empty;
				}
				else{
					_rrm_projectplannings[0].bespoketree = _bespoketree;
				}
				if(synced==3 && _rrm_projectplannings[0].synced==1){
					synced = 1;
				}
				_rrm_projectplannings[0].synced = synced;
			}
			else{
				DeleteProjectPlanning(ppid, pid, p, 0, false);
				AddProjectPlanning(bspkimage, bspksupplier, bspkunit, newppid, pid, pr, pdid, p, q, ed, prc,act, epid, _bespoketree, spid, 0,false);				
			}

			dynamicDB.UpdateRecord<rrm_projectplanning>(_rrm_projectplannings[0]);

			if(setup){
				rr_manager.instance._npln.UpdatePP (ppid);
				rr_manager.instance._npln.ReloadProduct(0,epid,pdid,ppid,_bespoketree);
			}
		}

	}

	/// <summary>
	/// Asked for 2, a row still at 1 is removed and any other row is marked 2; any other synced
	/// value removes it. Row 0 is read without a count check, so the planning must exist. setup
	/// resets _npln's dropdowns and recomputes its budget.
	/// </summary>
	public void DeleteProjectPlanning(int ppid,int pid, int p, int synced, bool setup =true){
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectplanningid = "+ppid+" AND plan = "+p);
		if(synced==2){
			if(_rrm_projectplannings[0].synced==1){
				dynamicDB.Delete<rrm_projectplanning>(_rrm_projectplannings[0]);
			}
			else{
				_rrm_projectplannings[0].synced = 2;
				dynamicDB.UpdateRecord<rrm_projectplanning>(_rrm_projectplannings[0]);
			}
		}	
		else{
			dynamicDB.Delete<rrm_projectplanning>(_rrm_projectplannings[0]);
		}

		if(setup){
			rr_manager.instance._npln._optionDD.value = 0;
			rr_manager.instance._npln._productDD.value = 0;
			rr_manager.instance._npln.GetBudget();
		}
	}

	/// <summary>
	/// Applies one incoming planning: inserts it when absent, overwrites only a row at 0, and
	/// leaves rows with pending local changes alone. Several matches change nothing.
	/// </summary>
	public void SyncProjectPlanning(string bi, string bs, string bu,string uid, int ppid, int pid, string pr, int pdid, int p, int q, string ed, float prc,float act, int epid, string _bespoketree, int spid){
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectplanningid = "+ppid+" AND plan = "+p);
		if(_rrm_projectplannings.Count==0){
			AddProjectPlanning(bi, bs, bu, ppid, pid, pr, pdid, p, q, ed, prc,act, epid, _bespoketree, spid, 0 ,false);
		}
		else{
			if(_rrm_projectplannings.Count==1){
				if(_rrm_projectplannings[0].synced==0){
					EditProjectPlanning(bi, bs, bu, ppid, pid, pr, pdid, p, q, ed, prc,act, epid, _bespoketree, spid, 0, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes the user's plannings whose ids are absent from the incoming list, keeping
	/// unsent rows at 1. Each deletion is looked up under the current user.
	/// </summary>
	public void CheckLocalProjectPlannings(string uid, List<int> projectplanningids){
		List<rrm_projectplanning> _rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_projectplannings.Count; i++) {
			if(!projectplanningids.Contains(_rrm_projectplannings[i].projectplanningid)){
				if(_rrm_projectplannings[i].synced!=1){
					DeleteProjectPlanning(_rrm_projectplannings[i].projectplanningid, _rrm_projectplannings[i].projectid,_rrm_projectplannings[i].plan,0, false);
				}
			}
		}
	}

	/// <summary>
	/// Loads one project's holding-cost rows for uid into rrm_projectholdingcostings. There is no
	/// synced filter, so rows marked 2 are included.
	/// </summary>
	public void GetHoldingCost(string uid, int pid){
		rrm_projectholdingcostings = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+uid+"' AND projectid = "+pid);
		rr_manager.instance.DebugLog("GetHoldingCost "+rrm_projectholdingcostings.Count);
	}

	/// <summary>
	/// Last upload stage, reached after sell costs. Only codes 3 and 1 are sent here; a
	/// holding-cost row marked 2 is not dispatched by this pass and stays at 2.
	/// </summary>
	public void SyncHoldingCosts(){

		nhc = 0;
		List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_projectholdingcostss.Count; i++) {
			if(_rrm_projectholdingcostss[i].synced==3){
				nhc++;
				StartCoroutine(rrm_Database.instance.EditHoldingCost(_rrm_projectholdingcostss[i].projectholdingcostid,
				_rrm_projectholdingcostss[i].userid,
				_rrm_projectholdingcostss[i].projectid,
				_rrm_projectholdingcostss[i].purchasecost,
	            _rrm_projectholdingcostss[i].stampduty,
	            _rrm_projectholdingcostss[i].deposit,
	            _rrm_projectholdingcostss[i].buycosts,
	            _rrm_projectholdingcostss[i].bankinterest,
				_rrm_projectholdingcostss[i].bankfees,
				_rrm_projectholdingcostss[i].insurance,
				_rrm_projectholdingcostss[i].rates,
				_rrm_projectholdingcostss[i].electricity,
				_rrm_projectholdingcostss[i].gas,
				_rrm_projectholdingcostss[i].water,
				_rrm_projectholdingcostss[i].other,false));
			}
			else if(_rrm_projectholdingcostss[i].synced==1){
				nhc++;
				StartCoroutine(rrm_Database.instance.AddHoldingCost(
				_rrm_projectholdingcostss[i].userid,
				_rrm_projectholdingcostss[i].projectid,
				_rrm_projectholdingcostss[i].purchasecost,
	            _rrm_projectholdingcostss[i].stampduty,
	            _rrm_projectholdingcostss[i].deposit,
	            _rrm_projectholdingcostss[i].buycosts,
	            _rrm_projectholdingcostss[i].bankinterest,
				_rrm_projectholdingcostss[i].bankfees,
				_rrm_projectholdingcostss[i].insurance,
				_rrm_projectholdingcostss[i].rates,
				_rrm_projectholdingcostss[i].electricity,
				_rrm_projectholdingcostss[i].gas,
				_rrm_projectholdingcostss[i].water,
				_rrm_projectholdingcostss[i].other,false,_rrm_projectholdingcostss[i].projectholdingcostid,-1));
			}

		}
		StartCoroutine(WaitForHoldingCostSync());
	}

	/// <summary>
	/// When the chain ends, the first open page among _aptm, _selc and _aapt, checked in that
	/// order, rebuilds from the local tables. Only one page is refreshed even if several are
	/// active.
	/// </summary>
	IEnumerator WaitForHoldingCostSync(){
		while(nhc>0){
			rr_manager.instance.DebugLog("WaitForHoldingCostSync");
			yield return null;
		}

		rr_manager.instance.DebugLog("+++++++++++++++++++++++++++++LETS DO SOMETHING SMART HERE WITH UNWATNTED IMAGES AND SETUP PAGES AGAIN");

		if(rr_manager.instance._aptm.active){
			rr_manager.instance._aptm.Setup(false);
		}
		else if(rr_manager.instance._selc.active){
			rr_manager.instance._selc.SetupData();
		}
		else if(rr_manager.instance._aapt.active){
			rr_manager.instance._aapt.SetupData();
		}
	}

	/// <summary>
	/// Stores a full holding-cost record under uid. The single-letter parameters follow the field
	/// order purchasecost, stampduty, deposit, buycosts, bankinterest, bankfees, insurance, rates,
	/// electricity, gas, water and other. A negative phcid uses the same fresh-id allocation. With
	/// setup, _byhc lays out its cells for the id that was stored.
	/// </summary>
	public void AddHoldingCost(int phcid, string uid, int pid, float pc, float sd, float d, float bc, float bi, float bf, float i, float r, float e, float g, float w, float o, int synced, bool setup = true){
rr_manager.instance.DebugLog("AddHoldingCost:"+phcid);
		if(phcid<0){
			List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts ORDER BY projectholdingcostid ASC");
			if(_rrm_projectholdingcostss.Count>0){
				if(_rrm_projectholdingcostss[0].projectholdingcostid<=phcid){
					phcid = _rrm_projectholdingcostss[0].projectholdingcostid-1;
				}
			}
		}

		rrm_projectholdingcosts _rrm_projectholdingcosts = new rrm_projectholdingcosts();
		_rrm_projectholdingcosts.userid = uid;
		_rrm_projectholdingcosts.projectid = pid;
		_rrm_projectholdingcosts.projectholdingcostid = phcid;
		_rrm_projectholdingcosts.purchasecost =  pc;
		_rrm_projectholdingcosts.stampduty =  sd;
		_rrm_projectholdingcosts.deposit =  d;
		_rrm_projectholdingcosts.buycosts =  bc;
		_rrm_projectholdingcosts.bankinterest =  bi;
		_rrm_projectholdingcosts.bankfees =  bf;
		_rrm_projectholdingcosts.insurance =  i;
		_rrm_projectholdingcosts.rates =  r;
		_rrm_projectholdingcosts.electricity =  e;
		_rrm_projectholdingcosts.gas =  g;
		_rrm_projectholdingcosts.water =  w;
		_rrm_projectholdingcosts.other =  o;
		_rrm_projectholdingcosts.synced = synced;
		dynamicDB.Insert<rrm_projectholdingcosts>(_rrm_projectholdingcosts);

		if(setup){
			rr_manager.instance._byhc.SetUpCells(phcid);
		}
	}

	/// <summary>
	/// Overwrites all twelve cost fields in place, keeping an unsent row at 1 when asked for 3.
	/// With newphcid set, the row is hard-deleted and re-added under the new id with synced 0.
	/// _byhc.SetUpCells receives phcid, the id the call was made with.
	/// </summary>
	public void EditHoldingCost(int phcid, string uid, int pid, float pc, float sd, float d, float bc, float bi, float bf, float i, float r, float e, float g, float w, float o, int synced, bool setup = true, int newphcid = 0){
	List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectholdingcostid = "+phcid);
		if(_rrm_projectholdingcostss.Count>0){
			if(newphcid==0){
				_rrm_projectholdingcostss[0].purchasecost =  pc;
				_rrm_projectholdingcostss[0].stampduty =  sd;
				_rrm_projectholdingcostss[0].deposit =  d;			
				_rrm_projectholdingcostss[0].buycosts =  bc;
				_rrm_projectholdingcostss[0].bankinterest =  bi;
				_rrm_projectholdingcostss[0].bankfees =  bf;
				_rrm_projectholdingcostss[0].insurance =  i;
				_rrm_projectholdingcostss[0].rates =  r;
				_rrm_projectholdingcostss[0].electricity =  e;
				_rrm_projectholdingcostss[0].gas =  g;
				_rrm_projectholdingcostss[0].water =  w;
				_rrm_projectholdingcostss[0].other =  o;
				if(synced==3 && _rrm_projectholdingcostss[0].synced==1){
					synced = 1;
				}
				_rrm_projectholdingcostss[0].synced = synced;
				dynamicDB.UpdateRecord<rrm_projectholdingcosts>(_rrm_projectholdingcostss[0]);
			}
			else{
				DeleteHoldingCost(uid, phcid, pid, 0, false);	
				AddHoldingCost(newphcid,uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, 0, false);				
			}
			if(setup){
			rr_manager.instance._byhc.SetUpCells(phcid);
			}			
		}
	}

	/// <summary>
	/// Arguments come as user, id, project, which is a different order from DeleteProjectPlanning.
	/// Asked for 2, a row at 1 is removed and any other row is marked 2; any other value removes
	/// it.
	/// </summary>
	public void DeleteHoldingCost(string uid, int phcid, int pid, int synced, bool setup = true){
	List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectholdingcostid = "+phcid);
		if(_rrm_projectholdingcostss.Count>0){
			if(synced==2){
				if(_rrm_projectholdingcostss[0].synced==1){
					dynamicDB.Delete<rrm_projectholdingcosts>(_rrm_projectholdingcostss[0]);
				}
				else{
					_rrm_projectholdingcostss[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_projectholdingcosts>(_rrm_projectholdingcostss[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_projectholdingcosts>(_rrm_projectholdingcostss[0]);
			}
		}
	}

	/// <summary>
	/// Applies one incoming holding cost: inserts it when absent and overwrites only a row at 0.
	/// </summary>
	public void SyncHoldingCost(int phcid, string uid, int pid, float pc, float sd, float d, float bc, float bi, float bf, float i, float r, float e, float g, float w, float o){
		List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectholdingcostid = "+phcid);
		if(_rrm_projectholdingcostss.Count==0){
rr_manager.instance.DebugLog("NEED TO ADD HOLDING COST EXTRA");
			AddHoldingCost(phcid,uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, 0, false);
		}
		else{
			if(_rrm_projectholdingcostss.Count==1){
				if(_rrm_projectholdingcostss[0].synced==0){

					EditHoldingCost(phcid,uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, 0, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes holding costs absent from ids, keeping rows at 1.
	/// </summary>
	public void CheckLocalHoldingCosts(string uid, List<int> ids){
		List<rrm_projectholdingcosts> _rrm_projectholdingcostss = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+uid+"'");
		rr_manager.instance.DebugLog("CheckLocalHoldingCosts "+ids.Count+":"+_rrm_projectholdingcostss.Count);		

		for (int i = 0; i < _rrm_projectholdingcostss.Count; i++) {
			if(!ids.Contains(_rrm_projectholdingcostss[i].projectholdingcostid)){
				if(_rrm_projectholdingcostss[i].synced!=1){
					DeleteHoldingCost(uid, _rrm_projectholdingcostss[i].projectholdingcostid,_rrm_projectholdingcostss[i].projectid,0, false);
				}
			}
		}
	}

		/// <summary>
		/// Loads one project's sell-cost rows for uid, rows marked 2 included.
		/// </summary>
		public void GetSellCost(string uid, int pid){
		rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+uid+"' AND projectid = "+pid);
		rr_manager.instance.DebugLog("GetSellCost "+rrm_projectsellcostings.Count);
	}

	/// <summary>
	/// Runs after supplier extras and hands over to holding costs. Like holding costs, it sends
	/// only codes 3 and 1.
	/// </summary>
	public void SyncSellCosts(){

		nsc = 0;
		List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_projectsellcostings.Count; i++) {
			if(_rrm_projectsellcostings[i].synced==3){
				nsc++;
				StartCoroutine(rrm_Database.instance.EditSellCost(_rrm_projectsellcostings[i].projectsellcostid,
				_rrm_projectsellcostings[i].userid,
				_rrm_projectsellcostings[i].projectid,
				_rrm_projectsellcostings[i].saleprice,
	            _rrm_projectsellcostings[i].exchangedate,
	            _rrm_projectsellcostings[i].settlementdate,
	            _rrm_projectsellcostings[i].legalfee,
	            _rrm_projectsellcostings[i].commision,
	            _rrm_projectsellcostings[i].other,false));
			}
			else if(_rrm_projectsellcostings[i].synced==1){
				nsc++;
				StartCoroutine(rrm_Database.instance.AddSellCost(
				_rrm_projectsellcostings[i].userid,
				_rrm_projectsellcostings[i].projectid,
				_rrm_projectsellcostings[i].saleprice,
	            _rrm_projectsellcostings[i].exchangedate,
	            _rrm_projectsellcostings[i].settlementdate,
	            _rrm_projectsellcostings[i].legalfee,
	            _rrm_projectsellcostings[i].commision,
	            _rrm_projectsellcostings[i].other,false, _rrm_projectsellcostings[i].projectsellcostid,-1));
			}

		}
		StartCoroutine(WaitForSellCostSync());
	}

	IEnumerator WaitForSellCostSync(){
		while(nsc>0){
			rr_manager.instance.DebugLog("WaitForSellCostSync");
			yield return null;
		}

		SyncHoldingCosts();
	}

	/// <summary>
	/// ed and sd are the exchange and settlement dates, kept as strings, and cm is the commission
	/// as an int; the other money fields are floats. A negative pscid is allocated as elsewhere,
	/// and with setup _selc lays out cells for the stored id.
	/// </summary>
	public void AddSellCost(int pscid, string uid, int pid, float sp, string ed, string sd, float lf, int cm, float o, int synced, bool setup = true){
rr_manager.instance.DebugLog("AddSellCost:"+pscid);
		if(pscid<0){
			List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts ORDER BY projectsellcostid ASC");
			if(_rrm_projectsellcostings.Count>0){
				if(_rrm_projectsellcostings[0].projectsellcostid<=pscid){
					pscid = _rrm_projectsellcostings[0].projectsellcostid-1;
				}
			}
		}
		rrm_projectsellcosts _rrm_projectsellcosts = new rrm_projectsellcosts();
		_rrm_projectsellcosts.userid = uid;
		_rrm_projectsellcosts.projectid = pid;
		_rrm_projectsellcosts.projectsellcostid = pscid;
		_rrm_projectsellcosts.saleprice =  sp;
		_rrm_projectsellcosts.exchangedate =  ed;
		_rrm_projectsellcosts.settlementdate =  sd;
		_rrm_projectsellcosts.legalfee =  lf;
		_rrm_projectsellcosts.commision =  cm;
		_rrm_projectsellcosts.other =  o;
		_rrm_projectsellcosts.synced = synced;
		dynamicDB.Insert<rrm_projectsellcosts>(_rrm_projectsellcosts);

		if(setup){
			rr_manager.instance._selc.SetUpCells(pscid);
		}
	}

	/// <summary>
	/// In place it updates every sell-cost field and applies the rule that a row at 1 stays at 1
	/// when asked for 3. With newpscid set, it hard-deletes and re-adds the row under the new id
	/// with synced 0.
	/// </summary>
	public void EditSellCost(int pscid, string uid, int pid, float sp, string ed, string sd, float lf, int cm, float o, int synced, bool setup = true, int newpscid = 0){
	List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectsellcostid = "+pscid);
		if(_rrm_projectsellcostings.Count>0){
			if(newpscid==0){
				_rrm_projectsellcostings[0].saleprice =  sp;
				_rrm_projectsellcostings[0].exchangedate =  ed;
				_rrm_projectsellcostings[0].settlementdate =  sd;			
				_rrm_projectsellcostings[0].legalfee=  lf;
				_rrm_projectsellcostings[0].commision =  cm;
				_rrm_projectsellcostings[0].other =  o;
				if(synced==3 && _rrm_projectsellcostings[0].synced==1){
					synced = 1;
				}
				_rrm_projectsellcostings[0].synced = synced;
				dynamicDB.UpdateRecord<rrm_projectsellcosts>(_rrm_projectsellcostings[0]);
			}
			else{
				DeleteSellCost(uid, pscid, pid, 0, false);	
				AddSellCost(newpscid,uid, pid, sp, ed, sd, lf, cm, o, 0, false);				
			}
			if(setup){
				rr_manager.instance._selc.SetUpCells(pscid);
			}			
		}
	}

	/// <summary>
	/// Same 2/1 rule as the other deletes, with arguments in the order user, id, project.
	/// </summary>
	public void DeleteSellCost(string uid, int pscid, int pid, int synced, bool setup = true){
	List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectsellcostid = "+pscid);
		if(_rrm_projectsellcostings.Count>0){
			if(synced==2){
				if(_rrm_projectsellcostings[0].synced==1){
					dynamicDB.Delete<rrm_projectsellcosts>(_rrm_projectsellcostings[0]);
				}
				else{
					_rrm_projectsellcostings[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_projectsellcosts>(_rrm_projectsellcostings[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_projectsellcosts>(_rrm_projectsellcostings[0]);
			}
		}
	}

	/// <summary>
	/// Applies one incoming sell cost: inserts it when absent and overwrites only a row at 0.
	/// </summary>
	public void SyncSellCost(int pscid, string uid, int pid, float sp, string ed, string sd, float lf, int cm, float o){
		List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectsellcostid = "+pscid);
		if(_rrm_projectsellcostings.Count==0){
rr_manager.instance.DebugLog("NEED TO ADD SELL COST EXTRA");
			AddSellCost(pscid,uid, pid, sp, ed, sd, lf, cm, o, 0, false);
		}
		else{
			if(_rrm_projectsellcostings.Count==1){
				if(_rrm_projectsellcostings[0].synced==0){

					EditSellCost(pscid,uid, pid, sp, ed, sd, lf, cm, o, 0, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes sell costs absent from ids, keeping rows at 1.
	/// </summary>
	public void CheckLocalSellCosts(string uid, List<int> ids){
		List<rrm_projectsellcosts> _rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+uid+"'");
		rr_manager.instance.DebugLog("CheckLocalSellCosts "+ids.Count+":"+_rrm_projectsellcostings.Count);		

		for (int i = 0; i < _rrm_projectsellcostings.Count; i++) {
			if(!ids.Contains(_rrm_projectsellcostings[i].projectsellcostid)){
				if(_rrm_projectsellcostings[i].synced!=1){
					DeleteSellCost(uid, _rrm_projectsellcostings[i].projectsellcostid,_rrm_projectsellcostings[i].projectid,0, false);
				}
			}
		}
	}

	/// <summary>
	/// Dispatches supplier extras after plannings; sell costs follow. The edit call gives id,
	/// project, space, supplier and plan before product, while the add call puts product before
	/// plan.
	/// </summary>
	public void SyncSupplierExtras(){
		nse = 0;
		List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_supplierextras.Count; i++) {
			if(_rrm_supplierextras[i].synced==3){
				nse++;
				StartCoroutine(rrm_Database.instance.EditSupplierExtra(_rrm_supplierextras[i].supplierextraid, _rrm_supplierextras[i].projectid, _rrm_supplierextras[i].projectdataid, _rrm_supplierextras[i].supplierid,
				_rrm_supplierextras[i].plan, _rrm_supplierextras[i].product, _rrm_supplierextras[i].price, _rrm_supplierextras[i].actual, _rrm_supplierextras[i].quantity, null, false));
			}
			else if(_rrm_supplierextras[i].synced==2){
				nse++;
				StartCoroutine(rrm_Database.instance.DeleteSupplierExtra(_rrm_supplierextras[i].supplierextraid,_rrm_supplierextras[i].projectid,_rrm_supplierextras[i].projectdataid,_rrm_supplierextras[i].supplierid,_rrm_supplierextras[i].plan, null,false));
			}
			else if(_rrm_supplierextras[i].synced==1){
				nse++;
				StartCoroutine(rrm_Database.instance.AddSupplierExtra(
				_rrm_supplierextras[i].projectid,
				_rrm_supplierextras[i].projectdataid,
				_rrm_supplierextras[i].supplierid,
				_rrm_supplierextras[i].product,
	            _rrm_supplierextras[i].plan,
				_rrm_supplierextras[i].price,
				_rrm_supplierextras[i].actual,
				_rrm_supplierextras[i].quantity, null,false,_rrm_supplierextras[i].supplierextraid,-1));
			}

		}
		StartCoroutine(WaitForSupplierExtraSync());
	}

	IEnumerator WaitForSupplierExtraSync(){
		while(nse>0){
			rr_manager.instance.DebugLog("WaitForSupplierExtraSync");
			yield return null;
		}
		SyncSellCosts();
	}
	/// <summary>
	/// The row is identified by five keys, so pdid and plan must match the stored row as well. With
	/// setup, _spls reloads its plannings if it is open; otherwise _bugt drops its extra cell.
	/// </summary>
	public void DeleteSupplierExtra(string uid, int seid, int pid, int pdid, int plan, int synced, bool setup = true){
		List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataid = "+pdid+" AND plan = "+plan+" AND supplierextraid = "+seid);
		if(_rrm_supplierextras.Count>0){
			if(synced==2){
				if(_rrm_supplierextras[0].synced==1){
					dynamicDB.Delete<rrm_supplierextra>(_rrm_supplierextras[0]);
				}
				else{
					_rrm_supplierextras[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_supplierextra>(_rrm_supplierextras[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_supplierextra>(_rrm_supplierextras[0]);
			}

			if(setup){
				if(rr_manager.instance._spls.active){
					rr_manager.instance._spls.GetProjectPlannings();
				}
				else{
					rr_manager.instance._bugt.DeleteExtraCell();
				}
			}	
		}
	}

	/// <summary>
	/// Covers every project of the user for plan p, unlike the neighbouring getters, which stay
	/// within the current project.
	/// </summary>
	public void GetSupplierExtras(int p){
		rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND plan = "+p);
	}

	/// <summary>
	/// A negative pdid returns this supplier's extras across all spaces of the current project and
	/// plan.
	/// </summary>
	public void GetSupplierExtra(int sid,int pdid, int p = 1){

		if(pdid <0){
			rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p +  " AND supplierid = "+sid);

		}
		else{
			rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p + " AND projectdataid = "+pdid +  " AND supplierid = "+sid);
		}
	}

	/// <summary>
	/// Inserts one supplier extra. A negative seid is allocated below the lowest existing id, and
	/// setup makes _spls reload its plannings.
	/// </summary>
	public void AddSupplierExtra(string uid, int seid, int pid,int pdid, int splid, string n, int plan, float pr, float ac, int q, int synced, bool setup = true){
rr_manager.instance.DebugLog("AddSupplierExtra:"+n);
		if(seid<0){
			List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra ORDER BY supplierextraid ASC");
			if(_rrm_supplierextras.Count>0){
				if(_rrm_supplierextras[0].supplierextraid<=seid){
					seid = _rrm_supplierextras[0].supplierextraid-1;
				}
			}
		}
		rrm_supplierextra _rrm_supplierextra = new rrm_supplierextra();
		_rrm_supplierextra.userid = uid;
		_rrm_supplierextra.projectid = pid;
		_rrm_supplierextra.supplierid = splid;
		_rrm_supplierextra.supplierextraid = seid;
		_rrm_supplierextra.projectdataid = pdid;
		_rrm_supplierextra.plan = plan;
		_rrm_supplierextra.product = n;
		_rrm_supplierextra.price = pr;
		_rrm_supplierextra.actual = ac;
		_rrm_supplierextra.quantity = q;
		_rrm_supplierextra.synced = synced;
		dynamicDB.Insert<rrm_supplierextra>(_rrm_supplierextra);

		if(setup){
			rr_manager.instance._spls.GetProjectPlannings();
		}
	}

	/// <summary>
	/// Looks the row up by project, id and plan, ignoring space. seid is the third parameter here
	/// but the second in AddSupplierExtra. In place, it updates product, price, actual, quantity
	/// and supplier. The re-key path keeps the stored space and supplier id, not sid. setup updates
	/// _bugt's extra cell with the new name, price and quantity.
	/// </summary>
	public void EditSupplierExtra(string uid, int pid, int seid, int sid, int p, string pr, float c, float a, int q, int synced, bool setup = true, int newseid =0){
		List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+uid+"' AND projectid = "+pid+" AND supplierextraid = "+seid+" AND plan = "+p);
		if(_rrm_supplierextras.Count>0){
			if(newseid==0){
				_rrm_supplierextras[0].product = pr;
				_rrm_supplierextras[0].price = c;
				_rrm_supplierextras[0].quantity = q;
				if(synced==3 && _rrm_supplierextras[0].synced==1){
					synced = 1;
				}
				_rrm_supplierextras[0].synced = synced;
				_rrm_supplierextras[0].actual = a;
				_rrm_supplierextras[0].supplierid = sid;
				dynamicDB.UpdateRecord<rrm_supplierextra>(_rrm_supplierextras[0]);
			}
			else{
				DeleteSupplierExtra(uid, seid, pid, _rrm_supplierextras[0].projectdataid,p, 0, false);	
				AddSupplierExtra(uid,newseid, pid, _rrm_supplierextras[0].projectdataid,_rrm_supplierextras[0].supplierid, pr, p, c, a, q, 0, false);				
			}
			if(setup){
				rr_manager.instance._bugt.UpdateExtraCell(pr, c,q);
			}			
		}
	}

	/// <summary>
	/// Applies one incoming supplier extra: inserts it when absent and overwrites only a single row
	/// that is at 0.
	/// </summary>
	public void SyncSupplierExtra(string uid, int seid, int pid,int pdid, int splid, int plan, string product, float pr, float ac, int q){
		List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataid = "+pdid+ " AND plan = "+plan+" AND supplierextraid = "+seid);
		if(_rrm_supplierextras.Count==0){
			AddSupplierExtra(uid,seid, pid, pdid, splid, product, plan, pr, ac, q, 0, false);
		}
		else{
			if(_rrm_supplierextras.Count==1 && _rrm_supplierextras[0].synced==0){
				EditSupplierExtra(uid, pid, seid, splid, plan, product, pr, ac, q, 0, false, 0);
			}
		}
	}

	/// <summary>
	/// Hard-deletes supplier extras absent from ids, keeping rows at 1. Each row is located with
	/// its own project, space and plan.
	/// </summary>
	public void CheckLocalSupplierExtras(string uid, List<int> ids){
		List<rrm_supplierextra> _rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+uid+"'");
		rr_manager.instance.DebugLog("..............................................CheckLocalSupplierExtras "+ids.Count+":"+_rrm_supplierextras.Count);		

		for (int i = 0; i < _rrm_supplierextras.Count; i++) {
			if(!ids.Contains(_rrm_supplierextras[i].supplierextraid)){
				if(_rrm_supplierextras[i].synced!=1){
					DeleteSupplierExtra(uid, _rrm_supplierextras[i].supplierextraid,_rrm_supplierextras[i].projectid,_rrm_supplierextras[i].projectdataid,_rrm_supplierextras[i].plan,0, false);
				}
			}
		}
	}

	/// <summary>
	/// Runs after events and before plannings, and sends data extras by the same 3/2/1 dispatch
	/// counted in npde.
	/// </summary>
	public void SyncProjectDataExtras(){
		npde = 0;
		List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"'");
rr_manager.instance.DebugLog("SyncProjectDataExtras "+_rrm_projectdataextras.Count);
		for (int i = 0; i < _rrm_projectdataextras.Count; i++) {
			if(_rrm_projectdataextras[i].synced==3){
				npde++;
				StartCoroutine(rrm_Database.instance.EditProjectDataExtra(_rrm_projectdataextras[i].projectdataextraid, _rrm_projectdataextras[i].projectid,
				_rrm_projectdataextras[i].projectdataid,
				_rrm_projectdataextras[i].plan,
				_rrm_projectdataextras[i].details,
	            _rrm_projectdataextras[i].cost,
	            _rrm_projectdataextras[i].actual,
	            _rrm_projectdataextras[i].quantity,
	            _rrm_projectdataextras[i].type, null, false));
			}
			else if(_rrm_projectdataextras[i].synced==2){
				npde++;
				StartCoroutine(rrm_Database.instance.DeleteProjectDataExtra(_rrm_projectdataextras[i].projectdataextraid, _rrm_projectdataextras[i].projectid, _rrm_projectdataextras[i].plan, _rrm_projectdataextras[i].type, false));
			}
			else if(_rrm_projectdataextras[i].synced==1){
				npde++;
	rr_manager.instance.DebugLog("ADDING  "+_rrm_projectdataextras[i].projectdataextraid);
				StartCoroutine(rrm_Database.instance.AddProjectDataExtra(
				_rrm_projectdataextras[i].projectid,
				_rrm_projectdataextras[i].projectdataid,
	            _rrm_projectdataextras[i].plan,
	            _rrm_projectdataextras[i].details,
	            _rrm_projectdataextras[i].cost,
	            _rrm_projectdataextras[i].actual,
	            _rrm_projectdataextras[i].quantity,
				_rrm_projectdataextras[i].type, null,false,_rrm_projectdataextras[i].projectdataextraid,-1));
			}

		}
		StartCoroutine(WaitForProjectDataExtraSync());
	}

	IEnumerator WaitForProjectDataExtraSync(){
		while(npde>0){
			rr_manager.instance.DebugLog("WaitForProjectDataExtraSync");
			yield return null;
		}
		SyncProjectPlannings();
	}

	/// <summary>
	/// Returns only extras whose type is above 3. Types 0 and 1 instead drive the extra and trade
	/// cells in AddProjectDataExtra.
	/// </summary>
	public void GetProjectDataExtraExtensions(int p){
		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND type > 3");
		rr_manager.instance.DebugLog("GetProjectDataExtraExtensions count is "+rrm_projectdataextras.Count);
	}

	/// <summary>
	/// Matches details exactly. The value sits in double quotes, so SqlText doubles any double
	/// quotes inside it.
	/// </summary>
	public void GetProjectDataExtraFromName(string d, int p = 1){
		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND details = \""+SqlText(d,'"')+"\"");
		rr_manager.instance.DebugLog("GetProjectDataExtraFromName count is "+rrm_projectdataextras.Count+":FOR "+d);
	}

	/// <summary>
	/// A negative pdid covers every space of the current project for plan p.
	/// </summary>
	public void GetProjectDataExtraFromProjectDataID(int p, int pdid){
		if(pdid<0){
			rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);
		}
		else{
			rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p+" AND projectdataid = "+pdid);
		}
		rr_manager.instance.DebugLog("rrm_projectdataextras count is "+rrm_projectdataextras.Count);
	}

	public void GetProjectDataExtra(int p){
		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);
		rr_manager.instance.DebugLog("rrm_projectdataextras count is "+rrm_projectdataextras.Count);
	}

	/// <summary>
	/// Inserts one data extra, with negative ids allocated as elsewhere. Which cell is updated
	/// depends on t and the open page. While _refb is open, its list cell receives q and c whatever
	/// the type. Otherwise, type 0 adds an extra cell on _bugt if that page is open, or calls
	/// _refb.ShowAddExtra(false), and type 1 adds a trade cell on _bugt. Other types change no
	/// screen.
	/// </summary>
	public void AddProjectDataExtra(string uid, int pid, int pdeid, int pdid, int p, string d, float c, float a, int q, int t, int synced, bool setup = true){
		if(pdeid<0){
			List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra ORDER BY projectdataextraid ASC");
			if(_rrm_projectdataextras.Count>0){
				if(_rrm_projectdataextras[0].projectdataextraid<=pdeid){
					pdeid = _rrm_projectdataextras[0].projectdataextraid-1;
				}
			}
		}
		rr_manager.instance.DebugLog("NEW ID IS "+pdeid);
		rrm_projectdataextra _rrm_projectdataextra = new rrm_projectdataextra();
		_rrm_projectdataextra.userid = uid;
		_rrm_projectdataextra.projectid = pid;
		_rrm_projectdataextra.projectdataid = pdid;
		_rrm_projectdataextra.projectdataextraid = pdeid;
		_rrm_projectdataextra.plan = p;
		_rrm_projectdataextra.details = d;
		_rrm_projectdataextra.cost = c;
		_rrm_projectdataextra.actual = a;
		_rrm_projectdataextra.quantity = q;
		_rrm_projectdataextra.type = t;
		_rrm_projectdataextra.synced = synced;
		dynamicDB.Insert<rrm_projectdataextra>(_rrm_projectdataextra);

		if(setup){
			if(!rr_manager.instance._refb.active){
				if(t==0){
					if(rr_manager.instance._bugt.active){
						rr_manager.instance._bugt.AddExtraCell(pdeid, true);
					}
					else{
						rr_manager.instance._refb.ShowAddExtra(false);
					}
				}
				else if(t==1){
					rr_manager.instance._bugt.AddTradeCell(pdeid);
				}
			}
			else{
				rr_manager.instance._refb.UpdateListCell(q, c);
			}
		}
	}

	/// <summary>
	/// Updates details, cost, type, actual and quantity in place, keeping a row at 1 when asked for
	/// 3. With newpdeid set, it hard-deletes the row and re-adds it under the new id with synced 0,
	/// keeping the stored space.
	/// </summary>
	public void EditProjectDataExtra(string uid, int pid, int pdeid, int p, string d, float c, float a, int q, int t, int synced, bool setup = true, int newpdeid = 0){
		List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataextraid = "+pdeid+" AND plan = "+p);
		if(_rrm_projectdataextras.Count>0){
			if(newpdeid==0){
				_rrm_projectdataextras[0].details = d;
				_rrm_projectdataextras[0].cost = c;
				_rrm_projectdataextras[0].type = t;
				if(synced==3 && _rrm_projectdataextras[0].synced==1){
					synced = 1;
				}
				_rrm_projectdataextras[0].synced = synced;
				_rrm_projectdataextras[0].actual = a;
				_rrm_projectdataextras[0].quantity = q;
				dynamicDB.UpdateRecord<rrm_projectdataextra>(_rrm_projectdataextras[0]);
			}
			else{
				// The delete in this re-key path looks the row up under rr_manager's current user
				// rather than uid.
				DeleteProjectDataExtra(pdeid, pid, p, t, 0, false);
				AddProjectDataExtra(uid, pid, newpdeid, _rrm_projectdataextras[0].projectdataid, p, d, c, a, q, t, 0, false);
			}
			if(setup){
				if(!rr_manager.instance._refb.active){
					if(t==0){
						rr_manager.instance._bugt.UpdateExtraCell(d, c, q);
					}
					else if(t==1){
						rr_manager.instance._bugt.UpdateTradeCell();
					}
				}
				else{
					rr_manager.instance._refb.UpdateListCell(q, c);
				}
			}
		}
	}

	/// <summary>
	/// Filters by the current user, not by a passed uid. t decides whether _bugt drops an extra
	/// cell or a trade cell.
	/// </summary>
	public void DeleteProjectDataExtra(int pdeid, int pid, int p, int t, int synced, bool setup = true){
		List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND plan = "+p+" AND projectdataextraid = "+pdeid+" AND projectid = "+pid);
		if(_rrm_projectdataextras.Count>0){
			if(synced==2){
				if(_rrm_projectdataextras[0].synced==1){
					dynamicDB.Delete<rrm_projectdataextra>(_rrm_projectdataextras[0]);
				}
				else{
					_rrm_projectdataextras[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_projectdataextra>(_rrm_projectdataextras[0]);
				}
			}
			else{
				dynamicDB.Delete<rrm_projectdataextra>(_rrm_projectdataextras[0]);
			}

			if(setup){
				if(t==0){
					rr_manager.instance._bugt.DeleteExtraCell();
				}
				else if(t==1){
					rr_manager.instance._bugt.DeleteTradeCell();
				}
			}
		}
	}

	/// <summary>
	/// Applies one incoming data extra: inserts it when absent and overwrites only a row at 0.
	/// </summary>
	public void SyncProjectDataExtra(int pdeid, string uid, int pid, int pdid, int p, string d, float c, float a, int q, int t){
		List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+uid+"' AND projectid = "+pid+" AND projectdataextraid = "+pdeid);
		if(_rrm_projectdataextras.Count==0){
			AddProjectDataExtra(uid, pid, pdeid, pdid, p, d, c, a, q, t, 0, false);
		}
		else{
			if(_rrm_projectdataextras.Count==1){
				if(_rrm_projectdataextras[0].synced==0){
					EditProjectDataExtra(uid, pid, pdeid, p, d, c, a, q, t, 0, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes data extras absent from the incoming list, keeping rows at 1.
	/// </summary>
	public void CheckLocalProjectDataExtras(string uid, List<int> projectdataextraids){
		List<rrm_projectdataextra> _rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_projectdataextras.Count; i++) {
			if(!projectdataextraids.Contains(_rrm_projectdataextras[i].projectdataextraid)){
				if(_rrm_projectdataextras[i].synced!=1){
					DeleteProjectDataExtra(_rrm_projectdataextras[i].projectdataextraid, _rrm_projectdataextras[i].projectid, _rrm_projectdataextras[i].plan, _rrm_projectdataextras[i].type, 0, false);
				}
			}
		}
	}

	/// <summary>
	/// Runs after alerts and before data extras, using the same 3/2/1 dispatch counted in nev.
	/// </summary>
	public void SyncEvents(){
		
		nev = 0;
		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_events.Count; i++) {
			if(_rrm_events[i].synced==3){
				nev++;
				StartCoroutine(rrm_Database.instance.EditEvent(_rrm_events[i].projectid, _rrm_events[i].eventid,
				_rrm_events[i].description,
	            _rrm_events[i].date,
	            _rrm_events[i].image, null,false));
			}
			else if(_rrm_events[i].synced==2){
				nev++;
				StartCoroutine(rrm_Database.instance.DeleteEvent(_rrm_events[i].projectid, _rrm_events[i].eventid,_rrm_events[i].image, null, false));
			}
			else if(_rrm_events[i].synced==1){
				nev++;
				StartCoroutine(rrm_Database.instance.AddEvent(
				_rrm_events[i].projectid,
				_rrm_events[i].description,
	            _rrm_events[i].date,
	            _rrm_events[i].image, null,false,_rrm_events[i].eventid,-1));
			}

		}
		StartCoroutine(WaitForEventSync());
	}

	IEnumerator WaitForEventSync(){
		while(nev>0){
			rr_manager.instance.DebugLog("WaitForEventSync");
			yield return null;
		}
		SyncProjectDataExtras();
	}

	/// <summary>
	/// With order true, the highest event id comes first, so locally allocated negative ids come
	/// last.
	/// </summary>
	public void GetLocalEvents(bool order  = false){
		
		if(order){
			rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" ORDER BY eventid DESC");
		}
		else{
			rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID);
		}
	}

	/// <summary>
	/// Leaves at most one non-deleted event of the current project in rrm_events.
	/// </summary>
	public void GetLocalEvent(int eid){
		rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND eventid = "+eid);
		rr_manager.instance.DebugLog("GetLocalEvent:"+rrm_events.Count);
	}

	/// <summary>
	/// Inserts one event, allocating negative ids as elsewhere. The setup path reloads the shared
	/// event list, shows the new event on the home and event pages, then closes _nevt.
	/// </summary>
	public void AddEvent(string uid, int eid, int pid, string d, int dt, string img, int synced, bool setup = true){
		if(eid<0){
			List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event ORDER BY eventid ASC");
			if(_rrm_events.Count>0){
				if(_rrm_events[0].eventid<=eid){
					eid = _rrm_events[0].eventid-1;
				}
			}
		}
		
rr_manager.instance.DebugLog("---------------------ADDING EVENT "+eid);
		rrm_event _rrm_event = new rrm_event();
		_rrm_event.userid = uid;
		_rrm_event.projectid = pid;
		_rrm_event.eventid = eid;
		_rrm_event.description = d;
		_rrm_event.date = dt;
		_rrm_event.image = img;
		_rrm_event.synced = synced;
		dynamicDB.Insert<rrm_event>(_rrm_event);

		if(setup){
			GetLocalEvents(false);
			rr_manager.instance._home.SetCurrentEvent(d, dt, img);
			rr_manager.instance._evnt.Setup(d, dt, img,false);

rr_manager.instance._nevt.Back();						
		}
	}

	/// <summary>
	/// rrm_events is reloaded for the current project even when setup is false, so a sync-time edit
	/// still replaces the shared list. With setup, a project with no events goes back home;
	/// otherwise the event page jumps to entry 0 and _nevt closes.
	/// </summary>
	public void EditEvent(string uid, int eid, int pid, string d, int dt, string img, int synced, bool setup=true, int neweid = 0){
		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+uid+"' AND projectid = "+pid+" AND eventid = "+eid);
		if(_rrm_events.Count>0){
			if(neweid==0){
				_rrm_events[0].description = d;
				_rrm_events[0].date = dt;
				_rrm_events[0].image = img;
				if(synced==3 && _rrm_events[0].synced==1){
					synced = 1;
				}
				_rrm_events[0].synced = synced;
				
				dynamicDB.UpdateRecord<rrm_event>(_rrm_events[0]);
			}
			else{
				dynamicDB.Delete<rrm_event>(_rrm_events[0]);
				AddEvent(uid, neweid, pid, d, dt, img, 0,false);
			}
			GetLocalEvents(false);
			if(setup){
				if(rrm_events.Count==0){
					rr_manager.instance.LoadHome();
				}
				else{
					rr_manager.instance._evnt.changeEvent(0);
					rr_manager.instance._nevt.Back();
				}
			}
		}
	}
	/// <summary>
	/// Hard-deletes every event of one project for the current user, removing each image file under
	/// _userPath first. No row is marked 2, and rrm_events is left holding the rows that were
	/// deleted.
	/// </summary>
	private void DeleteAllEvents(int pid){
		rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<rrm_events.Count;i++){
			if(!string.IsNullOrEmpty(rrm_events[i].image)){
				string _f = System.IO.Path.Combine(rr_manager.instance._userPath,rrm_events[i].image);
				if(System.IO.File.Exists(_f))
				{					
					System.IO.File.Delete(_f);
				}
			}
			dynamicDB.Delete<rrm_event>(rrm_events[i]);
		}
	}

	/// <summary>
	/// Requires exactly one match. The image file is deleted only locally; unlike
	/// DeleteProjectData, no DeleteImage coroutine is started. The row is then removed or marked 2
	/// by the usual rule.
	/// </summary>
	public void DeleteEvent(string uid, int eid, int pid, int synced, bool setup=true){
		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+uid+"' AND projectid = "+pid+" AND eventid = "+eid);
		if(_rrm_events.Count==1){
			if(!string.IsNullOrEmpty(_rrm_events[0].image)){
				string _f = System.IO.Path.Combine(rr_manager.instance._userPath,_rrm_events[0].image);
				if(System.IO.File.Exists(_f))
				{					
					System.IO.File.Delete(_f);
				}
			}
			if(synced==2){
				if(_rrm_events[0].synced==1){
					dynamicDB.Delete<rrm_event>(_rrm_events[0]);
				}
				else{
					_rrm_events[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_event>(_rrm_events[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_event>(_rrm_events[0]);
			}
			if(setup){
				GetLocalEvents(false);
				if(rrm_events.Count==0){
					rr_manager.instance.LoadHome();
				}
				else{
					rr_manager.instance._evnt.changeEvent(0);
					rr_manager.instance._nevt.Back();
				}
			}			
		}
	}

	/// <summary>
	/// Applies one incoming event: inserts it when absent and overwrites only a row at 0.
	/// </summary>
	public void SyncEvent(string uid, int eid, int pid,string d, int dt, string img){
		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+uid+"' AND projectid = "+pid+" AND eventid = "+eid);
		if(_rrm_events.Count==0){
			 AddEvent(uid, eid, pid, d, dt, img,0, false);
		}
		else{
			if(_rrm_events.Count==1){
				if(_rrm_events[0].synced==0){
					 EditEvent(uid, eid, pid, d, dt, img,0, false);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes the user's events absent from the incoming list, keeping rows at 1.
	/// </summary>
	public void CheckLocalEvents(string uid, List<int> eventid){
		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_events.Count; i++) {
			if(!eventid.Contains(_rrm_events[i].eventid)){
				if(_rrm_events[i].synced!=1){
					DeleteEvent(uid, _rrm_events[i].eventid,_rrm_events[i].projectid, 0, false);
				}
			}
		}
	}

	/// <summary>
	/// Project row keyed by projectid. startdate and enddate are ints read back by
	/// GetProjectStartDate and GetProjectEndDate, and AddProject supplies a default for
	/// projectdatabase.
	/// </summary>
	public class rrm_project
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectid { get; set;}
		public string userid { get; set;}
	    public string name { get; set;}
		public string style { get; set;}
	    public string type { get; set;}
	    public string colour { get; set;}
	    public string finish { get; set;}
		public string image { get; set;}
		public int startdate { get; set;}
		public int enddate { get; set;}
		public string projectdatabase { get; set;}
		public int synced { get; set;}
	}

	/// <summary>
	/// Starts the whole upload chain. Only codes 3 and 2 are sent for projects, so a project at 1
	/// is not added by this pass.
	/// </summary>
	public void SyncProjects(){
		npr = 0;

		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_projects.Count; i++) {
			if(_rrm_projects[i].synced==3){
				npr++;

				StartCoroutine(rrm_Database.instance.EditProject(_rrm_projects[i].projectid, 
				_rrm_projects[i].name,
	            _rrm_projects[i].type,
	            _rrm_projects[i].colour,
	            _rrm_projects[i].finish,
	            _rrm_projects[i].startdate,
	            _rrm_projects[i].enddate,
				_rrm_projects[i].image,
				_rrm_projects[i].style,
				_rrm_projects[i].projectdatabase,null,false));
			}
			else if(_rrm_projects[i].synced==2){
				npr++;
				StartCoroutine(rrm_Database.instance.DeleteProject(_rrm_projects[i].projectid,null,false));
			}
		}
		StartCoroutine(WaitForProjectSync());
	}

	/// <summary>
	/// After projects the chain runs through project data, appointments, alerts, events, data
	/// extras, plannings, supplier extras, sell costs and holding costs, in that order.
	/// </summary>
	IEnumerator WaitForProjectSync(){
		while(npr>0){
			rr_manager.instance.DebugLog("WaitForProjectSync");
			yield return null;
		}
		SyncProjectDatas();
	}

	/// <summary>
	/// With order true, the highest project id comes first.
	/// </summary>
	public void GetLocalProjects(bool order = false){

		if(order){
			rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' ORDER BY projectid DESC");
		}
		else{
			rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"'");
		}
	}

	/// <summary>
	/// Both date getters return 0 when the current project does not match exactly one non-deleted
	/// row.
	/// </summary>
	public int GetProjectStartDate(){
		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID);
		if(_rrm_projects.Count==1){
			return _rrm_projects[0].startdate;
		}
		return 0;
	}

	public int GetProjectEndDate(){
		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID);
		if(_rrm_projects.Count==1){
			return _rrm_projects[0].enddate;
		}
		return 0;
	}


	/// <summary>
	/// Makes the project at list position pos the current one. It copies the project's id, style,
	/// name, image and dates into rr_manager and applies its colour and finish. A pos past the end
	/// falls back to 0, so at least one non-deleted project must exist.
	/// </summary>
	public void GetLocalProject(int pos){
		rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"'");
		if(pos>=rrm_projects.Count){
			pos = 0;
		}

		rr_manager.instance.DebugLog(rrm_projects[pos].name+":"+rrm_projects[pos].colour+":"+rrm_projects[pos].finish+":"+rrm_projects[pos].projectdatabase);
		
		rr_manager.instance._currentProjectID = rrm_projects[pos].projectid;
		rr_manager.instance._currentProjectStyle = rrm_projects[pos].style;
		rr_manager.instance._currentProjectName = rrm_projects[pos].name;
		rr_manager.instance._currentProjectImage = rrm_projects[pos].image;		
		// The dates are read through queries on the current project, so they must come after
		// _currentProjectID is set.
		rr_manager.instance._currentStartDate =  GetProjectStartDate();
		rr_manager.instance._currentEndDate =  GetProjectEndDate();

		
		rr_manager.instance.UpdateColourFinish(rrm_projects[pos].colour,rrm_projects[pos].finish);
	}

	public void GetLocalProjectID(int pid){
		rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
	}

	/// <summary>
	/// Reloads scene 0 when no project remains. Otherwise it selects the first project, rebuilds
	/// the project dropdown and remembers 0 as the selection. Only after that does it announce the
	/// change, and only with setup.
	/// </summary>
	void UpdateAfterDelete(bool setup){
		GetLocalProjects(false);
		if(rrm_projects.Count==0){
			SceneManager.LoadScene(0);
		}
		else{
			GetLocalProject(0);
			rr_manager.instance.AddProjectOptions(false);
			rr_manager.instance._projectsDD.value = 0;
			PlayerPrefs.SetInt("currentproject",0);
			PlayerPrefs.Save();
			if(setup){
				rr_manager.instance.ChangedProject();
			}			
		}
	}

	/// <summary>
	/// Removes one project. Its image file is deleted, and the row is removed or marked 2 by the
	/// usual rule. UpdateAfterDelete then runs even when setup is false, so a call from
	/// CheckLocalProjects can switch the current project or reload scene 0.
	/// </summary>
	public void DeleteProject(int pid, int synced, bool setup = true){
		rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		if(rrm_projects.Count==1){				
rr_manager.instance.DebugLog("NEED TO DELETE PROJECT WITH ID "+pid);
			if(!string.IsNullOrEmpty(rrm_projects[0].image)){
				string _f = System.IO.Path.Combine(rr_manager.instance._userPath,rrm_projects[0].image);
				if(System.IO.File.Exists(_f))
				{					
					System.IO.File.Delete(_f);
				}
			}
			if(synced==2){
				if(rrm_projects[0].synced==1){
					dynamicDB.Delete<rrm_project>(rrm_projects[0]);					
				}
				else{
					rrm_projects[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_project>(rrm_projects[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_project>(rrm_projects[0]);
			}
			// Every child row of the project is marked 2 regardless of the project's own path.
			DeleteProjectDependecies(pid);
			UpdateAfterDelete(setup);
		}
		else{
			rr_manager.instance.DebugLog("ERROR DELETETING PROJECT "+rrm_projects.Count);
			if(setup){
				rr_manager.instance._prjt.Back(); 
			}			
		}
	}
	/// <summary>
	/// Stores synced exactly as given, defaulting to 0, with no special case for rows at 1. A
	/// project is queued for upload only when the caller passes 3.
	/// </summary>
	public void EditProject(int pid, string n, string t, string c, string f, int sd, int ed, string img, string _style, string pd,bool setup=true, int synced = 0){
		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		if(_rrm_projects.Count > 0){
			_rrm_projects[0].name = n;
			_rrm_projects[0].type = t;
			_rrm_projects[0].style = _style;
			_rrm_projects[0].colour = c;
			_rrm_projects[0].finish = f;
			_rrm_projects[0].startdate = sd;
			_rrm_projects[0].enddate = ed;
			_rrm_projects[0].image = img;
			rr_manager.instance.DebugLog("EDIT LOCAL PROJECT "+pd);
			_rrm_projects[0].projectdatabase = pd;
			_rrm_projects[0].synced = synced;
			dynamicDB.UpdateRecord<rrm_project>(_rrm_projects[0]);

			if(setup){
				rr_manager.instance._currentProjectID = pid;
				rr_manager.instance._currentProjectStyle = _style;
				rr_manager.instance._currentProjectName = n;
				rr_manager.instance._currentProjectImage = img;
				rr_manager.instance.UpdateColourFinish(c,f);				
				rr_manager.instance._currentStartDate =  GetProjectStartDate();
				rr_manager.instance._currentEndDate =  GetProjectEndDate();
				GetLocalProjects(false);
				// The dropdown is rebuilt from the reloaded list, then its previous position is
				// restored so the selection does not jump.
				int pos = rr_manager.instance._projectsDD.value;
				rr_manager.instance.AddProjectOptions(false);
				rr_manager.instance._projectsDD.value = pos;
				rr_manager.instance.CheckProjectImage();
				rr_manager.instance.EndEditAddProject();
			}
		}
	}
	/// <summary>
	/// A new row is always inserted with synced 0, so SyncProjects does not queue it. An existing
	/// row at 0 is overwritten through EditProject without screen updates, and a row with pending
	/// changes is left alone.
	/// </summary>
	public void AddProject(int pid, string n, string t, string c, string f, int sd, int ed, string img, string _style, string pd = "guest_db.bytes", bool setup=true){
		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		if(_rrm_projects.Count == 0){
			rrm_project _rrm_project = new rrm_project();
			_rrm_project.userid = rr_manager.instance._currentUserID;
			_rrm_project.projectid = pid;
			_rrm_project.name = n;
			_rrm_project.type = t;
			_rrm_project.style = _style;
			_rrm_project.colour = c;
			_rrm_project.finish = f;
			_rrm_project.startdate = sd;
			_rrm_project.enddate = ed;
			_rrm_project.image = img;
			rr_manager.instance.DebugLog("ADDING LOCAL PROJECT "+pd);
			_rrm_project.projectdatabase = pd;
			_rrm_project.synced = 0;
			dynamicDB.Insert<rrm_project>(_rrm_project);

			if(setup){
				rr_manager.instance._currentProjectID = pid;
				rr_manager.instance._currentProjectStyle = _style;
				rr_manager.instance._currentProjectName = n;
				rr_manager.instance._currentProjectImage = img;
				rr_manager.instance.UpdateColourFinish(c,f);				
				rr_manager.instance._currentStartDate =  GetProjectStartDate();
				rr_manager.instance._currentEndDate =  GetProjectEndDate();
				GetLocalProjects(false);
				int pos = rr_manager.instance._projectsDD.value;
				rr_manager.instance.AddProjectOptions(false);
				rr_manager.instance._projectsDD.value = pos;
				rr_manager.instance.CheckProjectImage();
				rr_manager.instance.EndEditAddProject();
			}			
		}
		
		else if(_rrm_projects[0].synced==0){
			EditProject(pid, n, t, c, f, sd, ed, img, _style, pd,false,0);
		}
	}

	/// <summary>
	/// Deletes the user's projects absent from ids, keeping rows at 1. Each deletion cascades to
	/// children and can change the selected project.
	/// </summary>
	public void CheckLocalProjects(string uid, List<int> ids){
		List<rrm_project> _rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_projects.Count; i++) {
			if(!ids.Contains(_rrm_projects[i].projectid)){
				if(_rrm_projects[i].synced!=1){
					DeleteProject(_rrm_projects[i].projectid,0,false);
				}
			}
		}
	}

	/// <summary>
	/// Sends appointments after project data and hands over to alerts, using the 3/2/1 dispatch
	/// counted in nap.
	/// </summary>
	public void SyncAppointments(){
		nap = 0;
		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_appointments.Count; i++) {
			if(_rrm_appointments[i].synced==3){
				nap++;
				StartCoroutine(rrm_Database.instance.EditAppointment(_rrm_appointments[i].appointmentid, _rrm_appointments[i].projectid,
				_rrm_appointments[i].type,
				_rrm_appointments[i].comment,
	            _rrm_appointments[i].date,
	            _rrm_appointments[i].start,
	            _rrm_appointments[i].end,
	            _rrm_appointments[i].alarmtime1,
	           _rrm_appointments[i].alarmtime2, null,false));
			}
			else if(_rrm_appointments[i].synced==2){
				nap++;
				StartCoroutine(rrm_Database.instance.DeleteAppointment(_rrm_appointments[i].appointmentid, _rrm_appointments[i].projectid, null,false));
			}
			else if(_rrm_appointments[i].synced==1){
				nap++;
				StartCoroutine(rrm_Database.instance.AddAppointment(_rrm_appointments[i].projectid,
				_rrm_appointments[i].type,
				_rrm_appointments[i].comment,
	            _rrm_appointments[i].date,
	            _rrm_appointments[i].start,
	            _rrm_appointments[i].end,
	            _rrm_appointments[i].alarmtime1,
	           _rrm_appointments[i].alarmtime2, null,false,_rrm_appointments[i].appointmentid,-1));
			}
		}
		StartCoroutine(WaitForAppointmentSync());
	}

	IEnumerator WaitForAppointmentSync(){
		while(nap>0){
			rr_manager.instance.DebugLog("WaitForAppointmentSync");
			yield return null;
		}
		SyncAlerts();
	}

	/// <summary>
	/// Counts every appointment of the user across all projects, including rows marked 2.
	/// </summary>
	public int GetNumberOfAppointments(){
		return dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+rr_manager.instance._currentUserID+"'").Count;
	}

	/// <summary>
	/// Ordered by date and then start so the scroll list reads in time order.
	/// </summary>
	public void GetLocalAppointments(){
		rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" ORDER BY date,start ASC");
	}
	public void GetLocalAppointment(int apid){
		rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE synced != 2 AND appointmentid = "+apid+" AND userid = '"+rr_manager.instance._currentUserID+"'");
	}

	/// <summary>
	/// Purges alerts whose reminder time has passed, for every user in the table. The reminder time
	/// is the stored date, parsed as a long and converted by getDateFromLong, moved back by
	/// duration times the unit's minutes: unit 1 is 60, 2 is 1440, 3 is 10080 and any other unit 1.
	/// So duration 2 with unit 1 fires 120 minutes early. Past reminders have their notification
	/// cancelled and their row hard-deleted without a 2 mark. A date that is not a plain integer
	/// makes long.Parse throw.
	/// </summary>
	public void CheckAlertDone(){		
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert");
		for(int i=0;i<_rrm_alerts.Count;i++){
			int mtime = 1;
			if(_rrm_alerts[i].unit==1){
				mtime = 60;
			}
			if(_rrm_alerts[i].unit==2){
				mtime = 1440;
			}
			if(_rrm_alerts[i].unit==3){
				mtime = 10080;
			}
			System.DateTime _adate = rr_manager.instance.getDateFromLong(long.Parse(_rrm_alerts[i].date)).AddMinutes(-_rrm_alerts[i].duration*mtime);

			rr_manager.instance.DebugLog("ALERT ID:"+_rrm_alerts[i].alertid.ToString()+":"+_adate.ToLongDateString()+" "+_adate.ToLongTimeString()+":"+System.DateTime.Now.ToLongDateString()+" "+System.DateTime.Now.ToShortTimeString());
			if(_adate < System.DateTime.Now){
				rr_manager.instance.DebugLog("ALERT DATE IN THE PAST");
				UM_NotificationController.Instance.CancelLocalNotification(_rrm_alerts[i].deviceid);
				dynamicDB.Delete<rrm_alert>(_rrm_alerts[i]);
			}
		}
	}

	/// <summary>
	/// Inserts one appointment, with negative ids allocated as elsewhere; a1 and a2 fill the two
	/// alarm times. setup adds it to the _aptm scroll list and asks _aapt to add alerts for the
	/// stored id.
	/// </summary>
	public void AddAppointment(string uid, int aid, int pid, string t, string c, int d, int st, int en, int a1, int a2, int synced, bool setup = true){
		if(aid<0){
			List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment ORDER BY appointmentid ASC");
			if(_rrm_appointments.Count>0){
				if(_rrm_appointments[0].appointmentid<=aid){
					aid = _rrm_appointments[0].appointmentid-1;
				}
			}
		}
		rrm_appointment _rrm_appointment = new rrm_appointment();
		_rrm_appointment.userid = uid;
		_rrm_appointment.projectid = pid;
		_rrm_appointment.appointmentid = aid;
		_rrm_appointment.type = t;
		_rrm_appointment.comment = c;
		_rrm_appointment.date = d;
		_rrm_appointment.start = st;
		_rrm_appointment.end = en;
		_rrm_appointment.alarmtime1 = a1;
		_rrm_appointment.alarmtime2 = a2;
		_rrm_appointment.synced = synced;
		dynamicDB.Insert<rrm_appointment>(_rrm_appointment);

		if(setup){
			rr_manager.instance._aptm._scrollAppointments.AddScrollAppointment(d,st,en, t, c,_rrm_appointment.appointmentid);
			rr_manager.instance._aapt.AddAlerts(aid);
		}
	}

	/// <summary>
	/// Requires exactly one match. In place, it updates date, times, type, alarms and comment,
	/// keeping a row at 1 when asked for 3. With newapid set, it hard-deletes and re-adds the row
	/// under the new id with synced 0.
	/// </summary>
	public void EditAppointment(string uid, int aid, int pid, string t, string c, int d, int st, int en, int a1, int a2, int synced, bool setup = true, int newapid = 0){
		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE appointmentid = "+aid+" AND projectid = "+pid+" AND userid = '"+uid+"'");
		if(_rrm_appointments.Count==1){
			if(newapid==0){
				_rrm_appointments[0].date = d;
				_rrm_appointments[0].start = st;
				_rrm_appointments[0].end = en;
				_rrm_appointments[0].type = t;
				_rrm_appointments[0].alarmtime1 = a1;
				_rrm_appointments[0].alarmtime2 = a2;
				_rrm_appointments[0].comment = c;
				if(synced==3 && _rrm_appointments[0].synced==1){
					synced = 1;
				}
				_rrm_appointments[0].synced = synced;
				dynamicDB.UpdateRecord<rrm_appointment>(_rrm_appointments[0]);
			}
			else{
				dynamicDB.Delete<rrm_appointment>(_rrm_appointments[0]);
				AddAppointment(uid, newapid, pid, t, c, d, st, en, a1, a2, 0, false);
			}
			if(setup){
				rr_manager.instance._aptm._scrollAppointments.UpdateScrollAppointment(d,st,en, t, c,aid);
				rr_manager.instance._aapt.AddAlerts(aid);
			}
		}
	}

	/// <summary>
	/// Row 0 is read without a count check, so the appointment must exist. After the usual 2/1
	/// rule, its alerts are marked 2 whichever path was taken, and setup rebuilds _aptm.
	/// </summary>
	public void DeleteAppointment(int aid, int pid, int synced, bool setup =true){
		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND appointmentid = "+aid);
		if(synced==2){
			if(_rrm_appointments[0].synced==1){
				dynamicDB.Delete<rrm_appointment>(_rrm_appointments[0]);
			}
			else{
				_rrm_appointments[0].synced = 2;
				dynamicDB.UpdateRecord<rrm_appointment>(_rrm_appointments[0]);
			}
		}	
		else{
			dynamicDB.Delete<rrm_appointment>(_rrm_appointments[0]);
		}

		DeleteAppointmentDependencies(pid, aid);

		if(setup){
			rr_manager.instance._aptm.Setup(true);
			
		}		
	}

	/// <summary>
	/// Applies one incoming appointment: inserts it when absent and overwrites only a row at 0.
	/// </summary>
	public void SyncAppointment(string uid, int aid, int pid, string t, string c, int d, int st, int en, int a1, int a2){
		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+uid+"' AND projectid = "+pid+" AND appointmentid = "+aid);
		if(_rrm_appointments.Count==0){
			AddAppointment(uid, aid, pid, t, c, d, st, en, a1,a2, 0, false);
		}
		else{
			if(_rrm_appointments.Count==1){
				if(_rrm_appointments[0].synced==0){
					EditAppointment(uid, aid, pid, t, c, d, st, en,a1,a2, 0, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Hard-deletes appointments absent from the incoming list, keeping rows at 1. Each deletion
	/// also marks that appointment's alerts 2.
	/// </summary>
	public void CheckLocalAppointment(string uid, List<int> appointmentid){
		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+uid+"'");
		for (int i = 0; i < _rrm_appointments.Count; i++) {
			if(!appointmentid.Contains(_rrm_appointments[i].appointmentid)){
				rr_manager.instance.DebugLog("NEED TO DLETE APPOINTMENT "+_rrm_appointments[i].appointmentid+";"+_rrm_appointments[i].synced);
				if(_rrm_appointments[i].synced!=1){
					DeleteAppointment(_rrm_appointments[i].appointmentid, _rrm_appointments[i].projectid, 0, false);
				}
			}
		}
	}

	/// <summary>
	/// Sends alerts after appointments and before events. Unlike the other tables, these
	/// rrm_Database calls take no trailing setup flag.
	/// </summary>
	public void SyncAlerts(){
		nal = 0;
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		for (int i = 0; i < _rrm_alerts.Count; i++) {
			if(_rrm_alerts[i].synced==3){
				nal++;
				StartCoroutine(rrm_Database.instance.EditAlert(_rrm_alerts[i].alertid, _rrm_alerts[i].projectid, _rrm_alerts[i].appointmentid,_rrm_alerts[i].duration,
				_rrm_alerts[i].unit,_rrm_alerts[i].date,_rrm_alerts[i].message,_rrm_alerts[i].seconds, null));
			}
			else if(_rrm_alerts[i].synced==2){
				nal++;
				StartCoroutine(rrm_Database.instance.DeleteAlert(_rrm_alerts[i].alertid,_rrm_alerts[i].appointmentid, _rrm_alerts[i].projectid, null));
			}
			else if(_rrm_alerts[i].synced==1){
				nal++;
				StartCoroutine(rrm_Database.instance.AddAlert(_rrm_alerts[i].projectid, _rrm_alerts[i].appointmentid,
				_rrm_alerts[i].duration,
				_rrm_alerts[i].unit,
	            _rrm_alerts[i].date,
				_rrm_alerts[i].message,
				_rrm_alerts[i].seconds, null,_rrm_alerts[i].alertid,-1));
			}
		}
		StartCoroutine(WaitForAlertSync());
	}

	IEnumerator WaitForAlertSync(){
		while(nal>0){
			yield return null;
		}
		SyncEvents();
	}

 	/// <summary>
 	/// Copies at most the first two alerts of the appointment into _aapt's two alert cells; any
 	/// further rows are ignored. Cells are not cleared when fewer alerts exist, so earlier values
 	/// stay in them.
 	/// </summary>
 	public void GetLocalAlerts(int apid){
		rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE synced != 2 AND appointmentid = "+apid+" AND userid = '"+rr_manager.instance._currentUserID+"'");
		if(rrm_alerts.Count>0){
			rr_manager.instance._aapt._alertCells[0]._alertID = rrm_alerts[0].alertid;
			rr_manager.instance._aapt._alertCells[0]._duration = rrm_alerts[0].duration;
			rr_manager.instance._aapt._alertCells[0]._unit = rrm_alerts[0].unit;
			rr_manager.instance._aapt._alertCells[0]._date = rrm_alerts[0].date;
		}
		if(rrm_alerts.Count>1){
			rr_manager.instance._aapt._alertCells[1]._alertID = rrm_alerts[1].alertid;
			rr_manager.instance._aapt._alertCells[1]._duration = rrm_alerts[1].duration;
			rr_manager.instance._aapt._alertCells[1]._unit = rrm_alerts[1].unit;
			rr_manager.instance._aapt._alertCells[1]._date = rrm_alerts[1].date;
		}
	}

	/// <summary>
	/// Rebuilds the notification only when the date, duration, unit or message changed, or a new id
	/// is requested. Otherwise only the sync state is written.
	/// </summary>
	public void EditAlert(string uid, int alid, int apid, int pid, int d, int u, string date, int synced, string am, int asecs, int newalid = 0){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE appointmentid = "+apid+" AND alertid = "+alid+" AND projectid = "+pid+" AND userid = '"+uid+"'");
		if(_rrm_alerts.Count==1){
			if(newalid!=0 || _rrm_alerts[0].date!=date || _rrm_alerts[0].duration != d || _rrm_alerts[0].unit != u || _rrm_alerts[0].message != am){
				if(newalid==0){	
					_rrm_alerts[0].date = date;
					_rrm_alerts[0].duration = d;
					_rrm_alerts[0].unit = u;
					_rrm_alerts[0].message = am;
					UM_NotificationController.Instance.CancelLocalNotification(_rrm_alerts[0].deviceid);
					// A 12-character date gets "00" appended before parsing. Only the local copy
					// is padded; the stored date keeps its original length.
					if(date.Length==12){
						date = date + "00";
					}
					// Seconds from now until the alert date. A positive value schedules a
					// notification and stores its id in deviceid; zero or negative stores 0. The
					// raw seconds are kept either way.
					asecs = (int)(rr_manager.instance.getDatetimeFromString(date) - System.DateTime.Now).TotalSeconds;
					if(asecs>0){
						_rrm_alerts[0].deviceid = UM_NotificationController.Instance.ScheduleLocalNotification("Real Renovation Appointment", am, asecs);
					}
					else{
						_rrm_alerts[0].deviceid = 0;
					}
					_rrm_alerts[0].seconds = asecs;
				}
				else{
					// The re-key path deletes the alert and adds it afresh with synced 0, then
					// returns, skipping the sync-state write below.
					DeleteAlert(uid, alid, apid, pid, 0, false);
					AddAlert(uid, newalid, apid, pid, d, u, date, 0, am, asecs);
					return;
				}
			}
			// The sync state is stored whether or not the alert changed, so a pushed edit is not sent again.
			if(synced==3 && _rrm_alerts[0].synced==1){
				synced = 1;
			}
			_rrm_alerts[0].synced = synced;
			dynamicDB.UpdateRecord<rrm_alert>(_rrm_alerts[0]);
		}
	}

	/// <summary>
	/// The device notification is cancelled in every branch, including the soft delete that only
	/// marks the row 2.
	/// </summary>
	public void DeleteAlert(string uid, int alid, int apid, int pid, int synced, bool setup = true){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE appointmentid = "+apid+" AND alertid = "+alid+" AND projectid = "+pid+" AND userid = '"+uid+"'");
		if(_rrm_alerts.Count==1){
			UM_NotificationController.Instance.CancelLocalNotification(_rrm_alerts[0].deviceid);
			if(synced==2){
				if(_rrm_alerts[0].synced==1){
					dynamicDB.Delete<rrm_alert>(_rrm_alerts[0]);
				}
				else{
					_rrm_alerts[0].synced = 2;
					dynamicDB.UpdateRecord<rrm_alert>(_rrm_alerts[0]);
				}
			}	
			else{
				dynamicDB.Delete<rrm_alert>(_rrm_alerts[0]);
			}
		}
	}

	/// <summary>
	/// Inserts one alert, allocating negative ids as elsewhere. The asecs argument is discarded and
	/// recomputed from date. Unlike EditAlert, the date is parsed without padding.
	/// </summary>
	public void AddAlert(string uid, int alid, int apid, int pid, int d, int u, string date, int synced, string am, int asecs){
		if(alid<0){
			List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert ORDER BY alertid ASC");
			if(_rrm_alerts.Count>0){
				if(_rrm_alerts[0].alertid<=alid){
					alid = _rrm_alerts[0].alertid-1;
				}
			}
		}
		rrm_alert _rrm_alert = new rrm_alert();

 		rr_manager.instance.DebugLog("AddAlert DATE IS "+date+":"+date.Length);

		rr_manager.instance.DebugLog("AddAlert I THINK ALERT DATE is "+rr_manager.instance.getDatetimeFromString(date)+":New secs = "+asecs);
		asecs = (int)(rr_manager.instance.getDatetimeFromString(date) - System.DateTime.Now).TotalSeconds;

		if(asecs>0){
					_rrm_alert.deviceid = UM_NotificationController.Instance.ScheduleLocalNotification("Real Renovation Appointment", am, asecs);
		}
		else{
					_rrm_alert.deviceid = 0;
		}


		_rrm_alert.userid = uid;
		_rrm_alert.projectid = pid;
		_rrm_alert.appointmentid = apid;
		_rrm_alert.date = date;
		_rrm_alert.alertid = alid;
		_rrm_alert.duration = d;
		_rrm_alert.unit = u;
		_rrm_alert.message = am;
		_rrm_alert.seconds= asecs;
		_rrm_alert.synced = synced;
		dynamicDB.Insert<rrm_alert>(_rrm_alert);
	}

	/// <summary>
	/// Applies one incoming alert: inserts it when absent and routes a row at 0 through EditAlert,
	/// which reschedules only when something changed.
	/// </summary>
	public void SyncAlert(string uid, int alid, int apid, int pid, int d, int u, string date, string am, int asecs){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+uid+"' AND projectid = "+pid+" AND appointmentid = "+apid+" AND alertid = "+alid);
		if(_rrm_alerts.Count==0){
			AddAlert(uid, alid, apid, pid, d, u, date, 0, am, asecs);
		}
		else{
			if(_rrm_alerts.Count==1){
				if(_rrm_alerts[0].synced==0){
					EditAlert(uid, alid, apid, pid, d, u, date, 0, am, asecs, 0);
				}
			}
		}
	}

	/// <summary>
	/// Each absent alert not at 1 is deleted under its own stored userid, and its notification is
	/// cancelled.
	/// </summary>
	public void CheckLocalAlerts(string uid, List<int> alertid){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+uid+"'");
		rr_manager.instance.DebugLog("CheckLocalAlerts "+alertid.Count+":"+_rrm_alerts.Count);		
		for (int i = 0; i < _rrm_alerts.Count; i++) {
			if(!alertid.Contains(_rrm_alerts[i].alertid)){
				if(_rrm_alerts[i].synced!=1){
					DeleteAlert(_rrm_alerts[i].userid, _rrm_alerts[i].alertid,_rrm_alerts[i].appointmentid,_rrm_alerts[i].projectid, 0, false);
				}
			}
		}
	}

	/// <summary>
	/// Marks every child row of the project as 2 in nine tables: alerts, appointments, events,
	/// spaces, data extras, plannings, supplier extras, holding costs and sell costs. No row is
	/// hard-deleted here, not even one at 1, so each goes out as a delete in the next upload.
	/// </summary>
	public void DeleteProjectDependecies(int pid){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_alerts.Count;i++){
			_rrm_alerts[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_alert>(_rrm_alerts[i]);
		}

		List<rrm_appointment> _rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_appointments.Count;i++){
			 _rrm_appointments[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_appointment>(_rrm_appointments[i]);
		}

		List<rrm_event> _rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_events.Count;i++){
			 _rrm_events[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_event>(_rrm_events[i]);
		}

		List<rrm_projectdata> _rrm_datas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_datas.Count;i++){
			 _rrm_datas[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectdata>(_rrm_datas[i]);
		}

		List<rrm_projectdataextra> _rrm_extras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_extras.Count;i++){
			 _rrm_extras[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectdataextra>(_rrm_extras[i]);
		}


		List<rrm_projectplanning> _rrm_plans = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_plans.Count;i++){
			 _rrm_plans[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectplanning>(_rrm_plans[i]);
		}

		List<rrm_supplierextra> _rrm_suppliers = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_suppliers.Count;i++){
			 _rrm_suppliers[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_supplierextra>(_rrm_suppliers[i]);
		}

		List<rrm_projectholdingcosts> _rrm_holdingcosts = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_holdingcosts.Count;i++){
			 _rrm_holdingcosts[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectholdingcosts>(_rrm_holdingcosts[i]);
		}

		List<rrm_projectsellcosts> _rrm_sellcosts = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid);
		for(int i=0;i<_rrm_sellcosts.Count;i++){
			 _rrm_sellcosts[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectsellcosts>(_rrm_sellcosts[i]);
		}

	}

	/// <summary>
	/// Does the same as the project cascade, but for the three tables that hang off one space: data
	/// extras, plannings and supplier extras.
	/// </summary>
	public void DeleteProjectDataDependecies(int pid, int pdid){
		List<rrm_projectdataextra> _rrm_extras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_extras.Count;i++){
			 _rrm_extras[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectdataextra>(_rrm_extras[i]);
		}

		List<rrm_projectplanning> _rrm_plans = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_plans.Count;i++){
			 _rrm_plans[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_projectplanning>(_rrm_plans[i]);
		}

		List<rrm_supplierextra> _rrm_suppliers = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_suppliers.Count;i++){
			 _rrm_suppliers[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_supplierextra>(_rrm_suppliers[i]);
		}
	}

	/// <summary>
	/// Repoints children from pdid to newpdid in the same three tables without touching their
	/// synced code, so plannings filed under -4 move to 37.
	/// </summary>
	public void UpdateProjectDataDependecies(int pid, int pdid,int newpdid){
		List<rrm_projectdataextra> _rrm_extras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_extras.Count;i++){
			 _rrm_extras[i].projectdataid = newpdid;
			dynamicDB.UpdateRecord<rrm_projectdataextra>(_rrm_extras[i]);
		}

		List<rrm_projectplanning> _rrm_plans = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_plans.Count;i++){
			 _rrm_plans[i].projectdataid = newpdid;
			dynamicDB.UpdateRecord<rrm_projectplanning>(_rrm_plans[i]);
		}

		List<rrm_supplierextra> _rrm_suppliers = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND projectdataid = "+pdid);
		for(int i=0;i<_rrm_suppliers.Count;i++){
			 _rrm_suppliers[i].projectdataid = newpdid;
			dynamicDB.UpdateRecord<rrm_supplierextra>(_rrm_suppliers[i]);
		}
	}

	/// <summary>
	/// Marks every alert of one appointment as 2.
	/// </summary>
	public void DeleteAppointmentDependencies(int pid, int apid){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND appointmentid = "+apid);
		for(int i=0;i<_rrm_alerts.Count;i++){
			_rrm_alerts[i].synced = 2;
			dynamicDB.UpdateRecord<rrm_alert>(_rrm_alerts[i]);
		}		
	}

	/// <summary>
	/// Moves an appointment's alerts to newapid, leaving their sync state as it was.
	/// </summary>
	public void UpdateAppointmentDependencies(int pid, int apid,int newapid){
		List<rrm_alert> _rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+pid+" AND appointmentid = "+apid);
		for(int i=0;i<_rrm_alerts.Count;i++){
			 _rrm_alerts[i].appointmentid = newapid;
			dynamicDB.UpdateRecord<rrm_alert>(_rrm_alerts[i]);
		}
	}

	/// <summary>
	/// Totals the actual spend of plan p in the current project, excluding rows marked 2. Extras
	/// with actual 100 and 50 plus a planning with 25 give 175. Both shared lists are replaced as a
	/// side effect.
	/// </summary>
	public float GetRenoCosts(int p){
		
		float _v = 0;

		rr_manager.instance.DebugLog("GetRenoCosts "+p);

		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);

		rr_manager.instance.DebugLog("GetRenoCosts rrm_projectdataextras"+rrm_projectdataextras.Count);
		for(int i=0;i<rrm_projectdataextras.Count;i++){
			_v +=rrm_projectdataextras[i].actual;
		}



		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE synced != 2 AND userid = '"+rr_manager.instance._currentUserID+"' AND projectid = "+rr_manager.instance._currentProjectID+" AND plan = "+p);
		rr_manager.instance.DebugLog("GetRenoCosts rrm_projectplannings"+rrm_projectplannings.Count);
		for(int i=0;i<rrm_projectplannings.Count;i++){
			_v +=rrm_projectplannings[i].actual;
		}

		return _v;

	}

	/// <summary>
	/// First stage of the restore chain, which resends every row of the user whatever its synced
	/// code, rows marked 2 included. The order is projects, spaces, events, data extras, plannings,
	/// holding costs, sell costs, supplier extras, appointments and alerts. It ends by loading
	/// scene 0.
	/// </summary>
	public void RestoreProject(){
		rrm_projects = dynamicDB.Select<rrm_project>("Select * from rrm_project WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProject "+rrm_projects.Count);
		npr = 0;
		for (int i = 0; i < rrm_projects.Count; i++) {
			npr++;
			StartCoroutine(rrm_Database.instance.AddProject(rrm_projects[i].name,
			rrm_projects[i].type,
			rrm_projects[i].colour,
			rrm_projects[i].finish,
			rrm_projects[i].startdate,
			rrm_projects[i].enddate,
			rrm_projects[i].image,
			rrm_projects[i].style,
			rrm_projects[i].projectdatabase,null,rrm_projects[i].projectid));
		}
		StartCoroutine(WaitForRestoreProject());
	}

	IEnumerator WaitForRestoreProject(){
		while(npr>0){
			yield return null;
		}
		RestoreProjectData();
	}
	public void RestoreProjectData(){
		rrm_projectdatas = dynamicDB.Select<rrm_projectdata>("Select * from rrm_projectdata WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProjectData "+rrm_projectdatas.Count);
		npd = 0;
		for (int i = 0; i < rrm_projectdatas.Count; i++) {
			npd++;
			// Restore calls pass 0 and then the stored id as their last arguments, the reverse of
			// the sync pass, which sends the id and then -1.
			StartCoroutine(rrm_Database.instance.AddProjectData(rrm_projectdatas[i].projectid,
				rrm_projectdatas[i].roomid,
				rrm_projectdatas[i].length,
	            rrm_projectdatas[i].width,
	            rrm_projectdatas[i].height,
	            rrm_projectdatas[i].comment,
	            rrm_projectdatas[i].startdate,
				rrm_projectdatas[i].enddate,
				rrm_projectdatas[i].image, null,false,0,rrm_projectdatas[i].projectdataid));
		}
		StartCoroutine(WaitForRestoreProjectData());
	}
	IEnumerator WaitForRestoreProjectData(){
		while(npd>0){
			yield return null;
		}
		RestoreEvent();
	}

	public void RestoreEvent(){
		rrm_events = dynamicDB.Select<rrm_event>("Select * from rrm_event WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreEvent "+rrm_events.Count);
		nev = 0;
		for (int i = 0; i < rrm_events.Count; i++) {
			nev++;
			StartCoroutine(rrm_Database.instance.AddEvent(
				rrm_events[i].projectid,
				rrm_events[i].description,
	            rrm_events[i].date,
	            rrm_events[i].image, null,false,0,rrm_events[i].eventid));
		}
		StartCoroutine(WaitForRestoreEvent());
	}
	IEnumerator WaitForRestoreEvent(){
		while(nev>0){
			yield return null;
		}
		RestoreProjectDataExtra();
	}

	public void RestoreProjectDataExtra(){
		rrm_projectdataextras = dynamicDB.Select<rrm_projectdataextra>("Select * from rrm_projectdataextra WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProjectDataExtra "+rrm_projectdataextras.Count);
		npde = 0;
		for (int i = 0; i < rrm_projectdataextras.Count; i++) {
			npde++;
			StartCoroutine(rrm_Database.instance.AddProjectDataExtra(
				rrm_projectdataextras[i].projectid,
				rrm_projectdataextras[i].projectdataid,
	            rrm_projectdataextras[i].plan,
	            rrm_projectdataextras[i].details,
	            rrm_projectdataextras[i].cost,
	            rrm_projectdataextras[i].actual,
	            rrm_projectdataextras[i].quantity,
	            rrm_projectdataextras[i].type,null,false,0,rrm_projectdataextras[i].projectdataextraid));
		}
		StartCoroutine(WaitForRestoreProjectDataExtra());
	}

	IEnumerator WaitForRestoreProjectDataExtra(){
		while(npde>0){
			yield return null;
		}
		RestoreProjectPlanning();
	}

	public void RestoreProjectPlanning(){
		rrm_projectplannings = dynamicDB.Select<rrm_projectplanning>("Select * from rrm_projectplanning WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProjectPlanning "+rrm_projectplannings.Count);
		nppl = 0;
		for (int i = 0; i < rrm_projectplannings.Count; i++) {
			nppl++;
			StartCoroutine(rrm_Database.instance.AddProjectPlanning(
				rrm_projectplannings[i].image,rrm_projectplannings[i].supplier, rrm_projectplannings[i].unit,
				rrm_projectplannings[i].projectid,
				rrm_projectplannings[i].projectdataid,
				rrm_projectplannings[i].plan,
	            rrm_projectplannings[i].elementproductid,
	            rrm_projectplannings[i].supplierid,
	            rrm_projectplannings[i].product,
	            rrm_projectplannings[i].quantity,
				rrm_projectplannings[i].sku,
				rrm_projectplannings[i].price,
				rrm_projectplannings[i].bespoketree,
				rrm_projectplannings[i].actual,
				 null,false,0 ,rrm_projectplannings[i].projectplanningid));
		}
		StartCoroutine(WaitForRestoreProjectPlanning());
	}
	IEnumerator WaitForRestoreProjectPlanning(){
		while(nppl>0){
			yield return null;
		}
		RestoreProjectHoldingCosts();
	}

	public void RestoreProjectHoldingCosts(){

		rrm_projectholdingcostings = dynamicDB.Select<rrm_projectholdingcosts>("Select * from rrm_projectholdingcosts WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProjectHoldingCosts "+rrm_projectholdingcostings.Count);
		nhc = 0;
		for (int i = 0; i < rrm_projectholdingcostings.Count; i++) {
			nhc++;
			StartCoroutine(rrm_Database.instance.AddHoldingCost(
				rrm_projectholdingcostings[i].userid,
				rrm_projectholdingcostings[i].projectid,
				rrm_projectholdingcostings[i].purchasecost,
	            rrm_projectholdingcostings[i].stampduty,
	            rrm_projectholdingcostings[i].deposit,
	            rrm_projectholdingcostings[i].buycosts,
	            rrm_projectholdingcostings[i].bankinterest,
				rrm_projectholdingcostings[i].bankfees,
				rrm_projectholdingcostings[i].insurance,
				rrm_projectholdingcostings[i].rates,
				rrm_projectholdingcostings[i].electricity,
				rrm_projectholdingcostings[i].gas,
				rrm_projectholdingcostings[i].water,
				rrm_projectholdingcostings[i].other,false,0,rrm_projectholdingcostings[i].projectholdingcostid));

		}

		StartCoroutine(WaitForRestoreProjectHoldingCosts());
	}

	IEnumerator WaitForRestoreProjectHoldingCosts(){
		while(nhc>0){
			yield return null;
		}
		RestoreProjectSellCosts();
	}

	public void RestoreProjectSellCosts(){
		rrm_projectsellcostings = dynamicDB.Select<rrm_projectsellcosts>("Select * from rrm_projectsellcosts WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreProjectSellCosts "+rrm_projectsellcostings.Count);
		nsc = 0;
		for (int i = 0; i < rrm_projectsellcostings.Count; i++) {
			nsc++;
			StartCoroutine(rrm_Database.instance.AddSellCost(
				rrm_projectsellcostings[i].userid,
				rrm_projectsellcostings[i].projectid,
				rrm_projectsellcostings[i].saleprice,
	            rrm_projectsellcostings[i].exchangedate,
	            rrm_projectsellcostings[i].settlementdate,
	            rrm_projectsellcostings[i].legalfee,
	            rrm_projectsellcostings[i].commision,
	            rrm_projectsellcostings[i].other,false,0,rrm_projectsellcostings[i].projectsellcostid));
		}
		StartCoroutine(WaitForRestoreProjectSellCosts());
	}

	IEnumerator WaitForRestoreProjectSellCosts(){
		while(nsc>0){
			yield return null;
		}
		RestoreSupplierExtra();
	}

	public void RestoreSupplierExtra(){
		rrm_supplierextras = dynamicDB.Select<rrm_supplierextra>("Select * from rrm_supplierextra WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreSupplierExtra "+rrm_supplierextras.Count);
		nse = 0;
		for (int i = 0; i < rrm_supplierextras.Count; i++) {
			nse++;
			StartCoroutine(rrm_Database.instance.AddSupplierExtra(
				rrm_supplierextras[i].projectid,
				rrm_supplierextras[i].projectdataid,
				rrm_supplierextras[i].supplierid,
				rrm_supplierextras[i].product,
	            rrm_supplierextras[i].plan,
				rrm_supplierextras[i].price,
				rrm_supplierextras[i].actual,
				rrm_supplierextras[i].quantity, null,false,0,rrm_supplierextras[i].supplierextraid));
		}
		StartCoroutine(WaitForRestoreSupplierExtra());
	}

	IEnumerator WaitForRestoreSupplierExtra(){
		while(nse>0){
			yield return null;
		}
		RestoreAppointment();
	}

	public void RestoreAppointment(){
		rrm_appointments = dynamicDB.Select<rrm_appointment>("Select * from rrm_appointment WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreAppointment "+rrm_appointments.Count);
		nap = 0;
		for (int i = 0; i < rrm_appointments.Count; i++) {
			nap++;
			StartCoroutine(rrm_Database.instance.AddAppointment(
				rrm_appointments[i].projectid,
				rrm_appointments[i].type,
				rrm_appointments[i].comment,
	            rrm_appointments[i].date,
	            rrm_appointments[i].start,
	            rrm_appointments[i].end,
	            rrm_appointments[i].alarmtime1,
	            rrm_appointments[i].alarmtime2, null,false,0,rrm_appointments[i].appointmentid));
		}
		StartCoroutine(WaitForRestoreAppointment());
	}

	IEnumerator WaitForRestoreAppointment(){
		while(nap>0){
			yield return null;
		}
		RestoreAlert();
	}

	public void RestoreAlert(){
		rrm_alerts = dynamicDB.Select<rrm_alert>("Select * from rrm_alert WHERE userid = '"+rr_manager.instance._currentUserID+"'");
		rr_manager.instance.DebugLog("RestoreAlert "+rrm_alerts.Count);
		nal = 0;
		for (int i = 0; i < rrm_alerts.Count; i++) {
			nal++;
			StartCoroutine(rrm_Database.instance.AddAlert(
				rrm_alerts[i].projectid,
				rrm_alerts[i].appointmentid,
				rrm_alerts[i].duration,
				rrm_alerts[i].unit,
	            rrm_alerts[i].date,
				rrm_alerts[i].message,
				rrm_alerts[i].seconds, null,0,rrm_alerts[i].alertid));
		}
		StartCoroutine(WaitForRestoreAlert());
	}

	IEnumerator WaitForRestoreAlert(){
		while(nal>0){
			yield return null;
		}
		// The restore chain finishes by loading scene 0 once the last alert counter reaches zero.
		SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Local alert row. alertid alone is the key, which fits the way AddAlert allocates negative
	/// ids by scanning the whole table rather than one user's rows.
	/// </summary>
	public class rrm_alert
	{
		public string userid { get; set;}
		public int projectid { get; set;}
		public int appointmentid { get; set;}
		[EasySQLiteManager.PrimaryKey]
		public int alertid { get; set;}
		/// <summary>
		/// Id returned by ScheduleLocalNotification, or 0 when the alert time had already passed.
		/// It is used to cancel the notification later.
		/// </summary>
		public int deviceid { get; set;}
		public int duration { get; set;}
		/// <summary>
		/// Selects the minutes per duration step in CheckAlertDone: 1 is hours, 2 days and 3 weeks;
		/// any other value counts as minutes.
		/// </summary>
		public int unit { get; set;}
		public string date { get; set;}
		public string message { get; set;}
		/// <summary>
		/// Seconds until the alert date, as computed when the alert was last scheduled. It can be
		/// zero or negative.
		/// </summary>
		public int seconds { get; set;}
		/// <summary>
		/// The upload code shared by every row class: 0 means nothing pending, 1 a pending add, 2 a
		/// pending delete and 3 a pending edit.
		/// </summary>
		public int synced { get; set;}
	}

	public class rrm_appointment
	{
		public string userid { get; set;}
		public int projectid { get; set;}
		[EasySQLiteManager.PrimaryKey]
		public int appointmentid { get; set;}
		/// <summary>
		/// Date, start and end are plain ints, sorted by GetLocalAppointments in date then start
		/// order.
		/// </summary>
		public int date { get; set;}
		public int start { get; set;}
		public int end { get; set;}
		public string type { get; set;}
		public string comment { get; set;}
		public int alarmtime1 { get; set;}
		public int alarmtime2 { get; set;}
		public int synced { get; set;}
	}

	public class rrm_event
	{
		public string userid { get; set;}
		public int projectid { get; set;}
		[EasySQLiteManager.PrimaryKey]
		public int eventid { get; set;}
		public string description { get; set;}
		public int date { get; set;}
		public string image { get; set;}
		public int synced { get; set;}
	}

	public class rrm_projectdata
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectdataid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public int roomid { get; set;}
		public float length { get; set;}
		public float width { get; set;}
		public float height { get; set;}
		public string comment { get; set;}
		/// <summary>
		/// Can hold several file names joined by "::"; each may have a .png twin under _userPath.
		/// </summary>
		public string image { get; set;}
		public int startdate { get; set;}
		public int enddate { get; set;}
		public int synced { get; set;}
	}

	public class rrm_projectdataextra
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectdataextraid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public int projectdataid { get; set;}
		public int plan { get; set;}
		public string details { get; set;}
		public float cost { get; set;}
		public float actual { get; set;}
		/// <summary>
		/// Decides screen handling: 0 is an extra cell, 1 a trade cell, and above 3 is returned by
		/// GetProjectDataExtraExtensions.
		/// </summary>
		public int type { get; set;}
		public int quantity { get; set;}
		public int synced { get; set;}
	}

	public class rrm_projectplanning
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectplanningid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public int plan { get; set;}
		public int projectdataid { get; set;}
		public int elementproductid { get; set;}
		public int supplierid { get; set;}
		public string product { get; set;}
		public string supplier { get; set;}
		public string unit { get; set;}
		public string image { get; set;}
		public int quantity { get; set;}
		public string sku { get; set;}
		public float price { get; set;}
		/// <summary>
		/// Colon-separated string whose parts 3 and 4 prefix the product's display name.
		/// </summary>
		public string bespoketree { get; set;}
		public float actual { get; set;}
		public int synced { get; set;}
	}

	public class rrm_projectsellcosts
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectsellcostid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public float saleprice { get; set;}
		public string exchangedate { get; set;}
		public string settlementdate { get; set;}
		public float legalfee { get; set;}
		/// <summary>
		/// Stored as an int, unlike the float money fields around it.
		/// </summary>
		public int commision { get; set;}
		public float other { get; set;}
		public int synced { get; set;}
	}

	public class rrm_projectholdingcosts
	{
		[EasySQLiteManager.PrimaryKey]
		public int projectholdingcostid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public float purchasecost { get; set;}
		public float stampduty { get; set;}
		public float deposit { get; set;}
		public float buycosts { get; set;}
		public float bankinterest { get; set;}
		public float bankfees { get; set;}
		public float insurance { get; set;}
		public float rates { get; set;}
		public float electricity { get; set;}
		public float gas { get; set;}
		public float water { get; set;}
		public float other { get; set;}
		public int synced { get; set;}
	}

	/// <summary>
	/// Extra cost line tied to a supplier, space and plan of a project. It is found by supplier in
	/// GetSupplierExtra and cascaded with its space and project.
	/// </summary>
	public class rrm_supplierextra
	{
		[EasySQLiteManager.PrimaryKey]
		public int supplierextraid { get; set;}
		public string userid { get; set;}
		public int projectid { get; set;}
		public int plan { get; set;}
		public int supplierid { get; set;}
		public int projectdataid { get; set;}
		public string product { get; set;}
		public float price { get; set;}
		public float actual { get; set;}
		public int quantity { get; set;}
		public int synced { get; set;}
	}

}
