/*
 * Fills a three-plan comparison for the current project: each plan column shows the same purchase
 * price, its own total cost and a predicted figure, and three toggles pick one plan. Totals come
 * from rr_manager's _prsm, which SetupData recomputes per plan; _prsm also stores the plan the
 * toggles choose, with 0 meaning none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class panelsweetspot : panel
{
    public Text[] _pnlheadingTXT;
    public Text[] _purchaseTXT;
    public Text[] _totalCostTXT;
    public Text[] _predictedCostTXT;
    public holdingCostCell[] _predictedCostHC;
    public Toggle[] _toggles;


    public float _purchaseprice;
    /// <summary>
    /// Total cost per plan, with indexes 0 to 2 for plans 1 to 3; ProcessPredicted subtracts these.
    /// </summary>
    public float[] _totalcost;

    /// <summary>
    /// Predicted figure = predicted sale of plan v minus that plan's total, which already holds the
    /// purchase price. It is written to plan v's own text.
    /// </summary>
    public void ProcessPredicted(int v)
    {
        // A predicted sale of 500 against a total of 420 shows "$80.00"; the figure is negative
        // when the total is larger.
        float a = _predictedCostHC[v]._cost - _totalcost[v];
        _predictedCostTXT[v].text = "$"+a.ToString("n2");
    }

    public void Setup ()
    {
        _pnlheadingTXT[0].text = "PLAN 1: " + rr_manager.instance._currentProjectName;
        _pnlheadingTXT[1].text = "PLAN 2: " + rr_manager.instance._currentProjectName;
        _pnlheadingTXT[2].text = "PLAN 3: " + rr_manager.instance._currentProjectName;

        _purchaseprice = 0;

        rrm_LocalDatabase.instance.GetHoldingCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID);

        // The purchase price is read only when exactly one holding costing row comes back;
        // otherwise it stays 0 and the price texts keep their earlier content.
        if (rrm_LocalDatabase.instance.rrm_projectholdingcostings.Count == 1)
        {
            _purchaseprice = rrm_LocalDatabase.instance.rrm_projectholdingcostings[0].purchasecost;
            _purchaseTXT[0].text = "Purchase Price: " + _purchaseprice.ToString("n2");
            _purchaseTXT[1].text = "Purchase Price: " + _purchaseprice.ToString("n2");
            _purchaseTXT[2].text = "Purchase Price: " + _purchaseprice.ToString("n2");
        }

        // Each SetupData call overwrites _totalprojectcost, so the total is read straight after
        // the call for its plan and before the next call.
        rr_manager.instance._prsm.SetupData(1);
        _totalcost[0] = rr_manager.instance._prsm._totalprojectcost;
        _totalCostTXT[0].text = "Total Costs: " + _totalcost[0].ToString("n2");

        rr_manager.instance._prsm.SetupData(2);
        _totalcost[1] = rr_manager.instance._prsm._totalprojectcost;
        _totalCostTXT[1].text = "Total Costs: " + _totalcost[1].ToString("n2");

        rr_manager.instance._prsm.SetupData(3);
        _totalcost[2] = rr_manager.instance._prsm._totalprojectcost;
        _totalCostTXT[2].text = "Total Costs: " + _totalcost[2].ToString("n2");
        



        setPosition(true, true, false);
    }

    /// <summary>
    /// Turning a toggle on turns the other two off and then stores its plan; because the others are
    /// cleared first, any handler they fire that writes 0 is overridden. Turning it off stores 0.
    /// </summary>
    public void PressedToggle1()
    {
        if (_toggles[0].isOn)
        {
            _toggles[1].isOn = false;
            _toggles[2].isOn = false;
            rr_manager.instance._prsm._currentplan = 1;
        }
        else
        {
            rr_manager.instance._prsm._currentplan = 0;
        }
    }
    public void PressedToggle2()
    {
        if (_toggles[1].isOn)
        {
            _toggles[0].isOn = false;
            _toggles[2].isOn = false;
            rr_manager.instance._prsm._currentplan = 2;
        }
        else
        {
            rr_manager.instance._prsm._currentplan = 0;
        }
    }
    public void PressedToggle3()
    {
        if (_toggles[2].isOn)
        {
            _toggles[1].isOn = false;
            _toggles[0].isOn = false;
            rr_manager.instance._prsm._currentplan = 3;
        }
        else
        {
            rr_manager.instance._prsm._currentplan = 0;
        }
    }
}
