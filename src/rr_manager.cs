/*
 * Acts as the app's central scene object: Awake stores it in the static instance, so panels and
 * coroutines elsewhere can reach shared state such as the current user, project, dates and region
 * settings. Most Load methods open a panel and clear _previousPanel, the back history that Back
 * pops from its end. The project dropdown, the PlayerPrefs key "currentproject" and the local
 * database are kept in step through AddProjectOptions, ProjectChanged and LoadHome. Images are
 * cached under persistentDataPath and fetched from the server only when the cached file is
 * missing. Uploads first move temporary files to their final names and then send them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class rr_manager : MonoBehaviour {
  /// <summary>
  /// Awake sets its match mode from the screen's aspect ratio.
  /// </summary>
  public CanvasScaler		_cs;
  public bool				_showHelp = false;

  public contentCell      _partnerLogoGO;


    public GameObject[]     _memberGO;
    public GameObject[]     _memberOFFGO;
    public Button[]         _memberBTN;

    public UIHandlerAuth _firebseAuth;
   
    public GameObject               _backBTN;
    public Dropdown                 _projectsDD;

    public panellogin               _login;
    public panelwelcomeback           _welcb;
    public panelsettings            _settg;
    public panelhome                _home;
    public panelprofit              _prft;
    public panelcollectdata         _cldt;
    public panelnewcollectdata      _ncdt;
    public panelnewplanning         _npln;
    public panelbudget              _bugt;
    public panelprogress            _prgs;
    public panelprogressgrapgh      _pgph;
    public panelsupplies            _spls; 
    public panelappointments        _aptm;
    public paneladdappointment      _aapt;

    public paneladdproject          _prjt;
    public panelnewevent            _nevt;
    public panelevent               _evnt;
    public panelreference           _refs;
	public panelreferenceblogs		_refb;
    public panelabout               _abot;
    public paneloffers              _myof;
    public panelsignin              _sign;
    public panelwelcome             _snup;

    public panel                  _disc;
    public panel                 _abut;
    public panelextension           _extn;
    public panelbuyingholding       _byhc;
	public panelsellingcosts        _selc;

	public panelprojectsummary        _prsm;
	public panelprovider      _prvd;
    /// <summary>
    /// Static access point, assigned in Awake; code that runs before that finds it unset.
    /// </summary>
    public static rr_manager instance;
    /// <summary>
    /// Project dates as yyyyMMdd integers; 0 means not yet loaded, and the getters then fill them
    /// from the local database.
    /// </summary>
    public int				_currentStartDate =0;
    public int				_currentEndDate	=0;
    public int				_currentProjectID=0;
    public int              _currentProjectColour=0;
    public int              _currentProjectFinish=0;
    /// <summary>
    /// Kept as a string and used as a folder name under persistentDataPath for the user's images.
    /// </summary>
    public string			_currentUserID	="0";
    public string			_currentUserEmail;
    public string           _currentUserName;
    public string           _currentPostcode=string.Empty;
    public string           _currentActivationCode=string.Empty;
    public string           _oldActivationCode=string.Empty;

    public string           _currentProjectStyle=string.Empty;
    public string           _currentProjectName=string.Empty;
    public string           _currentProjectImage;

    public Texture2D        _addphotoIMG;
    public Texture2D        _noProjectImage;
    public float            _photopanelheight;
    public photomanager			_projectPMG;

    /// <summary>
    /// Region settings written by OnRegionSelected; the default is used again when a region's
    /// provider is offered in settings.
    /// </summary>
    public string           _defaultCode="realrenoau";
    public string           _dateformatstring="dd/MM/yyyy";
    public string           _measurementstring="m";
    /// <summary>
    /// Multiplier from metres to the shown unit: 1 for "m", 39.3701 (inches per metre) for "in".
    /// </summary>
    public float            _measurementratio=1;

    public panel              _currentPanel;

    public string           _userPath;


    public navButtonManager      _navButtonManager;

    public RectMask2D       _rm2d;


    private string key = "YOUR_API_KEY";
    public string appurl = "https://www.homeproject.example/app_api/";

    public string rapidrenomatappeurl = "https://www.homeproject.example/main_api/";


	/// <summary>
	/// Back history used as a stack: the last element is the panel Back returns to, and most Load
	/// methods clear it.
	/// </summary>
	public List<panel> _previousPanel = new List<panel>();

	public void DebugLog(string s)
    {
    }

	public string GetKey()
    {
		return key;
    }
	public string Get_appurl()
    {
		return appurl;
    }
    public string Get_LanranoAppurl()
    {
        return rapidrenomatappeurl;
    }

    public void DatabaseError()
	{
		ShowPopup("Database Error","Oops!  It appears that our database is sleeping on the job.  Please try again shortly.");
	}
	public void ConnectionError()
	{
		ShowPopup("Connection Error","Oops!  It appears that our database is sleeping on the job.  Please try again shortly.");
	}


	/// <summary>
	/// Value 0 returns at once, so it is neither applied nor saved. Values 1 to 7 each set a unit
	/// label, ratio, default provider code and date format. Any higher value keeps the previous
	/// settings but is still saved.
	/// </summary>
	public void OnRegionSelected (Dropdown dd)
    {
        if (dd.value == 0)
            return;

        if (dd.value == 1)
        {
            _measurementstring = "m";
            _measurementratio = 1f;
            _defaultCode="realrenoau";
            _dateformatstring = "dd/MM/yyyy";
        }
		else if (dd.value == 2)
        {
            _measurementstring = "m";
            _measurementratio = 1f;
            _defaultCode = "realrenonz";
            _dateformatstring = "dd/MM/yyyy";
        }
		else if (dd.value == 3)
        {
            _measurementstring = "in";
            _measurementratio = 39.3701f;
            _defaultCode = "realrenoca";
            _dateformatstring = "dd/MM/yyyy";

        }
		else if (dd.value == 4)
        {
            _measurementstring = "in";
            _measurementratio = 39.3701f;
            _defaultCode = "realrenous";
            _dateformatstring = "MM/dd/yyyy";
        }
		else if (dd.value == 5)
        {
            _measurementstring = "m";
            _measurementratio = 1f;
            _defaultCode = "realrenouk";
            _dateformatstring = "dd/MM/yyyy";
        }
		else if (dd.value == 6)
        {
            _measurementstring = "m";
            _measurementratio = 1f;
            _defaultCode = "realrenoeu";
            _dateformatstring = "dd/MM/yyyy";


        }
		else if(dd.value==7){
			_measurementstring = "m";
			_measurementratio = 1f;
			_defaultCode="realrenorw";
			_dateformatstring = "dd/MM/yyyy";

		}

        // Saved under "region" so the choice is kept across app launches.
        PlayerPrefs.SetInt("region", dd.value);
        PlayerPrefs.Save();
      

        // The prompt appears only while the settings panel is open. The Switch handler reads
        // _defaultCode when it is clicked, so it uses the region chosen last.
        if (_settg.active)
        {
            MNPopup popup = new MNPopup("Change Provider?", "Do you want to switch to the default provider for this region?.");
            popup.AddAction("Switch", delegate {
                StartCoroutine(instance._settg.CheckProviderCode(_defaultCode));

            });
            popup.AddAction("No Thanks", delegate {
            });
            popup.AddDismissListener(delegate ()
            {

            });

            popup.Show();
        }

    }

	public void SetCurrentStartDate(int v)
	{
		_currentStartDate = v;
	}
	public void SetCurrentEndDate(int v)
	{
		_currentEndDate = v;
	}
	/// <summary>
	/// Lazy load: 0 counts as unset, so a database result of 0 makes every call query again.
	/// </summary>
	public int GetCurrentStartDate()
	{
		if (_currentStartDate == 0)
        {
			_currentStartDate = rrm_LocalDatabase.instance.GetProjectStartDate();
		}
		return _currentStartDate;
	}
	public int GetCurrentEndDate()
	{
		if (_currentEndDate == 0) 
		{
			_currentEndDate = rrm_LocalDatabase.instance.GetProjectEndDate();
		}
		return _currentEndDate;
	}

	/// <summary>
	/// Exact, case-sensitive matches. Colour "GREY" gives 0 and any other text gives 1. Finish
	/// "GOOD" gives 0, "BETTER" gives 1 and anything else gives 2.
	/// </summary>
	public void UpdateColourFinish(string c, string f){
		if (c.Equals ("GREY"))
			_currentProjectColour = 0;
		else
			_currentProjectColour = 1;

		if (f.Equals ("GOOD"))
			_currentProjectFinish = 0;
		else if (f.Equals ("BETTER"))
			_currentProjectFinish = 1;
		else
			_currentProjectFinish = 2;
	}
		
	/// <summary>
	/// Builds a local cache name from a URL by keeping at most four characters of the extension,
	/// dot included, so trailing query text is dropped. Example: "folder/photo.jpg?dl=0" has the
	/// name "photo" and the extension ".jpg?dl=0", which is cut to ".jpg", giving "photo.jpg".
	/// </summary>
	public string GetImageString(string url){
		
		string filename = System.IO.Path.GetFileNameWithoutExtension (url);
		string fileextension = System.IO.Path.GetExtension (url);
		if (fileextension.Length > 4)
			fileextension = fileextension.Substring (0, 4);
		return filename+fileextension;

	}


	private bool firstloaded=true;
	/// <summary>
	/// When false, the next ProjectChanged saves the index but skips reloading the project, then
	/// resets the flag to true. AddProjectOptions uses this to restore the selection silently.
	/// </summary>
	public bool switchproject=true;

    //==============================================================
    public void ChangedProject()
    {
        DebugLog("11111111111111111111111111111111111111111111111111111111111111ChangedProject "+firstloaded);
        if(firstloaded){
            firstloaded = false;
        }
        
        DebugLog("ChangedProject "+_currentProjectID+":");
      
        // Events are reloaded before LoadHome so the home panel is built from the new project's
        // data.
        rrm_LocalDatabase.instance.GetLocalEvents(true);
        LoadHome();
	}
    //==============================================================
    public void CheckProjectImage()
    {
        DebugLog("]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]]CheckProjectImage "+_currentProjectImage+":"+_currentProjectID+":");
        // The photo manager gets the image string both as its current and as its original value
        // before it checks that image.
        _projectPMG.gameObject.SetActive(true);
        _projectPMG._imageSTR = _currentProjectImage;
        _projectPMG._origimageSTR = _currentProjectImage;

        _projectPMG.CheckImage(_currentProjectImage);

    }

	void Awake () {
        instance = this;

		// 1.7778 is the ratio of 16:9. Screens taller than that match width (0), the rest match
		// height (1). Example: 2340 by 1080 gives 2.17, so width; 2048 by 1536 gives 1.33, so
		// height.
		float screenRatio = (float)Screen.height/Screen.width;

		if (screenRatio > 1.7778f)
            _cs.matchWidthOrHeight = 0;
        else
            _cs.matchWidthOrHeight = 1;

        
	}

    private void Start()
    {
        Application.targetFrameRate = 60;
        _rm2d.enabled = true;

        // The loading screen is faded out only when its canvas group exists.
        if (loading.cg != null)
        {
            StartCoroutine(loading.End());
        }

    }

    public void AddProjectOptions(bool setlast=false)
    {
        // Reloads the project list first, so the dropdown matches the local database.
        rrm_LocalDatabase.instance.GetLocalProjects(false);

        DebugLog("AddProjectOptions "+setlast);
        // The selection is read before ClearOptions so it can be restored below.
        int pos = _projectsDD.value;
        _projectsDD.ClearOptions();
        List<string> names = new List<string>();
        for(int i=0; i<rrm_LocalDatabase.instance.rrm_projects.Count;i++)
        {
            names.Add(rrm_LocalDatabase.instance.rrm_projects[i].name);
        }
        _projectsDD.AddOptions(names);
        if(setlast){
            // Selects the newest project, which is the last in the list.
            _projectsDD.value = names.Count-1;
            // With a single project the index stays at the 0 that ClearOptions left, so
            // ProjectChanged is called directly.
            if(_projectsDD.value==0){
                DebugLog("FIRST PROJECT");
                ProjectChanged();
            }
        }
        // ClearOptions sets the value to 0, so a refresh shows the chosen project again without
        // reloading it.
        else if(pos > 0 && pos < names.Count){
            switchproject = false;
            _projectsDD.value = pos;
        }
    }

    public void EndEditAddProject()
    {

        // The first entry of the history decides the target: the at-a-glance panel leads back to
        // LoadHome, anything else to navigation button 0. With no history, the open home panel is
        // reloaded in place.
        if (_previousPanel.Count == 0)
        {
            if (_home.active)
            {
                LoadHome();
            }
            else
            {
                _navButtonManager.PressedBTN(0);
            }  
            
            
        }
        else
        {
            DebugLog("-----------------------------EndEditAddProject "+_previousPanel[0].name);
            if (_previousPanel[0].name.ToLower().Equals("panel_ataglance"))
            {
                LoadHome();
            }
            else
            {
                _navButtonManager.PressedBTN(0);
            }
        }
    }

    public void ProjectChanged(){

        DebugLog ("ProjectChanged aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaPROJECT " + _projectsDD.value);
        // The index is saved even when switching is suppressed, so LoadHome can restore it later.
        PlayerPrefs.SetInt("currentproject", _projectsDD.value);
        PlayerPrefs.Save();
        if (switchproject)
        {
            rrm_LocalDatabase.instance.GetLocalProject(_projectsDD.value);
            CheckProjectImage();
            // While the welcome-back panel is open the project loads without navigating away from
            // it.
            if (!_welcb.active)
                EndEditAddProject();
        }

        switchproject = true;
        
    }

	public void ShowPopup(string h, string m)
	{
		MNPopup popup = new MNPopup (h, m);
		popup.AddAction ("Ok", delegate {

		});
		popup.AddDismissListener (delegate ()
			{
		});

		popup.Show ();		
	}

	public void Back()
    {

		// Blog cells are removed before the history is popped. The flag records that the blog view
		// was the one being left.
		bool refb = false;
		if (instance._refb.active) {
			refb = true;
			instance._refb.RemoveBlogCells ();
		}
			
		// Resets the ids of the items being edited to 0, so the next time these panels open they
		// start from an empty form.
		_prjt._currentProject = 0;
		_nevt._currentEventID = 0;
		_ncdt._currentData = 0;
        _ncdt._currentprojectdataid = 0;
		if (_previousPanel.Count > 0) {
			if (refb) {
				// Leaving the blogs when the reference panel has no category cells rebuilds it
				// with Setup instead of moving the previous panel back into place.
				if (instance._refs._categoryCells.Count == 0) {
					instance._refs.Setup ();
				} else {
					_previousPanel [_previousPanel.Count - 1].setPosition (true, false, true);
				}
			} else {
				_previousPanel [_previousPanel.Count - 1].setPosition (true, false, true);
			}
			// Pops the entry just restored. With an empty history only the resets and the hiding
			// below take effect.
			_previousPanel.RemoveAt (_previousPanel.Count - 1);
		}
		_navButtonManager.HideMorePanel ();
		_navButtonManager.HideTrackPanel ();
	}

    public void LoadWelcomeBack()
    {
        _welcb.Setup();
        _previousPanel.Clear();
    }
    public void LoadSettings()
    {
        _settg.Setup();
        _previousPanel.Clear();
    }

    public void LoadHome()
    {
        // Restores the dropdown from the saved index, which is 0 if nothing was saved yet.
        int p = PlayerPrefs.GetInt("currentproject");
        _projectsDD.value = p;

        _home.Setup(true);
        _previousPanel.Clear();

    }
    public void LoadProfit()
    {
        _prft.Setup();
        _previousPanel.Clear();

    }

    public void LoadCollectData()
    {

        _cldt.Setup(true);
        _previousPanel.Clear();
    }

	public void LoadNewPlanning(){
		_npln.Setup ();
        _previousPanel.Clear();
	}
    /// <summary>
    /// Unlike the other loads this keeps the history, so Back can return to the previous panel.
    /// </summary>
    public void LoadNewCollectData()
    {
        _ncdt.Setup();
    }

    public void LoadBudget()
    {
        _bugt.Setup();
        _previousPanel.Clear();
    }

    public void LoadProgress()
    {
        _prgs.Setup();
        _previousPanel.Clear();
    }

    public void LoadSupplies( )
    {
        _previousPanel.Clear();
        _spls.Setup();
    }
    public void LoadAppointment()
    {
        _previousPanel.Clear();
        _aptm.Setup(true);
    }

    public void LoadReference()
    {
        _previousPanel.Clear();
        _refs.Setup();
    }

	public void LoadReferenceHelp()
	{
		_previousPanel.Clear();
		_refs.SetupHelp();
	}

	public void LoadAbout()
	{
		_previousPanel.Clear();
		_abot.Setup();
	}
    public void LoadOffers()
    {
        _previousPanel.Clear();
        _myof.Setup();
    }

 


    /// <summary>
    /// Without any events it opens the new-event form; otherwise it shows the last event in the
    /// list.
    /// </summary>
    public void PressedEvent()
    {
        rrm_LocalDatabase.instance.GetLocalEvents(false);
        if(rrm_LocalDatabase.instance.rrm_events.Count==0)
        { 
            LoadNewEvent();
        }
        else
        {
            LoadEvent();
        }
    }

    public void PressedNewEvent()
    {
        LoadNewEvent();
    }
    public void LoadNewEvent(int eid = 0)
    {
        // Stored on the panel before Setup; 0 is the default.
        _nevt._currentEventID = eid;
        _nevt.Setup();
            
            
    }
    public void LoadEvent()
    {
        // The last element of rrm_events; an empty list would have no such element, which
        // PressedEvent avoids.
        int id = rrm_LocalDatabase.instance.rrm_events.Count-1;
        _evnt.Setup(rrm_LocalDatabase.instance.rrm_events[id].description, rrm_LocalDatabase.instance.rrm_events[id].date, rrm_LocalDatabase.instance.rrm_events[id].image, true);
    }

    public void EditProject()
    {
        // The current project id marks an edit, while AddProject's 0 marks a new project; both
        // place the panel at sibling index 27.
        _prjt._currentProject = _currentProjectID;
        LoadProject(27);

    }
    public void AddProject()
    {
        _prjt._currentProject = 0;

        LoadProject(27);
        
    }

    public void LoadProject(int i = 4)
    {
        // Closes an open dropdown list first. The sibling index sets the panel's draw order, since
        // later siblings draw on top.
        _projectsDD.Hide();
        _prjt._transform.SetSiblingIndex(i);
        _prjt.Setup();
    }

    /// <summary>
    /// Converts a RectTransform into a screen rectangle with a top-left origin by flipping y and
    /// moving from the pivot to the corner. Example: size 200 by 100, pivot (0.5, 0.5), position
    /// (500, 800) on a 1920-high screen gives x 400, y 1070.
    /// </summary>
    public Rect GetScreenRect(GameObject gameObject){

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        // lossyScale brings the local size to the scale of the world.
        Vector2 size = Vector2.Scale (rt.rect.size, rt.lossyScale);
        Rect rect = new Rect (rt.position.x, Screen.height - rt.position.y, size.x, size.y);
        rect.x -= (rt.pivot.x * size.x);
        rect.y -= ((1.0f - rt.pivot.y) * size.y);
        return rect;
    }


    /// <summary>
    /// Reads a yyyyMMdd integer by splitting its digits into year, month and day. 0 becomes
    /// "00010101", the first day of year 1.
    /// </summary>
    public DateTime getDateFromInt(int v){
        string s = v.ToString ();
		if (v == 0)
			s = "00010101";

        string date = s.Substring(0, 4)+"-"+ s.Substring(4,2)+"-"+ s.Substring(6,2);
        return DateTime.Parse(date);
    }


    /// <summary>
    /// Only when history exists and the provider panel is on screen is that panel rebuilt; every
    /// other case fetches the user's data again.
    /// </summary>
    public void SyncData()
    {
        if (_previousPanel.Count > 0)
        {
            DebugLog(_currentPanel.name + ":" + _previousPanel[0].name);
            if (_currentPanel.name.Equals("Panel_Provider"))
            {
                _prvd.Setup();
            }
            else
            {
                StartCoroutine(rrm_Database.instance.GetData(instance._currentUserID, string.Empty, null, false));
            }
        }
        else
        {
            StartCoroutine(rrm_Database.instance.GetData(instance._currentUserID, string.Empty, null, false));
        }
    }

    /// <summary>
    /// Reads a twelve-digit yyyyMMddHHmm value; seconds are always zero. 0 becomes midnight of year
    /// 1.
    /// </summary>
    public DateTime getDateFromLong(long v)
    {
        string s = v.ToString();
        if (v == 0)
            s = "000101010000";

        string date = s.Substring(0, 4) + "/" + s.Substring(4, 2) + "/" + s.Substring(6, 2)+ " "+ s.Substring(8,2)+":"+s.Substring(10,2)+":00";
        return DateTime.Parse(date);
    }


	/// <summary>
	/// Writes fourteen digits including seconds, but getDatetimeFromString reads only the first
	/// twelve, so seconds are lost when a value goes there and back.
	/// </summary>
	public string getStringFromDatetime(DateTime d){
		return d.ToString ("yyyyMMddHHmmss");
	}

	public DateTime getDatetimeFromString(string s){
		string date = s.Substring (0, 4) + "/" + s.Substring (4, 2) + "/" + s.Substring (6, 2) + " " + s.Substring (8, 2) + ":" + s.Substring (10, 2) + ":00";
		return DateTime.Parse (date);
	}

	/// <summary>
	/// Images are cached at persistentDataPath/folder/imageSTR. A missing file is fetched from the
	/// server, a cached one is loaded from disk, and an empty name does nothing.
	/// </summary>
	public void LoadImage(string imageSTR, RawImage _image, AspectRatioFitter _arf, string folder = "appimages")
    {
		if (!string.IsNullOrEmpty (imageSTR)) {
			string path = Path.Combine (Application.persistentDataPath, folder);
			if (!Directory.Exists (path))
				Directory.CreateDirectory (path);
			string localPath = Path.Combine (path, imageSTR);
			if (!File.Exists (localPath)) {
				instance.DebugLog("NEED TO CHECK FILE ON NET " + imageSTR);
				StartCoroutine (GetAppImageFromServer (folder, imageSTR, _image, _arf));
			} else {
				instance.DebugLog("LOAD LOCAL " + imageSTR);
				StartCoroutine (GetImageFromLocal (localPath, _image, _arf));
			}
		}
    }

	/// <summary>
	/// Uses the same cache as LoadImage, but a missing file is fetched from the given URL, and only
	/// when it contains "http" in any case; otherwise the image stays unchanged.
	/// </summary>
	public void LoadDropBoxImage(string url, string imageSTR, RawImage _image, AspectRatioFitter _arf, string folder = "appimages")
	{
        instance.DebugLog("LoadDropBoxImageLoadDropBoxImageDROPBOX NEED TO CHECK FILE ON NET " + imageSTR+":"+folder);
        

		if (!string.IsNullOrEmpty (imageSTR)) {

			string path = Path.Combine (Application.persistentDataPath, folder);
			if (!Directory.Exists (path))
				Directory.CreateDirectory (path);
			string localPath = Path.Combine (path, imageSTR);
			if (!File.Exists (localPath)) {
				instance.DebugLog("DROPBOX NEED TO CHECK FILE ON NET " + imageSTR+":"+folder);

				if (url.ToLower().Contains ("http")) {
					StartCoroutine (GetImageFromServer (url, localPath, _image, _arf));
				}
			}
			else {
				instance.DebugLog("DROPBOX LOAD LOCAL " + imageSTR);
				StartCoroutine (GetImageFromLocal (localPath, _image, _arf));
			}
		}
	}

    IEnumerator GetImageFromServer(string url, string localImage,  RawImage _image, AspectRatioFitter _arf)
    {
        instance.DebugLog("getImageFromServergetImageFromServergetImageFromServergetImageFromServergetImageFromServer\n\t"+url+"\n"+localImage+":");

        WWW www = new WWW(url);
        // Raises the sync counter before the transfer; it is lowered at the end on both success
        // and error.
        rrm_Database.instance.SyncSetup(1);
        // Polls once per frame until the download finishes.
        while (!www.isDone)
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(www.error))
        {
			instance.DebugLog (www.bytes.Length.ToString ());
			if (!string.IsNullOrEmpty (localImage)) {
				// The bytes are cached before display, so the next load of this image reads from
				// disk.
				File.WriteAllBytes (localImage, www.bytes);
			}
            yield return null;

            AddImage(www.bytes, _image, _arf, localImage);
        }
		
        www.Dispose();
        www = null;
        rrm_Database.instance.SyncSetup(-1);
    }
	public IEnumerator CopyFile(string read_path, string write_path, bool loadbristol=false)
	{
		// The prefix lets WWW read a local path.
		if (!read_path.Contains ("file://"))
			read_path = "file://" + read_path;
		instance.DebugLog ("CopyFile " + write_path);
		instance.DebugLog ("CopyFile " + read_path);
		
		WWW www = new WWW (read_path);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			File.WriteAllBytes (write_path, www.bytes);
		} else {
			instance.DebugLog (www.error);
		}
		www.Dispose ();
		www = null;
	}


	IEnumerator GetAppImageFromServer (string folder, string localImage, RawImage _image, AspectRatioFitter _arf)
    {
        WWWForm form = new WWWForm();
        string php = "getaboutimage.php";
        form.AddField("key", instance.GetKey());
		form.AddField("folder", folder);
		form.AddField("image", localImage);
		form.AddField ("type", "jpg");
		// "appimages" is served by getaboutimage.php and any other folder by getimage.php, both
		// under the main API address.
		if (!folder.Equals ("appimages")) {
			php = "getimage.php";
		}
        WWW www = new WWW(instance.Get_LanranoAppurl()+php, form);
        yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			instance.DebugLog("GetAppImageFromServer "+www.text+":"+folder);

			string folderPath = Path.Combine (Application.persistentDataPath, folder);
			if (!Directory.Exists (folderPath))
				Directory.CreateDirectory (folderPath);
			string imagePath = Path.Combine (folderPath, localImage);
			// A blank reply means the server has no image, so nothing is cached or shown.
			if (!string.IsNullOrEmpty (www.text.Trim ())) {
				instance.DebugLog("GetAppImageFromServer " + imagePath);
				File.WriteAllBytes (imagePath, www.bytes);
				yield return null;
				AddImage (www.bytes, _image, _arf,imagePath);
			}
		} else {
			instance.DebugLog("GetAppImageFromServer ERROR " + www.error);
		}
        www.Dispose();
        www = null;
    }
	IEnumerator GetImageFromLocal(string path, RawImage _image, AspectRatioFitter _arf)
    {
        // The read is synchronous; the yield delays applying the texture by one frame.
        byte[] bytes = File.ReadAllBytes(path);
        yield return null;
		AddImage(bytes, _image, _arf, path);
    }

	void AddImage(byte[] bytes, RawImage _image, AspectRatioFitter _arf, string path)
    {
		// Targets that are null, for example destroyed while the download ran, make the result be
		// dropped.
		if (_image == null) {
			return;
		}

		if (_arf == null) {
			return;
		}

        // The 1 by 1 size is a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.LoadImage(bytes);
					
		// A texture under 10 pixels on either side is taken as bad data. Its cached file is
		// deleted so the next load fetches it again.
		if (texture.width < 10 || texture.height < 10) {
			DebugLog ("ERROR IMAGE "+path);
			if (File.Exists (path)) {
				File.Delete (path);
			}
		} else {
			_image.texture = texture;
			// Example: 1200 by 800 gives an aspect ratio of 1.5.
			_arf.aspectRatio = (float)texture.width / texture.height;
		}
    }

	public void UploadImage(string _imageSTR, string _origimageSTR, string tempimage,string _sketchSTR)
	{
		instance.DebugLog ("CheckUploadImage:" + _origimageSTR + ":" + _imageSTR + ":");
		// Both names empty means there is nothing to upload or replace.
		if (string.IsNullOrEmpty (_imageSTR) && string.IsNullOrEmpty (_origimageSTR)) {
			Debug.Log ("NOTHING TO DO AS THERE IS NO IMAGE");
			return;
		}

		bool image = true;
		// Equal names skip the photo step, but a sketch is still processed below.
		if (_imageSTR.Equals (_origimageSTR)) {
			Debug.Log ("NOTHING TO DO AS IMAGE IS THE SAME");
			image = false;
		} 
			
		//stored on phone
		string userpath =Path.Combine (Application.persistentDataPath, instance._currentUserID.ToString ());

		// Final and temporary paths in the user folder. Example: image "p12.jpg" with tempimage
		// "temp" maps temp.jpg to p12.jpg and temp.png to p12.png.
		string imagePath = Path.Combine (userpath, _imageSTR);
		string tempimagePath = Path.Combine (userpath, tempimage + ".jpg");

		string tempimagePathPNG = Path.Combine (userpath, tempimage + ".png");
		string imagePathPNG = Path.Combine (userpath,  Path.ChangeExtension(_imageSTR,"png"));

		if (File.Exists (tempimagePath)&&image) {
			instance.DebugLog ("I HAVE TEMP IMAGE TO UPLOAD");
			// Any existing file with the final name is deleted first so the move can take its
			// place.
			if (File.Exists (imagePath)) {
				File.Delete (imagePath);
			}
			File.Move (tempimagePath, imagePath);
			instance.DebugLog("MOVED "+tempimagePath+":"+imagePath);
			StartCoroutine(ProcessTempImage (_imageSTR, _origimageSTR));

		}

		if (!string.IsNullOrEmpty (_sketchSTR)) {
			instance.DebugLog("I HAVE SKETCH IMAGE TO UPLOAD");

			// A sketch string containing the temporary name is moved to the final .png name before
			// uploading.
			if (_sketchSTR.Contains (tempimage)) {
				instance.DebugLog("IT IS TEMP IMAGE");
				if (File.Exists (imagePathPNG)) {
					File.Delete (imagePathPNG);
				}
				if (File.Exists (tempimagePathPNG)) {
					File.Move (tempimagePathPNG, imagePathPNG);
					instance.DebugLog("MOVED SKETCH"+tempimagePathPNG+":"+imagePathPNG);
				}else{
					instance.DebugLog("BUT IT DOES NOT EXIST");
				}
			}

			// The sketch always shares the photo's base name with a .png extension; the old sketch
			// name is derived the same way from the original image.
			string newsketch = Path.ChangeExtension (_imageSTR, "png");
			string origsketch = Path.ChangeExtension (_origimageSTR, "png");
			StartCoroutine(ProcessTempImage (newsketch, origsketch));
		}

			

	}
    IEnumerator ProcessTempImage(string img, string orig)
    {
        string userpath = Path.Combine(Application.persistentDataPath, instance._currentUserID.ToString());

		string urlImage = Path.Combine(userpath, img);
		if (!urlImage.Contains ("file://"))
			urlImage = "file://"+urlImage;
		instance.DebugLog ("LOADING IMAGE "+urlImage);
        WWW www = new WWW(urlImage);
        yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			// The extension picks the encoding, so a sketch stays PNG and a photo becomes JPG.
			if (Path.GetExtension (img).ToLower ().Contains ("png")) {
				StartCoroutine (rrm_Database.instance.UploadImagetoServer (img, www.texture.EncodeToPNG()));
			} else {
				StartCoroutine (rrm_Database.instance.UploadImagetoServer (img, www.texture.EncodeToJPG()));
			}



			// A replaced file under another name is removed only after this upload has started. A
			// failed load keeps the old file.
			if (!string.IsNullOrEmpty (orig) && orig != img) {
				RemoveReplacedPhoto (orig);
			}
				
		} else {
			instance.DebugLog("ProcessTempImage "+www.error);
		}
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Deletes the local copy under _userPath if present, then asks the server to delete the image
    /// as well.
    /// </summary>
    public void RemoveReplacedPhoto(string img)
    {
		if (File.Exists (Path.Combine (_userPath, img))) {
			File.Delete (Path.Combine (_userPath, img));
		}
		StartCoroutine (rrm_Database.instance.DeleteImage (img));
    }
    public void ClickedFindMember()
    {
        DebugLog("HERE ClickedFindMember");
        MNPopup popup = new MNPopup("Become a Member?", "Contact us to find out more about becoming a Homestead Works Member");
        // Ok only closes; Contact hands over to the settings panel.
        popup.AddAction("Ok", delegate {
        });
        popup.AddAction("Contact", delegate {
            _settg.BecomeMember();
        });
        popup.AddDismissListener(delegate ()
            {
        });

        popup.Show();
    }

    /// <summary>
    /// Deletes a tree bottom-up: it clears attributes so read-only files can be removed, deletes
    /// files, recurses into subfolders, then removes the folder once it is empty. A missing folder
    /// is ignored.
    /// </summary>
    public void DeleteDirectory(string target_dir)
    {
        if (!Directory.Exists(target_dir))
            return;
        string[] files = Directory.GetFiles(target_dir);
        string[] dirs = Directory.GetDirectories(target_dir);

        foreach (string file in files)
        {
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);
        }

        foreach (string dir in dirs)
        {
            DeleteDirectory(dir);
        }

        Directory.Delete(target_dir, false);
    }

}
