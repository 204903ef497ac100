/*
 * Shows the welcome-back screen: it greets the current user, shows the partner logo or fetches
 * partners when none are loaded, and then either restores the last project and offers help or,
 * when there is no project, asks for a first one. The help prompt in ShowHelp keeps coming back
 * until the user opts out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class panelwelcomeback : panel
{
    public Text _welcomeTXT;
    public contentCell _providerLogo;

    /// <summary>
    /// Needs at least one partner row, since it always uses the first row's code and logo.
    /// </summary>
    public void LoadImage()
    {
        partners.instance.LoadImage(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].logo, _providerLogo, string.Empty,true);
    }
    public void Setup ()
    {
        _welcomeTXT.text = "WELCOME " + rr_manager.instance._currentUserName;
        rr_manager.instance.DebugLog("WELCOME BACK Setup "+rr_manager.instance._currentProjectID);
        // When partners are not loaded yet (none, or the scene's blank row), the logo is hidden and
        // the partners are fetched.
        if (partners.instance._partners.partnerrow.Length > 0 && !string.IsNullOrEmpty(partners.instance._partners.partnerrow[0].code))
        {
            partners.instance.LoadImage(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].logo, _providerLogo, string.Empty, true);
        }
        else
        {
            _providerLogo.gameObject.SetActive(false);
            StartCoroutine(partners.instance.GetPartners(false, false, true));
        }
        
		// A project id of 0 means there is no project yet.
		if (rr_manager.instance._currentProjectID != 0)
        {
            setPosition(true, true, false);

            if (PlayerPrefs.HasKey("currentproject"))
            {
				// The stored number both picks the local project and becomes the project
				// dropdown's index.
				int currentProject = PlayerPrefs.GetInt ("currentproject");
                rrm_LocalDatabase.instance.GetLocalProject(currentProject);
				rr_manager.instance._projectsDD.value = currentProject;
            }

            // Help is offered only when no loading object exists.
            if (!loading.instance)
            {
                rr_manager.instance.DebugLog("NOT LODING FROM KADING PAGE SetupSetupSetupSetupSetupSetup");
                ShowHelp();
            }
        }
        else
        {
            rr_manager.instance.ShowPopup("Welcome " + rr_manager.instance._currentUserName, "Welcome to Real Renovation. Please add details for your first project.");
            rr_manager.instance.LoadProject(34);
        }
    }

    public void ShowHelp()
    {
        rr_manager.instance._showHelp = false;

        // Only "Don't show me again" stores the key; Yes and Later leave it unset, so the prompt
        // returns on a later call.
        if (!PlayerPrefs.HasKey("new_to_the_app"))
        {
            MNPopup popup = new MNPopup("New to the App?", "Would you like to check out our Rapid Start Guide to help get you going?");
            popup.AddAction("Yes", () =>
            {
                rr_manager.instance._navButtonManager.PressedBTN(15);
            });
            popup.AddAction("Later", () =>
            {
            });
            popup.AddAction("Don't show me again", () =>
            {
                PlayerPrefs.SetString("new_to_the_app", "no");
                PlayerPrefs.Save();
            });
            popup.AddDismissListener(() =>
            {
            });
            popup.Show();
        }
    }
}
