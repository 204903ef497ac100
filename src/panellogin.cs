using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Net.Mail;
#if UNITY_ANDROID
#endif
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class panellogin : panel
{
    public Dropdown _regionDD;

    public void Setup()
    {
        _regionDD.value = PlayerPrefs.GetInt("region");
        rr_manager.instance._currentUserID = rrm_LocalDatabase.instance.GetLocalUser();
        rr_manager.instance.DebugLog("panellogin  Setup =================================================== "+ rr_manager.instance._currentUserID);
        if (rr_manager.instance._currentUserID.Equals("0") || rr_manager.instance._currentUserID.Equals("-1"))
        {
        }
        else
        {
            StartCoroutine(rrm_Database.instance.GetData(rr_manager.instance._currentUserID, string.Empty, null, true));
        }
    }

    public void SetupProject()
    {
        rr_manager.instance._userPath = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID.ToString());
        rrm_LocalDatabase.instance.GetLocalProjects(false);
        rr_manager.instance.DebugLog("Lets load the welcome back page " + rrm_LocalDatabase.instance.rrm_projects.Count);
        if (rrm_LocalDatabase.instance.rrm_projects.Count > 0)
        {
            int projectIndex = 0;
            if (PlayerPrefs.HasKey("currentproject"))
            {
                projectIndex = PlayerPrefs.GetInt("currentproject");
            }
            if (projectIndex >= rrm_LocalDatabase.instance.rrm_projects.Count)
            {
                projectIndex = 0;
            }
            rr_manager.instance.switchproject = false;
            rr_manager.instance.SetCurrentStartDate(rrm_LocalDatabase.instance.rrm_projects[projectIndex].startdate);
            rr_manager.instance.SetCurrentEndDate(rrm_LocalDatabase.instance.rrm_projects[projectIndex].enddate);
            rr_manager.instance._currentProjectID = rrm_LocalDatabase.instance.rrm_projects[projectIndex].projectid;
            rr_manager.instance._currentProjectStyle = rrm_LocalDatabase.instance.rrm_projects[projectIndex].style;
            rr_manager.instance._currentProjectName = rrm_LocalDatabase.instance.rrm_projects[projectIndex].name;
            rr_manager.instance._currentProjectImage = rrm_LocalDatabase.instance.rrm_projects[projectIndex].image;
            rr_manager.instance.DebugLog("CURRENT PROJECT IMAGE IS " + rr_manager.instance._currentProjectImage);
            rr_manager.instance.DebugLog(rrm_LocalDatabase.instance.rrm_projects[projectIndex].name + ":" + rrm_LocalDatabase.instance.rrm_projects[projectIndex].colour + ":" + rrm_LocalDatabase.instance.rrm_projects[projectIndex].finish);
            rr_manager.instance.UpdateColourFinish(rrm_LocalDatabase.instance.rrm_projects[projectIndex].colour, rrm_LocalDatabase.instance.rrm_projects[projectIndex].finish);
            rr_manager.instance.AddProjectOptions(false);
            rr_manager.instance.CheckProjectImage();
        }
        rr_manager.instance.LoadWelcomeBack();
        // The saved project is shown; a later pick in the dropdown switches project again.
        rr_manager.instance.switchproject = true;
    }

    public void SignIn()
    {
        rr_manager.instance._sign.Setup(false);
    }

    public void SignUp()
    {
        if (_regionDD.value == 0)
        {
            MNPopup popup = new MNPopup("Select Region", "Please select a region from the drop down list below.");
            popup.AddAction("Ok", () => { });
            popup.AddDismissListener(() => { });
            popup.Show();
            return;
        }
        rr_manager.instance._snup.Setup(false);
    }

}
