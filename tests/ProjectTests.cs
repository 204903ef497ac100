/*
 * Drives the app through a scripted player to check projects, navigation, the home screen and
 * offline sync. Each test opens a PlayerRun, builds a text script of tap, type, pick, date, popup
 * and show commands from the shared constants, plays it and asserts on the printed transcript.
 * Value reads one field from a `show rr_manager` dump, and ServerRows reads what the server stores
 * for a user. The sync tests keep a fixed order: play online, StopServer, play the offline
 * changes, StartServer, play a sign-in, then read the server rows. The fresh-install tests call
 * FreshDataFolder before signing in again, so only data held by the server can come back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// Projects, home, navigation and sync with offline changes (J2, J12-J16), played as a user does.
public class ProjectTests
{
    /// <summary>
    /// Appended after PlayerRun.AddProject so the user has two projects. The tests expect Cottage
    /// to stay at dropdown index 0 and this Flat project to sit at index 1.
    /// </summary>
    const string SecondProject = @"tap rr_manager.AddProject
type paneladdproject._nameIF Flat
tap paneladdproject.OnStartDate paneladdproject._startdateTXT
date 2027-05-01
tap paneladdproject.OnEndDate paneladdproject._enddateTXT
date 2027-06-30
tap paneladdproject.Add
";
    /// <summary>
    /// Opens the room list through navigation entry 5, which is panelcollectdata in the screens
    /// table below. It then adds a 4 x 3 room with a 2.4 ceiling on space index 1, which the home
    /// assertions show as Bathroom.
    /// </summary>
    const string Room = @"tap navButtonManager.PressedBTN 5
tap panelcollectdata.NewData
pick panelnewcollectdata._spacesDD 1
type panelnewcollectdata._floorLIF 4
type panelnewcollectdata._floorWIF 3
type panelnewcollectdata._ceilingHIF 2.4
tap panelnewcollectdata.AddData
";
    /// <summary>
    /// Adds an event to whichever project is current, so its place in a script decides which
    /// project gets it.
    /// </summary>
    const string Event = @"tap rr_manager.LoadNewEvent
type panelnewevent._nameIF Demolition done
tap panelnewevent.Add
";
    /// <summary>
    /// Builds a script that opens appointments through navigation entry 10 and adds one appointment
    /// lasting half an hour, with one alert of duration 1. The day and hour must be two digits:
    /// "01" and "09" give 2027-02-01 from 09:00 to 09:30.
    /// </summary>
    static string Appointment(string what, string day, string hour)
    {
        return @"tap navButtonManager.PressedBTN 10
tap panelappointments.NewAppointment
type paneladdappointment._typeIF " + what + @"
tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2027-02-" + day + @"
tap paneladdappointment.OnTime paneladdappointment._startTXT
time " + hour + @":00
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time " + hour + @":30
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 1
pick paneladdappointment._alertunitDD 2
tap paneladdappointment.AddAlert
tap paneladdappointment.Add
";
    }

    // The printed value of one field of `show rr_manager`.
    static string Value(string o, string field)
    {
        // The field name goes into the pattern without escaping, so it must hold no regex
        // metacharacters. `.*` stops at the line end, so the capture is the rest of that line.
        MatchCollection m = Regex.Matches(o, @"\." + field + "=(.*)");
        Assert.True(m.Count > 0, field + " not shown:\n" + o);
        // The last match is used because a transcript can hold several dumps, and the latest one
        // reflects the state after the last step. Trim drops a trailing \r.
        return m.Last().Groups[1].Value.Trim();
    }

    /// <summary>
    /// Signs in and answers the popup that follows with Later. It is used where a run starts again
    /// on a fresh data folder.
    /// </summary>
    const string SignIn = PlayerRun.SignIn + "popup Later\n";

    [Fact]
    public void EveryNavigationEntryOpensItsScreenAndBackReturns()
    {
        using (var run = new PlayerRun())
        {
            // The index in this table is the navigation button number. The null entries at 2 and 4
            // are buttons the loop skips, and panelsupplies is expected for both 1 and 9.
            string[] screens = { "panel_ataglance", "panelsupplies", null, "paneloffers", null, "panelcollectdata", "panelnewplanning", "panelbudget", "panelprogress", "panelsupplies", "panelappointments", "panelreference", "panelabout", "panelsettings", "panelprofit", "panelreferenceblogs" };
            string script = PlayerRun.SignUp + PlayerRun.AddProject;
            for (int b = 0; b < screens.Length; b++) if (screens[b] != null) script += "tap navButtonManager.PressedBTN " + b + "\nshow\n";
            // After the last screen, Edit Project is opened and Back is pressed, so Back is
            // expected to return to panelreferenceblogs, the screen opened last.
            string o = run.Play(script + "tap rr_manager.EditProject\nshow\ntap rr_manager.Back\nshow\n");
            int at = 0;
            foreach (string s in screens.Where(s => s != null).Concat(new[] { "paneladdproject: EDIT PROJECT DETAILS", "panelreferenceblogs" }))
            {
                // Each search starts from the previous hit, so the screens must appear in this
                // order. A screen that shows up only earlier in the transcript fails the assert.
                at = o.IndexOf("== " + s, at);
                Assert.True(at >= 0, s + " not shown:\n" + o);
            }
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void ScreensOpenedFromAnotherGoBackToIt()
    {
        using (var run = new PlayerRun())
        {
            string back = "tap rr_manager.Back\nshow\n";
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap navButtonManager.PressedBTN 5\ntap panelcollectdata.NewData\n" + back
                + "tap navButtonManager.PressedBTN 11\ntap categoryCell[1].LoadCategory\n" + back + "tap navButtonManager.PressedBTN 8\ntap panelprogressgrapgh.Setup\n" + back
                + "tap navButtonManager.PressedBTN 13\ntap panelsettings.ShowAbout\n" + back + "tap panelsettings.ShowDiscalimer\n" + back + "tap panelbackuprestore.Setup\n" + back
                + "tap navButtonManager.PressedBTN 14\ntap panelsweetspot.Setup\n" + back);
            // Splits on the echo of Back plus show, drops the text before the first Back and keeps
            // each heading's name up to the first newline or colon. For example "== panelsettings:
            // SETTINGS" gives "panelsettings".
            string[] shown = o.Split("> tap rr_manager.Back\n> show\n== ").Skip(1).Select(s => s.Split('\n', ':')[0]).ToArray();
            // One name for each of the seven Backs. Each one is the screen that opened the
            // sub-screen, and the About, disclaimer and backup screens all return to
            // panelsettings.
            Assert.Equal(new[] { "panelcollectdata", "panelreference", "panelprogress", "panelsettings", "panelsettings", "panelsettings", "panelprofit" }, shown);
        }
    }

    [Fact]
    public void AppointmentsButtonOpensFromWelcomeBackEveryTime()
    {
        using (var run = new PlayerRun())
        {
            // This first Play signs up and adds a project. The second Play starts by answering the
            // welcome-back popup with Later.
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject);
            string o = run.Play("popup Later\ntap navButtonManager.LoadAppointments\nshow\ntap navButtonManager.LoadAppointments\nshow\n");
            // Both taps must open the screen, counted as two panelappointments headings.
            Assert.Equal(2, Regex.Matches(o, "== panelappointments").Count);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void AddProjectWithPhotoComesBackOnAFreshInstall()
    {
        using (var run = new PlayerRun())
        {
            // The source JPG sits beside the data folder, not in it, so any image found in
            // run.Data later is the app's own copy.
            string jpg = Path.Combine(run.Data, "..", Path.GetFileName(run.Data) + ".jpg");
            // A blank 4 x 3 texture is enough to give the photo picker a valid JPG.
            File.WriteAllBytes(jpg, new UnityEngine.Texture2D(4, 3, UnityEngine.TextureFormat.RGBA32, false).EncodeToJPG());
            string o = run.Play(PlayerRun.SignUp + @"type paneladdproject._nameIF Cottage
pick paneladdproject._typeDD 1
pick paneladdproject._guestcolourDD 1
tap paneladdproject.GuestColourChange
pick paneladdproject._finishDD 2
pick paneladdproject._styleDD 1
tap paneladdproject.OnStartDate paneladdproject._startdateTXT
date 2027-01-10
tap paneladdproject.OnEndDate paneladdproject._enddateTXT
date 2027-03-20
tap paneladdproject._photoManager.PressedPhoto
popup Library
photo " + jpg + @"
tap paneladdproject.Add
popup Later
show rr_manager
");
            // Deleting the source means only the uploaded and refetched copy can satisfy the final
            // File.Exists.
            File.Delete(jpg);
            string image = Value(o, "_currentProjectImage");
            Assert.StartsWith("image_", image);
            // After FreshDataFolder the local state is empty, so every value checked below must
            // come back from the server.
            run.FreshDataFolder();
            o = run.Play(SignIn + "tap rr_manager.EditProject\nshow\nshow rr_manager\n");
            Assert.Contains("_nameIF [input]: Cottage", o);
            Assert.Contains("_typeDD [dropdown 1]: Extension", o);
            Assert.Contains("_colourDD [dropdown 1]: TAUPE", o);
            Assert.Contains("_finishDD [dropdown 2]: BEST", o);
            Assert.Contains("_styleDD [dropdown 1]: Classic", o);
            // Dates are printed day/month/year: the picked 2027-01-10 shows as 10/01/2027.
            Assert.Contains("_startdateTXT: 10/01/2027", o);
            // The image is expected back under the data folder in a subfolder named by the user
            // id.
            Assert.True(File.Exists(Path.Combine(run.Data, Value(o, "_currentUserID"), image)), o);
        }
    }

    [Fact]
    public void EditAndDeleteProject()
    {
        using (var run = new PlayerRun())
        {
            // Flat, the project added last, is current. It is renamed to Flat Two, saved and
            // dumped, then deleted after confirming the popup.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + SecondProject + @"tap rr_manager.EditProject
type paneladdproject._nameIF Flat Two
tap paneladdproject.Add
show rr_manager
tap rr_manager.EditProject
tap paneladdproject.DeleteProject
popup Delete
show rr_manager
");
            Assert.Contains("[popup] DELETE PROJECT: Are you sure? [Delete|Cancel]", o);
            // This comes from the dump taken before the delete, when the renamed project was still
            // at index 1.
            Assert.Contains("_projectsDD [dropdown 1]: Flat Two", o);
            // After the delete, the current project falls back to Cottage.
            Assert.Equal("Cottage", Value(o, "_currentProjectName"));
            run.FreshDataFolder();
            o = run.Play(SignIn + "show rr_manager\n");
            Assert.Contains("_projectsDD [dropdown 0]: Cottage", o);
            // Checking for "Flat" covers both Flat and Flat Two, so neither may survive on the
            // server.
            Assert.DoesNotContain("Flat", o);
        }
    }

    [Fact]
    public void SwitchProjectChangesHome()
    {
        using (var run = new PlayerRun())
        {
            // The event is added while Cottage is current, before Flat exists. The first show is
            // Flat's home, then picking index 0 switches back to Cottage.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Event + SecondProject + @"show
pick rr_manager._projectsDD 0
show
show rr_manager
");
            int flat = o.LastIndexOf("_eventDescriptionTXT: No Events");
            int cottage = o.LastIndexOf("_eventDescriptionTXT: Demolition done");
            // Flat's empty home must appear, and Cottage's event must appear after it, which
            // proves the pick changed the home screen.
            Assert.True(flat > 0 && cottage > flat, o);
            Assert.Equal("Cottage", Value(o, "_currentProjectName"));
            Assert.Contains("_projectsDD [dropdown 0]: Cottage", o);
        }
    }

    [Fact]
    public void HomeShowsEventAppointmentsRoomsAndBudget()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Room + Event + Appointment("Plumber", "01", "09") + "tap navButtonManager.PressedBTN 0\nshow\ntap panelhome.ChangePlan 2\nshow\n");
            // Only the text after the last return to home counts, so earlier screens can't satisfy
            // the asserts.
            string home = o.Substring(o.LastIndexOf("> tap navButtonManager.PressedBTN 0"));
            Assert.Contains("_eventDescriptionTXT: Demolition done", home);
            Assert.Contains("Plumber", home);
            Assert.Contains("Bathroom", home);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void HomeOpensOnPlanOne()
    {
        using (var run = new PlayerRun())
        {
            // The first session adds a room and a 400 extra cost for it through the budget screen.
            run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Room + "tap rr_manager.LoadBudget\npick panelbudget._spacesDD 1\ntap panelbudget.ShowAddExtra true\ntype panelbudget._addExtraDetailIF Skip bin\ntype panelbudget._addExtraCostIF 400\ntap panelbudget.AddExtra\n");
            // Home is shown, switched to plan 2, left through entry 1 and reopened. Both home
            // dumps must show plan one again.
            string o = run.Play("popup Later\ntap navButtonManager.PressedBTN 0\nshow panelhome\ntap panelhome.ChangePlan 2\ntap navButtonManager.PressedBTN 1\ntap navButtonManager.PressedBTN 0\nshow panelhome\n");
            string[] homes = o.Split("== panel_ataglance").Skip(1).ToArray();
            Assert.Equal(2, homes.Length);
            // \r is stripped so the two-line expectation also matches CRLF output. The typed 400
            // prints as "$ 400.00".
            foreach (string home in homes) Assert.Contains("_dateTXT: Bathroom \n  _combinedaDTA_prefab(Clone)/_timeTXT: $ 400.00", home.Replace("\r", ""));
        }
    }

    // The user's rows as the server holds them (login.php).
    static JObject ServerRows(PlayerRun run, string userid)
    {
        using (var http = new HttpClient())
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["userid"] = userid });
            // Posts userid as a form field to the server's login.php and blocks on the results.
            // The JSON holds one array per table, keyed by table name.
            return JObject.Parse(http.PostAsync(run.Url + "main_api/login.php", form).Result.Content.ReadAsStringAsync().Result);
        }
    }

    [Fact]
    public void OfflineChangesReachTheServerOnceAtTheNextSignIn()
    {
        using (var run = new PlayerRun())
        {
            // The room, event and appointment are added after switching back to Cottage, so they
            // belong to Cottage. Flat stays empty.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + SecondProject + "pick rr_manager._projectsDD 0\n" + Room + Event + Appointment("Plumber", "01", "09") + "show rr_manager\n");
            string user = Value(o, "_currentUserID");
            // From here the app plays with the server down, so every change below is only stored
            // on the device.
            run.StopServer();
            // Offline, Flat is picked and deleted, Cottage is renamed Cottage B, one room's length
            // is edited and a second room added, event 1 is edited and another added, Plumber is
            // deleted and Sparky added, and a budget extra with quantity 3 is added.
            o = run.Play(@"popup Later
pick rr_manager._projectsDD 1
tap rr_manager.EditProject
tap paneladdproject.DeleteProject
popup Delete
tap rr_manager.EditProject
type paneladdproject._nameIF Cottage B
tap paneladdproject.Add
tap navButtonManager.PressedBTN 5
tap panelcollectdata.EditData dataappointments[17]
type panelnewcollectdata._floorLIF 5
tap panelnewcollectdata.AddData
tap panelcollectdata.NewData
pick panelnewcollectdata._spacesDD 2
type panelnewcollectdata._floorLIF 6
type panelnewcollectdata._floorWIF 4
type panelnewcollectdata._ceilingHIF 2.5
tap panelnewcollectdata.AddData
tap rr_manager.LoadNewEvent 1
type panelnewevent._nameIF Demolition finished
tap panelnewevent.Add
tap rr_manager.LoadNewEvent
type panelnewevent._nameIF Frame up
tap panelnewevent.Add
tap navButtonManager.PressedBTN 10
tap panelappointments.EditAppointment dataappointments[19]
tap paneladdappointment.DeleteAppointment
" + Appointment("Sparky", "03", "11") + @"tap rr_manager.LoadBudget
pick panelbudget._spacesDD 1
tap panelbudget.ShowAddExtra true
type panelbudget._addExtraDetailIF Skip bin
type panelbudget._addExtraCostIF 400
type panelbudget._addExtraQuantityIF 3
tap panelbudget.AddExtra
");
            // Deleting the Plumber appointment cancels its local notification.
            Assert.Contains("[notification 1] cancelled", o);
            run.StartServer();
            // Two sign-ins follow the restart. The exact-array asserts below fail if the second
            // sign-in sends the same changes again.
            run.Play("popup Later\n");
            run.Play("popup Later\n");
            JObject rows = ServerRows(run, user);
            Assert.Equal(new[] { "Cottage B" }, rows["project"].Select(p => (string)p["name"]));
            // Rows are compared as roomid:length: "1:5" is the edited room and "2:6" the added
            // one. Sorting removes any dependence on row order.
            Assert.Equal(new[] { "1:5", "2:6" }, rows["projectdata"].Select(r => r["roomid"] + ":" + r["length"]).OrderBy(s => s));
            // Only the edited and new events remain, so the edit replaced "Demolition done" rather
            // than adding beside it.
            Assert.Equal(new[] { "Demolition finished", "Frame up" }, rows["projectevent"].Select(e => (string)e["description"]).OrderBy(s => s));
            Assert.Equal(new[] { "Sparky" }, rows["appointment"].Select(a => (string)a["type"]));
            int sparky = (int)rows["appointment"][0]["appointmentid"];
            // The one alert row must point at Sparky's server-side appointment id, which is known
            // only after sync.
            Assert.Equal(new[] { sparky + ":1" }, rows["alert"].Select(a => a["appointmentid"] + ":" + a["duration"]));
            // Each row is printed as details, quantity and type, so "Skip bin 3 0" is the extra
            // typed offline with quantity 3.
            Assert.Equal(new[] { "Skip bin 3 0" }, rows["projectdataextra"].Select(r => r["details"] + " " + r["quantity"] + " " + r["type"]));
        }
    }

    [Fact]
    public void CostsEditedOfflineReachTheServer()
    {
        using (var run = new PlayerRun())
        {
            // {0} is the purchase cost and {1} the sale price. Both screens save their own value.
            const string costs = "tap panelbuyingholding.Setup\ntype panelbuyingholding._purchaseIF._costIF {0}\ntap panelbuyingholding.SaveHoldingCosts\n"
                + "tap panelsellingcosts.Setup\ntype panelsellingcosts._salePriceIF._costIF {1}\ntap panelsellingcosts.SaveSellCosts\n";
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + string.Format(costs, 350000, 500000) + "show rr_manager\n");
            run.StopServer();
            run.Play("popup Later\n" + string.Format(costs, 360000, 510000));
            run.StartServer();
            run.Play("popup Later\n");
            JObject rows = ServerRows(run, Value(o, "_currentUserID"));
            // Exactly one row per table, holding the offline values, so the later save replaced
            // the earlier one on the server.
            Assert.Equal(new[] { 360000f }, rows["projectholdingcosts"].Select(r => (float)r["purchasecost"]));
            Assert.Equal(new[] { 510000f }, rows["projectsellcosts"].Select(r => (float)r["saleprice"]));
        }
    }

    /// <summary>
    /// Opens supplies, answers No to the first popup, picks supplier 2 and space 1, adds an extra
    /// named Tile trim and closes the confirming popup.
    /// </summary>
    const string SupplierExtra = @"tap rr_manager.LoadSupplies
popup No
pick panelsupplies._supplierDD 2
tap panelsupplies.SelectSupplier
pick panelsupplies._spacesDD 1
tap panelsupplies.SelectSpace
tap panelsupplies.ShowSupplierExtra true
type panelsupplies._supplierExtraIF Tile trim
tap panelsupplies.AddSupplierExtra
popup Ok
";
    /// <summary>
    /// Opens the budget for space 1, edits its first extra row and sets its cost to 21.
    /// </summary>
    const string PriceExtra = "tap rr_manager.LoadBudget\npick panelbudget._spacesDD 1\ntap panelbudget.UpdateExtraData panelbudget._extraDTA[0]\ntype panelbudget._addExtraCostIF 21\ntap panelbudget.AddExtra\n";

    [Fact]
    public void SupplierExtraEditedOfflineReachesTheServer()
    {
        using (var run = new PlayerRun())
        {
            // Here the extra is added online, and only its price change happens offline.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Room + SupplierExtra + "show rr_manager\n");
            run.StopServer();
            run.Play("popup Later\n" + PriceExtra);
            run.StartServer();
            run.Play("popup Later\n");
            Assert.Equal(new[] { "Tile trim 21" }, ServerRows(run, Value(o, "_currentUserID"))["supplierextra"].Select(r => r["product"] + " " + r["price"]));
        }
    }

    [Fact]
    public void SupplierExtraAddedOfflineReachesTheServerWithItsPrice()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Room + "show rr_manager\n");
            run.StopServer();
            // Here both the add and the price change happen offline, so the server first learns of
            // the row with its price already set.
            run.Play("popup Later\n" + SupplierExtra + PriceExtra);
            run.StartServer();
            run.Play("popup Later\n");
            Assert.Equal(new[] { "Tile trim 21" }, ServerRows(run, Value(o, "_currentUserID"))["supplierextra"].Select(r => r["product"] + " " + r["price"]));
        }
    }
}
