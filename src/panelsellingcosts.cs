/*
 * Edits the selling costs of the current project: sale price, legal fee, commission percentage,
 * other costs, and the exchange and settlement dates. SetupData loads the single stored record
 * from the local database into the fields and input cells, or clears them all. ProcessCosts
 * recomputes the commission amount and the total from the cells, and SaveSellCosts sends the
 * fields to the server as either an add or an edit. Dates are held as yyyyMMdd integers, with 0
 * meaning unset, and are chosen through the native date picker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Networking;

public class panelsellingcosts : panel
{
    /// <summary>
    /// 0 means no record has been saved yet, which makes SaveSellCosts add a record instead of
    /// editing one.
    /// </summary>
    public int _projectsellcostid;
    public holdingCostCell _salePriceIF;
    public holdingCostCell _legalIF;
    public holdingCostCell _commisionIF;
    public holdingCostCell _otherIF;

    public Text _commisionPriceTXT, _settlementdateTXT, _exchangedateTXT, _totalTXT;
    /// <summary>
    /// Dates are eight-digit year, month, day numbers, and 0 when unset. The date buttons split
    /// them by digit position.
    /// </summary>
    public int _settlementdate;
    public int _exchangedate;
    public float _saleprice;
    public float _exchangerate;
    public float _legalfee;
    /// <summary>
    /// Whole-number percentage, capped at 100 in ProcessCosts.
    /// </summary>
    public int _commision;
    public float _other;
    public float _total;

    public Button _saveBTN;

    public void ProcessCosts()
    {
        rr_manager.instance.DebugLog("ProcessCosts");
        _saleprice = _salePriceIF._cost;
        _legalfee = _legalIF._cost;
        _other = _otherIF._cost;
        // The commission cell's value is cut to an int and then capped at 100. For example, a sale
        // price of 500000 with 2.5 entered gives 2, so the commission is 10000.00, and with a
        // legal fee of 1500 the total is 11500.00.
        _commision = (int)_commisionIF._cost;
        if (_commision > 100) { _commision = 100; }
        // Dividing by 100f keeps this in floating point. With integer division, any rate under 100
        // would give 0.
        float c = _saleprice * (_commision / 100f);
        _commisionPriceTXT.text = c.ToString("n2");


        _total = _legalfee + c;
        _totalTXT.text = _total.ToString("n2");
    }

    public void SaveSellCosts()
    {
        // The button is disabled while saving. Only SetUpCells turns it back on.
        _saveBTN.interactable = false;
        // add if projectsellcostid == 0
        if (_projectsellcostid == 0)
        {
            // Dates are sent as their integer text, so an unset date goes as "0".
            StartCoroutine(rrm_Database.instance.AddSellCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID, _saleprice, _exchangedate.ToString(), _settlementdate.ToString(), _legalfee, _commision, _other, true));
        }
        else
        {
            StartCoroutine(rrm_Database.instance.EditSellCost(_projectsellcostid, rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID, _saleprice, _exchangedate.ToString(), _settlementdate.ToString(), _legalfee, _commision, _other, true));
        }
    }


    /// <summary>
    /// Stores the id the costs were saved under, so the next save edits that record, and re-enables
    /// the save button.
    /// </summary>
    public void SetUpCells(int pscid)
    {

        _projectsellcostid = pscid;
        _saveBTN.interactable = true;

    }

    public void SetupData()
    {
        rrm_LocalDatabase.instance.GetSellCost(rr_manager.instance._currentUserID, rr_manager.instance._currentProjectID);

          // A record is loaded only when exactly one is stored. With none or several, every field
          // and cell is reset to empty and the id to 0.
          if (rrm_LocalDatabase.instance.rrm_projectsellcostings.Count == 1)
          {
              _projectsellcostid = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].projectsellcostid;
              _saleprice = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].saleprice;
              _salePriceIF._cost = _saleprice;
              _salePriceIF._costIF.text = _saleprice.ToString();
              // Stored dates are strings, parsed here into the yyyyMMdd int. A non-numeric value
              // would throw.
              _exchangedate = int.Parse(rrm_LocalDatabase.instance.rrm_projectsellcostings[0].exchangedate);
              _exchangedateTXT.text = rr_manager.instance.getDateFromInt(_exchangedate).ToString(rr_manager.instance._dateformatstring);
              _settlementdate = int.Parse(rrm_LocalDatabase.instance.rrm_projectsellcostings[0].settlementdate);
              _settlementdateTXT.text = rr_manager.instance.getDateFromInt(_settlementdate).ToString(rr_manager.instance._dateformatstring);
              _legalfee = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].legalfee;
              _legalIF._cost = _legalfee;
              _legalIF._costIF.text = _legalfee.ToString();
              _commision = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].commision;
              _commisionIF._cost = _commision;
              _commisionIF._costIF.text = _commision.ToString();
              _other = rrm_LocalDatabase.instance.rrm_projectsellcostings[0].other;
              _otherIF._cost = _other;
              _otherIF._costIF.text = _other.ToString();
              // Same formula as ProcessCosts, applied to the stored commission without the cap.
              float c = _saleprice * (_commision / 100f);
              _commisionPriceTXT.text = c.ToString("n2");
                 _total = _legalfee + c;
                 _totalTXT.text = _total.ToString("n2");
         }
         else
         {
               _projectsellcostid = 0;
              _saleprice = 0;
              _salePriceIF._cost = 0;
              _salePriceIF._costIF.text = string.Empty;
              _exchangedate = 0;
              _exchangedateTXT.text = string.Empty;
              _settlementdate = 0;
              _settlementdateTXT.text = string.Empty;
              _legalfee = 0;
              _legalIF._cost = 0;
              _legalIF._costIF.text = string.Empty;
              _commision = 0;
              _commisionIF._cost = 0;
              _commisionIF._costIF.text = string.Empty;
              _other = 0;
              _otherIF._cost = 0;
              _otherIF._costIF.text = string.Empty;
              _commisionPriceTXT.text = string.Empty;
              _total = 0;
              _totalTXT.text = string.Empty;
         }
    }

    public void Setup()
    {
        SetupData();
        setPosition(true, true, false);
    }

       public void OnEndDate(UnityEngine.Object button)
     {
         rr_manager.instance.DebugLog("OnEndDate");
         // 0 opens the picker with no preset date. Any other value is split into year (digits
         // 0-3), month (4-5) and day (6-7), which needs the full eight digits.
         if(_settlementdate == 0)
         {
             OnEndDateFirst(button);
         }
         else{ 
             OnEndDatePredefined(button, int.Parse(_settlementdate.ToString().Substring(0,4)), int.Parse(_settlementdate.ToString().Substring(4,2)), int.Parse(_settlementdate.ToString().Substring(6,2)));
         }
     }
    
      public void OnEndDateFirst(UnityEngine.Object button)
     {
         // A picked date shows in the app's date format, and the field stores the same day as
         // yyyyMMdd. Cancelling clears both.
         NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), new System.Action<System.Int64>((long val) =>{
             _settlementdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
             _settlementdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
            
         }), new System.Action(() =>{
             
                _settlementdate = 0;
             _settlementdateTXT.text = string.Empty;
         })) ;
     }

         public void OnEndDatePredefined(UnityEngine.Object button, int y, int m, int d)
     {
         // The old label is kept so that cancelling restores it. The int field is left unchanged
         // on cancel.
         string olddate = _settlementdateTXT.text;
         NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y,m,d), new System.Action<System.Int64>((long val) =>{
             _settlementdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
             _settlementdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
            
         }), new System.Action(() =>{
             
                 _settlementdateTXT.text = olddate;
         })) ;
     }

     public void OnEndDateExchange(UnityEngine.Object button)
     {
         rr_manager.instance.DebugLog("OnEndDateExchange");
         // Same rules as the settlement date, applied to the exchange date.
         if(_exchangedate == 0)
         {
             OnEndDateFirstExchange(button);
         }
         else{ 
             OnEndDatePredefinedExchange(button, int.Parse(_exchangedate.ToString().Substring(0,4)), int.Parse(_exchangedate.ToString().Substring(4,2)), int.Parse(_exchangedate.ToString().Substring(6,2)));
         }
     }
    
      public void OnEndDateFirstExchange(UnityEngine.Object button)
     {
         NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), new System.Action<System.Int64>((long val) =>{
             _exchangedateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);

             _exchangedate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
            
         }), new System.Action(() =>{
             
                _exchangedate = 0;
             _exchangedateTXT.text = string.Empty;
         })) ;
     }

         public void OnEndDatePredefinedExchange(UnityEngine.Object button, int y, int m, int d)
     {
         // The old label is kept so that cancelling restores it, and _exchangedate is left
         // unchanged.
         string olddate = _exchangedateTXT.text;
         NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y,m,d), new System.Action<System.Int64>((long val) =>{
                 _exchangedateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
                 _exchangedate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
            
         }), new System.Action(() =>{
             
                 _exchangedateTXT.text = olddate;
         })) ;
     }
 }
