using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class paneladdproject : panel
{
    public RectTransform _scrollRT;
    public Transform _saveBTN;
    public Transform _addBTN;
    public float _ypos;
    public Vector2[] _scrollSize;

    public Text _startdateTXT;
    public int _startdate;
    public Text _enddateTXT;
    public int _enddate;
    public InputField _nameIF;
    public Dropdown _typeDD;
    public Dropdown _guestcolourDD;
    public Dropdown _colourDD;
    public Dropdown _finishDD;
    public Dropdown _styleDD;
    public Text _addBTNTXT;
    public int _currentProject;
    public photomanager _photoManager;
    public GameObject _deletBTN;
    public GameObject _filler;
    public Button _addbtn;
    public Button _deletebutton;


    void Start()
    {
        _ypos = _addBTN.transform.position.y;
    }

    public void GuestColourChange()
    {
        _colourDD.value = _guestcolourDD.value;
    }

    public void StyleQuiz()
    {
        Application.OpenURL("http://stylequiz.example/");
    }

    public void Setup()
    {
        string s = partners.instance._partners.partnerrow[0].budgetname;
        if (string.IsNullOrEmpty(s))
        {
            rr_manager.instance._bugt._bannerTXT[0].transform.parent.gameObject.SetActive(false);
            rr_manager.instance._bugt._bannerTXT[1].transform.parent.gameObject.SetActive(false);
        }
        else
        {
            rr_manager.instance._bugt._bannerTXT[0].transform.parent.gameObject.SetActive(true);
            rr_manager.instance._bugt._bannerTXT[1].transform.parent.gameObject.SetActive(true);
            rr_manager.instance._bugt._bannerTXT[0].text = s;
            rr_manager.instance._bugt._bannerTXT[1].text = s;
        }


        string path = Path.Combine(Application.persistentDataPath, "realreno_tempimage.jpg");
        if (File.Exists(path))
            File.Delete(path);

        if (rr_manager.instance._currentProjectID == 0)
        {
            showbackBTN = false;
            _addBTN.position = new Vector3(_addBTN.position.x, _saveBTN.position.y, 0);
            _scrollRT.offsetMin = new Vector2(0.0f, _scrollSize[1].y);
            rr_manager.instance._showHelp = true;
        }
        else
        {
            showbackBTN = true;
            _addBTN.position = new Vector3(_addBTN.position.x, _ypos, 0);
            _scrollRT.offsetMin = new Vector2(0.0f, _scrollSize[0].y);
        }
        _photoManager.ClearImage();

        if (_currentProject == 0)
        {
            //Empty
            _nameIF.text = string.Empty;
            _startdate = 0;
            _enddate = 0;
            _startdateTXT.text = "START DATE";
            _enddateTXT.text = "END DATE";
            _typeDD.value = 0;
            _guestcolourDD.value = 0;
            _colourDD.value = 0;
            _finishDD.value = 0;
            _styleDD.value = 0;
            _headingSTR = "PROJECT DETAILS";
            _addBTNTXT.text = "ADD";
            _deletBTN.SetActive(false);
            _filler.SetActive(true);
        }
        else
        {
            _headingSTR = "EDIT PROJECT DETAILS";
            _addBTNTXT.text = "UPDATE";
            //load from DB
            rrm_LocalDatabase.instance.GetLocalProjectID(_currentProject);
            if (rrm_LocalDatabase.instance.rrm_projects.Count > 0)
            {
                Debug.Log("PROJECT EDIT IMAGE IS " + rrm_LocalDatabase.instance.rrm_projects[0].image + ":");
                _photoManager._imageSTR = rrm_LocalDatabase.instance.rrm_projects[0].image;
                _photoManager._origimageSTR = _photoManager._imageSTR;

                _photoManager.CheckImage(_photoManager._imageSTR);

                _nameIF.text = rrm_LocalDatabase.instance.rrm_projects[0].name;

                _startdate = rrm_LocalDatabase.instance.rrm_projects[0].startdate;
                _startdateTXT.text = _startdate.ToString().Substring(6, 2) + "/" + _startdate.ToString().Substring(4, 2) + "/" + _startdate.ToString().Substring(0, 4);
                _enddate = rrm_LocalDatabase.instance.rrm_projects[0].enddate;
                _enddateTXT.text = _enddate.ToString().Substring(6, 2) + "/" + _enddate.ToString().Substring(4, 2) + "/" + _enddate.ToString().Substring(0, 4);

                for (int t = 0; t < _typeDD.options.Count; t++)
                {
                    if (_typeDD.options[t].text.Equals(rrm_LocalDatabase.instance.rrm_projects[0].type))
                    {
                        _typeDD.value = t;
                        break;
                    }
                }
                for (int t = 0; t < _colourDD.options.Count; t++)
                {
                    if (_colourDD.options[t].text.Equals(rrm_LocalDatabase.instance.rrm_projects[0].colour))
                    {
                        _colourDD.value = t;
                        _guestcolourDD.value = t;
                        break;
                    }
                }
                for (int t = 0; t < _finishDD.options.Count; t++)
                {
                    if (_finishDD.options[t].text.Equals(rrm_LocalDatabase.instance.rrm_projects[0].finish))
                    {
                        _finishDD.value = t;
                        break;
                    }
                }
                for (int t = 0; t < _styleDD.options.Count; t++)
                {
                    if (_styleDD.options[t].text.Equals(rrm_LocalDatabase.instance.rrm_projects[0].style))
                    {
                        _styleDD.value = t;
                        break;
                    }
                }
                _deletBTN.SetActive(true);
                _filler.SetActive(false);
            }
        }
        setPosition(true, true, false);
    }

    public void DeleteProject()
    {
        MNPopup pop = new MNPopup("DELETE PROJECT", "Are you sure?");

        pop.AddAction("Delete", () =>
        {
            StartCoroutine(rrm_Database.instance.DeleteProject(_currentProject, _deletebutton, true));
        });
        pop.AddAction("Cancel", () =>
        {

        });

        pop.AddDismissListener(() =>
        {

        });

        pop.Show();
    }

    public void OnStartDate(Object button)
    {
#if UNITY_IPHONE || UNITY_ANDROID
        if (_startdate == 0)
            OnStartDateFirst(button);
        else
            OnStartDatePredefined(button, int.Parse(_startdate.ToString().Substring(0, 4)), int.Parse(_startdate.ToString().Substring(4, 2)), int.Parse(_startdate.ToString().Substring(6, 2)));

#else
        rr_manager.instance.GetDateUI("startdate");
#endif


    }

    public void Add()
    {
        if (_startdate != 0)
        {
            if (_enddate != 0)
            {
                if (!string.IsNullOrEmpty(_nameIF.text))
                {
                    rr_manager.instance.DebugLog("Lets add the project here "+_currentProject+":"+_finishDD.captionText.text);

                    rr_manager.instance.UploadImage(_photoManager._imageSTR, _photoManager._origimageSTR,_photoManager.tempimage, string.Empty);

                    if (_currentProject == 0)
                        StartCoroutine(rrm_Database.instance.AddProject(_nameIF.text, _typeDD.captionText.text, _colourDD.captionText.text, _finishDD.captionText.text, _startdate, _enddate, _photoManager._imageSTR, _styleDD.captionText.text, "realreno_guest_db.bytes", _addbtn));
                    else
                        StartCoroutine(rrm_Database.instance.EditProject(_currentProject, _nameIF.text, _typeDD.captionText.text, _colourDD.captionText.text, _finishDD.captionText.text, _startdate, _enddate, _photoManager._imageSTR, _styleDD.captionText.text, "realreno_guest_db.bytes",_addbtn, true));
                }
                else
                {
                    rr_manager.instance.ShowPopup("Project Error", "Please enter a name for the project.");
                }
            }
            else
            {
                rr_manager.instance.ShowPopup("Project Error", "Please choose a finish date.");
            }
        }
        else
        {
            rr_manager.instance.ShowPopup("Project Error", "Please choose a start date.");
        }
    }

    public void OnStartDateFirst(Object button)
    {
        NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), val =>
        {
            _startdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
            _startdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
        }
        , () =>
        {
            _startdate = 0;
            _startdateTXT.text = "START DATE";
        }
        );
    }
    public void OnStartDatePredefined(Object button, int y, int m, int d)
    {
        string olddate = _startdateTXT.text;
        NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y, m, d), val =>
        {
            _startdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
            _startdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
        }
        , () =>
        {
            _startdateTXT.text = olddate;
        }
        );
    }

    public void OnEndDate(Object button)
    {
#if UNITY_IPHONE || UNITY_ANDROID
        if (_enddate == 0)
            OnEndDateFirst(button);
        else
            OnEndDatePredefined(button, int.Parse(_enddate.ToString().Substring(0, 4)), int.Parse(_enddate.ToString().Substring(4, 2)), int.Parse(_enddate.ToString().Substring(6, 2)));

#else
        rr_manager.instance.GetDateUI("enddate");
#endif
    }

    public void OnEndDateFirst(Object button)
    {
        NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), val =>
        {
            _enddateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
            _enddate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
        }
        , () =>
        {
            _enddate = 0;
            _enddateTXT.text = "FINISH DATE";
        }
        );
    }
    public void OnEndDatePredefined(Object button, int y, int m, int d)
    {
        string olddate = _enddateTXT.text;
        NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y, m, d), val =>
        {
            _enddateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
            _enddate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
        }
        , () =>
        {
            _enddateTXT.text = olddate;
        }
        );
    }

    public void Back()
    {
        _currentProject = 0;
        rr_manager.instance.Back();
    }
}
