/*
 * Plays account journeys through a PlayerRun by feeding it text scripts of type, tap, pick, popup
 * and show steps, then checks the text it prints for popups, topic subscriptions, mail, analytics
 * and field values. Most scripts start from the shared PlayerRun.SignUp, SignIn and AddProject
 * scripts and use string.Replace to insert steps before an anchor step such as the SaveNewUser or
 * SignInUser tap. Many tests call Play several times on one run, so later assertions depend on
 * what earlier calls stored. FreshDataFolder, StopServer and StartServer run between calls to test
 * signing in with no local data and with the server down.
 */
using System.IO;
using Xunit;

// J4 sign up, J5 sign in, J6 forgot password, J7 welcome back, J8 settings, and their error popups, played through the player.
public class AccountTests
{
    /// <summary>
    /// Script lines that type an activation code into the sign-up form. They are inserted just
    /// before the SaveNewUser tap so the code is in the field when the user is saved.
    /// </summary>
    const string WithCode = "type panelwelcome._memberIF cornerbuild\n";

    [Fact]
    public void SignUpWithCodeReachesWelcomeBackAndSignsInOnRestart()
    {
        using (var run = new PlayerRun())
        {
            // WithCode goes in front of the save tap. Then the screen is printed and the welcome
            // popup is answered with Ok before AddProject runs.
            string o = run.Play(PlayerRun.SignUp.Replace("tap panelwelcome.SaveNewUser", WithCode + "tap panelwelcome.SaveNewUser") + "show\npopup Ok\n" + PlayerRun.AddProject);
            // The subscription is named after the code exactly as typed.
            Assert.Contains("[topic] subscribe cornerbuild", o);
            Assert.Matches(@"\[popup\] Welcome Ann Builder: Welcome to .*\. Please add details for your first project\.", o);
            Assert.Contains("== paneladdproject", o);
            Assert.DoesNotContain("Exception", o);
            // This is a second Play on the same run, and it must open on the welcome-back panel
            // with the signed-up name. That shows the new account was kept between calls.
            o = run.Play("show\n");
            Assert.Contains("[popup] New to the App?", o);
            Assert.Contains("== panelwelcomeback", o);
            Assert.Contains("_welcomeTXT: WELCOME Ann Builder", o);
        }
    }

    [Fact]
    public void SignUpCodeEnteredAfterTheEmailKeepsTheEmail()
    {
        using (var run = new PlayerRun())
        {
            // The email field's end-of-edit handler runs before the code is typed, and the member
            // handler runs after it. The subscription must still happen when the two are entered
            // in this order.
            string o = run.Play(PlayerRun.SignUp.Replace("tap panelwelcome.SaveNewUser", "tap panelwelcome.EnteredEmail\n" + WithCode + "tap panelwelcome.EnteredMember\ntap panelwelcome.SaveNewUser"));
            Assert.Contains("[topic] subscribe cornerbuild", o);
        }
    }

    [Fact]
    public void SignInOnFreshDataFolderDownloadsAccount()
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            // Local data is cleared and the server is stopped, so the sign-in has to reach the
            // server and fail.
            run.FreshDataFolder();
            run.StopServer();
            string o = run.Play(PlayerRun.SignIn);
            // Only output after the SignInUser tap is checked. If that text is missing, IndexOf
            // returns -1 and Substring throws, which fails the test.
            Assert.Contains("[popup] Database Error", o.Substring(o.IndexOf("SignInUser")));
            run.StartServer();
            // With the server back, the same sign-in on empty local data must rebuild the user and
            // the earlier project from the account. Later dismisses a popup first.
            o = run.Play(PlayerRun.SignIn + "popup Later\nshow\nshow rr_manager\n");
            Assert.Contains("_welcomeTXT: WELCOME Ann Builder", o);
            Assert.Contains("._currentProjectName=Cottage", o);
            Assert.Contains("_projectsDD [dropdown 0]: Cottage", o);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void EachRegionSignsUpWithItsDefaultProviderAndSwitchesToAnother()
    {
        using (var run = new PlayerRun())
        {
            // Region index 4 replaces 1 at sign-up. Nav button 13 opens the settings panel, whose
            // region is changed to index 2 and confirmed with Switch and Ok before partners is
            // shown again.
            string o = run.Play(PlayerRun.SignUp.Replace("_regionDD 1", "_regionDD 4") + PlayerRun.AddProject + "show partners\ntap navButtonManager.PressedBTN 13\npick panelsettings._regionDD 2\npopup Switch\npopup Ok\nshow partners\n");
            // Splitting on the panel marker gives shown[1] as the first partners dump and shown[2]
            // as the second. The Provider Changed popup falls between them, so it lands in
            // shown[1].
            string[] shown = o.Split("== partners");
            Assert.Contains("_providerTXT: RENOVATION ADVICE CENTRE UNITED STATES", shown[1]);
            Assert.Contains("[popup] Provider Changed", shown[1]);
            Assert.Contains("_providerTXT: RENOVATION ADVICE CENTRE NEW ZEALAND", shown[2]);
        }
    }

