/*
 * Drives a budget panel for the current project plan. It totals planned room costs from the local
 * database, lists extra material costs and trade costs as cloned cells under each prefab's parent,
 * and shows a combined summary for each room. Adding, editing and deleting go through database
 * coroutines. The add, update and delete cell methods then reindex their list and call SetValues
 * with updateLists true, which rebuilds the room lists and dropdowns and, through SetupExtraCosts,
 * recreates the extra and trade cells from the local database. The two space dropdowns control
 * which cells are visible by matching each cell's _start to the selected room's project data ID.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class panelbudget : panel
{
	[Header("Banner")]
	public Text[] _bannerTXT;

	[Header("Prefab Panel")]
	public selectPlan _selectPlan;
	public GameObject _addExtraBTN;
	public Text _combinedTXT;				
	/// <summary>
	/// _addExtraGO and _addTradeGO are the add/edit forms that ShowAddExtra and ShowAddTrade show
	/// and hide.
	/// </summary>
	public GameObject _addExtraGO;		 
	public GameObject _addTradeGO;

	[Header("Rooms")]
	public Dropdown _spacesDD;				
	public Text _spacesCostTXT;			 
	public InputField _addExtraDetailIF;	  
	public InputField _addExtraQuantityIF;	
	public InputField _addExtraCostIF;			 
	public Text _extracostTXT;				 
	public Text _addExtraBTNTXT;				
	public Dropdown _spacesTradeDD;			   
	public Text _addTradeBTNTXT;				 

	[Header("Trades")]
	public Text _addTradeTXT;			  
	public Dropdown _addTradeDD;				
	public InputField _addTradeIF;				
	public InputField _addTradeCostIF;		   
	public Text _costTXT;					 

	[Header("Data Cell")]
	public dataappointments _tradeDTA_prefab;
	public dataappointments _currentTradeDTA;
	public dataappointments _extraDTA_prefab;
	public dataappointments _currentExtraDTA;
	public dataappointments _combinedaDTA_prefab;

	[Header("Button")]
	public Button _addExtraButton;					  
	public Button _addTradeButton;					  

	[Header("Lists")]
	public List<string> _rooms = new List<string>();	  
	public List<float> _roomsBudget = new List<float>(); 
	public List<int> _projectDataIDs = new List<int>();	
	/// <summary>
	/// Live cells. Each cell's _posInList must equal its index here, because the delete methods
	/// remove by that value.
	/// </summary>
	public List<dataappointments> _tradeDTA = new List<dataappointments>();
	public List<dataappointments> _extraDTA = new List<dataappointments>();
	public List<dataappointments> _combinedaDTA = new List<dataappointments>();

	/// <summary>
	/// Parsed from the cost input fields by EnterTradeCOST and EnterExtraCOST. A value of 0 means
	/// empty, and AddTrade and AddExtra reject it.
	/// </summary>
	private float _tradecost;
	private float _extracost;
	public int _currentplan;							
	/// <summary>
	/// _currentDataID is the project data ID chosen in the materials space dropdown and
	/// _currentDataID_trade the one chosen in the trades dropdown; 0 is the miscellaneous entry.
	/// </summary>
	public int _currentDataID;						
	public int _currentDataID_trade;					
	/// <summary>
	/// A pending trade dropdown index that SeletcedSpaceDD applies once and then resets to -1, so
	/// the trade selection survives a rebuild; -1 means nothing is pending.
	/// </summary>
	public int oldTradeDropdownValue;					  
	/// <summary>
	/// Set by SelectTrade so that the next EnterTrade call keeps the dropdown choice.
	/// </summary>
	private bool fromDD;
	public int dropdownValue;
	public int dropdownValueTrades;
	/// <summary>
	/// While true, the next SeletcedSpaceDD call only clears the flag and returns.
	/// </summary>
	private bool ignoreSpaceDDSelection;

	void Start()
	{
		// Clones inherit the inactive state, so cells stay hidden until the room filter shows them
		// or they are activated explicitly.
		_extraDTA_prefab.gameObject.SetActive(false);
		_tradeDTA_prefab.gameObject.SetActive(false);
		_combinedaDTA_prefab.gameObject.SetActive(false);
	}

	public void GoToBanner()
	{
		string website = partners.instance._partners.partnerrow[0].budgetlink;
		if (string.IsNullOrEmpty(website)) return;
		if (!website.Contains("http")) website = "http://" + website;
		Application.OpenURL(website);
	}

	public void Setup()
	{
	    // Both banner parents are hidden when the first partner row has no budget name; otherwise
	    // both show it.
	    string budgetname = partners.instance._partners.partnerrow[0].budgetname;
	    if (string.IsNullOrEmpty(budgetname))
	    {
		_bannerTXT[0].transform.parent.gameObject.SetActive(false);
		_bannerTXT[1].transform.parent.gameObject.SetActive(false);
		    }
	    else
	    {
		_bannerTXT[0].transform.parent.gameObject.SetActive(true);
		_bannerTXT[1].transform.parent.gameObject.SetActive(true);
		_bannerTXT[0].text = budgetname;
		_bannerTXT[1].text = budgetname;
	    }
		// Copied so the next SeletcedSpaceDD call restores the trade dropdown to its last index
		// instead of mirroring the materials dropdown.
		oldTradeDropdownValue = dropdownValueTrades;
		_currentDataID = 0;
		_currentDataID_trade = 0;
		ShowAddExtra(false); ShowAddTrade(false);
		// ClearData runs before the trade options are refilled and before _selectPlan.Setup(0), so
		// no cells or room options from earlier remain.
		ClearData();
		_addTradeDD.ClearOptions();
		_addTradeDD.AddOptions (rrm_guestlocal.instance.GetTrades());
		rr_manager.instance._firebseAuth.SetPageView ("budget");
		setPosition (true, true, false);
		 _selectPlan.Setup(0);
	}

	public void ClearData()
	{
		rr_manager.instance.DebugLog ("--------------------------------ClearData");
		ClearLists ();
		// Set before changing _spacesDD.value so the next SeletcedSpaceDD call is skipped while
		// the lists are empty. SetValues clears it again when it refills the dropdowns with rooms.
		ignoreSpaceDDSelection = true;
		_spacesDD.value = 0;
		_spacesTradeDD.value = 0;
		_spacesDD.ClearOptions ();
		_spacesTradeDD.ClearOptions ();
		_rooms.Clear ();
		_roomsBudget.Clear ();
		_projectDataIDs.Clear ();
        _combinedTXT.text = string.Empty;
        _currentTradeDTA = null;
	}

	/// <summary>
	/// Opening the form resets its fields; when _currentExtraDTA is set, it switches to update mode
	/// and fills the fields from that cell. Closing the form drops the edited cell, so the next
	/// open is an add.
	/// </summary>
	public void ShowAddExtra (bool v) 
	{ if (v) 
			{
				_addExtraDetailIF.text = string.Empty;
				_addExtraCostIF.text = string.Empty;
			    if (_currentExtraDTA)
			    {
				    _addExtraBTNTXT.text = "UPDATE"; 
				   _addExtraQuantityIF.text = _currentExtraDTA._typeTXT.text;
					_addExtraDetailIF.text = _currentExtraDTA._dateTXT.text;
					// The cost field takes the unit price: a cell with _price 30 and _quantity 3
					// shows 10.00. A quantity of 0 shows the whole price, avoiding a division by
					// zero.
					if (_currentExtraDTA._quantity == 0) _addExtraCostIF.text = _currentExtraDTA._price.ToString ("f2");
					else _addExtraCostIF.text = (_currentExtraDTA._price / _currentExtraDTA._quantity).ToString ("f2");
				}
			    else _addExtraBTNTXT.text = "<size=60>+</size> ADD";

			} else _currentExtraDTA = null;
			_addExtraGO.SetActive (v); 
	}
	
	/// <summary>
	/// Same pattern as ShowAddExtra, but for trades. Trades carry no quantity, so the full _price
	/// is shown as the cost.
	/// </summary>
	public void ShowAddTrade (bool v) 
	{ if (v)
	    {
				_addTradeCostIF.text = string.Empty;
				_addTradeIF.text = string.Empty;
		    if (_currentTradeDTA)
		    {
						_addTradeBTNTXT.text = "UPDATE";
						_addTradeIF.text = _currentTradeDTA._dateTXT.text;
						_addTradeCostIF.text = _currentTradeDTA._price.ToString();
				} else _addTradeBTNTXT.text = "<size=60>+</size> ADD";

			} else _currentTradeDTA = null;
			_addTradeGO.SetActive (v); 
	}

	/// <summary>
	/// Rebuilds the room lists for plan p and the combined total. The total sums each planning's
	/// price times quantity, then the price of every trade and extra cell. With updateLists true,
	/// it also refills the dropdowns and, through SetupExtraCosts, the cells before summing them.
	/// </summary>
	public void SetValues (int p , bool updateLists = false)
	{
		_currentplan = p;
		float total = 0;
		_rooms.Clear ();
		_roomsBudget.Clear ();
		_projectDataIDs.Clear ();
		rrm_LocalDatabase.instance.GetLocalDatas (false);
		int cnt = rrm_LocalDatabase.instance.rrm_projectdatas.Count;
		rr_manager.instance.DebugLog ("SetValues " + cnt);
		// Index 0 is the miscellaneous bucket with ID 0, which matches cells whose _start is 0.
		_rooms.Add ("MISCELLANEOUS"); _roomsBudget.Add (0); _projectDataIDs.Add (0);
		for (int i = 0; i < cnt; i++) {
			rr_manager.instance.DebugLog ("ID " + rrm_LocalDatabase.instance.rrm_projectdatas [i].projectdataid + ":" + rrm_LocalDatabase.instance.rrm_projectdatas.Count);
			// Each project data row gets one room with a zero budget, so rooms without planning
			// still appear.
			string roomname = rrm_LocalDatabase.instance.GetDataRoomComment (rrm_LocalDatabase.instance.rrm_projectdatas [i].projectdataid, " ");
			_rooms.Add (roomname); _roomsBudget.Add (0); _projectDataIDs.Add (rrm_LocalDatabase.instance.rrm_projectdatas [i].projectdataid);
		}
		for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++) {
			string roomname = rrm_LocalDatabase.instance.GetDataRoomComment (rrm_LocalDatabase.instance.rrm_projectplannings [i].projectdataid, " ");
			float roomcost = rrm_LocalDatabase.instance.rrm_projectplannings [i].price * rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
			int roomID = rrm_LocalDatabase.instance.rrm_projectplannings [i].projectdataid;
			total += roomcost;
			bool newroom = true;
			// A planning joins the room with the same project data ID; one with an unknown ID is
			// appended as a new room. For example, price 50 and quantity 2 add 100 to that room's
			// budget and to the total.
			for (int c = 0; c < _rooms.Count; c++) {
				if (_projectDataIDs [c] == roomID) {
					_roomsBudget [c] += roomcost;
					newroom = false;
					break;
				}
			}
			if (newroom) {
				_rooms.Add (roomname);
				_roomsBudget.Add (roomcost);
				_projectDataIDs.Add (roomID);
			}
		}
		rr_manager.instance.DebugLog ("Setting Values - Update list = " + updateLists + ":" + _rooms.Count);
		if (updateLists) {
			List<string> tradesrooms = new List<string> ();
			List<string> materialsrooms = new List<string> ();
			tradesrooms.Add ("MISCELLANEOUS TRADES");
			materialsrooms.Add ("MISCELLANEOUS MATERIALS");
			// Option labels differ only at index 0. Rooms from index 1 onward are copied in order,
			// which keeps dropdown indices aligned with _projectDataIDs.
			if (_rooms.Count > 1) {
				for (int i = 1; i < _rooms.Count; i++) {
					tradesrooms.Add (_rooms[i]);
					materialsrooms.Add (_rooms[i]);
				}
				_spacesDD.gameObject.SetActive (true);
				_addExtraBTN.SetActive (true);
				_spacesDD.ClearOptions ();
				_spacesTradeDD.ClearOptions ();
				_spacesDD.AddOptions (materialsrooms);
				_spacesTradeDD.AddOptions (tradesrooms);
				rr_manager.instance.DebugLog ("___________________ dropdown values " + dropdownValue + ":" + dropdownValueTrades);
				// Restores the last selections, then clears the ignore flag so the SeletcedSpaceDD
				// call below is not skipped.
				_spacesDD.value = dropdownValue;
				_spacesTradeDD.value = dropdownValueTrades;
				ignoreSpaceDDSelection = false;
				// SeletcedSpaceDD sets _currentDataID before SetupExtraCosts uses it to choose
				// which extra cells to show.
				SeletcedSpaceDD ();
				SetupExtraCosts ();
			} else {
				rr_manager.instance.DebugLog ("NO ROOMS");
				// With only the miscellaneous entry, the materials dropdown and the add button are
				// hidden, but the trades dropdown still offers the miscellaneous option.
				_spacesDD.gameObject.SetActive (false);
				_addExtraBTN.SetActive (false);
				_spacesTradeDD.ClearOptions ();
				_spacesTradeDD.AddOptions (tradesrooms);
				SetupExtraCosts ();
				}
		}
		// These sums run after any rebuild above, so they include the cells just recreated from
		// the local database.
		for (int i = 0; i < _tradeDTA.Count; i++) {
			total += _tradeDTA [i]._price;
		}
		for (int i = 0; i < _extraDTA.Count; i++) {
			total += _extraDTA [i]._price;
		}

		_combinedTXT.text = "$" + total.ToString ("n2");

		UpdateCombinedList ();
	}

	/// <summary>
	/// Recreates one summary cell per room. The materials figure is the room budget plus the extras
	/// whose _start equals the room ID, the trades figure sums the matching trades, and the last
	/// text shows their sum. For example, budget 100, extras 20 and trades 50 show 120.00, 50.00
	/// and 170.00. Extras or trades whose _start matches no room appear in no row, although
	/// SetValues still counts them in the total.
	/// </summary>
	void UpdateCombinedList()
	{
		for (int i = 0; i < _combinedaDTA.Count; i++) {
			Destroy (_combinedaDTA [i].gameObject);
		} _combinedaDTA.Clear ();

		for (int i = 0; i < _rooms.Count; i++) {
			dataappointments t = Instantiate(_combinedaDTA_prefab);
			t._dateTXT.text = _rooms [i];
			t._price = _roomsBudget [i];
			t._ID = _projectDataIDs [i];
			for (int j = 0; j < _extraDTA.Count; j++) {
				if (_extraDTA [j]._start == t._ID) {
					t._price += _extraDTA [j]._price;
				}
			}
			float roomtradecost = 0;
			for (int j = 0; j < _tradeDTA.Count; j++) {
				if (_tradeDTA [j]._start == t._ID) {
					roomtradecost += _tradeDTA [j]._price;
				}
			}

			t._timeTXT.text = "$ " + t._price.ToString ("n2");
			t._typeTXT.text = "$ " + roomtradecost.ToString ("n2");
			t._commentTXT.text = "$ " + (t._price + roomtradecost).ToString ("n2");
			t.transform.SetParent(_combinedaDTA_prefab.transform.parent, false);
			t.gameObject.SetActive(true);
			// resizeCell runs as a coroutine on this panel once the cell is active.
			StartCoroutine(t.resizeCell());
			_combinedaDTA.Add(t);
		}
	}

	/// <summary>
	/// Builds a cell from the form's detail text and _extracost. The reindex call ends in SetValues
	/// with updateLists true, which rebuilds the extra cells from the local database.
	/// </summary>
	public void AddExtraCell(int id, bool isextradata)
	{
		dataappointments t = Instantiate(_extraDTA_prefab);
		t._dateTXT.text = _addExtraDetailIF.text;
		t._timeTXT.text = "$ " + _extracost.ToString ("n2");
		t._price = _extracost;
		t._ID = id;
		t.transform.SetParent(_extraDTA_prefab.transform.parent, false);
		t.gameObject.SetActive(true);
		t._isextradata = isextradata;
		_extraDTA.Add(t);
		UpdateExtraDataPosInList ();
		ShowAddExtra (false);
	}

	/// <summary>
	/// Writes the new detail, quantity and cost into the edited cell, then clears it before
	/// ShowAddExtra(false). The reindex call also rebuilds the totals and cells.
	/// </summary>
	public void UpdateExtraCell(string d , float c , int q)
	{
		rr_manager.instance.DebugLog (_addExtraDetailIF.text + ":" + _extracost + ":" + _currentExtraDTA._dateTXT.text);
		_currentExtraDTA._dateTXT.text = d;
		_currentExtraDTA._typeTXT.text = q.ToString ();
		_currentExtraDTA._timeTXT.text = "$ " + c.ToString ("n2");
		_currentExtraDTA._price = c;
		_currentExtraDTA = null;
		_addExtraDetailIF.text = string.Empty;
		_addExtraCostIF.text = "0";
		UpdateExtraDataPosInList ();
		ShowAddExtra (false);
	}
	
	/// <summary>
	/// Validates the form and starts the matching database coroutine; this method changes no cells
	/// itself.
	/// </summary>
	public void AddExtra()
	{
		if (string.IsNullOrEmpty (_addExtraDetailIF.text)) {
			rr_manager.instance.ShowPopup ("Input Error", "Please add some details.");
		} else if (_extracost == 0) {
			rr_manager.instance.ShowPopup ("Input Error", "Please enter a cost.");
		} else {
			// An empty or zero quantity counts as 1; text that is not an integer makes int.Parse
			// throw.
			int q = 1;
			if (!string.IsNullOrEmpty (_addExtraQuantityIF.text)) {
				q = int.Parse (_addExtraQuantityIF.text);
			}
			if (q == 0) q = 1;
			rr_manager.instance.DebugLog ("AddExtra___________________ dropdown values " + dropdownValue + ":" + dropdownValueTrades);
			// Saved so that SeletcedSpaceDD restores the trade dropdown index on its next call.
			oldTradeDropdownValue = dropdownValueTrades;

			// No edited cell means a new row. Otherwise _isextradata chooses EditProjectDataExtra
			// or, for supplier rows, EditSupplierExtra, which also takes the supplier ID that
			// SetupExtraCosts stored in _end.
			if (_currentExtraDTA == null) {
				StartCoroutine (rrm_Database.instance.AddProjectDataExtra (rr_manager.instance._currentProjectID, _currentDataID, _currentplan, _addExtraDetailIF.text, _extracost, 0, q, 0, _addExtraButton, true, 0, -1));
			} else if (_currentExtraDTA._isextradata) {
				StartCoroutine (rrm_Database.instance.EditProjectDataExtra(_currentExtraDTA._ID, rr_manager.instance._currentProjectID, _currentDataID, _currentplan, _addExtraDetailIF.text, _extracost, 0, q, 0, _addExtraButton, true));
			} else {
				StartCoroutine (rrm_Database.instance.EditSupplierExtra(_currentExtraDTA._ID, rr_manager.instance._currentProjectID, _currentDataID, _currentExtraDTA._end, _currentplan, _addExtraDetailIF.text, _extracost, 0, q, _addExtraButton, true));
			}
		}
	}

	/// <summary>
	/// Works like AddExtraCell but for trades: the cell takes the trade name from _addTradeTXT and
	/// the cost from _tradecost, with pdeid as its ID.
	/// </summary>
	public void AddTradeCell(int pdeid)
	{
		dataappointments t = Instantiate(_tradeDTA_prefab);
		t._dateTXT.text = _addTradeTXT.text;
		t._timeTXT.text = "$ " + _tradecost.ToString ("n2");
		t._price = _tradecost;
		t._ID = pdeid;
		t.transform.SetParent(_tradeDTA_prefab.transform.parent, false);
		t.gameObject.SetActive(true);
		_tradeDTA.Add(t);
		UpdateTradeDataPosInList ();
		ShowAddTrade (false);
	}

	/// <summary>
	/// Besides updating the cell, this resets the trade dropdown to its first option so the next
	/// form open starts without a picked trade.
	/// </summary>
	public void UpdateTradeCell()
	{
		rr_manager.instance.DebugLog ("UPDATING TRADE " + _currentTradeDTA._ID+":" + _currentplan);
		_currentTradeDTA._dateTXT.text = _addTradeTXT.text;
		_currentTradeDTA._timeTXT.text = "$ " + _tradecost.ToString ("n2");
		_currentTradeDTA._price = _tradecost;
		_currentTradeDTA = null;
		_addTradeIF.text = string.Empty; _addTradeDD.value = 0;
		UpdateTradeDataPosInList ();
		ShowAddTrade (false);
	}
	
	/// <summary>
	/// Trades are saved against the room chosen in the trades dropdown, _currentDataID_trade. The
	/// argument slot that AddExtra fills with the quantity gets 1.
	/// </summary>
	public void AddTrade()
	{
		if (string.IsNullOrEmpty (_addTradeTXT.text)) {
			rr_manager.instance.ShowPopup ("Input Error", "Please enter or select a trade.");
		} else if (_tradecost == 0) {
			rr_manager.instance.ShowPopup ("Input Error", "Please enter a trade cost.");
		} else {
			oldTradeDropdownValue = dropdownValueTrades;
			rr_manager.instance.DebugLog ("___________________ dropdown values " + dropdownValue + ":" + dropdownValueTrades);

			if (_currentTradeDTA == null) {
				// The event names the room of the materials selection, _currentDataID, not the
				// trade room.
				string dataroom = rrm_LocalDatabase.instance.GetDataRoom (_currentDataID);
				rr_manager.instance._firebseAuth.SetEvent ("add_trade_cost", dataroom, _addTradeTXT.text);
				StartCoroutine (rrm_Database.instance.AddProjectDataExtra (rr_manager.instance._currentProjectID, _currentDataID_trade, _currentplan, _addTradeTXT.text, _tradecost, 0, 1, 1, _addTradeButton, true, 0, -1));
			} else {
				StartCoroutine (rrm_Database.instance.EditProjectDataExtra (_currentTradeDTA._ID, rr_manager.instance._currentProjectID, _currentDataID_trade, _currentplan, _addTradeTXT.text, _tradecost, 0, 1, 1, _addTradeButton, true));
			}
		}
	}

	/// <summary>
	/// Keeping _posInList equal to the index is what lets DeleteTradeCell remove the right entry.
	/// SetValues then refreshes the totals, dropdowns and cells.
	/// </summary>
	public void UpdateTradeDataPosInList()
	{
		for (int i = 0; i < _tradeDTA.Count; i++) {
			_tradeDTA [i]._posInList = i;
		}
		SetValues (_currentplan, true);
	}

	public void UpdateExtraDataPosInList()
	{
		for (int i = 0; i < _extraDTA.Count; i++) {
			_extraDTA [i]._posInList = i;
		}
		SetValues (_currentplan, true);
	}

	/// <summary>
	/// float.Parse throws on text that is not a number; an empty field resets the cost to 0 and
	/// clears the display.
	/// </summary>
	public void EnterTradeCOST()
	{
		if (string.IsNullOrEmpty (_addTradeCostIF.text)) {
			_tradecost = 0; _costTXT.text = string.Empty;
		} else {
			_tradecost = float.Parse (_addTradeCostIF.text);
			_costTXT.text = _tradecost.ToString ("n2");
		}
	}

	/// <summary>
	/// Same as EnterTradeCOST, but for the extra cost field and _extracost.
	/// </summary>
	public void EnterExtraCOST()
	{
		if (string.IsNullOrEmpty (_addExtraCostIF.text)) {
			_extracost = 0; _extracostTXT.text = string.Empty;
		} else {
			_extracost = float.Parse (_addExtraCostIF.text);
			_extracostTXT.text = _extracost.ToString ("n2");
		}
	}

	/// <summary>
	/// Typing a trade resets the dropdown to its first option and copies the text. When the flag
	/// from SelectTrade is set, the call only clears it, keeping the dropdown pick.
	/// </summary>
	public void EnterTrade()
	{
		if (fromDD) {
			fromDD = false;
		} else {
			_addTradeDD.value = 0; 
			_addTradeTXT.text = _addTradeIF.text; 
		}
	}

	/// <summary>
	/// Index 0 clears both texts; any other pick fills both the label and the input field from the
	/// caption.
	/// </summary>
	public void SelectTrade()
	{
		if (_addTradeDD.value > 0) {
			fromDD = true;
			_addTradeTXT.text = _addTradeDD.captionText.text;
			_addTradeIF.text = _addTradeDD.captionText.text;
		} else { 
			_addTradeTXT.text = string.Empty; 
			_addTradeIF.text = string.Empty; }
	}

	/// <summary>
	/// Needs _currentTradeDTA, set by DeleteTradeData, and a _posInList equal to its index in
	/// _tradeDTA; otherwise RemoveAt drops the wrong cell or throws.
	/// </summary>
	public void DeleteTradeCell()
	{
		rr_manager.instance.DebugLog ("Deleteing data " + _currentTradeDTA._ID);
		_tradeDTA.RemoveAt (_currentTradeDTA._posInList);
		Destroy(_currentTradeDTA.gameObject);
		_currentTradeDTA = null;
		// The current trade selection is queued so the rebuild restores it.
		oldTradeDropdownValue = _spacesTradeDD.value;
		UpdateTradeDataPosInList ();
	}

	/// <summary>
	/// Stores the cell as _currentTradeDTA, the cell that DeleteTradeCell removes, before starting
	/// the database delete.
	/// </summary>
	public void DeleteTradeData(dataappointments da)
	{
		_currentTradeDTA = da;
		StartCoroutine (rrm_Database.instance.DeleteProjectDataExtra (da._ID, rr_manager.instance._currentProjectID,_currentplan, 1, true));

	}

	/// <summary>
	/// Same as DeleteTradeCell, but for _currentExtraDTA and _extraDTA, so it needs the same
	/// _posInList rule.
	/// </summary>
	public void DeleteExtraCell()
	{
		rr_manager.instance.DebugLog ("Deleteing data " + _currentExtraDTA._ID + ":" + _currentExtraDTA._start);
		_extraDTA.RemoveAt (_currentExtraDTA._posInList);
		Destroy(_currentExtraDTA.gameObject);
		_currentExtraDTA = null;
		oldTradeDropdownValue = _spacesTradeDD.value;
		UpdateExtraDataPosInList ();
	}

	public void DeleteExtraData(dataappointments da)
	{
		_currentExtraDTA = da;
		// Supplier rows are deleted by their supplier extra ID, the room ID in _start and the
		// supplier ID in _end.
		if (da._isextradata) {
			StartCoroutine (rrm_Database.instance.DeleteProjectDataExtra (da._ID, rr_manager.instance._currentProjectID, _currentplan, 0, true));
		} else {
			StartCoroutine (rrm_Database.instance.DeleteSupplierExtra (da._ID, rr_manager.instance._currentProjectID, da._start, da._end, _currentplan,null, true));
		}
	}

	/// <summary>
	/// Setting the current cell first makes ShowAddTrade open the form in update mode.
	/// </summary>
	public void UpdateTradeData(dataappointments da)
	{
		_currentTradeDTA = da;
		ShowAddTrade (true);
	}

	/// <summary>
	/// Setting the current cell first makes ShowAddExtra open the form in update mode.
	/// </summary>
	public void UpdateExtraData(dataappointments da)
	{
		_currentExtraDTA = da;
		ShowAddExtra (true);
	}

	/// <summary>
	/// Maps the trade dropdown index to a project data ID through _projectDataIDs, shows only the
	/// trade cells with that _start, and stores the index for later restores.
	/// </summary>
	public void SeletcedSpaceTradeDD()
	{
		if (_spacesTradeDD.value == 0) {
			_currentDataID_trade = 0;
		}
	else
		{
			_currentDataID_trade = _projectDataIDs [_spacesTradeDD.value];
		}

		for (int i = 0; i < _tradeDTA.Count; i++) {
			if (_tradeDTA [i]._start == _currentDataID_trade) {
				_tradeDTA [i].gameObject.SetActive (true);
				StartCoroutine (_tradeDTA [i].resizeCell ());
			}
		else
		{
				_tradeDTA [i].gameObject.SetActive (false);
			}
		}

	dropdownValueTrades = _spacesTradeDD.value;
	}

	/// <summary>
	/// Sets the materials room: shows its planned budget, makes it _currentDataID and shows only
	/// the extras with that _start.
	/// </summary>
	public void SeletcedSpaceDD()
	{
		rr_manager.instance.DebugLog ("SELECTING SPACE DD " + ignoreSpaceDDSelection);
		if (ignoreSpaceDDSelection) {
			ignoreSpaceDDSelection = false;
			return;
		}
			dropdownValue = _spacesDD.value;
			// The trade dropdown first follows the materials choice; the block at the end may then
			// override it.
			_spacesTradeDD.value = _spacesDD.value;

			_spacesCostTXT.text = "$ " + _roomsBudget [_spacesDD.value].ToString ("n2");
			_currentDataID = _projectDataIDs [_spacesDD.value];

		for (int i = 0; i < _extraDTA.Count; i++) {
			if (_extraDTA [i]._start == _currentDataID) {
				_extraDTA [i].gameObject.SetActive (true);
				StartCoroutine (_extraDTA [i].resizeCell ());
			}
			else
			{
				_extraDTA [i].gameObject.SetActive (false);
			}
		}

		// A queued index wins once and is then cleared to -1. Otherwise the trade dropdown mirrors
		// the materials index when that index exists among its options.
		if (oldTradeDropdownValue >= 0) {
			_spacesTradeDD.value = oldTradeDropdownValue;
			oldTradeDropdownValue = -1;
		}
		else if(_spacesDD.value < _spacesTradeDD.options.Count)  _spacesTradeDD.value = _spacesDD.value;
	}

	/// <summary>
	/// Destroys every cell object and empties the three cell lists; the room lists are left to the
	/// caller.
	/// </summary>
	void ClearLists()
	{
		for (int i = 0; i < _extraDTA.Count; i++) {
			Destroy(_extraDTA [i].gameObject);
		}
		_extraDTA.Clear ();
		for (int i = 0; i < _tradeDTA.Count; i++) {
			Destroy(_tradeDTA [i].gameObject);
		}
		_tradeDTA.Clear ();
		for (int i = 0; i < _combinedaDTA.Count; i++) {
			Destroy(_combinedaDTA [i].gameObject);
		}
		_combinedaDTA.Clear ();
	}

	/// <summary>
	/// Reloads the plan's extras and supplier extras from the local database and recreates all
	/// extra and trade cells. _posInList and visibility are set at the end from _currentDataID and
	/// _currentDataID_trade.
	/// </summary>
	void SetupExtraCosts()
	{
		rrm_LocalDatabase.instance.GetProjectDataExtra (_currentplan);
		ClearLists ();

		for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; i++) {
			// Type 0 rows are materials priced at cost times quantity; for example, cost 12.5 and
			// quantity 4 give 50.00. Type 1 rows are trades priced at cost alone, and other types
			// are skipped.
			if (rrm_LocalDatabase.instance.rrm_projectdataextras [i].type == 0) {
				dataappointments t = Instantiate(_extraDTA_prefab);
				t._dateTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras [i].details;
				// _typeTXT may be absent on the prefab, so the quantity text is set only when it
				// is present.
				if (t._typeTXT) t._typeTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras [i].quantity.ToString ();
				t._quantity = rrm_LocalDatabase.instance.rrm_projectdataextras [i].quantity;
				t._price = rrm_LocalDatabase.instance.rrm_projectdataextras [i].cost * rrm_LocalDatabase.instance.rrm_projectdataextras [i].quantity;
				t._timeTXT.text = "$ " + t._price.ToString ("n2");
				t._ID = rrm_LocalDatabase.instance.rrm_projectdataextras [i].projectdataextraid;
				t._start = rrm_LocalDatabase.instance.rrm_projectdataextras [i].projectdataid;
				t.transform.SetParent(_extraDTA_prefab.transform.parent, false);
				t._isextradata = true;
				_extraDTA.Add(t);
			} else if(rrm_LocalDatabase.instance.rrm_projectdataextras[i].type == 1) {
				dataappointments t = Instantiate(_tradeDTA_prefab);
				t._dateTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras [i].details;
					t._timeTXT.text = "$ " + rrm_LocalDatabase.instance.rrm_projectdataextras [i].cost.ToString ("n2");
					t._price = rrm_LocalDatabase.instance.rrm_projectdataextras [i].cost;
					t._ID = rrm_LocalDatabase.instance.rrm_projectdataextras [i].projectdataextraid;
					t._start = rrm_LocalDatabase.instance.rrm_projectdataextras [i].projectdataid;
					t.transform.SetParent (_tradeDTA_prefab.transform.parent, false);
				t._isextradata = true;
					_tradeDTA.Add (t);
				}
		}

			rrm_LocalDatabase.instance.GetSupplierExtras (_currentplan);
		for (int i = 0; i < rrm_LocalDatabase.instance.rrm_supplierextras.Count; i++) {
			// A supplier extra whose project data no longer exists gets a delete coroutine instead
			// of a cell.
			if (rrm_LocalDatabase.instance.DoesProjectDataExist(rrm_LocalDatabase.instance.rrm_supplierextras[i].userid , rrm_LocalDatabase.instance.rrm_supplierextras[i].projectid , rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid))
			{
				dataappointments t = Instantiate (_extraDTA_prefab);
				if (t._typeTXT) t._typeTXT.text = rrm_LocalDatabase.instance.rrm_supplierextras [i].quantity.ToString ();
				t._dateTXT.text = rrm_LocalDatabase.instance.rrm_supplierextras [i].product;
				t._price = rrm_LocalDatabase.instance.rrm_supplierextras [i].price * rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity;
				t._quantity = rrm_LocalDatabase.instance.rrm_supplierextras [i].quantity;
				t._timeTXT.text = "$ " + t._price.ToString ("n2");
				t._ID = rrm_LocalDatabase.instance.rrm_supplierextras [i].supplierextraid;
				t._start = rrm_LocalDatabase.instance.rrm_supplierextras [i].projectdataid;
				t._end = rrm_LocalDatabase.instance.rrm_supplierextras [i].supplierid;
				t.transform.SetParent(_extraDTA_prefab.transform.parent, false);
				// _isextradata false sends later edits and deletes to the supplier calls, which
				// use _start and _end.
				t._isextradata = false;
				_extraDTA.Add (t);
			}
			else
			{
				StartCoroutine(rrm_Database.instance.DeleteSupplierExtra(rrm_LocalDatabase.instance.rrm_supplierextras[i].supplierextraid , rrm_LocalDatabase.instance.rrm_supplierextras[i].projectid,rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid,rrm_LocalDatabase.instance.rrm_supplierextras[i].supplierid , rrm_LocalDatabase.instance.rrm_supplierextras[i].plan , null, false));
			}
		}

		// Indices are assigned here because this method rebuilt the lists without them.
		for (int i = 0; i < _extraDTA.Count; i++) {
			_extraDTA [i]._posInList = i;
			if (_extraDTA [i]._start == _currentDataID) {
				_extraDTA [i].gameObject.SetActive (true);
				StartCoroutine (_extraDTA [i].resizeCell ());
			}
			else{
				_extraDTA [i].gameObject.SetActive (false);
			}
		}
		for (int i = 0; i < _tradeDTA.Count; i++) {
			_tradeDTA [i]._posInList = i;
			if (_tradeDTA [i]._start == _currentDataID_trade) {
				_tradeDTA [i].gameObject.SetActive (true);
				StartCoroutine (_tradeDTA [i].resizeCell ());
			}
			else{
				_tradeDTA [i].gameObject.SetActive (false);
			}
		}
	}
}
