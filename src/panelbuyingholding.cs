/*
 * Loads the current project's holding costs from the local database into twelve cost cells, totals
 * them and saves them back. SetupData fills the cells from the one row found, or blanks every cell
 * and resets the id to 0 when no row or several rows come back. SaveHoldingCosts disables the save
 * button and starts an add coroutine when the id is 0, otherwise an edit coroutine for that id.
 * SetUpCells stores the id it is given and enables the button again, so a later save edits that
 * row instead of adding.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the buying and holding costs for the current project, one cell per stored cost. The
/// total is what the project summary counts as the buying and holding cost.
/// </summary>
public class panelbuyingholding : panel
{
    /// <summary>
    /// 0 means no stored row yet; SaveHoldingCosts uses it to choose between adding and editing.
    /// </summary>
    public int _projectholdingcostid;
    public holdingCostCell _purchaseIF;
    public holdingCostCell _stampdutyIF;
    public holdingCostCell _depositIF;
    public holdingCostCell _buycostsIF;
    public holdingCostCell _bankinterestIF;
    public holdingCostCell _bankfeesIF;
    public holdingCostCell _insuranceIF;
    public holdingCostCell _ratesIF;
    public holdingCostCell _electricityIF;
    public holdingCostCell _gasIF;
    public holdingCostCell _waterIF;
    public holdingCostCell _otherIF;

    public Text _totalTXT;
    /// <summary>
    /// Sum of eleven cells with the deposit left out; e.g. purchase 500000 and stamp duty 20000,
    /// the rest 0, gives 520000, shown with two decimals and the current culture's grouping.
    /// </summary>
    public float _total;

    public Button _saveBTN;

    public void ProcessCosts()
    {
        rr_manager.instance.DebugLog("ProcessCosts");
        // The deposit is part of the purchase price, so it is shown but not added again.
        _total = _purchaseIF._cost + _stampdutyIF._cost + _buycostsIF._cost + _bankinterestIF._cost + _bankfeesIF._cost + _insuranceIF._cost
            + _ratesIF._cost + _electricityIF._cost + _gasIF._cost + _waterIF._cost + _otherIF._cost;
        _totalTXT.text = _total.ToString("n2");
    }

    public void SaveHoldingCosts()
    {
        // The button stays disabled until SetUpCells runs, so repeated taps cannot start further
        // saves meanwhile.
        _saveBTN.interactable = false;
        if (_projectholdingcostid == 0)
        {
            StartCoroutine(rrm_Database.instance.AddHoldingCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID, _purchaseIF._cost, _stampdutyIF._cost, _depositIF._cost, _buycostsIF._cost, _bankinterestIF._cost, _bankfeesIF._cost, _insuranceIF._cost, _ratesIF._cost, _electricityIF._cost, _gasIF._cost, _waterIF._cost, _otherIF._cost, true));
        }
        else
        {
            StartCoroutine(rrm_Database.instance.EditHoldingCost(_projectholdingcostid, rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID, _purchaseIF._cost, _stampdutyIF._cost, _depositIF._cost, _buycostsIF._cost, _bankinterestIF._cost, _bankfeesIF._cost, _insuranceIF._cost, _ratesIF._cost, _electricityIF._cost, _gasIF._cost, _waterIF._cost, _otherIF._cost, true));
        }
    }

    public void SetUpCells(int phcid)
    {
        _projectholdingcostid = phcid;
        _saveBTN.interactable = true;
    }

    public void SetupData()
    {
        rrm_LocalDatabase.instance.GetHoldingCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID);

        // Only exactly one row is taken as the project's costs; zero or several rows fall through
        // to blank cells with id 0, so the next save adds a row.
        if (rrm_LocalDatabase.instance.rrm_projectholdingcostings.Count == 1)
        {
            rrm_LocalDatabase.rrm_projectholdingcosts hc = rrm_LocalDatabase.instance.rrm_projectholdingcostings[0];
            _projectholdingcostid = hc.projectholdingcostid;
            SetCell(_purchaseIF, hc.purchasecost);
            SetCell(_stampdutyIF, hc.stampduty);
            SetCell(_depositIF, hc.deposit);
            SetCell(_buycostsIF, hc.buycosts);
            SetCell(_bankinterestIF, hc.bankinterest);
            SetCell(_bankfeesIF, hc.bankfees);
            SetCell(_insuranceIF, hc.insurance);
            SetCell(_ratesIF, hc.rates);
            SetCell(_electricityIF, hc.electricity);
            SetCell(_gasIF, hc.gas);
            SetCell(_waterIF, hc.water);
            SetCell(_otherIF, hc.other);
            ProcessCosts();
        }
        else
        {
            _projectholdingcostid = 0;
            holdingCostCell[] cells = { _purchaseIF, _stampdutyIF, _depositIF, _buycostsIF, _bankinterestIF, _bankfeesIF, _insuranceIF, _ratesIF, _electricityIF, _gasIF, _waterIF, _otherIF };
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i]._cost = 0;
                cells[i]._costIF.text = string.Empty;
            }
            // The total is blanked rather than shown as 0.00, matching the empty cells.
            _total = 0;
            _totalTXT.text = string.Empty;
        }
    }

    void SetCell(holdingCostCell c, float v)
    {
        c._cost = v;
        // Default float formatting shows whole values without decimals or grouping, e.g. 1500
        // rather than 1,500.00.
        c._costIF.text = v.ToString();
    }

    public void Setup()
    {
        SetupData();
        setPosition(true, true, false);
    }
}
