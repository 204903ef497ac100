/*
 * Sends the app's user, project and cost data to a web backend as form POSTs, and writes each
 * outcome into the on-device store. Each public coroutine builds a WWWForm that carries the shared
 * key and posts it to a script under the manager's base URL. After the wait it calls the matching
 * rrm_LocalDatabase method with a sync code: 0 when the server answered with non-empty text, and
 * 1, 3 or 2 when an add, edit or delete failed. GetData runs the other way: it parses the login
 * reply into userRows and pushes every table into the local store. The syncing counter goes up
 * before each wait and down after, which drives a busy indicator. The table coroutines also lower
 * a per-table counter on rrm_LocalDatabase when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Other scripts reach this scene component through the static instance. The coroutines rely on
/// rr_manager.instance for the key, URL, current user and logging, and on
/// rrm_LocalDatabase.instance for storage, so both must exist before any request is started. Every
/// public IEnumerator here does nothing unless it is run with StartCoroutine.
/// </summary>
public class rrm_Database : MonoBehaviour
{
	/// <summary>
	/// Awake assigns this with no check, so if two of these components exist, every caller reaches
	/// the one whose Awake ran last.
	/// </summary>
	public static rrm_Database instance;
    /// <summary>
    /// Number of requests currently waiting on the server. Each coroutine adds one through
    /// SyncSetup before yielding and removes one afterwards. SyncSetup clamps it at zero.
    /// </summary>
    public int syncing;
    /// <summary>
    /// Shown while syncing is above zero and hidden when it returns to zero. It must be assigned,
    /// because SyncSetup calls SetActive on it on every change.
    /// </summary>
    public GameObject syncObject;

    /// <summary>
    /// Holds the latest login reply parsed by GetData. Its arrays are read straight after parsing,
    /// and its activation code is read again at the very end of the sync.
    /// </summary>
    public userRows _userrows;
    /// <summary>
    /// Shape of the login.php JSON. JsonUtility matches keys to these public field names exactly,
    /// so a renamed field silently stops receiving its value. Each nested row struct must stay
    /// [System.Serializable] for its array to be filled.
    /// </summary>
    [System.Serializable]
    public struct userRows
    {
        public string postcode;
        public string name;
        public string activationcode;
        /// <summary>
        /// One array per server table. GetData walks them in a fixed order: it syncs every row of a
        /// table and then reports the ids it saw for that table.
        /// </summary>
        public projectRows[] project;
        public projectDataRows[] projectdata;
        public projectPlanningRows[] projectplanning;
        public projectSellCostRows[] projectsellcosts;
        public projectHoldingCostRows[] projectholdingcosts;
        public projectDataExtraRows[] projectdataextra;
        public appointmentRows[] appointment;
        public alertRows[] alert;
        public eventRows[] projectevent;
        public supplierextraRows[] supplierextra;
        /// <summary>
        /// Project row keyed by projectid. GetData stores it locally under the same id. startdate
        /// and enddate are ints here and are posted as int form fields by AddProject and
        /// EditProject.
        /// </summary>
        [System.Serializable]
        public struct projectRows
        {
            public string userid;
            public int projectid;
            public string name;
            public string style;
            public string type;
            public string colour;
            public string finish;
            public string image;
            public int startdate;
            public int enddate;
            /// <summary>
            /// Passed through unchanged to the local AddProject. It is also posted as the
            /// projectdatabase field whenever a project is created or edited.
            /// </summary>
            public string projectdatabase;
        }
        /// <summary>
        /// Entry of a project keyed by projectdataid. The planning, extra and supplier-extra tables
        /// refer back to it through their own projectdataid field, which is why AddProjectData
        /// renumbers dependents when an entry gets a server id.
        /// </summary>
        [System.Serializable]
        public struct projectDataRows
        {
            public string userid;
            public int projectid;
            public int projectdataid;
            public int roomid;
            /// <summary>
            /// Posted with four decimals on add and three on edit, so a value of 2.34567 reaches
            /// the server as 2.3457 or 2.346 depending on which coroutine sent it.
            /// </summary>
            public float length;
            public float width;
            public float height;
            public string comment;
            public string image;
            public int startdate;
            public int enddate;
        }
        /// <summary>
        /// Planning line item keyed by projectplanningid. The add and edit coroutines post the
        /// bespoke tree under the form field "bespoke", while the login reply returns it under
        /// bespoketree.
        /// </summary>
        [System.Serializable]
        public struct projectPlanningRows
        {
            public string userid;
            public int projectplanningid;
            public int projectid;
            public int plan;
            public int projectdataid;
            public int elementproductid;
            public int supplierid;
            public string product;
            public string supplier;
            public string unit;
            public string image;
            public int quantity;
            public string sku;
            public float price;
            public string bespoketree;
            public float actual;
        }
        /// <summary>
        /// Sale figures for a project keyed by projectsellcostid. The two dates are strings here
        /// and are posted exactly as given, unlike the int dates of the other tables.
        /// </summary>
        [System.Serializable]
        public struct projectSellCostRows
        {
            public int projectsellcostid;
            public string userid;
            public int projectid;
            public float saleprice;
            public string exchangedate;
            public string settlementdate;
            public float legalfee;
            /// <summary>
            /// Spelled as it stands because JsonUtility matches it to the reply key. AddSellCost
            /// and EditSellCost post the same spelling as a form field, so it is an int end to end
            /// while the money values are floats.
            /// </summary>
            public int commision;
            public float other;
        }
        /// <summary>
        /// Costs of holding a project, twelve floats after the three ids. The add and edit
        /// coroutines post every one of them with plain ToString rather than a fixed number of
        /// decimals.
        /// </summary>
        [System.Serializable]
        public struct projectHoldingCostRows
        {
            public int projectholdingcostid;
            public string userid;
            public int projectid;
            public float purchasecost;
            public float stampduty;
            public float deposit;
            public float buycosts;
            public float bankinterest;
            public float bankfees;
            public float insurance;
            public float rates;
            public float electricity;
            public float gas;
            public float water;
            public float other;
        }
        /// <summary>
        /// Extra cost line tied to a project entry through projectdataid. When AddProjectDataExtra
        /// creates a row with type 1, it also subscribes to a notification topic built from that
        /// entry's room.
        /// </summary>
        [System.Serializable]
        public struct projectDataExtraRows
        {
            public string userid;
            public int projectdataextraid;
            public int projectid;
            public int projectdataid;
            public int plan;
            public string details;
            public float cost;
            public float actual;
            public int quantity;
            public int type;
        }
        /// <summary>
        /// Appointment keyed by appointmentid; alert rows carry an appointmentid of their own. When
        /// a locally held appointment gets its server id, AddAppointment calls
        /// UpdateAppointmentDependencies.
        /// </summary>
        [System.Serializable]
        public struct appointmentRows
        {
            public string userid;
            public int projectid;
            public int appointmentid;
            public int date;
            public int start;
            public int end;
            public string type;
            public string comment;
            public int alarmtime1;
            public int alarmtime2;
        }
        /// <summary>
        /// Alert tied to a project and an appointment. date is a string and seconds an int, and
        /// AddAlert and EditAlert post both as given.
        /// </summary>
        [System.Serializable]
        public struct alertRows
        {
            public string userid;
            public int projectid;
            public int appointmentid;
            public int alertid;
            public int deviceid;
            public int duration;
            public int unit;
            public string date;
            public string message;
            public int seconds;
        }
        /// <summary>
        /// Project event keyed by eventid. Its image value is posted on add, edit and delete alike.
        /// </summary>
        [System.Serializable]
        public struct eventRows
        {
            public string userid;
            public int projectid;
            public int eventid;
            public string description;
            public int date;
            public string image;
        }
        /// <summary>
        /// Supplier extra keyed by supplierextraid. The add and edit coroutines post price and
        /// actual with two decimals, so 4.5 is sent as "4.50".
        /// </summary>
        [System.Serializable]
        public struct supplierextraRows
        {
            public int supplierextraid;
            public string userid;
            public int projectid;
            public int plan;
            public int supplierid;
            public int projectdataid;
            public string product;
            public float price;
            public float actual;
            public int quantity;
        }
       
        
    }

    /// <summary>
    /// UploadImagetoServer lowers this once per finished upload, whether or not it succeeded;
    /// nothing in this class raises it.
    /// </summary>
    public int numbertoupload;

    /// <summary>
    /// Sets the singleton before any Start method runs, so Start methods can use instance. Another
    /// object's Awake that runs earlier may still find it unset.
    /// </summary>
    void Awake()
    {
        instance = this;  
    }
    /// <summary>
    /// Adds v to the in-flight count (callers pass 1 before a request and -1 after) and matches the
    /// indicator to it. For example, two requests take the count 0→1→2 and the indicator stays on.
    /// One finishing leaves 1, still on. The second finishing leaves 0 and hides it.
    /// </summary>
    public void SyncSetup(int v)
    {
        syncing += v;
        // Keeps unmatched -1 calls from building up debt. Without the clamp, a count of -1
        // followed by a +1 would give 0 and hide the indicator during a live request.
        if (syncing < 0)
        {
            syncing = 0;
        }
        if (syncing == 0)
        {
            syncObject.SetActive(false);
        }
        else
        {
            syncObject.SetActive(true);
        }
    }
    /// <summary>
    /// Records a click on a blog entry and then opens its link. The URL opens only after the
    /// request completes, whatever the outcome. The click is posted first, but a slow server delays
    /// the browser.
    /// </summary>
    public IEnumerator UpdateBlogClick(int bid, int pid, string _link)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("blogID", bid);
        form.AddField("partnerid", pid);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_blog_click.php", form);
        SyncSetup(1);
        yield return www;

        // Both the reply text and the error are logged. On a successful request the error is
        // empty.
        rr_manager.instance.DebugLog(www.text);
        rr_manager.instance.DebugLog(www.error);
        // Releases the request before the counter drops. Every coroutine in this class ends with
        // the same Dispose, null and SyncSetup(-1) steps.
        www.Dispose();
        www = null;
        SyncSetup(-1);
        Application.OpenURL(_link);
    }
    /// <summary>
    /// Reports a page view for the given code and id. The reply is only logged, and nothing local
    /// changes.
    /// </summary>
    public IEnumerator UpdatePageView(string code,int pid,string page)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("code", code);
        form.AddField("id", pid);
        form.AddField("page", page);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_pageclick.php", form);
        SyncSetup(1);
        yield return www;

        rr_manager.instance.DebugLog(www.text);
        rr_manager.instance.DebugLog(www.error);
        www.Dispose();
        www = null;
        SyncSetup(-1);
    }
    /// <summary>
    /// Reports a product analytics hit for one column. Unlike the two methods above, this one does
    /// not log the reply at all.
    /// </summary>
    public IEnumerator UpdateProductAnalytics(int id, int pid, string column)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("partnerid", pid);
        form.AddField("id", id);
        form.AddField("column", column);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_productanalytics.php", form);
        SyncSetup(1);
        yield return www;

        www.Dispose();
        www = null;
        SyncSetup(-1);
    }
    /// <summary>
    /// Posts a new postcode for the current user. A transport error and an empty reply both call
    /// DatabaseError, and any non-empty reply counts as success. Nothing here updates the manager's
    /// postcode or the local store.
    /// </summary>
    public IEnumerator UpdatePostcode(string pc)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("postcode", pc);
        form.AddField("userid", rr_manager.instance._currentUserID);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "updatepostcode.php", form);
        SyncSetup(1);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.DatabaseError();
            }
        }
        else
        {
            rr_manager.instance.DatabaseError();
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
    }
	/// <summary>
	/// Creates the server account. The pass field is filled with the same key value as the key
	/// field. A given button is disabled for the whole request and re-enabled afterwards in every
	/// branch.
	/// </summary>
	public IEnumerator register(string em, string n,string pc,string id, Button btn,string mn)
	{
        rr_manager.instance.DebugLog("register " +em + ":"+id);
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm ();
        form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("email", em);
		form.AddField ("name", n);
		form.AddField ("pass", rr_manager.instance.GetKey());
        form.AddField ("postcode", pc);
        form.AddField("userid", id);
        form.AddField("activationcode", mn);
		
		WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"register.php", form);
        SyncSetup(1);
        yield return www;
       
		// A transport error fails the sign-up before any local record exists. DatabaseError and
		// the sign-up screen's ErrorWithSignUp are both called.
		if (!string.IsNullOrEmpty (www.error)) 
		{
            rr_manager.instance.DebugLog(www.error);
            rr_manager.instance.DatabaseError ();
            rr_manager.instance._snup.ErrorWithSignUp ();

        } 
		else 
		{
            rr_manager.instance.DebugLog(www.text);
            // Only a non-empty reply writes the local sign-up record, using the values this method
            // was called with rather than anything from the reply. An empty reply takes the same
            // two error calls as a transport error.
            if (!string.IsNullOrEmpty (www.text.Trim())) 
			{
				rrm_LocalDatabase.instance.AddUserSignUp(id, n, em, pc, mn,0);
				
			}
			else
			{
                rr_manager.instance.DatabaseError ();
                rr_manager.instance._snup.ErrorWithSignUp ();
                
			}
            
		}
		
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
    }
    
    /// <summary>
    /// Fallback for a login that produced no usable data: a transport error, an empty reply or an
    /// exception while parsing or syncing. If the local store has a user (any id other than "-1"),
    /// the app carries on from local data through Setup. Otherwise it reports DatabaseError.
    /// docallback on the sign-in object is set in both cases.
    /// </summary>
    void HandleNoDatabaseConnection(bool setup)
    {
        rr_manager.instance._sign.docallback = true;
        rr_manager.instance.DebugLog("HandleNoCONNECTION " + rrm_LocalDatabase.instance.GetLocalUser()+":");
        if (rrm_LocalDatabase.instance.GetLocalUser() != "-1")
        {
            Setup(setup);
        }
        else
        {
            rr_manager.instance.DatabaseError();
        }
    }
    /// <summary>
    /// Loads the local projects and records the manager's current user as signed in, using the
    /// manager's cached name, email, postcode and activation code. It then navigates, but only when
    /// setup is true. With setup false the first two steps still run and the screen stays as it is.
    /// </summary>
    void Setup(bool setup)
    {
            rrm_LocalDatabase.instance.GetLocalProjects(false);
            rrm_LocalDatabase.instance.AddUserSignIn(rr_manager.instance._currentUserID, rr_manager.instance._currentUserName, rr_manager.instance._currentUserEmail, rr_manager.instance._currentPostcode, rr_manager.instance._currentActivationCode, 0);
            bool local = false;
            // A current project id of exactly 0 takes the SetupProject route. Any other value,
            // negative ones included, takes Back.
            if (rr_manager.instance._currentProjectID == 0)
            {
                local = true;
            }
            if (local)
            {
                if (setup)
                {
                    rr_manager.instance._login.SetupProject();
                    
                }
            }
            else
            {
                if (setup)
                {
                    rr_manager.instance.Back();
                }
            }
    }
    /// <summary>
    /// Logs the user in and copies the server's data for that user into the local store. The form
    /// sends the key twice, as key and as pass, along with the user id and activation code. setup
    /// defaults to true. Passing false performs the same sync but skips navigation, both here and
    /// in the offline fallback.
    /// </summary>
    public IEnumerator GetData(string id,string ac,Button btn,bool setup=true)
	{
        rr_manager.instance.DebugLog("LOGING IN ++++++++++++++++++++++++++++++++++++++++++++ "+setup);
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm ();
        form.AddField("key", rr_manager.instance.GetKey());   
		form.AddField ("pass",rr_manager.instance.GetKey());
		form.AddField ("userid", id);
        form.AddField("code", ac);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"login.php", form);
        SyncSetup(1);
        yield return www;

		if (!string.IsNullOrEmpty (www.error)) 
		{
            rr_manager.instance.DebugLog(www.error);
            HandleNoDatabaseConnection(setup);
		}
		else
		{
            if (rr_manager.instance == null)
            {
                Debug.Log("I DONT HAVE Urr_manager YET");
            }
            rr_manager.instance.DebugLog("GetDataGetDataGetDataGetDataGetDataGetDataGetDataGetDataGetDataGetDataGetDataGetData TEXT\n"+www.text);
            if (!string.IsNullOrEmpty (www.text.Trim())) 
			{
                // An exception in parsing or syncing is logged and takes the offline path. Tables
                // after the failing one are then not synced, and the button and counter are still
                // restored below.
                try
                {
                    // Overwrites the previous reply. Text that is not valid JSON throws here and
                    // goes to the catch below before any manager field is changed.
                    _userrows = JsonUtility.FromJson<userRows>(www.text);
                    rr_manager.instance._currentUserName = _userrows.name;
                    rr_manager.instance._currentPostcode = _userrows.postcode;
                    // The postcode and the activation code are each set as a user property on
                    // _firebseAuth right after they are stored on the manager, so the property
                    // always matches the manager's value.
                    rr_manager.instance._firebseAuth.SetProperty("postcode", rr_manager.instance._currentPostcode);
                    rr_manager.instance.DebugLog("GetData " + _userrows.activationcode);
                    rr_manager.instance._currentActivationCode = _userrows.activationcode;
                    rr_manager.instance._firebseAuth.SetProperty("activationcode", rr_manager.instance._currentActivationCode);
                    // Started but not awaited, so partner loading runs alongside the table sync
                    // below and may finish after it.
                    StartCoroutine(partners.instance.GetPartners(false, false,false));
                    // One list reused for every table. It is filled with that table's ids, handed
                    // to the matching CheckLocal call, and then cleared. The clears sit on either
                    // side of the section comments, but each table still starts from an empty
                    // list.
                    List<int> found = new List<int>();
					//project
					for (int i = 0; i < _userrows.project.Length;i++)
					{
						found.Add(_userrows.project[i].projectid);
                        rr_manager.instance.DebugLog("GetData PROJECT" + _userrows.project[i].projectdatabase);
                        // Project fields are passed in the local method's order, not the struct's:
                        // image after enddate and style after image. The final false differs from
                        // the true that AddProject passes after a project is created online.
                        rrm_LocalDatabase.instance.AddProject(_userrows.project[i].projectid, _userrows.project[i].name, _userrows.project[i].type, _userrows.project[i].colour, _userrows.project[i].finish, _userrows.project[i].startdate, _userrows.project[i].enddate, _userrows.project[i].image, _userrows.project[i].style,_userrows.project[i].projectdatabase, false);
						
					}
					// Receives the current user and every project id the server returned, so the
					// local store can compare its own projects against that set. An empty array
					// from the server gives an empty list here.
					rrm_LocalDatabase.instance.CheckLocalProjects(rr_manager.instance._currentUserID,found);
					found.Clear();
					//project data
					for (int i = 0; i < _userrows.projectdata.Length;i++)
					{
						found.Add(_userrows.projectdata[i].projectdataid);
						// Fields go in struct order, starting with the row's own userid rather
						// than the manager's current user.
						rrm_LocalDatabase.instance.SyncProjectData(_userrows.projectdata[i].userid,_userrows.projectdata[i].projectid,_userrows.projectdata[i].projectdataid,_userrows.projectdata[i].roomid,_userrows.projectdata[i].length,_userrows.projectdata[i].width,_userrows.projectdata[i].height,_userrows.projectdata[i].comment,_userrows.projectdata[i].image,_userrows.projectdata[i].startdate,_userrows.projectdata[i].enddate);
						
					}
					rrm_LocalDatabase.instance.CheckLocalProjectDatas(rr_manager.instance._currentUserID,found);
					found.Clear();
					//project planning
					for (int i = 0; i < _userrows.projectplanning.Length;i++)
					{
						found.Add(_userrows.projectplanning[i].projectplanningid);
						// SyncProjectPlanning does not follow the struct order. Image, supplier
						// and unit come first, and price, actual, elementproductid, bespoketree
						// and supplierid close the list. Any change here must follow that
						// signature position by position.
						rrm_LocalDatabase.instance.SyncProjectPlanning(_userrows.projectplanning[i].image,_userrows.projectplanning[i].supplier,_userrows.projectplanning[i].unit,_userrows.projectplanning[i].userid,_userrows.projectplanning[i].projectplanningid,_userrows.projectplanning[i].projectid,_userrows.projectplanning[i].product,_userrows.projectplanning[i].projectdataid,_userrows.projectplanning[i].plan,_userrows.projectplanning[i].quantity,_userrows.projectplanning[i].sku,_userrows.projectplanning[i].price,_userrows.projectplanning[i].actual,_userrows.projectplanning[i].elementproductid,_userrows.projectplanning[i].bespoketree,_userrows.projectplanning[i].supplierid);
						
					}
					rrm_LocalDatabase.instance.CheckLocalProjectPlannings(rr_manager.instance._currentUserID,found);
					found.Clear();
					//project data extra
					for (int i = 0; i < _userrows.projectdataextra.Length;i++)
					{
						found.Add(_userrows.projectdataextra[i].projectdataextraid);
						// projectdataextraid comes before userid here, unlike the other Sync
						// calls, which lead with userid.
						rrm_LocalDatabase.instance.SyncProjectDataExtra(_userrows.projectdataextra[i].projectdataextraid,_userrows.projectdataextra[i].userid,_userrows.projectdataextra[i].projectid,_userrows.projectdataextra[i].projectdataid,_userrows.projectdataextra[i].plan,_userrows.projectdataextra[i].details,_userrows.projectdataextra[i].cost,_userrows.projectdataextra[i].actual,_userrows.projectdataextra[i].quantity,_userrows.projectdataextra[i].type);
						
					}
					rrm_LocalDatabase.instance.CheckLocalProjectDataExtras(rr_manager.instance._currentUserID,found);
					found.Clear();
					//project appointment
					for (int i = 0; i < _userrows.appointment.Length;i++)
					{
						found.Add(_userrows.appointment[i].appointmentid);
						// appointmentid is passed before projectid, and the two strings come
						// before the date, start, end and alarm ints.
						rrm_LocalDatabase.instance.SyncAppointment(_userrows.appointment[i].userid,_userrows.appointment[i].appointmentid,_userrows.appointment[i].projectid,_userrows.appointment[i].type,_userrows.appointment[i].comment,_userrows.appointment[i].date,_userrows.appointment[i].start,_userrows.appointment[i].end,_userrows.appointment[i].alarmtime1,_userrows.appointment[i].alarmtime2);
						
					}
					rrm_LocalDatabase.instance.CheckLocalAppointment(rr_manager.instance._currentUserID,found);
					found.Clear();
                    //project alert
                    for (int i = 0; i < _userrows.alert.Length; i++)
                    {
                        found.Add(_userrows.alert[i].alertid);
                        // Ids go as alertid, appointmentid, projectid, followed by duration, unit,
                        // the date string, the message and seconds.
                        rrm_LocalDatabase.instance.SyncAlert(_userrows.alert[i].userid, _userrows.alert[i].alertid,_userrows.alert[i].appointmentid,_userrows.alert[i].projectid, _userrows.alert[i].duration,_userrows.alert[i].unit,_userrows.alert[i].date , _userrows.alert[i].message,_userrows.alert[i].seconds);
                        
                    }
                    rrm_LocalDatabase.instance.CheckLocalAlerts(rr_manager.instance._currentUserID,found);
                    found.Clear();
                    //project event
                    for (int i = 0; i < _userrows.projectevent.Length; i++)
                    {
                        found.Add(_userrows.projectevent[i].eventid);
                        rrm_LocalDatabase.instance.SyncEvent(_userrows.projectevent[i].userid, _userrows.projectevent[i].eventid,_userrows.projectevent[i].projectid,_userrows.projectevent[i].description,_userrows.projectevent[i].date,_userrows.projectevent[i].image);

                    }
                    rrm_LocalDatabase.instance.CheckLocalEvents(rr_manager.instance._currentUserID,found);
                    //supplierextra table
                    found.Clear();
                    for (int i = 0; i < _userrows.supplierextra.Length; i++)
                    {
                        found.Add(_userrows.supplierextra[i].supplierextraid);
                        // plan comes before product in this call. The local AddSupplierExtra used
                        // by the upload coroutines takes product before plan, so the two calls are
                        // not interchangeable.
                        rrm_LocalDatabase.instance.SyncSupplierExtra(_userrows.supplierextra[i].userid, _userrows.supplierextra[i].supplierextraid, _userrows.supplierextra[i].projectid, _userrows.supplierextra[i].projectdataid, _userrows.supplierextra[i].supplierid,_userrows.supplierextra[i].plan,_userrows.supplierextra[i].product,_userrows.supplierextra[i].price,_userrows.supplierextra[i].actual,_userrows.supplierextra[i].quantity);
                    }

                    rrm_LocalDatabase.instance.CheckLocalSupplierExtras(rr_manager.instance._currentUserID, found);
                    //SellCost table
                    found.Clear();
                    for (int i = 0; i < _userrows.projectsellcosts.Length; i++)
                    {
                        found.Add(_userrows.projectsellcosts[i].projectsellcostid);
                        // Both date strings pass through unconverted, in the order exchange date
                        // then settlement date.
                        rrm_LocalDatabase.instance.SyncSellCost(_userrows.projectsellcosts[i].projectsellcostid, _userrows.projectsellcosts[i].userid, _userrows.projectsellcosts[i].projectid, _userrows.projectsellcosts[i].saleprice, _userrows.projectsellcosts[i].exchangedate, _userrows.projectsellcosts[i].settlementdate, _userrows.projectsellcosts[i].legalfee, _userrows.projectsellcosts[i].commision, _userrows.projectsellcosts[i].other);
                    }

                    rrm_LocalDatabase.instance.CheckLocalSellCosts(rr_manager.instance._currentUserID, found);
                    //HoldingCost table
                    found.Clear();
                    for (int i = 0; i < _userrows.projectholdingcosts.Length; i++)
                    {
                        found.Add(_userrows.projectholdingcosts[i].projectholdingcostid);
                        // The ids come first, then the twelve cost values in the same order as the
                        // struct.
                        rrm_LocalDatabase.instance.SyncHoldingCost(_userrows.projectholdingcosts[i].projectholdingcostid, _userrows.projectholdingcosts[i].userid, _userrows.projectholdingcosts[i].projectid, _userrows.projectholdingcosts[i].purchasecost, _userrows.projectholdingcosts[i].stampduty, _userrows.projectholdingcosts[i].deposit, _userrows.projectholdingcosts[i].buycosts, _userrows.projectholdingcosts[i].bankinterest, _userrows.projectholdingcosts[i].bankfees, _userrows.projectholdingcosts[i].insurance,_userrows.projectholdingcosts[i].rates,_userrows.projectholdingcosts[i].electricity, _userrows.projectholdingcosts[i].gas, _userrows.projectholdingcosts[i].water, _userrows.projectholdingcosts[i].other);
                    }

                    rrm_LocalDatabase.instance.CheckLocalHoldingCosts(rr_manager.instance._currentUserID, found);

                    // Runs once, after every table has been synced and checked. The project
                    // options are then refreshed with false, where a newly created online project
                    // uses true.
                    rrm_LocalDatabase.instance.SyncProjects();
					rr_manager.instance.AddProjectOptions(false);
                    // Navigation happens only after all tables are in the local store. Setup is
                    // entered only when setup is true, so its own setup checks always pass on this
                    // path.
                    if (setup)
                    {
                        Setup(setup);


                    }
                    // The server's activation code is stored against the local user last, after
                    // any navigation Setup started.
                    rrm_LocalDatabase.instance.EditUser(rr_manager.instance._currentUserID, _userrows.activationcode);
                  

                } 
				catch (System.Exception ex)
				{
                    rr_manager.instance.DebugLog ("JSON ERRROR "+ex.ToString());
                    HandleNoDatabaseConnection(setup);
				}
                
               
            }
			else
			{
                // An empty reply is handled exactly like a lost connection.
                HandleNoDatabaseConnection(setup);
			}
            
           
            
        }
        
		// This cleanup follows every branch above, including the catch. After a completed request
		// the button is re-enabled and the in-flight count drops.
		www.Dispose();
		www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
    }


	//holding cost
	public IEnumerator AddHoldingCost(string uid, int pid, float pc, float sd, float d, float bc, float bi, float bf, float i, float r,float e, float g, float w, float o, bool setup = true,int oldid=0,int restoreid=-1)
	{
		
		// Posts a holding-cost row. restoreid defaults to -1, which asks the server for a new id.
		// Any other value is posted as projectholdingcostid, and the reply is then ignored without
		// touching the local store. oldid 0 means a brand-new row. Any other oldid names a row
		// already held locally that is now being uploaded.
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("userid", uid);
		form.AddField ("projectid", pid);
		// Plain ToString sends the shortest form of each float, so 1250.5 goes as "1250.5" instead
		// of being rounded to two decimals as the supplier and extra fields are.
		form.AddField ("purchasecost", pc.ToString());
		form.AddField ("stampduty", sd.ToString());
		form.AddField ("deposit", d.ToString());
		form.AddField ("buycosts", bc.ToString());
		form.AddField ("bankinterest", bi.ToString());
		form.AddField ("bankfees", bf.ToString());
		form.AddField ("insurance", i.ToString());
        form.AddField("rates", r.ToString());
        form.AddField("electricity", e.ToString());
        form.AddField("gas", g.ToString());
        form.AddField("water", w.ToString());
        form.AddField("other", o.ToString());
		form.AddField ("projectholdingcostid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addholdingcost.php", form);
        SyncSetup(1);
        yield return www;
        // Only a restoreid of -1 leads to local writes. With any other value the row is only
        // replayed to the server.
        if (restoreid == -1)
        {
            // The defaults are synced 0 and newid -1. A transport error or an empty reply sets
            // synced to 1 and leaves newid at -1.
            int synced = 0;
            int newid = -1;

            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    // The trimmed reply must be the new id as a bare integer. A reply of "42\n"
                    // becomes 42, and anything non-numeric makes int.Parse throw.
                    newid = int.Parse(www.text.Trim());
                    
                }
                else
                {
                    synced = 1;
                }
             }
            // A new row is stored locally whatever happened. It gets the server id and synced 0 on
            // success, or newid -1 and synced 1 when no id came back.
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddHoldingCost(newid, uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, synced, setup);
            }
            else
            {
                // An existing local row is replaced only when a positive id came back. For
                // example, oldid 12 and a reply of "57" delete local row 12 and add row 57 with
                // synced 0. On failure newid stays -1 and local row 12 is left as it was.
                if (newid > 0)
                {
                    // The delete gets false as its last argument and the add gets setup, so only
                    // the add follows the caller's setup choice.
                    rrm_LocalDatabase.instance.DeleteHoldingCost(uid, oldid, pid, synced,false);
                    rrm_LocalDatabase.instance.AddHoldingCost(newid, uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, synced, setup);
                }
            }
            
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
        // Lowered in every finished call, restores and failures included. Nothing in this class
        // raises it.
        rrm_LocalDatabase.instance.nhc--;
    }
	/// <summary>
	/// Sends new values for an existing holding cost, then applies the edit locally in every case.
	/// synced is 0 when the server returned text and 3 on an error or an empty reply. The final 0
	/// is passed where the upload paths of other tables pass a replacement id.
	/// </summary>
	public IEnumerator EditHoldingCost(int phcid, string uid, int pid, float pc, float sd, float d, float bc, float bi, float bf, float i, float r,float e, float g, float w, float o, bool setup = true)
	{
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("projectholdingcostid", phcid);
		form.AddField ("userid", uid);
		form.AddField ("projectid", pid);
		form.AddField ("purchasecost", pc.ToString());
		form.AddField ("stampduty", sd.ToString());
		form.AddField ("deposit", d.ToString());
		form.AddField ("buycosts", bc.ToString());
		form.AddField ("bankinterest", bi.ToString());
		form.AddField ("bankfees", bf.ToString());
		form.AddField ("insurance", i.ToString());
        form.AddField("rates", r.ToString());
        form.AddField("electricity", e.ToString());
        form.AddField("gas", g.ToString());
        form.AddField("water", w.ToString());
        form.AddField("other", o.ToString());
        rr_manager.instance.DebugLog("==========EditHoldingCost SETTING WATER TO " + w);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editholdingcost.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
                
            }
        }
        rrm_LocalDatabase.instance.EditHoldingCost(phcid, uid, pid, pc, sd, d, bc, bi, bf, i, r, e, g, w, o, synced,setup,0);

        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nhc--;
    }
	//sellcost
    
	public IEnumerator AddSellCost(string uid, int pid,float sp, string ed,string sd,float lf,int cm,float o,bool setup=true,int oldid = 0, int restoreid = -1)
	{
		// Same flow as AddHoldingCost. A restoreid other than -1 only posts the row. oldid 0 adds
		// the row locally, and a nonzero oldid is deleted and re-added under the server id only
		// when that id is positive.
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("userid", uid);
		form.AddField ("projectid", pid);
		// The dates are posted as given strings, commision as an int, and the money values with
		// plain ToString.
		form.AddField ("saleprice", sp.ToString());
		form.AddField ("exchangedate", ed);
		form.AddField ("settlementdate", sd);
		form.AddField ("legalfee", lf.ToString());
		form.AddField ("commision", cm);
		form.AddField ("other", o.ToString());
		form.AddField("projectsellcostid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addsellcost.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddSellCost(newid, uid, pid, sp, ed, sd, lf, cm, o, synced, setup);
            }
            else
            {
                if (newid > 0)
                {
                    rrm_LocalDatabase.instance.DeleteSellCost(uid, oldid, pid, synced,false);
                    rrm_LocalDatabase.instance.AddSellCost(newid, uid, pid, sp, ed, sd, lf, cm, o, synced, setup);
                }
            }
            
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nsc--;
    }
	/// <summary>
	/// Posts the edited sale figures, then applies them locally with synced 0 or 3. ed must be
	/// non-null here because ToString is called on it, whereas AddSellCost posts it directly.
	/// </summary>
	public IEnumerator EditSellCost(int pscid,string uid, int pid,float sp, string ed,string sd,float lf,int cm,float o,bool setup=true)
	{
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("projectsellcostid", pscid);
		form.AddField ("userid", uid);
		form.AddField ("projectid", pid);
		form.AddField ("saleprice", sp.ToString());
		form.AddField ("exchangedate", ed.ToString());
		form.AddField ("settlementdate", sd);
		form.AddField ("legalfee", lf.ToString());
		form.AddField ("commision", cm);
		form.AddField ("other", o.ToString());
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editsellcost.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
               
            }
        }
        // The local edit runs whatever the server said; only the sync code records whether the
        // server accepted it.
        rrm_LocalDatabase.instance.EditSellCost(pscid, uid, pid, sp, ed, sd, lf, cm, o, synced,setup,0);

        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nsc--;
    }
    //SupplierExtra
    public IEnumerator AddSupplierExtra (int pid, int pdid, int splid, string pro, int plan, float pr, float ac, int q, Button btn, bool setup = true, int oldid = 0, int restoreid = -1)
    {

        // The button is disabled before the request and re-enabled only after the local write, so
        // it cannot trigger a second add while this one is pending.
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        // The user id comes from the manager, not from a parameter as it does in the two cost
        // coroutines above.
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("plan", plan);
		form.AddField ("supplierid", splid);
		form.AddField ("projectdataid", pdid);
		form.AddField ("product", pro);
		// Fixed two decimals, so 4.5 is sent as "4.50". The local store still receives the
		// unrounded float.
		form.AddField ("price", pr.ToString("F2"));
		form.AddField ("actual", ac.ToString("F2"));
		form.AddField ("quantity", q);
		form.AddField("supplierextraid", restoreid);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addsupplierextra.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog ("AddSupplierExtra error " + www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog ("AddSupplierExtra SUCCDESS " + www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());

                }
                else
                {
                    rr_manager.instance.DebugLog ("AddSupplierExtra SOMETHING FUCKED UP=========");
                    synced = 1;
                }
            }
            // Same replace rules as the cost tables: a new row is always stored, and an uploaded
            // row is swapped only for a positive server id.
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddSupplierExtra(rr_manager.instance._currentUserID, newid, pid, pdid, splid, pro, plan, pr, ac, q, synced, setup);
            }
            else
            {
                if (newid > 0)
                {
                    // Unlike the cost tables, the local delete also receives setup. Both local
                    // calls pass the current user id first.
                    rrm_LocalDatabase.instance.DeleteSupplierExtra(rr_manager.instance._currentUserID, oldid, pid, pdid, plan, synced,setup);
                    rrm_LocalDatabase.instance.AddSupplierExtra(rr_manager.instance._currentUserID, newid, pid, pdid, splid, pro, plan, pr, ac, q, synced, setup);
                }
            }
            
        }
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nse--;
    }
    
    /// <summary>
    /// Posts the edit and then applies it locally with synced 0 or 3. The local call takes pid
    /// before seid, does not receive pdid, and gets 0 as its final argument.
    /// </summary>
    public IEnumerator EditSupplierExtra (int seid, int pid, int pdid, int sid, int p,string pr,float c,float a,int q,Button btn,bool setup=true )
	{
       
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("supplierextraid", seid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
        form.AddField ("projectdataid", pdid);
		form.AddField ("supplierid", sid);
		form.AddField ("plan", p);
		form.AddField ("product", pr);
		form.AddField ("price", c.ToString("F2"));
		form.AddField ("actual", a.ToString("F2"));
		form.AddField ("quantity", q);
        
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editsupplierextra.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog ("EditSupplierExtra ERRROR " + www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog ("EditSupplierExtra return " + www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
                
            }
        }
        rrm_LocalDatabase.instance.EditSupplierExtra(rr_manager.instance._currentUserID, pid, seid, sid, p, pr, c, a, q, synced,setup,0);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nse--;
    }
    /// <summary>
    /// Asks the server to delete the row, then deletes it locally in every case. synced is 2 when
    /// the server gave an error or an empty reply, and 0 otherwise.
    /// </summary>
    public IEnumerator DeleteSupplierExtra (int seid,int pid,int pdid, int splid, int plan,Button btn, bool setup = true)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("plan", plan);
		form.AddField ("supplierid", splid);
		form.AddField ("supplierextraid", seid);
		form.AddField ("projectdataid", pdid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deletesupplierextra.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
                
            }
        }
        rrm_LocalDatabase.instance.DeleteSupplierExtra(rr_manager.instance._currentUserID, seid, pid, pdid, plan, synced,setup);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nse--;
    }
    //event
    public IEnumerator AddEvent (int pid,string d,int dt, string img, Button btn, bool setup = true, int oldid=0, int restoreid = -1)
    {
        // Common add flow, with one difference. A locally held event (nonzero oldid) is renumbered
        // through EditEvent, with newid as the last argument, rather than deleted and re-added.
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("date", dt);
		form.AddField ("image", img);
		form.AddField ("description", d);
		form.AddField("eventid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addevent.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddEvent(rr_manager.instance._currentUserID, newid, pid, d, dt, img, synced, setup);
            }
            else
            {
                if (newid > 0)
                {

                    rrm_LocalDatabase.instance.EditEvent(rr_manager.instance._currentUserID, oldid, pid, d, dt, img, synced, setup, newid);
                }
            }
        }
		
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nev--;
    }
	/// <summary>
	/// Takes pid before eid, while the local EditEvent takes eid before pid. The final 0 is passed
	/// where AddEvent's upload path passes newid.
	/// </summary>
	public IEnumerator EditEvent (int pid,int eid,string d,int dt, string img, Button btn,bool setup=true)
	{
        if (btn != null)
        {
            btn.interactable = false;
        }
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());	  
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("eventid", eid);
		form.AddField ("date", dt);
        form.AddField ("image", img);
		form.AddField ("description", d);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editevent.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
            }
        }
        rrm_LocalDatabase.instance.EditEvent(rr_manager.instance._currentUserID, eid, pid, d, dt,  img, synced,setup,0);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nev--;
    }
    /// <summary>
    /// Sends the image name along with the ids. The local delete runs whatever the outcome, with
    /// synced 2 on failure.
    /// </summary>
    public IEnumerator DeleteEvent (int pid,int eid,string img, Button btn, bool setup=true)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("eventid", eid);
		form.AddField("image", img);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteevent.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteEvent(rr_manager.instance._currentUserID,eid, pid, synced,setup);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nev--;
    }
    //alert
    public IEnumerator AddAlert (int pid,int apid, int d, int u,string dte,string am, int asecs, Button btn,int oldid = 0, int restoreid = -1)
    {
        // Alerts take no setup parameter. The local AddAlert receives synced before the message
        // and seconds. A nonzero oldid is renumbered through EditAlert with newid as the last
        // argument.
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField("date", dte);
		form.AddField ("appointmentid", apid);
		form.AddField ("unit", u);
		form.AddField ("duration", d);
		form.AddField ("message", am);
		form.AddField("alertid", restoreid);
		form.AddField("seconds", asecs);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addalert.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog ("AddAlert "+www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog ("AddAlert " +www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddAlert(rr_manager.instance._currentUserID, newid, apid, pid, d, u, dte, synced, am, asecs);
            }
            else
            {
                if (newid > 0)
                {

                    rrm_LocalDatabase.instance.EditAlert(rr_manager.instance._currentUserID, oldid, apid, pid, d, u, dte, synced, am, asecs,newid);
                }
            }
        }
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        // The per-table counter drops before SyncSetup here, the reverse of most other coroutines.
        // Both still run after the local write.
        rrm_LocalDatabase.instance.nal--;
        SyncSetup(-1);
    }
    /// <summary>
    /// Posts the edited alert, then edits it locally with synced 0 or 3. alid leads the local call,
    /// and its last argument is 0.
    /// </summary>
    public  IEnumerator EditAlert (int alid, int pid,int apid, int d, int u,string dte,string am, int asecs, Button btn)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("alertid", alid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField("date", dte);
		form.AddField ("appointmentid", apid);
		form.AddField ("unit", u);
		form.AddField ("duration", d);
		form.AddField ("message", am);
		form.AddField("seconds", asecs);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editalert.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
            }
        }
        rrm_LocalDatabase.instance.EditAlert(rr_manager.instance._currentUserID,alid, apid, pid, d, u, dte, synced,am, asecs,0); 

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        rrm_LocalDatabase.instance.nal--;
        SyncSetup(-1);
    }
    /// <summary>
    /// aid is posted as appointmentid. The local delete runs in every case, always with true as its
    /// last argument, and nal drops before the request is disposed.
    /// </summary>
    public IEnumerator DeleteAlert(int alid, int aid, int pid, Button btn)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("alertid", alid);
		form.AddField ("appointmentid", aid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deletealert.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteAlert(rr_manager.instance._currentUserID, alid, aid, pid, synced,true);
        rrm_LocalDatabase.instance.nal--;
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
    }
	//appointment
	public IEnumerator AddAppointment (int pid, string t,string c,int d,int s,int e,int a1,int a2, Button btn,bool setup=true,int oldid = 0, int restoreid = -1)
    {
        // Posts to the alarm-time add script. New appointments are stored locally with true rather
        // than the caller's setup value.
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("date", d);
		form.AddField ("start", s);
		form.AddField ("end", e);
		form.AddField ("type", t);
		form.AddField ("comment", c);
		form.AddField ("alarmtime1", a1);
		form.AddField ("alarmtime2", a2);
		form.AddField("appointmentid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addappointment_alarmtime.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog("errpr AddAppointment " + www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog ("AddAppointment " + www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddAppointment(rr_manager.instance._currentUserID, newid, pid, t, c, d, s, e, a1, a2, synced, true);
            }
            else
            {
                if (newid > 0)
                {

                    // The local appointment takes newid first. UpdateAppointmentDependencies is
                    // then handed pid, oldid and newid, so the call order matters.
                    rrm_LocalDatabase.instance.EditAppointment(rr_manager.instance._currentUserID, oldid, pid, t, c, d, s, e, a1, a2, synced, setup, newid);
                    rrm_LocalDatabase.instance.UpdateAppointmentDependencies(pid, oldid, newid);
                }
            }
        }
		
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nap--;
    }
	/// <summary>
	/// setup has no default here, unlike most other edit coroutines, so every caller must pass it.
	/// The failure code is 3, as in the other edits.
	/// </summary>
	public IEnumerator EditAppointment (int aid,int pid, string t,string c,int d,int s,int e,int a1,int a2, Button btn, bool setup)
	{
        if (btn != null)
        {
            btn.interactable = false;
        }
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("appointmentid", aid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("date", d);
		form.AddField ("start", s);
		form.AddField ("end", e);
		form.AddField ("type", t);
		form.AddField ("alarmtime1", a1);
		form.AddField ("alarmtime2", a2);
		form.AddField ("comment", c);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editappointment_alarmtime.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog("ERRRROReeeeeeeeeeeeeeeeeeeeeeeEditAppointment " + www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog("eeeeeeeeeeeeeeeeeeeeeeeEditAppointment " + www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
               
            }
        }

        rrm_LocalDatabase.instance.EditAppointment(rr_manager.instance._currentUserID, aid, pid, t, c, d, s, e, a1, a2, synced,setup,0);
		
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nap--;
    }
	/// <summary>
	/// The local delete takes no user id, always gets true, and setup is not passed on. It runs
	/// whether or not the server confirmed.
	/// </summary>
	public IEnumerator DeleteAppointment (int aid, int pid, Button btn, bool setup = true)
	{
        if (btn != null)
        {
            btn.interactable = false;
        }
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("appointmentid", aid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteappointment.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteAppointment(aid,pid,synced,true);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nap--;
    }
    //project data extra
    public IEnumerator AddProjectDataExtra (int pid,int pdid,int p,string d,float c,float a,int q,int t, Button btn,bool setup=true,int oldid = 0, int restoreid = -1)
    {
        // Common add flow for extra cost lines. The log line shows pid, pdid and oldid before the
        // request so an upload can be matched to its reply.
        if (btn != null)
        {
            btn.interactable = false;
        }
        rr_manager.instance.DebugLog("++++++++++++++++++++++++++++++++++++++++++++++++++++++++ "+pid+":"+pdid+":"+oldid);
        WWWForm form = new WWWForm ();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("projectdataid",pdid);
		form.AddField ("plan", p);
		form.AddField ("details", d);
		form.AddField ("cost", c.ToString("F2"));
		form.AddField ("actual", a.ToString("F2"));
		form.AddField ("type", t);
		form.AddField ("quantity", q);
		form.AddField("projectdataextraid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addprojectdataextra.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog ("++++++++++++++++++++++++++++++++++++++++++++++++++++++++ "+www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddProjectDataExtra(rr_manager.instance._currentUserID, pid, newid, pdid, p, d, c, a, q, t, synced, true);
                // Runs only for type 1 and only for a new row, whether or not the server returned
                // an id. For example, code "AB12" and room "Kitchen" give the topic
                // "AB12_addtrade_Kitchen". The current time string is saved under that key in
                // PlayerPrefs and the topic is subscribed.
                if (t == 1)
                {
                    string subscribedAt = rr_manager.instance.getStringFromDatetime(System.DateTime.Now);
                    string topic = rr_manager.instance._currentActivationCode + "_addtrade_" + rrm_LocalDatabase.instance.GetDataRoom(pdid);
                    rr_manager.instance.DebugLog("topic AddProjectDataExtra " + topic);
                    PlayerPrefs.SetString(topic, subscribedAt);
                    rr_manager.instance._firebseAuth.SubscribeTopic(topic);
                    // Writes PlayerPrefs to disk now instead of leaving it until the application
                    // quits.
                    PlayerPrefs.Save();
                }
            }
            else
            {
                if (newid > 0)
                {                   
                    // Renumbering goes through EditProjectDataExtra with newid as the last
                    // argument. pdid is not passed to this local call.
                    rrm_LocalDatabase.instance.EditProjectDataExtra(rr_manager.instance._currentUserID, pid, oldid, p, d, c, a, q, t, synced, setup, newid);
                }
            }
        }
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npde--;
    }
    /// <summary>
    /// Posts the edited line with cost and actual at two decimals, then edits it locally with
    /// synced 0 or 3 and a final 0. Like the upload path, the local call omits pdid.
    /// </summary>
    public IEnumerator EditProjectDataExtra (int pdeid,int pid, int pdid,int p,string d,float c,float a,int q,int t, Button btn,bool setup=true)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm ();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("projectdataextraid", pdeid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
        form.AddField ("projectdataid", pdid);
		form.AddField ("plan", p);
		form.AddField ("details", d);
		form.AddField ("cost", c.ToString("F2"));
		form.AddField ("actual", a.ToString("F2"));
		form.AddField ("quantity", q);
		form.AddField ("type", t);
        
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editprojectdataextra.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
            }
        }
        rrm_LocalDatabase.instance.EditProjectDataExtra(rr_manager.instance._currentUserID,pid,pdeid, p, d, c, a, q, t, synced,setup,0);
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npde--;
    }
    /// <summary>
    /// No button is involved. plan, not projectdataid, goes to the server, and t is used only by
    /// the local delete, which runs whatever the outcome.
    /// </summary>
    public IEnumerator DeleteProjectDataExtra (int pdeid,int pid,int p,int t, bool setup = true)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("projectdataextraid", pdeid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("plan", p);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteprojectdataextra.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else if (string.IsNullOrEmpty(www.text.Trim()))
        {
            synced = 2;
            
        }
        rrm_LocalDatabase.instance.DeleteProjectDataExtra(pdeid, pid, p, t, synced,setup);

        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npde--;
    }
    //project planning
    public IEnumerator AddProjectPlanning (string bspkimage,string bspksupplier,string bspkunit, int pid, int pdid, int p, int epid, int spid, string pr, int q, string ed, float prc,string bs, float act,Button btn, bool setup = true, int oldid = 0, int restoreid = -1)
    {
        // Common add flow for planning items. Here the bespoke image, supplier and unit strings
        // are posted in place of catalogue lookups.
        if (btn != null)
        {
            btn.interactable = false;
        }
        // A supplier id of zero or less is replaced with 1 before it is posted or stored, so both
        // -5 and 0 become 1.
        if (spid <= 0)
        {
            spid = 1;
        }
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("projectdataid", pdid);
		form.AddField ("plan", p);
		form.AddField ("elementproductid", epid);
		rr_manager.instance.DebugLog ("supplieridsupplieridsupplieridsupplieridsupplieridsupplieridsupplieridsupplieridsupplieridsupplierid " + spid);
		form.AddField ("supplierid", spid);
		form.AddField ("product", pr);
		form.AddField ("supplier", bspksupplier);
		form.AddField ("unit", bspkunit);
		rr_manager.instance.DebugLog ("imageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimageimage " + bspkimage);
		form.AddField ("image", bspkimage);
		form.AddField ("quantity", q);
		form.AddField ("sku", ed);
		form.AddField ("price", prc.ToString("F2"));
		form.AddField ("bespoke", bs);
		form.AddField ("actual", act.ToString("F2"));
		// colour and finish are always posted as 0, whatever the item.
		form.AddField ("colour", 0);
		form.AddField ("finish", 0);
		form.AddField("projectplanningid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addprojectplanning.php", form);
        SyncSetup(1);
        yield return www;
        // The button comes back as soon as the reply arrives, before the local write, unlike most
        // coroutines here.
        if (btn != null)
        {
            btn.interactable = true;
        }
        if (restoreid == -1)
        {
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            if (oldid == 0)
            {
                // New plans are stored with true rather than the caller's setup value. A
                // renumbered plan uses setup.
                rrm_LocalDatabase.instance.AddProjectPlanning(bspkimage, bspksupplier, bspkunit, newid, pid, pr, pdid, p, q, ed, prc,act, epid, bs, spid,synced,true);
            }
            else
            {
                if (newid > 0)
                {
                    rrm_LocalDatabase.instance.EditProjectPlanning(bspkimage, bspksupplier, bspkunit, oldid, pid, pr, pdid, p, q, ed, prc,act, epid, bs, spid, synced,setup, newid);
                }
            }  
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nppl--;
    }
    /// <summary>
    /// Parameter order differs from AddProjectPlanning: act comes before bs here. spid is posted as
    /// given, without the coercion to 1 that the add applies.
    /// </summary>
    public IEnumerator EditProjectPlanning (string bspkimage,string bspksupplier,string bspkunit,int ppid, int pid, int pdid, int p, int epid, int spid, string pr, int q, string ed, float prc, float act, string bs, Button btn,bool setup=true)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
        WWWForm form = new WWWForm ();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("projectplanningid", ppid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("projectdataid", pdid);
		form.AddField ("plan", p);
		form.AddField ("elementproductid", epid);
		form.AddField ("supplierid", spid);
		form.AddField ("product", pr);
		form.AddField ("supplier", bspksupplier);
		form.AddField ("unit", bspkunit);
		form.AddField ("image", bspkimage);
		form.AddField ("quantity", q);
		form.AddField ("sku", ed);
		form.AddField ("price", prc.ToString("F2"));
		form.AddField ("actual", act.ToString("F2"));
		form.AddField ("bespoke", bs);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editprojectplanning.php", form);
        SyncSetup(1);
        yield return www;
        if (btn != null)
        {
            btn.interactable = true;
        }
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
            }
        }
        rrm_LocalDatabase.instance.EditProjectPlanning(bspkimage, bspksupplier, bspkunit, ppid, pid, pr, pdid, p, q, ed, prc, act, epid, bs, spid, synced,setup,0);
        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nppl--;
    }
    /// <summary>
    /// Posts the planning id with the project and plan, then deletes the item locally with synced 0
    /// or 2.
    /// </summary>
    public IEnumerator DeleteProjectPlanning (int ppid, int pid, int p, bool setup = true)
    {
        WWWForm form = new WWWForm ();
        rr_manager.instance.DebugLog ("DeleteProjectPlanning:" + ppid + ":" + rr_manager.instance._currentUserID + ":" + pid + ":"+p.ToString());
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("projectplanningid", ppid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("plan", p);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteprojectplanning.php", form);

        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteProjectPlanning(ppid, pid, p, synced,setup);

        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.nppl--;
    }


    //project data
    public IEnumerator AddProjectData(int pid, int r, float l, float w, float h,string c, int sd, int ed, string img,Button btn, bool setup = true, int oldid = 0, int restoreid = -1)
    {
        // Common add flow for project entries. A given button stays disabled until after the local
        // write and the topic subscription.
        if (btn != null)
        {
            btn.interactable = false;
        }
        
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectid", pid);
		form.AddField ("roomid", r);
		// Four decimals on add, whereas EditProjectData sends three.
		form.AddField ("length", l.ToString("f4"));
		form.AddField ("width", w.ToString("f4"));
		form.AddField ("height", h.ToString("f4"));
		form.AddField ("comment", c);
		form.AddField ("image", img);
		form.AddField ("startdate", sd);
		form.AddField ("enddate", ed);
		form.AddField("projectdataid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addprojectdata.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {    
            int synced = 0;
            int newid = -1;
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                synced = 1;

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    newid = int.Parse(www.text.Trim());
                }
                else
                {
                    synced = 1;
                }
            }
            // For a new entry the topic subscription runs every time, even when the server
            // returned no id. The room name comes from rrm_guestlocal.GetSpace(r) rather than the
            // local database.
            if (oldid == 0)
            {
                rrm_LocalDatabase.instance.AddProjectData(pid, newid, r, l, w, h, c, img,sd,ed,synced,setup);

                string subscribedAt = rr_manager.instance.getStringFromDatetime(System.DateTime.Now);
                string topic = rr_manager.instance._currentActivationCode + "_addtrade_" + rrm_guestlocal.instance.GetSpace(r);
                rr_manager.instance.DebugLog("topic AddProjectData " + topic);
                PlayerPrefs.SetString(topic, subscribedAt);
                rr_manager.instance._firebseAuth.SubscribeTopic(topic);
                PlayerPrefs.Save();
            }
            else
            {
                rr_manager.instance.DebugLog ("DB AddProjectData "+oldid+":"+newid);

                if (newid > 0)
                {
                    rrm_LocalDatabase.instance.EditProjectData(pid, oldid, r, l, w, h, c, img,sd,ed,synced,setup,newid);
                    // Called only after the entry itself has taken newid, with the same pid, oldid
                    // and newid.
                    rrm_LocalDatabase.instance.UpdateProjectDataDependecies(pid, oldid, newid);
                }
            }  
            
        }
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npd--;
    }
	/// <summary>
	/// Posts the edit with three-decimal sizes, then edits locally with synced 0 or 3 and a final
	/// 0. The local store gets the full float values.
	/// </summary>
	public IEnumerator EditProjectData(int pid, int pdid, int r, float l, float w, float h, string c, int sd, int ed, string img, Button btn, bool setup = true)
    {
        if (btn != null)
        {
            btn.interactable = false;
        }
		
		WWWForm form = new WWWForm ();
		rr_manager.instance.DebugLog ("EEEEEEEEEEEditProjectData + " + pdid);
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("projectdataid", pdid);
		form.AddField ("projectid", pid);
		form.AddField ("roomid", r);
		form.AddField ("length", l.ToString("f3"));
		form.AddField ("width", w.ToString("f3"));
		form.AddField ("height", h.ToString("f3"));
		form.AddField ("comment", c);
		form.AddField ("image", img);
		form.AddField ("startdate", sd);
		form.AddField ("enddate", ed);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editprojectdata.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
            }
        }
        rrm_LocalDatabase.instance.EditProjectData(pid, pdid, r, l, w, h, c, img,sd,ed,synced,setup,0);
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npd--;
    }
    /// <summary>
    /// Only pdid and the user id are posted. pid is used just for the local delete, which runs with
    /// synced 0 or 2.
    /// </summary>
    public IEnumerator DeleteProjectData(int pid, int pdid, bool setup = true)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("projectdataid", pdid);
		form.AddField ("userid", rr_manager.instance._currentUserID);

        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteprojectdata.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteProjectData(pid, pdid, synced,setup);

        www.Dispose();
        www = null;
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npd--;
    }
    //project
    public IEnumerator AddProject(string n, string t, string c, string f, int sd, int ed,string img,string s,string pd, Button btn,int restoreid= -1)
    {
        // A project gets no local record unless the server returns an id. On an error or an empty
        // reply DatabaseError is raised and nothing is stored, which is why there is no oldid
        // path. On success the local record uses the server id and the options are refreshed with
        // true.
        if (btn != null)
        {
            btn.interactable = false;
        }
    
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("name", n);
		form.AddField ("style", s);
		form.AddField ("type", t);
		form.AddField ("colour", c);
		form.AddField ("finish", f);
		form.AddField ("image", img);
		form.AddField ("startdate", sd);
		form.AddField ("enddate", ed);
		form.AddField ("projectdatabase", pd);
		form.AddField("projectid", restoreid);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"addproject.php", form);
        SyncSetup(1);
        yield return www;
        if (restoreid == -1)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog (www.error);
                rr_manager.instance.DatabaseError();

            }
            else
            {
                rr_manager.instance.DebugLog (www.text.Trim());
                if (!string.IsNullOrEmpty(www.text.Trim()))
                {
                    int newpid = int.Parse(www.text.Trim());
                    rrm_LocalDatabase.instance.AddProject(newpid, n, t, c, f, sd, ed, img, s, pd,true);
                    rr_manager.instance.AddProjectOptions(true);

                }
                else
                {
                    rr_manager.instance.DatabaseError();
                }
            }
        }
		
        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        rrm_LocalDatabase.instance.npr--;
        SyncSetup(-1);
    }
	
	/// <summary>
	/// Posts the edited project, then edits it locally with synced 0 or 3. The local EditProject
	/// takes setup before synced, the reverse of the other local edit calls.
	/// </summary>
	public IEnumerator EditProject(int pid,string n, string t, string c, string f, int sd, int ed,string img,string s, string pd, Button btn, bool setup)
	{
        if (btn != null)
        {
            btn.interactable = false;
        }
		
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("projectid", pid);
        form.AddField ("userid", rr_manager.instance._currentUserID);
		form.AddField ("name", n);
		form.AddField ("style", s);
		form.AddField ("type", t);
		form.AddField ("colour", c);
		form.AddField ("finish", f);
		form.AddField ("image", img);
		form.AddField ("startdate", sd);
		form.AddField ("enddate", ed);
		form.AddField ("projectdatabase", pd);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"editproject.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 3;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 3;
                rr_manager.instance.DebugLog (www.error);
            }
        }
        rrm_LocalDatabase.instance.EditProject(pid, n, t, c, f, sd, ed, img,s,pd, setup,synced);

        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npr--;
    }
	/// <summary>
	/// Posts the delete, then deletes the project locally in every case with synced 0 or 2,
	/// followed by setup.
	/// </summary>
	public IEnumerator DeleteProject(int pid, Button btn, bool setup)
	{
        if (btn != null)
        {
            btn.interactable = false;
        }
		
		WWWForm form = new WWWForm ();
		form.AddField("key", rr_manager.instance.GetKey());
		form.AddField ("projectid", pid);
		form.AddField ("userid", rr_manager.instance._currentUserID);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteproject.php", form);
        SyncSetup(1);
        yield return www;
        int synced = 0;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog (www.error);
            synced = 2;

        }
        else
        {
            rr_manager.instance.DebugLog (www.text.Trim());
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                synced = 2;
            }
        }
        rrm_LocalDatabase.instance.DeleteProject(pid, synced,setup);


        www.Dispose();
        www = null;
        if (btn != null)
        {
            btn.interactable = true;
        }
        SyncSetup(-1);
        rrm_LocalDatabase.instance.npr--;
    }
    /// <summary>
    /// Uploads the image bytes as a JPEG file part named "file" into a folder named after the
    /// current user id. Nothing local is written.
    /// </summary>
    public IEnumerator UploadImagetoServer(string _imgName, byte[] _imagedata)
    {
        // The counter goes up before the form is built, unlike most methods, but still before the
        // wait.
        SyncSetup(1);

        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddBinaryData("file", _imagedata, _imgName, "image/jpeg");
		form.AddField ("folder", rr_manager.instance._currentUserID);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl()+"uploadjpg.php", form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DatabaseError();
        }
        else
        {
            
            rr_manager.instance.DebugLog ("UploadImagetoServer:" + www.text);
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                // An empty reply shows a retry popup, while a transport error goes to
                // DatabaseError. Either way numbertoupload still drops below.
                rr_manager.instance.ShowPopup("Image Upload Fail", "Please try again.");

            }
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
        numbertoupload--;
    }
    /// <summary>
    /// Asks the server to remove an image for the current user. Success and error are only logged,
    /// and nothing local changes.
    /// </summary>
    public IEnumerator DeleteImage(string img)
    {
        SyncSetup(1);
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("image", img);
        form.AddField ("userid", rr_manager.instance._currentUserID);
        WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"deleteimage.php", form);
        yield return www;

        if (!string.IsNullOrEmpty (www.error)) 
		{
            rr_manager.instance.DebugLog (www.error);

        }
        else
        {
            rr_manager.instance.DebugLog ("DeleteImage:" + www.text+":");
            
        }
        www.Dispose();
        www = null;
        SyncSetup(-1);
    }
}
