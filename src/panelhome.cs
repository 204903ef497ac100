using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Globalization;
using UnityEngine.Networking;
using System.Net.Mail;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class panelhome : panel
{

    public CanvasGroup _timelineCG;
    public Text _eventDateTXT;
    public Text _eventDescriptionTXT;
    public Text _budgetTXT;
    public photomanager _photoManager;
    public scrollappointments _appointments;
    public selectPlan _selectPlan;
    public int _currentplan;

    public GameObject _timelineGraphPNL;
    public List<string> _rooms = new List<string>();
    public List<string> _comments = new List<string>();
    public List<string> _colors = new List<string>();

    public List<float> _roomsBudget = new List<float>();
    public List<int> _projectDataIDs = new List<int>();

    public List<int> _roomsStartDate = new List<int>();
    public List<int> _roomsEndDate = new List<int>();

	public List<dataappointments> _combinedaDTA = new List<dataappointments>(); //combined data appointments
	public dataappointments _combinedaDTA_prefab;

	public List<dataappointments> _spaceDTA = new List<dataappointments>(); //space data appointments
    public dataappointments _spaceDTA_prefab;

    public List<dataappointments> _spaceTimeDTA = new List<dataappointments>(); //space time data appointments
    public dataappointments _spaceTimeDTA_prefab;
    public Transform _now;
    public RectTransform _startNow;
    public RectTransform _endNow;
    public float _startNowX;
    public float _endNowX;
    public float _steps;
    DateTime _startProjectdate;
    DateTime _endProjectdate;
    public double _totalDays;
    public double _currentDay;
    public RectTransform _graphRT;
    
    void Start()
    {
        _combinedaDTA_prefab.gameObject.SetActive(false);
        _spaceDTA_prefab.gameObject.SetActive(false);
        _spaceTimeDTA_prefab.gameObject.SetActive(false);
    }

    IEnumerator SetGraphPos()
    {
        _timelineCG.alpha = 0f;
        yield return new WaitForEndOfFrame();
        _startNowX = _startNow.position.x;
        _endNowX = _endNow.position.x;
        if (_rooms.Count != 0)
        {
            _timelineGraphPNL.SetActive(true);
            float gap = _endNowX - _startNowX;
            _startProjectdate = rr_manager.instance.getDateFromInt(rr_manager.instance.GetCurrentStartDate());
            _endProjectdate = rr_manager.instance.getDateFromInt(rr_manager.instance.GetCurrentEndDate());
            _totalDays = _endProjectdate.Subtract(_startProjectdate).TotalDays;
            _currentDay = DateTime.Now.Subtract(_startProjectdate).TotalDays;
            _steps = gap / ((float)_totalDays);
            float offset = ((float)DateTime.Now.Subtract(_startProjectdate).TotalDays) * _steps + _startNowX;
            _now.position = new Vector3(offset, _now.position.y, 0f);
        }
        rr_manager.instance.DebugLog("CALLING UpdateCombinedList");
        UpdateCombinedList();
    }

    public void ChangePlan(int v)
    {
        _selectPlan.Setup(v - 1);
        _currentplan = v;
        Setup(false);
    }

	public void Setup(bool loadpage = true)
	{
        rr_manager.instance.DebugLog("HOME "+rr_manager.instance._currentProjectID);
        _eventDateTXT.text = "Date";
		_eventDescriptionTXT.text = "No Events";
        _photoManager.ClearImage();
        rrm_LocalDatabase.instance.GetLocalEvents(true);
        if (rrm_LocalDatabase.instance.rrm_events.Count > 0)
        {
            SetCurrentEvent(rrm_LocalDatabase.instance.rrm_events[0].description, rrm_LocalDatabase.instance.rrm_events[0].date, rrm_LocalDatabase.instance.rrm_events[0].image);
        }
        _appointments.AddScrollAppointments(true);
        _timelineGraphPNL.SetActive(false);
        // A page load shows plan 1, as _selectPlan.Setup(0) lights it below.
        if (loadpage) _currentplan = 1;
        GetRooms();
        StartCoroutine(rrm_Database.instance.GetData(rr_manager.instance._currentUserID, string.Empty, null, false));
		if (loadpage){
			_selectPlan.Setup(0);
			if (rr_manager.instance._showHelp)
			{
				rr_manager.instance._welcb.ShowHelp();
			}
			setPosition(true, true, false);
		}
	}

    void GetRooms()
    {
        float TotalBudget = 0f;
        _rooms.Clear();
        _roomsBudget.Clear();
        _roomsStartDate.Clear();
        _comments.Clear();
        _roomsEndDate.Clear();
        _colors.Clear();
        _projectDataIDs.Clear();
        rrm_LocalDatabase.instance.GetLocalDatas(false);
        int DataCount = rrm_LocalDatabase.instance.rrm_projectdatas.Count;
        rr_manager.instance.DebugLog("GetRooms " + DataCount);
        _rooms.Add("MISCELLANEOUS");
        _comments.Add(string.Empty);
        _roomsBudget.Add(0f);
        _projectDataIDs.Add(0);
        _colors.Add("AAAAAA");
        _roomsStartDate.Add(0);
        _roomsEndDate.Add(0);
        for (int i=0;i< DataCount; i++)
        {
            rr_manager.instance.DebugLog("ID "+ rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid+":"+ rrm_LocalDatabase.instance.rrm_projectdatas.Count);
            _rooms.Add(rrm_LocalDatabase.instance.GetDataRoom(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid));
            _comments.Add(rrm_LocalDatabase.instance.GetDataComment(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid));
            _colors.Add(rrm_LocalDatabase.instance.GetDataColor(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid));
            _roomsBudget.Add(0f);
            _roomsStartDate.Add(rrm_LocalDatabase.instance.rrm_projectdatas[i].startdate);
            _roomsEndDate.Add(rrm_LocalDatabase.instance.rrm_projectdatas[i].enddate);
            _projectDataIDs.Add(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid);
        }
        rrm_LocalDatabase.instance.GetProjectPlannings(_currentplan);
        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++)
        {
			string room = rrm_LocalDatabase.instance.GetDataRoom(rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid);
			float budget = rrm_LocalDatabase.instance.rrm_projectplannings[i].price * rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
            TotalBudget += budget;
            bool isNewRoom = true;
            int DataID = rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid;
            for (int j = 0; j < _rooms.Count; j++)
            {
                if (_projectDataIDs[j] == DataID)
                {
                    _roomsBudget[j] += budget;
                    isNewRoom = false;
                    break;
                }
            }
            if (isNewRoom)
            {
                _rooms.Add(room);
                _comments.Add(string.Empty);
                _colors.Add("AAAAAA");
                _roomsBudget.Add(budget);
                _roomsStartDate.Add(0);
                _roomsEndDate.Add(0);
                _projectDataIDs.Add(DataID);
            }
        }
        AddSpaceData();
    }

    public static Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }
    

    void AddSpaceData()
    {
        rr_manager.instance.DebugLog("AddSpaceData " + _rooms.Count);
        for (int i= 0; i < _spaceDTA.Count; i++)
        {
            Destroy(_spaceDTA[i].gameObject);
        }
        _spaceDTA.Clear();
        for (int i = 0; i < _spaceTimeDTA.Count; i++)
        {
            Destroy(_spaceTimeDTA[i].gameObject);
        }
        _spaceTimeDTA.Clear();
        for (int i = 1; i < _rooms.Count; i++)
        {
            dataappointments spaceRow = Instantiate(_spaceDTA_prefab);
            spaceRow._dateTXT.text = _rooms[i];
            spaceRow._timeTXT.text = _comments[i];
            spaceRow.transform.SetParent(_spaceDTA_prefab.transform.parent, false);
            spaceRow.gameObject.SetActive(true);
            _spaceDTA.Add(spaceRow);

            dataappointments spaceTimeRow = Instantiate(_spaceTimeDTA_prefab);
            spaceTimeRow.transform.SetParent(_spaceTimeDTA_prefab.transform.parent, false);
            // Active first: an inactive copy finds no Image among its children.
            spaceTimeRow.gameObject.SetActive(true);
            Image COLOUR = spaceTimeRow._contentRCT.GetComponentInChildren<Image>();
            COLOUR.color = hexToColor(_colors[i]);
            _spaceTimeDTA.Add(spaceTimeRow);

        }

        _timelineGraphPNL.SetActive(true);
        StartCoroutine(SetGraphPos());
    }

	void UpdateCombinedList()
	{
		float TotalBudget = 0f;
		for (int i = 0; i < _combinedaDTA.Count; i++)
		{
			Destroy(_combinedaDTA[i].gameObject);
		}
		_combinedaDTA.Clear();
		rrm_LocalDatabase.instance.GetProjectDataExtra(_currentplan);
        rrm_LocalDatabase.instance.GetSupplierExtras(_currentplan);
        float extracost = 0f;
        for (int k = 0; k < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; k++)
        {
            rr_manager.instance.DebugLog("UpdateCombinedList EXTRA ID "+ rrm_LocalDatabase.instance.rrm_projectdataextras[k].projectdataid);
            if (rrm_LocalDatabase.instance.rrm_projectdataextras[k].projectdataid == 0 && rrm_LocalDatabase.instance.rrm_projectdataextras[k].type < 2)
            {
                extracost += rrm_LocalDatabase.instance.rrm_projectdataextras[k].cost;
            }
        }
        for (int i=0;i< _rooms.Count; i++)
        {
            dataappointments combinedRow = Instantiate(_combinedaDTA_prefab);
			combinedRow._dateTXT.text = _rooms[i]+" "+ _comments[i];
			combinedRow._price = _roomsBudget[i];
			combinedRow._ID = _projectDataIDs[i];

            for (int k = 0; k < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; k++)
			{
				if (rrm_LocalDatabase.instance.rrm_projectdataextras[k].projectdataid == combinedRow._ID && rrm_LocalDatabase.instance.rrm_projectdataextras[k].type == 0)
                {
                    if (rrm_LocalDatabase.instance.rrm_projectdataextras[k].quantity <= 1)
                    {
                        combinedRow._price += rrm_LocalDatabase.instance.rrm_projectdataextras[k].cost;
                    } else
                    {
                        combinedRow._price += rrm_LocalDatabase.instance.rrm_projectdataextras[k].cost * rrm_LocalDatabase.instance.rrm_projectdataextras[k].quantity;
                    }
                }
			}

            for (int k = 0; k < rrm_LocalDatabase.instance.rrm_supplierextras.Count; k++)
            {
                if (rrm_LocalDatabase.instance.rrm_supplierextras[k].projectdataid == combinedRow._ID)
                {
                    combinedRow._price += rrm_LocalDatabase.instance.rrm_supplierextras[k].price * rrm_LocalDatabase.instance.rrm_supplierextras[k].quantity;
                }
            }

            float otherprice = 0f;
			for (int k = 0; k < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; k++)
			{
				if (rrm_LocalDatabase.instance.rrm_projectdataextras[k].projectdataid == combinedRow._ID && rrm_LocalDatabase.instance.rrm_projectdataextras[k].type == 1)
				{
					otherprice += rrm_LocalDatabase.instance.rrm_projectdataextras[k].cost;
				}
            }
			combinedRow._timeTXT.text = "$ " + combinedRow._price.ToString("n2");
			combinedRow._typeTXT.text = "$ " + otherprice.ToString("n2");
            TotalBudget += (combinedRow._price + otherprice);
			combinedRow._commentTXT.text = "$ " + (combinedRow._price + otherprice).ToString("n2");
			combinedRow.transform.SetParent(_combinedaDTA_prefab.transform.parent, false);
			combinedRow.gameObject.SetActive(true);
			StartCoroutine(combinedRow.resizeCell());
			_combinedaDTA.Add(combinedRow);
        }
		if (TotalBudget == 0f)
		{
			_budgetTXT.text = "No Data";
		}
		else
		{
			_budgetTXT.text = "$ " + TotalBudget.ToString("n2");
		}
        rr_manager.instance.DebugLog("UpdateCombinedList " + _spaceTimeDTA.Count);
        for (int i = 0; i < _spaceTimeDTA.Count; i++)
        {
            DateTime startdate = rr_manager.instance.getDateFromInt(_roomsStartDate[i+1]);
            DateTime enddate = rr_manager.instance.getDateFromInt(_roomsEndDate[i+1]);
            double start = startdate.Subtract(_startProjectdate).TotalDays / _totalDays;
            double end = _endProjectdate.Subtract(enddate).TotalDays / _totalDays;
            rr_manager.instance.DebugLog("SETTING ROOMS " + start+":"+end+":"+ _spaceTimeDTA[i]._contentRCT.rect.width);
            HorizontalLayoutGroup HOR = _spaceTimeDTA[i]._contentLY.GetComponentInChildren<HorizontalLayoutGroup>();
            HOR.padding.left = (int)(start * _spaceTimeDTA[i]._contentRCT.rect.width);
            HOR.padding.right = (int)(end * _spaceTimeDTA[i]._contentRCT.rect.width);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(_graphRT);
        if (_rooms.Count > 0)
        {
            _timelineCG.alpha = 1;
        }
	}

	public void SetCurrentEvent(string d,int dt, string img)
    {
        _eventDateTXT.text = rr_manager.instance.getDateFromInt(dt).ToLongDateString();
        _eventDescriptionTXT.text = d;
        _photoManager._imageSTR = img;
        _photoManager._origimageSTR = img;
        _photoManager.CheckImage(img);
	}

}
