/*
 * Searches for providers nearby or by name and acts on the one picked. The two Pressed methods
 * switch which search panel and input are visible. The search methods hand the text to _bdgpp and
 * report when there are no results, while the EndEdit methods call TurnOnCells once their input is
 * emptied. Picking a provider either passes it to _snup or swaps the current provider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Linq;

public class panelprovider : panel
{
    public GameObject _nearbyPNL;
    public InputField _nearbyIF;
    public GameObject _namePNL;
    public InputField _nameIF;
    public bdg_providerpanel _bdgpp;

    public void Setup()
    {
        _nameIF.text = string.Empty;
        _nearbyIF.text = string.Empty;
        setPosition(true, true, false);
        _bdgpp.Sync();
    }

    public void PressedNearby()
    {
        _nearbyPNL.SetActive(true);
        _namePNL.SetActive(false);
        _nearbyIF.gameObject.SetActive(true);
        _nameIF.gameObject.SetActive(false);
    }

    public void PressedByName()
    {
        _nearbyPNL.SetActive(false);
        _namePNL.SetActive(true);
        _nearbyIF.gameObject.SetActive(false);
        _nameIF.gameObject.SetActive(true);
    }

    public void SearchPostcode()
    {
        if (string.IsNullOrEmpty(_nearbyIF.text))
        {
            rr_manager.instance.ShowPopup(extvar.REALLYRENOVATE, extvar.YOU_NEED_TO_ENTER_A_SUBURB_POSTCODE);
            return;
        }

        // Any digit sends the text to the postcode search, as with "3000" or "Hill 3000"; text
        // without digits goes to the suburb search.
        bool isNumeric = _nearbyIF.text.Any(char.IsDigit);
        if (isNumeric)
        {
            rr_manager.instance.DebugLog("PROBABLY A POSTCODE");
            // These search calls return false when nothing was found; the input is then cleared.
            if (!_bdgpp.SearchPostcode(_nearbyIF.text))
            {
                rr_manager.instance.ShowPopup(extvar.SEARCH, extvar.NO_RESULTS);
                _nearbyIF.text = string.Empty;
            }
        }
        else {
            if (!_bdgpp.SearchProviderSuburb(_nearbyIF.text))
            {
                rr_manager.instance.ShowPopup(extvar.SEARCH, extvar.NO_RESULTS);
                _nearbyIF.text = string.Empty;
            }

        }
    }

    public void SwapProviders(string code)
    {
        rr_manager.instance.DebugLog("SwapProviders " + code);
        // Picking the current provider again only shows a popup.
        if (code.Equals(rr_manager.instance._currentActivationCode))
        {
            rr_manager.instance.ShowPopup("Provider Error", "You are already subscribed to this provider.");
        }
        else
        {
            // The path is built from the current code before that code is replaced, so it is the
            // outgoing provider's local folder that is deleted, and the outgoing code is kept in
            // _oldActivationCode.
            string p = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentActivationCode);
            rr_manager.instance.DeleteDirectory(p);
            rr_manager.instance._oldActivationCode = rr_manager.instance._currentActivationCode;
            rr_manager.instance._currentActivationCode = code;
            partners.instance.SwapPartner();
        }
    }

    public void SelectedProvider(providerCell pc)
    {
        // A previous-panel stack of exactly 2 sends the cell to _snup.SetCode; any other depth
        // swaps to that provider.
        if (rr_manager.instance._previousPanel.Count == 2)
        {
            rr_manager.instance._snup.SetCode(pc);
        }
        else {
            SwapProviders(pc.code);
        }
    }

    public void SearchName()
    {
        if (string.IsNullOrEmpty(_nameIF.text))
        {
            rr_manager.instance.ShowPopup("SEARCH ERROR", "You need to enter a name.");
            return;
        }


        if (!_bdgpp.SearchProviderName(_nameIF.text))
        {
            rr_manager.instance.ShowPopup("Search", "No results found.");
            _nameIF.text = string.Empty;
        }
    }

    public void EndEditName()
    {
        // An emptied field calls _bdgpp.TurnOnCells; text left in place keeps the current search
        // results.
        if (string.IsNullOrEmpty(_nameIF.text))
        {
            _bdgpp.TurnOnCells();
        }
    }

    public void EndEditNearby()
    {
        if (string.IsNullOrEmpty(_nearbyIF.text))
        {
            _bdgpp.TurnOnCells();
        }
    }
}
