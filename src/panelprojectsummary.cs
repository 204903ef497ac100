/*
 * Computes a project's financial summary and writes each figure to its cell. SetupData clears the
 * derived figures and loads the renovation cost for a plan and the sale price. It takes the
 * buy-and-hold and selling totals from two other panels' SetupData, then derives total cost,
 * profit and profit percentage. ProcessHours derives an hourly rate from the profit, so it must
 * run after SetupData to use current figures.
 */
using UnityEngine;
using UnityEngine.UI;

public class panelprojectsummary : panel
{
    public holdingCostCell _salePriceHC;
    public float _saleprice;


    public holdingCostCell _buyHoldHC;
    public float _buyhold;


    public holdingCostCell _renoCostHC;
    public float _renocost;

    public holdingCostCell _sellingCostHC;
    public float _sellingcost;

    public holdingCostCell _totalProjectCostHC;
    public float _totalprojectcost;

    public holdingCostCell _hoursHC;
    public int _hours;

    public holdingCostCell _profictHC;
    public float _profit;


    public holdingCostCell _hourlyRateHC;
    public float _hourlyrate;

    public holdingCostCell _netProfitHC;
    public float _netprofit;

    public GameObject _ssTXT;
    public int _currentplan;

    public void ProcessHours()
    {
        // Empty or non-numeric input counts as zero hours, which leaves the hourly rate unchanged.
        int.TryParse(_hoursHC._costIF.text, out _hours);
        if (_hours > 0)
        {
            // A profit of 100000 over 500 hours gives 200.00 per hour.
            _hourlyrate = _profit / _hours;
            _hourlyRateHC._costTXT.text = _hourlyrate.ToString("n2");
        }
    }

    public void SetupData(int p = 0)
    {
        // 0 means reuse _currentplan; a plan that is still 0 or below skips the renovation cost
        // and shows _ssTXT instead.
        if (p == 0)
        {
            p = _currentplan;
        }
        _renocost = 0f;
        _renoCostHC._costTXT.text = string.Empty;

        _sellingcost = 0f;
        _sellingCostHC._costTXT.text = string.Empty;

        _profit = 0f;
        _profictHC._costTXT.text = string.Empty;

        _hourlyrate = 0f;
        _hourlyRateHC._costTXT.text = string.Empty;

        _netprofit = 0f;
        _netProfitHC._costTXT.text = string.Empty;


        if (p > 0)
        {
            _renocost = rrm_LocalDatabase.instance.GetRenoCosts(p);
            if (_renocost > 0)
            {
                _renoCostHC._costTXT.text = _renocost.ToString("n2");
            }
            _ssTXT.SetActive(false);
        }
        else
        {
            _ssTXT.SetActive(true);
        }

        rrm_LocalDatabase.instance.GetSellCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID);
        // A sale price is taken only when exactly one sell costing row comes back; no rows or
        // several rows leave it at 0.
        if (rrm_LocalDatabase.instance.rrm_projectsellcostings.Count == 1)
        {
            _saleprice = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].saleprice;
            _salePriceHC._costTXT.text = _saleprice.ToString("n2");
        }
        else
        {
            _saleprice = 0f;
            _salePriceHC._costTXT.text = string.Empty;
        }

        _buyhold = 0f;
        _buyHoldHC._costTXT.text = string.Empty;
        // SetupData runs on the other panels first so that their _total is current when read.
        rr_manager.instance._byhc.SetupData();
        if (rr_manager.instance._byhc._total != 0)
        {
            _buyhold = rr_manager.instance._byhc._total;
            _buyHoldHC._costTXT.text = _buyhold.ToString("n2");
        }

        rr_manager.instance._selc.SetupData();
        if (rr_manager.instance._selc._total != 0)
        {
            _sellingcost = rr_manager.instance._selc._total;
            _sellingCostHC._costTXT.text = _sellingcost.ToString("n2");
        }
        // Buy/hold 300000, reno 80000 and selling 20000 total 400000; a sale price of 500000 then
        // gives a profit of 100000 and 25.00%.
        _totalprojectcost = _buyhold + _renocost + _sellingcost;
        _totalProjectCostHC._costTXT.text = _totalprojectcost.ToString("n2");

        _profit = _saleprice - _totalprojectcost;
        _profictHC._costTXT.text = _profit.ToString("n2");

        // With no positive total, the percentage stays 0 and its cell stays empty, which avoids a
        // division by zero.
        if (_totalprojectcost > 0)
        {
            _netprofit = _profit / _totalprojectcost * 100;
            _netProfitHC._costTXT.text = _netprofit.ToString("f2") + "%";
        }
    }

    public void Setup()
    {
        SetupData(0);
        setPosition(true, true, false);
    }
}
