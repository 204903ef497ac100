/*
 * Plays the room list, adding and editing rooms, room photos and the sketch tool, then checks the
 * transcript, local files and server files. Jpg writes real gradient JPGs into the run's data
 * folder for the photo picker, and Pick builds the script that feeds one to a photo slot. Files
 * returns sorted bare file names, so a local folder and the server's files folder can be compared
 * directly. The unit test switches the region to print feet and inches, and the refusal tests
 * check that the popups appear and that nothing is saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J17 room list, J18 add and edit a room, J19 photos, J20 sketch, played through the player.
public class RoomTests
{
    const string NewRoom = "tap rr_manager.LoadCollectData\ntap panelcollectdata.NewData\n";
    /// <summary>
    /// A space 2 room, 4.5 x 3.2 with a 2.4 ceiling and a comment, left open so each test can add
    /// dates or photos before saving.
    /// </summary>
    const string Kitchen = NewRoom + @"pick panelnewcollectdata._spacesDD 2
type panelnewcollectdata._floorLIF 4.5
type panelnewcollectdata._floorWIF 3.2
type panelnewcollectdata._ceilingHIF 2.4
type panelnewcollectdata._commentsIF ""North light""
";
    /// <summary>
    /// {0} is the start date and {1} the end date, both in yyyy-MM-dd form.
    /// </summary>
    const string Dates = @"tap panelnewcollectdata.OnStartDate panelnewcollectdata._startdateTXT
date {0}
tap panelnewcollectdata.OnEndDate panelnewcollectdata._enddateTXT
date {1}
";
    const string EditFirst = "tap rr_manager.LoadCollectData\ntap panelcollectdata.EditData panelcollectdata._scrollDatas._appDTA[0]\n";

    // A small JPG in the run's data folder, as a camera or library would give.
    static string Jpg(PlayerRun run, string name, int w, int h)
    {
        var t = new Texture2D(w, h, TextureFormat.RGBA32, false);
        // Red rises along each row and blue down the columns, so the JPG isn't a flat colour.
        // Pixel i sits at column i % w and row i / w.
        t.SetPixels(Enumerable.Range(0, w * h).Select(i => new UnityEngine.Color((i % w) / (float)w, 0.5f, (i / w) / (float)h, 1)).ToArray());
        string path = Path.Combine(run.Data, name);
        File.WriteAllBytes(path, t.EncodeToJPG(80));
        return path;
    }

    static string Pick(string slot, string how, string file)
    {
        // `how` is the popup answer, Camera or Library, and `file` the image handed back.
        return "tap panelnewcollectdata._photos[" + slot + "].PressedPhoto\npopup " + how + "\nphoto " + file + "\n";
    }

    // The signed-in user's own files, in the app's data folder or on the server.
    static string[] Files(string root, string pattern)
    {
        // Only names are kept, with no folders, so files saved under different roots compare equal
        // when the names match.
        return Directory.GetFiles(root, pattern, SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void RoomListShowsSizesAndOpensRooms()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Kitchen + "tap panelnewcollectdata.AddData\nshow\n" + EditFirst + "show\ntap panelcollectdata.NewData\nshow\n");
            Assert.Contains("_timeTXT: 4.50m x 3.20m", o);
            Assert.Contains("_typeTXT: 2.40m", o);
            Assert.Contains("_commentTXT: North light", o);
            Assert.Contains("== panelnewcollectdata: EDIT DATA", o);
            Assert.Contains("_floorLIF [input]: 4.50", o);
            Assert.Contains("== panelnewcollectdata: ADD DATA", o);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void RoomAddedAndEditedInMetresAndFeet()
    {
        using (var run = new PlayerRun())
        {
            // One landscape and one portrait image, passed as full paths.
            string a = Jpg(run, "a.jpg", 64, 48), b = Jpg(run, "b.jpg", 48, 64);
            // Saves the room with dates, a camera photo in slot 0 and a library photo. It then
            // edits the length to 5.25, deletes photo 1, and switches to region 4 to show feet.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Kitchen + string.Format(Dates, "2027-01-15", "2027-02-15")
                + Pick("0", "Camera", a) + "tap panelnewcollectdata.AddPhoto \"\"\npopup Library\nphoto " + b + "\ntap panelnewcollectdata.AddData\n"
                + EditFirst + "show\ntype panelnewcollectdata._floorLIF 5.25\ntap panelnewcollectdata.ChangePhoto 1\ntap panelnewcollectdata.DeletePhoto\ntap panelnewcollectdata.AddData\nshow\n"
                + "tap rr_manager.LoadSettings\npick panelsettings._regionDD 4\ntap rr_manager.LoadCollectData\nshow\n");
            Assert.Contains("_startdateTXT: 15/01/2027", o);
            Assert.Contains("_photoTXT: 1/2", o);
            Assert.Contains("_timeTXT: 5.25m x 3.20m", o);
            // In feet, 5.25 m / 0.3048 = 17.224 ft, and 0.224 x 12 = 2.69 in. Likewise 3.20 m is
            // 10.499 ft, giving 10' 5.98".
            Assert.Contains("_timeTXT: 17' 2.69\" x 10' 5.98\"", o);
            // The 2.4 m ceiling is 7.874 ft, and 0.874 x 12 gives 10.49 in.
            Assert.Contains("_typeTXT: 7' 10.49\"", o);
            Assert.DoesNotContain("Exception", o);
            // The deleted photo is gone here and on the server; the kept one is on both.
            string[] local = Files(run.Data, "image_*"), server = Files(Path.Combine(run.ServerData, "files"), "image_*");
            // After the delete, exactly one image is left locally, with the same name as the one
            // on the server.
            Assert.Single(local);
            Assert.Equal(local, server);

            // Feet and inches, each typed once, are stored in metres: 10' 6" is 3.20 m.
            o = run.Play(NewRoom + "pick panelnewcollectdata._spacesDD 1\ntype panelnewcollectdata._floorLIF_ft 10\ntype panelnewcollectdata._floorLIF_in 6\n"
                + "type panelnewcollectdata._floorWIF_ft 8\ntype panelnewcollectdata._ceilingHIF_ft 9\n"
                + "tap panelnewcollectdata.AddData\nshow\ntap rr_manager.LoadSettings\npick panelsettings._regionDD 1\ntap rr_manager.LoadCollectData\nshow\n");
            Assert.Contains("_timeTXT: 10' 6.00\" x 8' 0.00\"", o);
            // Back in metres, 8 ft x 0.3048 = 2.4384 rounds to 2.44.
            Assert.Contains("_timeTXT: 3.20m x 2.44m", o);
        }
    }

    [Fact]
    public void PhotoUploadedAndFetchedOnFreshDataFolder()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Kitchen + Pick("0", "Library", Jpg(run, "a.jpg", 64, 48)) + "tap panelnewcollectdata.AddData\n");
            string[] server = Files(Path.Combine(run.ServerData, "files"), "image_*.jpg");
            Assert.Single(server);
            Assert.Equal(server, Files(run.Data, "image_*.jpg"));
            // SignInFresh signs in again on an empty data folder and plays the edit script.
            o = run.SignInFresh(EditFirst + "show\n");
            Assert.Contains("_commentsIF [input]: North light", o);
            // Opening the room fetches the photo again under the same name.
            Assert.Equal(server, Files(run.Data, "image_*.jpg"));
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void SketchSavedAsPngBesidePhotoAndUploaded()
    {
        using (var run = new PlayerRun())
        {
            // Canvas 100 x 100 centred on the screen origin: a red stroke at y 10, a blue one at y 90 erased in the middle, the sticker in the centre.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Kitchen + Pick("0", "Camera", Jpg(run, "a.jpg", 64, 48)) + @"tap panelnewcollectdata.Sketch
tap SetColorButton[1].OnClick
tap DrawingCanvas.TogglePencilWithSize 10
tap DrawingCanvas.OnPointerDown -40,-40
tap DrawingCanvas.OnPointerDrag 40,-40
tap SetColorButton[3].OnClick
tap DrawingCanvas.TogglePencilWithSize 5
tap DrawingCanvas.OnPointerDown -40,40
tap DrawingCanvas.OnPointerDrag 40,40
tap DrawingCanvas.ToggleEraserWithSize 20
tap DrawingCanvas.OnPointerDown 0,40
tap SetSticker.OnClick
tap DrawingCanvas.OnPointerDown 0,0
tap DrawingCanvas.SaveToFile
tap panelnewcollectdata.AddData
");
            Assert.DoesNotContain("Exception", o);
            // The sketch is saved as a PNG with the photo's base name, and both files must be on
            // the server.
            string jpg = Files(run.Data, "image_*.jpg").Single(), png = Path.ChangeExtension(jpg, "png");
            Assert.Equal(new[] { jpg, png }, Files(Path.Combine(run.ServerData, "files"), "image_*"));
            var t = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            t.LoadImage(File.ReadAllBytes(Directory.GetFiles(run.Data, png, SearchOption.AllDirectories).Single()));
            // The red stroke at row 10, sampled mid-stroke.
            Assert.Equal(new UnityEngine.Color(1, 0, 0, 1), t.GetPixel(50, 10));
            Assert.Equal(new UnityEngine.Color(0, 0, 1, 1), t.GetPixel(20, 90));
            // The middle of the blue stroke was erased and is fully transparent.
            Assert.Equal(0f, t.GetPixel(50, 90).a);
            Assert.True(t.GetPixel(50, 50).r > 0.9f && t.GetPixel(50, 50).b < 0.1f && t.GetPixel(50, 50).a > 0.9f);
            // A spot no stroke or sticker touched stays transparent.
            Assert.Equal(0f, t.GetPixel(80, 50).a);
        }
    }

    [Fact]
    public void DatesMissingOrOutsideTheProjectAreRefused()
    {
        using (var run = new PlayerRun())
        {
            // The first attempt sets only a start date. The second starts before the project and
            // the third ends after it. Each refusal popup is closed with Ok.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Kitchen
                + "tap panelnewcollectdata.OnStartDate panelnewcollectdata._startdateTXT\ndate 2027-01-15\ntap panelnewcollectdata.AddData\npopup Ok\n"
                + string.Format(Dates, "2027-01-01", "2027-02-15") + "tap panelnewcollectdata.AddData\npopup Ok\n"
                + string.Format(Dates, "2027-01-15", "2027-04-01") + "tap panelnewcollectdata.AddData\npopup Ok\nshow panelcollectdata\n");
            Assert.Contains("[popup] Date Error: Please enter OR leave blank both dates.", o);
            Assert.Contains("[popup] Date Error: Estimated start date cannot be before Project start", o);
            Assert.Contains("[popup] Date Error: Estimated end date cannot be after Project end", o);
            // No refused attempt may leave a room in the list.
            Assert.DoesNotContain("_commentTXT", o);
        }
    }

    [Fact]
    public void EleventhPhotoIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // Taps AddPhoto ten times with an empty argument, then prints the photo counter.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + NewRoom + string.Concat(Enumerable.Repeat("tap panelnewcollectdata.AddPhoto \"\"\n", 10)) + "show panelnewcollectdata._photoTXT\n");
            Assert.Contains("[popup] Add Data Error: Only 10 photos are allowed", o);
            Assert.Contains("_photoTXT: 10/10", o);
        }
    }

    [Fact]
    public void RoomWithoutSizesOrTypeIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // The first save has no space picked, and the second has a space but only the length.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + NewRoom + "type panelnewcollectdata._floorLIF 4\ntap panelnewcollectdata.AddData\npopup Ok\n"
                + "pick panelnewcollectdata._spacesDD 2\ntap panelnewcollectdata.AddData\npopup Ok\nshow panelcollectdata\n");
            Assert.Contains("[popup] Data Error: Please select a space/room.", o);
            Assert.Contains("[popup] Data Error: Please add all measurements.", o);
            Assert.DoesNotContain("_timeTXT", o);
        }
    }
}