    [Fact]
    public void SignInKeepsTheRegionPickedBeforeIt()
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            run.FreshDataFolder();
            // The region is picked on the sign-in form of an empty data folder. The settings
            // derived from it must follow the signed-in user.
            run.Play(PlayerRun.SignIn.Replace("_regionDD 1", "_regionDD 4") + "popup Later\n");
            string o = run.Play("show panellogin\nshow rr_manager\n");
            Assert.Contains("_regionDD [dropdown 4]: United States", o);
            // Inches and a month-first date format come with the United States choice, index 4.
            Assert.Contains("._measurementstring=in", o);
            Assert.Contains("._dateformatstring=MM/dd/yyyy", o);
        }
    }

    [Fact]
    public void ProviderCodeGivenAtSignInBecomesTheUsersProvider()
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            run.FreshDataFolder();
            // The provider code is typed into the sign-in form just before SignInUser, so it is
            // read at sign-in rather than through its end-of-edit handler.
            string o = run.Play(PlayerRun.SignIn.Replace("tap panelsignin.SignInUser", "type panelsignin._memberIF valleytimber\ntap panelsignin.SignInUser") + "popup Later\nshow partners\n");
            Assert.Contains("_providerTXT: VALLEY TIMBER YARD", o);
        }
    }

    // Each field's end of edit runs its handler, in either order.
    [Theory]
    [InlineData("type panelsignin._emailIF ann@example.com\ntap panelsignin.EnteredEmail\ntype panelsignin._memberIF valleytimber\ntap panelsignin.EnteredMember\n")]
    [InlineData("type panelsignin._memberIF valleytimber\ntap panelsignin.EnteredMember\ntype panelsignin._emailIF ann@example.com\ntap panelsignin.EnteredEmail\n")]
    public void ProviderCodeEnteredWithTheEmailSignsInWithIt(string entered)
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            run.FreshDataFolder();
            // The plain email step is swapped for the theory's sequence, which also fires both
            // end-of-edit handlers.
            string o = run.Play(PlayerRun.SignIn.Replace("type panelsignin._emailIF ann@example.com\n", entered) + "popup Later\nshow partners\n");
            Assert.Contains("_providerTXT: VALLEY TIMBER YARD", o);
        }
    }

    [Fact]
    public void WelcomeBackFetchesThePartnerLogo()
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            // The logo is expected under the provider's folder inside the run's data folder.
            string logo = Path.Combine(run.Data, "realrenoau", "advice_logo.png");
            run.SignInFresh("popup Later\n");
            Assert.True(File.Exists(logo));
            // The whole folder is removed and another Play runs, so the logo must be fetched again
            // and not only on the first sign-in.
            Directory.Delete(Path.GetDirectoryName(logo), true);
            run.Play("popup Later\n");
            Assert.True(File.Exists(logo));
        }
    }

    [Fact]
    public void ForgotPasswordSendsLink()
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp);
            // ForgotPassword is tapped twice. The first tap, with the email empty, gives an error
            // that Ok dismisses. The second tap, after the email is typed, sends the link.
            string o = run.Play("tap panellogin.SignIn\ntap panelsignin.ForgotPassword panelsignin._signInBTN\npopup Ok\ntype panelsignin._emailIF ann@example.com\ntap panelsignin.ForgotPassword panelsignin._signInBTN\n");
            Assert.Contains("[popup] Email Error: Please enter an email address for the change password link to be sent to.", o);
            Assert.Contains("[mail] to ann@example.com: link to reset your password", o);
            Assert.Contains("[popup] Password Reset: A link to change your password has been sent to ann@example.com.", o);
        }
    }

    [Fact]
    public void SettingsAreKeptAfterRestart()
    {
        using (var run = new PlayerRun())
        {
            // In the verbatim string each line is one step. The closing quote on its own line
            // keeps the final newline.
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject + @"tap navButtonManager.PressedBTN 13
type panelsettings._contactemailIF ann.work@example.com
tap panelsettings.SetContactEmail
type panelsettings._contactphoneIF 0400 111 222
tap panelsettings.SetContactPhone
type panelsettings._postcodeIF 3121
tap panelsettings.SetPostcode
");
            // A new Play that answers Later and reopens settings. The three values must come back
            // from storage, not from the form still on screen.
            string o = run.Play("popup Later\ntap navButtonManager.PressedBTN 13\nshow\n");
            Assert.Contains("_contactemailIF [input]: ann.work@example.com", o);
            Assert.Contains("_contactphoneIF [input]: 0400 111 222", o);
            Assert.Contains("_postcodeIF [input]: 3121", o);
            // Setting the postcode also reports it as an analytics property.
            Assert.Contains("[analytics] property postcode=3121", o);
        }
    }

    [Fact]
    public void SettingsChangeProvider()
    {
        using (var run = new PlayerRun())
        {
            // The code is typed in mixed case. The form must show it lowercased afterwards.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + @"tap navButtonManager.PressedBTN 13
type panelsettings._postcodeIF 4352
tap panelsettings.SetPostcode
type panelsettings._activationCodeIF ValleyTimber
tap panelsettings.EndEditAC
tap panelsettings.ChangeProvider
popup Ok
show
show partners
");
            Assert.Contains("[popup] Provider Changed", o);
            Assert.Contains("_activationCodeIF [input]: valleytimber", o);
            Assert.Contains("_providerTXT: VALLEY TIMBER YARD", o);
            // The old provider's topic of the user's current postcode is dropped.
            Assert.Contains("[topic] unsubscribe realrenoau_4352\n", o.Replace("\r", ""));
            // After the switch, the old provider's db entry must be gone from the saved
            // preferences file.
            Assert.DoesNotContain("db_realrenoau", File.ReadAllText(Path.Combine(run.Data, "playerprefs.json")));
        }
    }

    [Theory]
    [InlineData("type panelwelcome._passwordIF abc\ntype panelwelcome._confirmpasswordIF abc\n", "Password Error: Password needs to be at least 6 characters long.")]
    [InlineData("type panelwelcome._confirmpasswordIF other123\n", "Password Error: Passwords do not match.")]
    [InlineData("type panelwelcome._memberIF nosuchcode\n", "Activation Code Error")]
    [InlineData("", "Sign Up Error: The email address is already in use by another account.")]
    public void SignUpErrorShowsPopup(string change, string popup)
    {
        using (var run = new PlayerRun())
        {
            // For the duplicate-email case the change is empty, so a first sign-up with the same
            // email is played beforehand to make the second one collide.
            if (change.Length == 0) run.Play(PlayerRun.SignUp);
            string o = run.Play(PlayerRun.SignUp.Replace("tap panelwelcome.SaveNewUser", change + "tap panelwelcome.SaveNewUser") + "show\n");
            Assert.Contains("[popup] " + popup, o);
            // After any of these errors the user must remain on the sign-up panel.
            Assert.Contains("== panelwelcome", o);
        }
    }

    /// <summary>
    /// The first case types nothing into the email field, which leaves it empty.
    /// </summary>
    [Theory]
    [InlineData("type panelsignin._emailIF\n", "Email Error: Please enter your email")]
    [InlineData("type panelsignin._passwordIF abc\n", "Password Error: Password needs to be at least 6 characters long")]
    [InlineData("type panelsignin._passwordIF wrongpass\n", "Sign In Error: The password is invalid")]
    public void SignInErrorShowsPopup(string change, string popup)
    {
        using (var run = new PlayerRun())
        {
            run.Play(PlayerRun.SignUp);
            run.FreshDataFolder();
            // Each change goes in just before SignInUser on an empty data folder. The user must
            // stay on the sign-in panel with the popup shown.
            string o = run.Play(PlayerRun.SignIn.Replace("tap panelsignin.SignInUser", change + "tap panelsignin.SignInUser") + "show\n");
            Assert.Contains("[popup] " + popup, o);
            Assert.Contains("== panelsignin", o);
        }
    }
}
