/*
 * Drives the settings panel: Setup fills the fields from PlayerPrefs, the manager and the local
 * user store, and the Set methods write edits back. A provider change runs in this order:
 * ChangeProvider, then CheckProviderCode asks the server whether the new activation code exists,
 * then UnsubscribeProviderTopics clears topics and keys built from the current code, and
 * UpdateUserCode saves the code for the user and swaps it in. The order matters because every
 * topic name, key and folder is built from rr_manager.instance._currentActivationCode, which
 * changes only at the end. The other methods open links, mail, rating and the about and disclaimer
 * panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;

public class panelsettings : panel
{
    public InputField _contactemailIF;
    public InputField _postcodeIF;
    public InputField _contactphoneIF;
    public InputField _activationCodeIF;

    public Dropdown _regionDD;

    public Text _versionTXT;
    public Text _memberTXT;

    public GameObject[] _memberGO;

    /// <summary>
    /// Disabled while CheckProviderCode waits for the server, so a second check cannot start;
    /// enabled again when that coroutine ends.
    /// </summary>
    public Button _changeProviderBTN;

    /// <summary>
    /// Runs when editing ends: an empty field is refilled with the current activation code so it
    /// never stays blank, and any other entry is lowercased, so "ABC" becomes "abc".
    /// </summary>
    public void EndEditAC()
    {
        if (string.IsNullOrEmpty(_activationCodeIF.text))
        {
            _activationCodeIF.text = rr_manager.instance._currentActivationCode;
        }
        else
        {
            rr_manager.instance.DebugLog("EndEditAC FORING LOWER");

            _activationCodeIF.text = _activationCodeIF.text.ToLower();
        }
    }
    public void Setup()
    {
        rr_manager.instance.DebugLog("Setup REGION" + PlayerPrefs.GetInt("region"));

        // PlayerPrefs.GetInt returns 0 when no region was saved, so the dropdown then falls back
        // to its first option.
        _regionDD.value = PlayerPrefs.GetInt("region");

        _activationCodeIF.text = rr_manager.instance._currentActivationCode;

        _versionTXT.text = "VERSION " + Application.version;

        string contactEmail = rrm_LocalDatabase.instance.GetLocalUserContactEmail();

        // Contact email is optional; when none is stored, the account email is shown instead but
        // is not stored until SetContactEmail runs.
        if (string.IsNullOrEmpty(contactEmail))
        {
            contactEmail = rrm_LocalDatabase.instance.GetLocalUserEmail();
        }

        _postcodeIF.text = rrm_LocalDatabase.instance.GetLocalUserPostcode();
        _contactemailIF.text = contactEmail;
        _contactphoneIF.text = rrm_LocalDatabase.instance.GetLocalUserContactPhone();

        // Shows the panel only after every field is filled; ShowAbout and ShowDiscalimer make the
        // same call on their panels.
        setPosition(true, true, false);
    }
    public void ChangeProvider()
    {
        // Entering the code already in use is refused with a popup and no request is sent; the
        // comparison uses the raw text, while the code sent below is lowercased.
        if (_activationCodeIF.text.Equals(rr_manager.instance._currentActivationCode))
        {
            MNPopup popup = new MNPopup("Change Provider", "Please enter a different activation code.");

            popup.AddAction("Ok", delegate { });

            popup.AddDismissListener(delegate { });

            popup.Show();
            return;
        }   

        StartCoroutine(CheckProviderCode(_activationCodeIF.text.ToLower()));
    }
    /// <summary>
    /// Must run while _currentActivationCode still holds the old code, since every topic and key
    /// name is built from it; CheckProviderCode calls it before starting UpdateUserCode, which
    /// replaces the code.
    /// </summary>
    public void UnsubscribeProviderTopics()
    {
        rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode);
        // Besides the plain code topic, a postcode topic is left, read from the stored postcode,
        // so it depends on what SetPostcode last saved.
        rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode + "_" + rrm_LocalDatabase.instance.GetLocalUserPostcode());

        // Indexes 1 to 9 give nine spaces; for each one, four event topics are left and the
        // PlayerPrefs keys with the same names removed, e.g. code "abc" and a space value "x" give
        // "abc_addpace_x".
        for(int i = 1; i< 10; i++)
        {
            rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode + "_addpace_" + rrm_guestlocal.instance.GetSpace(i));
            rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode + "_startplan_" + rrm_guestlocal.instance.GetSpace(i));
            rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode + "_addtrade_" + rrm_guestlocal.instance.GetSpace(i));
            rr_manager.instance._firebseAuth.UnSubscribeTopic(rr_manager.instance._currentActivationCode + "_completed_" + rrm_guestlocal.instance.GetSpace(i));

            PlayerPrefs.DeleteKey(rr_manager.instance._currentActivationCode + "_addpace_" + rrm_guestlocal.instance.GetSpace(i));
            PlayerPrefs.DeleteKey(rr_manager.instance._currentActivationCode + "_startplan_" + rrm_guestlocal.instance.GetSpace(i));
            PlayerPrefs.DeleteKey(rr_manager.instance._currentActivationCode + "_addtrade_" + rrm_guestlocal.instance.GetSpace(i));
            PlayerPrefs.DeleteKey(rr_manager.instance._currentActivationCode + "_completed_" + rrm_guestlocal.instance.GetSpace(i));

            // Saves once per index, so keys removed for earlier spaces are already written if a
            // later iteration throws.
            PlayerPrefs.Save();
        }

    }
    /// <summary>
    /// Posts the code and the GetKey value to checkprovidercode.php; any non-empty trimmed reply
    /// counts as a valid code, an empty reply as invalid, and a transport error goes to
    /// DatabaseError.
    /// </summary>
    public IEnumerator CheckProviderCode(string activationCode)
    {
        _changeProviderBTN.interactable = false;

        WWWForm form = new WWWForm();
        form.AddField("activationcode", activationCode);
        form.AddField("pass", rr_manager.instance.GetKey());

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "checkprovidercode.php", form);

        // Paired with SyncSetup(-1) after the reply on every path, so the two calls must stay
        // balanced.
        rrm_Database.instance.SyncSetup(1);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);

            rr_manager.instance.DatabaseError();
        }
        else
        {
            if (!string.IsNullOrEmpty(www.text.Trim()))
            {
                // 3. IF IT IS A VALID COOOD - PROCEED AHEAD  //
                rr_manager.instance.DebugLog("OK TO GO CheckProviderCode:" + www.text.Trim());

                // UpdateUserCode is started, not awaited, so the button below is re-enabled while
                // the update request may still be running.
                UnsubscribeProviderTopics();
                StartCoroutine(UpdateUserCode(activationCode));
            }
            else
            {
                rr_manager.instance.ShowPopup("Activation Code Error", "Oops!  It appears that activation code is invalid.\nPlease check the code and try again.");
            }
        }

        rrm_Database.instance.SyncSetup(-1);

        www.Dispose();
        www = null;


        _changeProviderBTN.interactable = true;
    }

    /// <summary>
    /// Stores the new code against _currentUserID through update_user_code.php; an error or an
    /// empty reply leaves the current code unchanged.
    /// </summary>
    IEnumerator UpdateUserCode(string activationCode)
    {
        WWWForm form = new WWWForm();

        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("code", activationCode);
        form.AddField("userid", rr_manager.instance._currentUserID);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_user_code.php", form);

        rrm_Database.instance.SyncSetup(1);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);

            rr_manager.instance.DatabaseError();
        }
        else
        {
            rr_manager.instance.DebugLog("UpdateUserCode" + www.text.Trim() + ":");

            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.ConnectionError();
            }
            else
            {
                // The folder named after the old code is deleted before the code is swapped, since
                // afterwards the same path would name the new code's folder.
                string providerFolder = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentActivationCode);
                rr_manager.instance.DeleteDirectory(providerFolder);

                // The old code is kept so its db_ key can still be removed below.
                rr_manager.instance._oldActivationCode = rr_manager.instance._currentActivationCode;
                rr_manager.instance._currentActivationCode = activationCode;
                rr_manager.instance._firebseAuth.SetProperty("activationcode", rr_manager.instance._currentActivationCode);

                _activationCodeIF.text = activationCode;

                rrm_LocalDatabase.instance.UpdateLocalUserCode();

                // Cached keys for both the old and the new code are dropped, so nothing saved
                // under either code is reused.
                PlayerPrefs.DeleteKey("code");
                PlayerPrefs.DeleteKey("logo");
                PlayerPrefs.DeleteKey("db_" + rr_manager.instance._oldActivationCode);
                PlayerPrefs.DeleteKey("db_" + activationCode);

                PlayerPrefs.Save();

                StartCoroutine(partners.instance.GetPartners(false, true, false));
            }
        }

        www.Dispose();
        www = null;


        // Here SyncSetup(-1) comes after Dispose; it still balances the SyncSetup(1) made before
        // the request.
        rrm_Database.instance.SyncSetup(-1);
    }
    public void SetContactEmail()
    {
        // Empty fields are ignored, so clearing a field never erases the stored value; SetPostcode
        // and SetContactPhone follow the same rule.
        if (!string.IsNullOrEmpty(_contactemailIF.text))
        {
            rrm_LocalDatabase.instance.SetLocalUserContactEmail(_contactemailIF.text);
        }
    }
    public void SetPostcode()
    {
        if (!string.IsNullOrEmpty(_postcodeIF.text))
        {
            rrm_LocalDatabase.instance.SetLocalUserPostcode(_postcodeIF.text);
            // The postcode is saved locally and also sent to the server, while the contact email
            // and phone stay local.
            StartCoroutine(rrm_Database.instance.UpdatePostcode(_postcodeIF.text));
        }
    }
    public void SetContactPhone()
    {
        if (!string.IsNullOrEmpty(_contactphoneIF.text))
        {
            rrm_LocalDatabase.instance.SetLocalUserContactPhone(_contactphoneIF.text);
        }
    }
    public void BecomeMember()
    {

    }
    public void PrivacyPolicy()
    {
        Application.OpenURL("https://hub.renocoach.example/uploads/privacy-policy.pdf");
    }
    public void TermsConditions()
    {
        Application.OpenURL("https://hub.renocoach.example/uploads/terms-and-conditions.pdf");
    }
    public void FacebookLink()
    {
        Application.OpenURL("https://www.facebook.com/renocoachofficial/");
    }
    public void InstagramLink()
    {
        Application.OpenURL("https://www.instagram.com/renocoachofficial/");
    }
    public void EmailLink()
    {       
        NativeToolkit.SendEmail("Real Renovation App", "I would like to contact someone about this app?", string.Empty, "hello@renocoach.example", string.Empty, string.Empty, string.Empty);
    }
    public void RateApp()
    {
        string appid = "YOUR_APP_STORE_ID";
        NativeToolkit.RateApp("Rate This App", "Please take a moment to rate Real Renovation", "Rate Now", "Later", "No, Thanks", appid, null);
    }
    public void TellAFriend()
    {
        // The body is HTML, with line breaks written as br tags, passed to
        // UM_ShareUtility.SendMail below.
        const string mailto = 
            "<html><body>Hi there!<br/><br/>" + 
            "I think you’d love the Real Renovation App! <br/><br/>" + 
            "It’s the only app you’ll need renovating and it’s FREE.<br/><br/>" + 
            "The app tracks things like appointments, renovation schedule, the budget, supplies you need, " + 
            "how your budget and timeline are progressing and much more.<br/><br/>Check it out here:<br/>" + 
            "<a>https://itunes.apple.com/app/idYOUR_APP_STORE_ID</a><br/><a>https://play.google.com/store/apps/details?id=com.renocoach.realrenovation</a></body></html>";


        UM_ShareUtility.SendMail("Real Renovation App", mailto, string.Empty);
    }
    public void Support()
    {
        Application.OpenURL("https://www.renoappmaker.example/help-desk/");
    }
    public void ShowAbout()
    {
        rr_manager.instance._abut.setPosition(true, true, false);
    }
    public void ShowDiscalimer()
    {
        rr_manager.instance._disc.setPosition(true, true, false);
    }
}
