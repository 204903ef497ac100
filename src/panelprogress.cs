/*
 * Tracks actual spending against budget for one room of a plan at a time. GetSpaceData fills two
 * parallel lists, room names and their project data ids, with entry 0 fixed as miscellaneous with
 * id 0. UpdateLists loads the names into the dropdown, and the dropdown index then selects the id
 * in both AddItems and CheckAllDone. AddItems rebuilds one item line per planning, per extra of
 * type below 2 and per supplier extra in the chosen room. SaveActual passes each line the current
 * plan, and CheckAllDone records a completion once every line has a nonzero actual.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class panelprogress : panel
{

    public UnityEngine.Color[] _actualCLR;

    public selectPlan _selectPlan;
    public Dropdown _spacesDD;
    /// <summary>
    /// Plan id set by GetSpaceData; it drives the database queries in AddItems and is passed to
    /// each line in SaveActual.
    /// </summary>
    public int _currentplan;
    public itemLine _itemLinePrefab;
    /// <summary>
    /// Parallel to _projectDataIDs: the name at an index belongs to the id at the same index, and
    /// both follow the dropdown's option order.
    /// </summary>
    public List<string> _rooms = new List<string>();
    public List<int> _projectDataIDs = new List<int>();

    public List<itemLine> _itemLines = new List<itemLine>();

    // Use this for initialization
    void Start()
    {
        // The prefab is a hidden template in the layout; clones are parented beside it and
        // switched on explicitly.
        _itemLinePrefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves an empty dropdown and empty lists; AddItems indexes _projectDataIDs by the dropdown
    /// value, so GetSpaceData must fill them again before it runs.
    /// </summary>
    public void ClearData()
    {
        _spacesDD.value = 0;
        _spacesDD.ClearOptions();
        _rooms.Clear();
        _projectDataIDs.Clear();
    }

    public void Setup()
    {
        rr_manager.instance._firebseAuth.SetPageView("budget_progress");
        setPosition(true, true, false);
        _selectPlan.Setup(0);
    }

    public void SelectedSpace()
    {
        rr_manager.instance.DebugLog("PROGRESS SelectedSpace" + _spacesDD.value);
        // Rebuilds the lines for the newly selected room.
        AddItems();
    }

    public void SaveActual()
    {
        for (int i = 0; i < _itemLines.Count; i++)
        {
            _itemLines[i].UpdateActual(_currentplan);
        }
    }

    public void CheckAllDone()
    {
        // Starts true, so an empty list counts as complete; any line with an actual of 0 clears it
        // and stops the scan.
        bool completed = true;
        for (int i = 0; i < _itemLines.Count; i++)
        {
            rr_manager.instance.DebugLog("ACTUAL " + _itemLines[i]._actual);
            if (_itemLines[i]._actual == 0)
            {
                completed = false;
                break;
            }
        }

        if (completed)
        {
            // The room name is looked up from the id at the selected dropdown index.
            string r = rrm_LocalDatabase.instance.GetDataRoom(_projectDataIDs[_spacesDD.value]);
            rr_manager.instance._firebseAuth.SetEvent("completed_budget_progress", r, rr_manager.instance._currentUserEmail);
            string SendDate = rr_manager.instance.getStringFromDatetime(DateTime.Now);
            // The topic joins the activation code, "_completed_" and the room name, so code ABC
            // and room Kitchen give ABC_completed_Kitchen.
            string topic = rr_manager.instance._currentActivationCode + "_completed_" + r;
            rr_manager.instance.DebugLog("topic CheckAllDone " + topic);
            // The send date is stored under the topic key, and PlayerPrefs.Save writes it after
            // the subscription call.
            PlayerPrefs.SetString(topic, SendDate);
            rr_manager.instance._firebseAuth.SubscribeTopic(topic);
            PlayerPrefs.Save();
        }
    }

    public void GetSpaceData(int p)
    {
        _currentplan = p;
        _rooms.Clear();
        _projectDataIDs.Clear();
        // Index 0 is always the miscellaneous entry with id 0; AddItems treats that index
        // specially.
        _rooms.Add("MISCELLANEOUS MATERIALS/TRADES");
        _projectDataIDs.Add(0);
        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++)
        {
            // A room name is fetched for every planning but kept only for ids not yet listed.
            string r = rrm_LocalDatabase.instance.GetDataRoomComment(rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid, " ");
            int dataid = rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid;
            bool addnew = true;
            // Plannings are de-duplicated by id: ids 5, 5, 7 give rooms at indexes 1 and 2 with
            // ids 5 and 7.
            for (int x = 0; x < _rooms.Count; x++)
            {
                if (_projectDataIDs[x] == dataid)
                {
                    addnew = false;
                    break;
                }
            }

            if (addnew)
            {
                _rooms.Add(r);
                _projectDataIDs.Add(dataid);
            }
        }

        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; i++)
        {
            string r = rrm_LocalDatabase.instance.GetDataRoomComment(rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid, " ");
            bool addnew = true;
            // Extras are de-duplicated by room name rather than by id, so an extra whose name is
            // already listed adds nothing, even with a new id.
            for (int x = 0; x < _rooms.Count; x++)
            {
                if (_rooms[x].Equals(r))
                {
                    addnew = false;
                    break;
                }
            }
            // Id 0 is already entry 0, so such extras never add a room.
            if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid == 0)
            {
                addnew = false;
            }
            if (addnew)
            {
                _rooms.Add(r);
                _projectDataIDs.Add(rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid);
            }
        }
    }
    /// <summary>
    /// Needs GetSpaceData first; it shows the room names and starts at index 0, the miscellaneous
    /// entry.
    /// </summary>
    public void UpdateLists()
    {
        _spacesDD.ClearOptions();
        _spacesDD.AddOptions(_rooms);
        _spacesDD.value = 0;
        AddItems();
    }

    public void AddItems()
    {
        for (int i = 0; i < _itemLines.Count; i++)
        {
            Destroy(_itemLines[i].gameObject);
        }

        _itemLines.Clear();

        // Called for the current plan before rrm_projectdataextras is read below.
        rrm_LocalDatabase.instance.GetProjectDataExtra(_currentplan);

        int currentid = _projectDataIDs[_spacesDD.value];
        // Plannings are shown only for a real room; index 0 lists just the extras and supplier
        // extras whose id is 0.
        if (_spacesDD.value != 0)
        {
            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++)
            {
                if (rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid == currentid)
                {
                    int ppid = rrm_LocalDatabase.instance.rrm_projectplannings[i].elementproductid;
                    itemLine il = Instantiate(_itemLinePrefab);
                    // The name comes first from rrm_guestlocal by element product id and sku,
                    // falling back to the local full name looked up by planning index i.
                    string fpn = rrm_guestlocal.instance.GetProductNameFromElementProductID(ppid, rrm_LocalDatabase.instance.rrm_projectplannings[i].sku);

                    if (string.IsNullOrEmpty(fpn))
                        fpn = rrm_LocalDatabase.instance.GetFullProductName(i);

                    // A quantity above 1 is appended, as in "Tile x 3"; a quantity of 1 or less
                    // shows the name alone.
                    if (rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity > 1)
                    {
                        fpn = fpn + " x " + rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity.ToString();
                    }
                    il._itemTXT.text = fpn;
                    il._price = rrm_LocalDatabase.instance.rrm_projectplannings[i].price;
                    // Budget is unit price times quantity, so 12.5 times 4 gives 50, shown as "$
                    // 50.00" with the n2 format.
                    il._budget = rrm_LocalDatabase.instance.rrm_projectplannings[i].price * rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
                    il._budgetTXT.text = "$ " + il._budget.ToString("n2");
                    il._actual = rrm_LocalDatabase.instance.rrm_projectplannings[i].actual;
                    il._actualIF.text = il._actual.ToString();
                    il._id = rrm_LocalDatabase.instance.rrm_projectplannings[i].projectplanningid;
                    il._projectdataid = rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid;
                    il._elementproductid = rrm_LocalDatabase.instance.rrm_projectplannings[i].elementproductid;
                    il._supplierproductid = rrm_LocalDatabase.instance.rrm_projectplannings[i].supplierid;
                    il._quantity = rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
                    il._bespoke = rrm_LocalDatabase.instance.rrm_projectplannings[i].bespoketree;
                    il._bespokeimage = rrm_LocalDatabase.instance.rrm_projectplannings[i].image;
                    il._bespokesupplier = rrm_LocalDatabase.instance.rrm_projectplannings[i].supplier;
                    il._bespokeunit = rrm_LocalDatabase.instance.rrm_projectplannings[i].unit;
                    il._name = rrm_LocalDatabase.instance.rrm_projectplannings[i].product;
                    il._sku = rrm_LocalDatabase.instance.rrm_projectplannings[i].sku;
                    // Marks the line as coming from a planning; the extra and supplier lines below
                    // set false.
                    il._isItem = true;
                    // Clones go under the template's parent and are activated, because the
                    // template itself was hidden in Start.
                    il.transform.SetParent(_itemLinePrefab.transform.parent, false);
                    il.gameObject.SetActive(true);
                    _itemLines.Add(il);
                }
            }
        }

        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; i++)
        {
            if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid == currentid)
            {
                // Only extras with a type below 2 are listed; the graph panel's totals apply the
                // same filter.
                if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].type < 2)
                {
                    itemLine il = Instantiate(_itemLinePrefab);
                    il._itemTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras[i].details;
                    if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity > 1)
                    {
                        il._itemTXT.text = il._itemTXT.text + " x " + rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity.ToString();
                    }
                    il._budget = rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost * rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity;
                    il._budgetTXT.text = "$ " + il._budget.ToString("n2");
                    il._quantity = rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity;
                    il._name = rrm_LocalDatabase.instance.rrm_projectdataextras[i].details;
                    il._price = rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost;
                    il._actual = rrm_LocalDatabase.instance.rrm_projectdataextras[i].actual;
                    il._actualIF.text = il._actual.ToString();
                    il._id = rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataextraid;
                    il._projectdataid = rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid;
                    il._type = rrm_LocalDatabase.instance.rrm_projectdataextras[i].type;
                    il._isItem = false;
                    il.transform.SetParent(_itemLinePrefab.transform.parent, false);
                    il.gameObject.SetActive(true);
                    _itemLines.Add(il);
                }
            }
        }

        // Called for the current plan before rrm_supplierextras is read.
        rrm_LocalDatabase.instance.GetSupplierExtras(_currentplan);
        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_supplierextras.Count; i++)
        {
            if (rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid == currentid)
            {
                itemLine il = Instantiate(_itemLinePrefab);
                il._itemTXT.text = rrm_LocalDatabase.instance.rrm_supplierextras[i].product;
                if (rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity > 1)
                {
                    il._itemTXT.text = il._itemTXT.text + " x " + rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity.ToString();
                }
                il._price = rrm_LocalDatabase.instance.rrm_supplierextras[i].price;
                il._budget = il._price * rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity;
                il._budgetTXT.text = "$ " + il._budget.ToString("n2");
                il._quantity = rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity;
                il._name = rrm_LocalDatabase.instance.rrm_supplierextras[i].product;
                il._actual = rrm_LocalDatabase.instance.rrm_supplierextras[i].actual;
                il._actualIF.text = il._actual.ToString();
                il._id = rrm_LocalDatabase.instance.rrm_supplierextras[i].supplierextraid;
                il._projectdataid = rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid;
                il._supplierid = rrm_LocalDatabase.instance.rrm_supplierextras[i].supplierid;
                // The value -100 marks a supplier extra and keeps it apart from project extras,
                // whose type is below 2.
                il._type = -100;
                il._isItem = false;
                il.transform.SetParent(_itemLinePrefab.transform.parent, false);
                il.gameObject.SetActive(true);
                _itemLines.Add(il);
            }
        }
    }
}
