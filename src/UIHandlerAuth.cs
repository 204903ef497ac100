using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Auth;
using Firebase.Analytics;
using Firebase.Messaging;

/// <summary>
/// Firebase sign-in, analytics and topics. Sign-in and sign-up read the email and password from
/// the sign-in or sign-up panel and hand the result back to that panel: FirebaseCallback on
/// success, otherwise the error popup and EnableUI.
/// </summary>
public class UIHandlerAuth : MonoBehaviour
{
    public string displayName = string.Empty;
    public string userID = string.Empty;
    string email = string.Empty;

    FirebaseAuth auth
    {
        get { return FirebaseAuth.DefaultInstance; }
    }

    public void EnterEmail(InputField f)
    {
        email = f.text;
    }

    public void EnterName(InputField f)
    {
        displayName = f.text;
    }

    /// <summary>
    /// A code given with the sign-in is the provider the user signs in with, so it is set as the
    /// activation code property once signed in.
    /// </summary>
    public void SignIn(string code)
    {
        panelsignin p = rr_manager.instance._sign;
        p.DisableUI();
        EnterEmail(p._emailIF);
        Task<FirebaseUser> task = auth.SignInWithEmailAndPasswordAsync(email, p._passwordIF.text);
        StartCoroutine(WaitFor(task, "Sign In Error", () =>
        {
            SetUser(task.Result);
            if (!string.IsNullOrEmpty(code))
            {
                SetProperty("activationcode", code);
            }
            p.FirebaseCallback();
        }, p.EnableUI));
    }

    /// <summary>
    /// Creates the user, then stores the name typed on the sign-up panel as its display name.
    /// </summary>
    public void SignUp()
    {
        panelwelcome p = rr_manager.instance._snup;
        p.DisableUI();
        EnterEmail(p._emailIF);
        EnterName(p._nameIF);
        Task<FirebaseUser> task = auth.CreateUserWithEmailAndPasswordAsync(email, p._passwordIF.text);
        StartCoroutine(WaitFor(task, "Sign Up Error", () =>
        {
            Task update = task.Result.UpdateUserProfileAsync(new UserProfile { DisplayName = displayName });
            StartCoroutine(WaitFor(update, "Sign Up Error", () =>
            {
                SetUser(task.Result);
                p.FirebaseCallback();
            }, p.EnableUI));
        }, p.EnableUI));
    }

    public void SignOut()
    {
        auth.SignOut();
        SetUser(null);
    }

    /// <summary>
    /// Removes the signed-in user, so a sign-up the server refused can be made again with the
    /// same email.
    /// </summary>
    public void DeleteUserAsync()
    {
        FirebaseUser user = auth.CurrentUser;
        if (user == null)
            return;
        StartCoroutine(WaitFor(user.DeleteAsync(), "Sign Up Error", () => SetUser(null), null));
    }

    public void FirebaseForgotPassword(string e, Button btn)
    {
        StartCoroutine(WaitFor(auth.SendPasswordResetEmailAsync(e), "Email Error", () =>
        {
            btn.enabled = true;
            rr_manager.instance.ShowPopup("Password Reset", "A link to change your password has been sent to " + e + ".");
        }, () => btn.enabled = true));
    }

    void SetUser(FirebaseUser user)
    {
        if (user == null)
        {
            userID = string.Empty;
            displayName = string.Empty;
            return;
        }
        userID = user.UserId;
        displayName = user.DisplayName;
    }

    /// <summary>
    /// Waits for the task on the main thread, then runs done, or shows the task's error under
    /// title and runs failed.
    /// </summary>
    IEnumerator WaitFor(Task task, string title, Action done, Action failed)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsFaulted || task.IsCanceled)
        {
            string m = task.Exception != null ? task.Exception.GetBaseException().Message : "Please try again.";
            rr_manager.instance.ShowPopup(title, m);
            if (failed != null)
                failed();
        }
        else
        {
            done();
        }
    }

    public void SetPageView(string page)
    {
        FirebaseAnalytics.SetCurrentScreen(page, null);
    }

    public void SetEvent(string e, string item, string detail)
    {
        FirebaseAnalytics.LogEvent(e, new Parameter("item", item), new Parameter("detail", detail));
    }

    public void SetProperty(string n, string v)
    {
        FirebaseAnalytics.SetUserProperty(n, v);
    }

    public void SubscribeTopic(string topic)
    {
        FirebaseMessaging.SubscribeAsync(topic);
    }

    public void UnSubscribeTopic(string topic)
    {
        FirebaseMessaging.UnsubscribeAsync(topic);
    }

    /// <summary>
    /// Each space topic of the current provider keeps its subscribe time under its own name in
    /// PlayerPrefs. A topic subscribed more than a year ago is dropped, with its key.
    /// </summary>
    public void CheckProviderTopicsYear()
    {
        string ac = rr_manager.instance._currentActivationCode;
        if (string.IsNullOrEmpty(ac))
            return;
        string[] kinds = { "_addpace_", "_startplan_", "_addtrade_", "_completed_" };
        for (int i = 1; i < 10; i++)
        {
            string space = rrm_guestlocal.instance.GetSpace(i);
            for (int k = 0; k < kinds.Length; k++)
            {
                string topic = ac + kinds[k] + space;
                if (PlayerPrefs.HasKey(topic) && rr_manager.instance.getDatetimeFromString(PlayerPrefs.GetString(topic)).AddYears(1) < DateTime.Now)
                {
                    UnSubscribeTopic(topic);
                    PlayerPrefs.DeleteKey(topic);
                }
            }
        }
        PlayerPrefs.Save();
    }
}
