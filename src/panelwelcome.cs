/*
 * Runs account sign-up: SaveNewUser checks the form, picks an activation code and starts
 * CheckProviderCode, which posts the code and, on a non-empty reply, starts sign-up through
 * _firebseAuth. When FirebaseCallback runs, it records the user on rr_manager and starts
 * registration with the same activation code; docallback lets it run once until Setup or
 * ErrorWithSignUp arms it again. CheckProvider posts the code with the email instead and fills
 * name and email from the JSON reply before sign-up. Each request is bracketed by SyncSetup(1) and
 * SyncSetup(-1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;

public class panelwelcome : panel
{
    public InputField _nameIF;
    public InputField _memberIF;
    public InputField _emailIF;
    public InputField _postcodeIF;
    public InputField _passwordIF;
    public InputField _confirmpasswordIF;
    public Button _signInBTN;
    public bool docallback = true;
    /// <summary>
    /// Set by SaveNewUser before the code check and reused by FirebaseCallback when it registers.
    /// </summary>
    string activationCode=string.Empty;

    public void Setup (bool m)
    {
        // Any signed-in session is ended before the form is shown; this is skipped when the auth
        // object is missing.
        if (rr_manager.instance._firebseAuth)
        {
            rr_manager.instance._firebseAuth.SignOut();
        }

        setPosition(true, true, false);
        docallback = true;
    }
    IEnumerator CheckProviderCode()
    {
        // On success the button stays disabled while sign-up continues; only the error and
        // empty-reply paths turn it back on.
        _signInBTN.interactable = false;
        WWWForm form = new WWWForm();
        form.AddField("activationcode", activationCode);
        form.AddField("pass", rr_manager.instance.GetKey());
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "checkprovidercode.php", form);

        // SyncSetup(1) before the wait is matched by SyncSetup(-1) after it on each path.
        rrm_Database.instance.SyncSetup(1);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);

            rr_manager.instance.DatabaseError();
            _signInBTN.interactable = true;
        }
        else
        {
            // A blank reply means the code was not accepted.
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.ShowPopup("Activation Code Error", "Oops!  It appears that our database is sleeping on the job, or you have entered a wrong code.  Please try again shortly.");
                _signInBTN.interactable = true;


            }
            else
            {

                rr_manager.instance.DebugLog("OK TO GO CheckProviderCode:"+www.text.Trim());
                rr_manager.instance._firebseAuth.SignUp();
            }
        }
        rrm_Database.instance.SyncSetup(-1);
        www.Dispose();
        www = null;
    }

	private IEnumerator CheckProvider() {

        _signInBTN.interactable = false;


		WWWForm form = new WWWForm();
        form.AddField("activationcode", activationCode);
        form.AddField("email", _emailIF.text);
        form.AddField("pass", rr_manager.instance.GetKey());
		WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "checkmember.php", form);
        rrm_Database.instance.SyncSetup(1);
        yield return www;
		if(!string.IsNullOrEmpty(www.error)){
			rr_manager.instance.DatabaseError ();

		} else {

			rr_manager.instance.DebugLog ("CheckProvider:" + www.text);

			// A blank reply means no member matched the code and email.
			if (string.IsNullOrEmpty(www.text.Trim())) {
				rr_manager.instance.ShowPopup ("Member Error", "Invalid member number or email.\nPlease contact us if you think this is an error.");
			} else {

                try
                {
                    // The reply must be JSON with email and name keys; a reply that fails to
                    // parse, or a sign-up step that throws, ends in DatabaseError.
                    memberRows rows = JsonUtility.FromJson<memberRows>(www.text);
                    _emailIF.text = rows.email;
                    rr_manager.instance._firebseAuth.EnterEmail(_emailIF);
                    _nameIF.text = rows.name;
                    rr_manager.instance._firebseAuth.EnterName(_nameIF);
                    rr_manager.instance._firebseAuth.SignUp();

                }
                catch (Exception)
                {
                    rr_manager.instance.DatabaseError();
                }
            }
        }
        // Unlike in CheckProviderCode, the button is turned back on whatever the outcome.
        _signInBTN.interactable = true;
        rrm_Database.instance.SyncSetup(-1);
        www.Dispose ();
		www = null;
	}

    public void SetCode(providerCell pc)
    {
        // Copies the picked cell's code into the member field and returns to the previous page.
        _memberIF.text = pc.code;
        rr_manager.instance.Back();
    }



    public void ErrorWithSignUp()
    {
        // Clears the member code, re-arms FirebaseCallback and deletes the auth user so sign-up
        // can be tried again.
        _memberIF.text = string.Empty;
        docallback = true;
        rr_manager.instance._firebseAuth.DeleteUserAsync();
    }
    /// <summary>
    /// The sign-up takes the member number together with the email, so entering one keeps the other.
    /// </summary>
    public void EnteredEmail()
    {
    }

    public void EnteredMember()
    {
    }

    public void FirebaseCallback()
    {
        // Runs once per arming; a repeat call returns here.
        if (!docallback) return;
        docallback = false;
        
        rr_manager.instance.DebugLog("FirebaseCallback "+_nameIF.text);
        rr_manager.instance.DebugLog("FirebaseCallback "+_emailIF.text);
        rr_manager.instance.DebugLog("FirebaseCallback "+_postcodeIF.text);
        rr_manager.instance.DebugLog("FirebaseCallback "+rr_manager.instance._firebseAuth.userID);
        rr_manager.instance._currentUserName = _nameIF.text;
        if (string.IsNullOrEmpty(rr_manager.instance._currentUserName))
        {
            // An empty name is stored as "Editor".
            rr_manager.instance._currentUserName = "Editor";
        }
        rr_manager.instance._currentUserID = rr_manager.instance._firebseAuth.userID;
        rr_manager.instance._currentUserEmail = _emailIF.text;
        StartCoroutine(rrm_Database.instance.register(_emailIF.text, rr_manager.instance._currentUserName, _postcodeIF.text, rr_manager.instance._currentUserID,_signInBTN,activationCode));
    }


    public void DisableUI()
    {
        _signInBTN.interactable = false;
    }

    public void EnableUI()
    {
        _signInBTN.interactable = true;
    }

    public void SaveNewUser()
    {
        // Checks run in this order, and the first failure shows its popup and stops: a password of
        // 6 or more characters, a matching confirmation, the email's shape, then a name.
        if (_passwordIF.text.Length < 6)
        {
            rr_manager.instance.ShowPopup("Password Error", "Password needs to be at least 6 characters long.");
            return;
        }

        if (!_passwordIF.text.Equals(_confirmpasswordIF.text))
        {
            rr_manager.instance.ShowPopup("Password Error", "Passwords do not match.");
            return;
        }
        if (!VerifyEmailAddress(_emailIF.text))
        {
            rr_manager.instance.ShowPopup("Email Error", "Email appears to be invalid.");
            return;
        }
        if (string.IsNullOrEmpty(_nameIF.text))
        {
            rr_manager.instance.ShowPopup("Name Error", "Please enter a name.");
            return;
        }
        // An empty member number falls back to rr_manager's default code.
        if (string.IsNullOrEmpty(_memberIF.text))
        {
            activationCode = rr_manager.instance._defaultCode;
        }
        else
        {
            activationCode = _memberIF.text;
        }
        StartCoroutine(CheckProviderCode());
    }
    bool VerifyEmailAddress(string address)
    {
        string[] parts = address.Split(@"@"[0]);
        if (parts.Length == 2)
        {
            string[] domainParts = parts[1].Split(@"."[0]);
            if (domainParts.Length >= 2)
            {
                if (domainParts[domainParts.Length - 1].Length == 0) return false;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Shape of the checkmember reply for JsonUtility, which needs the Serializable attribute and
    /// public fields named like the JSON keys.
    /// </summary>
    [Serializable]
    public struct memberRows
    {
        public string email;
        public string name;
    }
}
