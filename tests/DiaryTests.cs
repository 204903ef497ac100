/*
 * Plays appointment and event journeys through PlayerRun scripts and checks scheduled and
 * cancelled notifications, list dumps, the home at-a-glance panel and the local SQLite file.
 * Constant scripts build appointments: Plumber with two alerts, Tiler with one, and Electrician
 * with one at its start time. NewAppointment is the shared opening of the error-path tests. Row
 * reads a show dump to turn an appointment id into a list row index. AddElectrician uses Row to
 * build the script that reopens that appointment for editing. SignInFresh checks that what was
 * saved comes back on a later sign-in.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// J28 appointments with alerts and J29 events, and the error paths of the appointment form.
public class DiaryTests
{
    /// <summary>
    /// Appointment on 20 May 2030 from 09:30 to 11:00. Slot 0 holds 2 with unit index 1, which is
    /// expected at 07:xx the same day, so that unit is hours. Slot 1 holds 1 with unit index 2,
    /// which is expected on 19 May at 09:xx, so that unit is days.
    /// </summary>
    const string Plumber = @"tap rr_manager.LoadAppointment
tap panelappointments.NewAppointment
tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2030-05-20
tap paneladdappointment.OnTime paneladdappointment._startTXT
time 09:30
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time 11:00
type paneladdappointment._typeIF Plumber visit
type paneladdappointment._commentsIF Bring keys
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 2
pick paneladdappointment._alertunitDD 1
tap paneladdappointment.AddAlert
tap paneladdappointment.PressedAlert alertCell[1]
type paneladdappointment._alertdurationIF 1
pick paneladdappointment._alertunitDD 2
tap paneladdappointment.AddAlert
tap paneladdappointment.Add
";
    /// <summary>
    /// Begins at NewAppointment, so it must follow a script that leaves the appointments list open,
    /// as Plumber does. Its 30 with the default unit is expected at 13:xx before the 14:00 start,
    /// i.e. minutes.
    /// </summary>
    const string Tiler = @"tap panelappointments.NewAppointment
tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2030-06-02
tap paneladdappointment.OnTime paneladdappointment._startTXT
time 14:00
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time 15:00
type paneladdappointment._typeIF Tiler quote
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 30
tap paneladdappointment.AddAlert
tap paneladdappointment.Add
";
    /// <summary>
    /// The type is filled in before any date, so the error-path tests can leave the date unset.
    /// </summary>
    const string NewAppointment = @"tap rr_manager.LoadAppointment
tap panelappointments.NewAppointment
type paneladdappointment._typeIF Electrician
";

    // An appointment with an alert at its start time (slot 0, 0 minutes before).
    const string Electrician = NewAppointment + @"tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2030-05-20
tap paneladdappointment.OnTime paneladdappointment._startTXT
time 08:30
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time 10:00
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 0
tap paneladdappointment.AddAlert
tap paneladdappointment.Add
";
    /// <summary>
    /// {0} is replaced by a row index taken from Row, not by an appointment id.
    /// </summary>
    const string EditFirst = "tap panelappointments.EditAppointment dataappointments[{0}]\n";

    // Adds the electrician and returns the script that opens it for edit.
    static string AddElectrician(PlayerRun run)
    {
        // Signs up, adds a project and the electrician in one Play. A second Play dumps the rows,
        // and id 1 is looked up as the only appointment.
        run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Electrician);
        // The returned script starts by answering Later and reopening the list. Callers pass it to
        // their next Play.
        return "popup Later\ntap rr_manager.LoadAppointment\n" + string.Format(EditFirst, Row(run.Play("tap rr_manager.LoadAppointment\nshow dataappointments[]"), 1));
    }

    // The index of an appointment's row among the live rows, as printed by show dataappointments[].
    static int Row(string shown, int id)
    {
        // Captures the bracketed index from the line whose _ID equals id. The trailing space keeps
        // id 1 from matching _ID=12. For "dataappointments[0] _posInList=0 _ID=2 " with id 2 the
        // result is 0. If no line matches, the group is empty and int.Parse throws.
        return int.Parse(Regex.Match(shown, @"dataappointments\[(\d+)\] _posInList=\d+ _ID=" + id + " ").Groups[1].Value);
    }

    [Fact]
    public void AppointmentsWithAlertsAreAddedEditedAndDeleted()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Plumber + Tiler + "show\ntap rr_manager.LoadHome\nshow panelhome");
            Assert.Matches(@"\[notification 1\] at 2030-05-20 07:\d\d .* Appointment: Plumber visit at 09:30 on Monday, 20 May 2030", o);
            Assert.Matches(@"\[notification 2\] at 2030-05-19 09:\d\d .* Appointment: Plumber visit", o);
            Assert.Matches(@"\[notification 3\] at 2030-06-02 13:\d\d .* Appointment: Tiler quote at 14:00", o);
            // Rows must be grouped under date headings in date order, with the Plumber heading
            // before the Tiler one.
            Assert.Matches(@"== panelappointments\n  _date_prefab\(Clone\)/_label: Monday, 20 May 2030\n(.*\n)*.*_typeTXT: Plumber visit\n(.*\n)*  _date_prefab\(Clone\)/_label: Sunday, 02 June 2030\n(.*\n)*.*_typeTXT: Tiler quote", o);
            Assert.Matches(@"== panel_ataglance\n(.*\n)*  _date_prefab\(Clone\)/_label: Monday, 20 May 2030\n", o);

            // Started again, the rows of the opened list are found by their ids; the next start opens it the same way.
            string rows = run.Play("tap rr_manager.LoadAppointment\nshow dataappointments[]");
            // Ids follow the order of adding, so the plumber is 1 and the tiler 2.
            int plumber = Row(rows, 1), tiler = Row(rows, 2);
            // The tiler's edit gets its own one alert, not the plumber's second; moving its alert reschedules it.
            o = run.Play("tap rr_manager.LoadAppointment\ntap panelappointments.EditAppointment dataappointments[" + plumber + "]\ntap paneladdappointment.Back\n" +
                "tap panelappointments.EditAppointment dataappointments[" + tiler + "]\nshow alertCell[]\n" +
                @"tap paneladdappointment.OnTime paneladdappointment._startTXT
time 13:00
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 1
pick paneladdappointment._alertunitDD 1
tap paneladdappointment.AddAlert
tap paneladdappointment.Add
tap panelappointments.EditAppointment dataappointments[" + plumber + @"]
tap paneladdappointment.DeleteAppointment
show");
            // The tiler's second slot must print these values and must not show the plumber's
            // second alert.
            Assert.Matches(@"alertCell\[1\] _alertID=0 _duration=-2 .* _minutes=0\n", o);
            // Rescheduling the tiler's alert must cancel notification 3 and put notification 4
            // directly after it.
            Assert.Matches(@"\[notification 3\] cancelled\n\[notification 4\] at 2030-06-02 11:\d\d .* Appointment: Tiler quote at 13:00", o);
            Assert.Contains("[notification 1] cancelled", o);
            Assert.Contains("[notification 2] cancelled", o);
            Assert.DoesNotContain("Exception", o);
            Assert.Matches(@"== panelappointments\n  _date_prefab\(Clone\)/_label: Sunday, 02 June 2030\n  _aptDTA_prefab\(Clone\)/_dateTXT: 13:00\n", o);
            // Only the last list dump is checked, so the earlier dumps that still list the plumber
            // don't count.
            Assert.DoesNotContain("Plumber visit\n", o.Substring(o.LastIndexOf("== panelappointments")));

            // After a fresh sign-in, the tiler's moved alert is expected as notification 1 and the
            // deleted plumber must not appear.
            o = run.SignInFresh("tap rr_manager.LoadAppointment\nshow");
            Assert.Matches(@"\[notification 1\] at 2030-06-02 11:\d\d .* Appointment: Tiler quote at 13:00", o);
            Assert.DoesNotContain("Plumber", o);
            Assert.Matches(@"== panelappointments\n  _date_prefab\(Clone\)/_label: Sunday, 02 June 2030\n(.*\n)*.*_typeTXT: Tiler quote", o);
        }
    }

    [Fact]
    public void ARenamedAppointmentsAlertCarriesTheNewTextAndIsSentOnce()
    {
        using (var run = new PlayerRun())
        {
            string edit = AddElectrician(run);
            // The edit is made while the server is stopped.
            run.StopServer();
            run.Play(edit + "type paneladdappointment._typeIF Electrician rough-in\ntap paneladdappointment.OnTime paneladdappointment._startTXT\ntime 09:00\ntap paneladdappointment.Add\n");
            run.StartServer();
            run.Play("popup Later\n");
            using (var db = new SQLite.SQLiteConnection(Path.Combine(run.Data, "realrenoapp_local.bytes")))
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT synced FROM rrm_alert"));
            string o = run.SignInFresh("");
            // The fresh sign-in must schedule the alert with the new name and the 09:00 start.
            Assert.Matches(@"\[notification 1\] at 2030-05-20 08:59 .*: Electrician rough-in at 09:00 on Monday, 20 May 2030", o);
        }
    }

    [Fact]
    public void DeletingAnAppointmentCancelsItsAlertAtTheStartTime()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(AddElectrician(run) + "tap paneladdappointment.DeleteAppointment\n");
            Assert.Contains("[notification 1] cancelled", o);
            // On a fresh sign-in, the deleted appointment must schedule no notification at all.
            Assert.DoesNotContain("[notification", run.SignInFresh(""));
        }
    }

    [Fact]
    public void AnAlertDeletedAndAddedAgainInItsSlotIsScheduled()
    {
        using (var run = new PlayerRun())
        {
            // Slot 0's alert is deleted and a 1-hour alert is added in the same slot. Notification
            // 1 is cancelled and notification 2 is expected at about 07:30, one hour before 08:30.
            string o = run.Play(AddElectrician(run) + "tap paneladdappointment.PressedAlert alertCell[0]\ntap paneladdappointment.DeleteAlert\ntap paneladdappointment.PressedAlert alertCell[0]\ntype paneladdappointment._alertdurationIF 1\npick paneladdappointment._alertunitDD 1\ntap paneladdappointment.AddAlert\ntap paneladdappointment.Add\n");
            Assert.Contains("[notification 1] cancelled", o);
            Assert.Matches(@"\[notification 2\] at 2030-05-20 07:(29|30) .*: Electrician at 08:30 ", o);
        }
    }

    [Fact]
    public void ANewAppointmentsAlertMovesWithALaterStartTime()
    {
        using (var run = new PlayerRun())
        {
            // The start is moved from 08:30 to 09:30 after the alert is added but before Add. The
            // start-time alert must follow it to about 09:30.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Electrician.Replace("tap paneladdappointment.Add\n", "tap paneladdappointment.OnTime paneladdappointment._startTXT\ntime 09:30\ntap paneladdappointment.Add\n"));
            Assert.Matches(@"\[notification 1\] at 2030-05-20 09:(29|30) .*: Electrician at 09:30 ", o);
        }
    }

    [Fact]
    public void EventsAreAddedPagedEditedAndDeleted()
    {
        using (var run = new PlayerRun())
        {
            // The first event gets a photo from the library. After the second event is added,
            // changeEvent -1 steps back to the first, which is renamed. changeEvent 1 steps
            // forward to the second, which is deleted.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + @"tap rr_manager.PressedEvent
show
tap panelnewevent.OnDate panelnewevent._dateTXT
date 2027-01-15
type panelnewevent._nameIF Demolition started
tap panelnewevent._photomanager.PressedPhoto
popup Library
photo tests/data/diary.png
tap panelnewevent.Add
tap rr_manager.PressedEvent
tap rr_manager.PressedNewEvent
tap panelnewevent.OnDate panelnewevent._dateTXT
date 2027-02-01
type panelnewevent._nameIF Walls framed
tap panelnewevent.Add
show
show panelhome
tap panelevent.changeEvent -1
show
tap panelevent.EditEvent
type panelnewevent._nameIF Old walls removed
tap panelnewevent.Add
show
tap panelevent.changeEvent 1
tap panelevent.EditEvent
tap panelnewevent.Delete
show
tap rr_manager.LoadHome
show panelhome");
            Assert.Contains("== panelnewevent: NEW EVENT", o);
            // After it is added, the newer event is shown as 2 of 2.
            Assert.Contains("== panelevent\n  _descriptionTXT: Walls framed\n  _dateTXT: Monday, 01 February 2027\n  _countTXT: 2/2\n", o);
            Assert.Contains("_eventDateTXT: Monday, 01 February 2027\n  _eventDescriptionTXT: Walls framed\n", o);
            Assert.Contains("== panelevent\n  _descriptionTXT: Demolition started\n  _dateTXT: Friday, 15 January 2027\n  _countTXT: 1/2\n", o);
            Assert.Contains("== panelevent\n  _descriptionTXT: Old walls removed\n  _dateTXT: Friday, 15 January 2027\n  _countTXT: 1/2\n", o);
            // With the second event deleted, the renamed one is shown as 1 of 1.
            Assert.Contains("== panelevent\n  _descriptionTXT: Old walls removed\n  _dateTXT: Friday, 15 January 2027\n  _countTXT: 1/1\n", o);
            Assert.Contains("_eventDateTXT: Friday, 15 January 2027\n  _eventDescriptionTXT: Old walls removed\n", o.Substring(o.LastIndexOf("== panel_ataglance")));
            Assert.DoesNotContain("Exception", o);

            o = run.SignInFresh("tap rr_manager.PressedEvent\nshow");
            Assert.Contains("== panelevent\n  _descriptionTXT: Old walls removed\n  _dateTXT: Friday, 15 January 2027\n  _countTXT: 1/1\n", o);
            // Exactly one image_*.jpg must exist under the data folder after the fresh sign-in.
            Assert.Single(Directory.GetFiles(run.Data, "image_*.jpg", SearchOption.AllDirectories));
        }
    }

    [Fact]
    public void AnEndBeforeTheStartIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // The end, 13:00, is before the start, 14:00, so Add must refuse it.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + NewAppointment + @"tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2030-05-20
tap paneladdappointment.OnTime paneladdappointment._startTXT
time 14:00
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time 13:00
tap paneladdappointment.Add
show panelappointments");
            Assert.Contains("[popup] Appointment Error: Start time cannot be past end time. [Ok]", o);
            // Only the last list dump is checked for the refused appointment.
            Assert.DoesNotContain("Electrician", o.Substring(o.LastIndexOf("== panelappointments")));
        }
    }

    [Fact]
    public void AMissingDateIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // No date is ever set. Adding an alert gives one error, and after CancelAlert closes
            // the alert form, Add gives another.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + NewAppointment + @"tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 1
tap paneladdappointment.AddAlert
tap paneladdappointment.CancelAlert
tap paneladdappointment.Add
show panelappointments");
            Assert.Contains("[popup] Error: Please enter a date for this appointment. [Ok]", o);
            Assert.Contains("[popup] Appointment Error: Please choose an appointment date. [Ok]", o);
            Assert.DoesNotContain("Electrician", o.Substring(o.LastIndexOf("== panelappointments")));
        }
    }

    [Fact]
    public void AnAlertInThePastIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // A 2020 date puts a 1-hour alert in the past.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + NewAppointment + @"tap paneladdappointment.OnDate paneladdappointment._dateTXT
date 2020-03-02
tap paneladdappointment.OnTime paneladdappointment._startTXT
time 09:00
tap paneladdappointment.OnTimeEnd paneladdappointment._endTXT
time 10:00
tap paneladdappointment.PressedAlert alertCell[0]
type paneladdappointment._alertdurationIF 1
pick paneladdappointment._alertunitDD 1
tap paneladdappointment.AddAlert
show alertCell[]");
            Assert.Contains("[popup] Error: Alerts can't be in the past. [Ok]", o);
            // The refused alert leaves slot 0 with these values, and no notification is scheduled.
            Assert.Contains("alertCell[0] _alertID=0 _duration=-1 ", o);
            Assert.DoesNotContain("[notification", o);
        }
    }
}
