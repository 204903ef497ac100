/*
 * Runs the sign-in panel: Setup signs the user out and resets to sign-in mode, while SetSignUp
 * switches to registration by showing the postcode field. SignInUser checks the inputs and either
 * signs in at once or first confirms the member code with the server in CheckProviderCode. The
 * auth layer then calls FirebaseCallback, which clears saved preferences, sets the current user on
 * rr_manager and starts either GetData or register. The register and docallback fields carry state
 * between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class panelsignin : panel
{
	public InputField _emailIF;
	public InputField _memberIF;
	public InputField _postcodeIF;
	public InputField _passwordIF;
	public Button _signInBTN;

	/// <summary>
	/// Set to false by Setup and true by SetSignUp; FirebaseCallback uses it to choose between
	/// registering the account and loading its data.
	/// </summary>
	private bool register;
	/// <summary>
	/// Lets FirebaseCallback run once per Setup or SetSignUp; the callback clears it on entry, so
	/// repeated calls are ignored.
	/// </summary>
	public bool docallback = true;


	[System.Serializable]
    public struct memberRows
    {
        public string email;
        public string name;
    }


 

	public void Setup(bool m)
	{
        // Signs out first so a later FirebaseCallback comes from a fresh sign-in on this panel.
        rr_manager.instance._firebseAuth.SignOut();

        setPosition(true, true, false);

		docallback = true;
		register = false;



		_postcodeIF.gameObject.SetActive(false);     
	}

	public void SetSignUp()
	{
		rr_manager.instance.ShowPopup("Missing information", "Please enter a postcode");
		docallback = true;
		register = true;
		_postcodeIF.gameObject.SetActive(true);
	}
	

	public void SignInUser()
	{
       
        if (string.IsNullOrEmpty(_emailIF.text))
		{
			rr_manager.instance.ShowPopup("Email Error", "Please enter your email");			
			return;
		}

		if (string.IsNullOrEmpty(_emailIF.text))
		{
			rr_manager.instance.ShowPopup("Input Error", "Please enter an email or member number");
			return;
		}

		if (string.IsNullOrEmpty(_passwordIF.text))
		{
			rr_manager.instance.ShowPopup("Password Error", "Please enter a password");
			return;
		}

		// Length counts characters, so "abc12" (5) is refused and "abc123" (6) passes.
		if(_passwordIF.text.Length < 6)
		{
			rr_manager.instance.ShowPopup("Password Error", "Password needs to be at least 6 characters long");
			return;
		}



        // With no member code the sign-in starts at once with an empty code; otherwise the code is
        // checked on the server first.
        if (string.IsNullOrEmpty(_memberIF.text))
        {           
            rr_manager.instance._firebseAuth.SignIn(string.Empty);           
        }
        else
        {
           
            StartCoroutine(CheckProviderCode());
        }


	}

    /// <summary>
    /// The button stays disabled on success and reaches GetData or register through
    /// FirebaseCallback; here it is re-enabled only when the request fails or the code is rejected.
    /// </summary>
    IEnumerator CheckProviderCode()
    {
        // 1. SET THE UI //
        _signInBTN.interactable = false;

        WWWForm form = new WWWForm();

        // 3. SEND OUT FORM DATA //
        form.AddField("activationcode", _memberIF.text);
        form.AddField("pass", rr_manager.instance.GetKey());       

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "checkprovidercode.php", form);

        // Balanced by SyncSetup(-1) after the reply on every path.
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
            // 4.  WAS IT A VALID GOOD CODE //  
            if (!string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.DebugLog("OK TO GO CheckProviderCode:" + www.text.Trim());
                rr_manager.instance._firebseAuth.SignIn(_memberIF.text);
            }
            else
            {              
                rr_manager.instance.ShowPopup("Activation Code Error", "Oops!  It appears that our database is sleeping on the job, or you have entered a wrong code.  Please try again shortly.");
                _signInBTN.interactable = true;
            }
        }

        // 5. CLEAN UP //

        rrm_Database.instance.SyncSetup(-1);
        www.Dispose();
        www = null;    
    }


	public void SignUpUser()
	{

		if (string.IsNullOrEmpty(_postcodeIF.text))
		{
			rr_manager.instance.ShowPopup("Missing information", "Please enter a postcode.");
			return;
		}

	}

	// The sign-in takes the member number together with the email, so entering one keeps the other.
	public void EnteredEmail()
	{
	}

	public void EnteredMember()
	{
	}

	public void FirebaseCallback()
	{
		if (!docallback)
			return;

		docallback = false;

		// The region picked on the login panel just before is kept.
		int region = PlayerPrefs.GetInt("region");
		// Every saved preference except region is wiped, so nothing stored for a previous user
		// carries over.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("region", region);
		PlayerPrefs.Save();

		rr_manager.instance.DebugLog("FirebaseCallback " + rr_manager.instance._firebseAuth.displayName);
		rr_manager.instance.DebugLog("FirebaseCallback " + _emailIF.text);
		rr_manager.instance.DebugLog("FirebaseCallback " + rr_manager.instance._firebseAuth.userID);

		rr_manager.instance.DebugLog("FirebaseCallback CODE" + _memberIF.text);

        rr_manager.instance._currentUserName = rr_manager.instance._firebseAuth.displayName;

        // Falls back to a fixed name when the account has no display name.
        if (string.IsNullOrEmpty(rr_manager.instance._currentUserName))
        {
            rr_manager.instance._currentUserName = "Real Reno App";
        }

        // When the auth user ID equals the typed email, a fixed ID is used as the user ID instead
        // of the auth one.
        if (rr_manager.instance._firebseAuth.userID.Equals(_emailIF.text))
        {
            rr_manager.instance._currentUserID = "YOUR_FIREBASE_USER_ID";
        }
        else
        {
            rr_manager.instance._currentUserID = rr_manager.instance._firebseAuth.userID;
        }

		rr_manager.instance._currentUserEmail = _emailIF.text;


		// Sign-in loads the user's data with the member code, while registration also sends the
		// postcode; both receive the sign-in button.
		if (!register)
		{
            rr_manager.instance.DebugLog("GETTING DATA -----------------");
			StartCoroutine(rrm_Database.instance.GetData(rr_manager.instance._currentUserID, _memberIF.text, _signInBTN, true));                     
		}
		else
		{
			StartCoroutine(rrm_Database.instance.register(_emailIF.text, rr_manager.instance._currentUserName, _postcodeIF.text, rr_manager.instance._currentUserID, _signInBTN, _memberIF.text));                      
		}

    }

	public void DisableUI()
	{
		_signInBTN.interactable = false;
	}

	public void EnableUI()
	{
		_signInBTN.interactable = true;
	}
      

	public void ForgotPassword(Button btn)
	{
		if (string.IsNullOrEmpty(_emailIF.text))
		{
			rr_manager.instance.ShowPopup("Email Error", "Please enter an email address for the change password link to be sent to.");
			return;
		}

		// Disables the button component itself rather than its interactable state, and passes the
		// button on to FirebaseForgotPassword.
		btn.enabled = false;

		rr_manager.instance._firebseAuth.FirebaseForgotPassword(_emailIF.text, btn);
	}
}
