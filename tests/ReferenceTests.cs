/*
 * Plays reference articles, backup and restore, and catalogue updates, then checks slices of the
 * transcript. After takes the text from the last echo of a command, and Between takes the text
 * from one echo to the next marker. The backup test signs in on two fresh data folders in turn,
 * and the catalogue test restarts the server with an edited SQL file.
 */
using System.IO;
using Xunit;

// J30 reference articles, J31 backup and restore, J32 catalogue update, played through the player.
public class ReferenceTests
{
    /// <summary>
    /// Opens the room list through LoadCollectData and fills in a room without saving it. Each test
    /// then adds photos or taps AddData itself.
    /// </summary>
    const string Room = @"tap rr_manager.LoadCollectData
tap panelcollectdata.NewData
pick panelnewcollectdata._spacesDD 1
type panelnewcollectdata._floorLIF 4
type panelnewcollectdata._floorWIF 3
type panelnewcollectdata._ceilingHIF 2.4
";

    // The text printed after the last occurrence of a command.
    static string After(string o, string command)
    {
        // If the command never appears, LastIndexOf returns -1 and Substring throws, failing the
        // test.
        return o.Substring(o.LastIndexOf("> " + command));
    }

    static string Between(string o, string from, string to)
    {
        int a = o.IndexOf(from);
        // The slice runs from the first occurrence of `from` up to the first `to` after it, and
        // excludes `to`. A missing `to` gives a negative length and throws.
        return o.Substring(a, o.IndexOf(to, a) - a);
    }

    [Fact]
    public void ReferenceFindsRanksOpensAndAddsListItems()
    {
        using (var run = new PlayerRun())
        {
            // Opens help, then the categories, filters one category by "benchtop", clears the
            // filter and opens the first article. It then adds list item 2 twice with quantities 2
            // and 3, and ends with a global search for "bathroom tiles".
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + @"tap rr_manager.LoadReferenceHelp
show
tap rr_manager.LoadReference
show
tap categoryCell[1].LoadCategory
type panelreferenceblogs._searchIF benchtop
tap panelreferenceblogs.EndSearchCriteria
show
tap panelreferenceblogs.ClearSearch
tap blogCell[0].ClickedBlog
tap panelreferenceblogs.PressedListItem rrlist[2]
type panelreferenceblogs._addExtraCostIF 12.50
tap panelreferenceblogs.EnterExtraCOST
type panelreferenceblogs._addExtraQuantityIF 2
tap panelreferenceblogs.AddExtra
tap panelreferenceblogs.PressedListItem rrlist[2]
show
type panelreferenceblogs._addExtraQuantityIF 3
tap panelreferenceblogs.AddExtra
show rrlist[2]
tap rr_manager.LoadReference
type panelreference._searchIF bathroom tiles
tap panelreference.SearchInputEnd
show
");
            Assert.DoesNotContain("Exception", o);
            // Help lists no articles: the seed holds no help category.
            string help = Between(o, "> tap rr_manager.LoadReferenceHelp", "> tap rr_manager.LoadReference\n");
            Assert.Contains("== panelreferenceblogs", help);
            Assert.DoesNotContain("_heading", help);
            // The trailing "\n" keeps the marker from matching "> tap
            // rr_manager.LoadReferenceHelp".
            string categories = Between(o, "> tap rr_manager.LoadReference\n", "> tap categoryCell");
            Assert.Contains("_categoryTXT: Kitchens", categories);
            Assert.Contains("_categoryTXT: Decking", categories);
            string filtered = Between(o, "> tap panelreferenceblogs.EndSearchCriteria", "> tap panelreferenceblogs.ClearSearch");
            Assert.Contains("Choosing a benchtop", filtered);
            Assert.DoesNotContain("Planning a kitchen layout", filtered);
            // After clearing the filter, the first article is the kitchen-layout one, and opening
            // it prints its link.
            Assert.Contains("[url] https://advice.example/blog/kitchen-layout", o);
            // Tapping an item already added switches the button to UPDATE and refills the stored
            // quantity 2.
            Assert.Contains("_addBTN: <size=60>+</size> UPDATE", o);
            Assert.Contains("_addExtraQuantityIF [input]: 2", o);
            string item = After(o, "show rrlist[2]");
            Assert.Contains(".id=1", item);
            // The second add leaves the same item id 1 holding the new quantity 3.
            Assert.Contains("_quantity: x 3", item);
            // The last "> show" is the final dump after the global search.
            string found = After(o, "show");
            // The tiles article must be listed and ranked above the shower article.
            Assert.True(found.IndexOf("Picking bathroom tiles") >= 0 && found.IndexOf("Picking bathroom tiles") < found.IndexOf("Waterproofing a shower"));
            Assert.DoesNotContain("Choosing a benchtop", found);
        }
    }

    [Fact]
    public void HelpListsEveryCategoryOnce()
    {
        using (var run = new PlayerRun())
        {
            string[] shows = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadReferenceHelp\nshow categoryCell[]\n"
                + "tap rr_manager.LoadReference\ntap rr_manager.LoadReferenceHelp\ntap rr_manager.LoadReferenceHelp\nshow categoryCell[]\n").Split("> show categoryCell[]");
            Assert.Contains("_categoryTXT: Kitchens", shows[1]);
            Assert.Contains("_categoryTXT: Decking", shows[1]);
            // After help has been opened three times, cells stop at index 4, so opening it again
            // does not append cells.
            Assert.Contains("categoryCell[4]", shows[2]);
            Assert.DoesNotContain("categoryCell[5]", shows[2]);
        }
    }

    [Fact]
    public void SearchMatchingNothingShowsNoArticles()
    {
        using (var run = new PlayerRun())
        {
            // A search matching nothing still opens the article list, with no headings in it.
            string o = After(run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadReference\ntype panelreference._searchIF zzz\ntap panelreference.SearchInputEnd\nshow\n"), "tap panelreference.SearchInputEnd");
            Assert.Contains("== panelreferenceblogs", o);
            Assert.DoesNotContain("_heading", o);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void BackupRestoresProjectOnFreshDataFolder()
    {
        using (var run = new PlayerRun())
        {
            // A photo is added to the project, to the room and to an event, with a planning item
            // between them. The project is backed up and then deleted.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject.Replace("tap paneladdproject.Add\n", "tap paneladdproject._photoManager.PressedPhoto\npopup Library\nphoto tests/data/diary.png\ntap paneladdproject.Add\n") + Room + @"tap panelnewcollectdata._photos[0].PressedPhoto
popup Library
photo tests/data/diary.png
tap panelnewcollectdata.AddData
tap rr_manager.LoadNewPlanning
pick panelnewplanning._spacesDD 1
pick panelnewplanning._elementsDD 1
pick panelnewplanning._actionDD 1
pick panelnewplanning._productDD 2
pick panelnewplanning._optionDD 2
tap panelnewplanning.AddProductPlanning
tap rr_manager.PressedNewEvent
type panelnewevent._nameIF Demolition
tap panelnewevent._photomanager.PressedPhoto
popup Camera
photo tests/data/diary.png
tap panelnewevent.Add
tap panelbackuprestore.Setup
tap panelbackuprestore.Backup
popup Ok
tap rr_manager.EditProject
tap paneladdproject.DeleteProject
popup Delete
");
            Assert.Contains("[popup] : Backup success", o);
            // The three photos (project, room and event) must all be in the server's backup
            // folder.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(run.ServerData, "backups"), "image_*.jpg", SearchOption.AllDirectories).Length);

            run.FreshDataFolder();
            // On a fresh folder, slot 0 is restored and confirmed. The project, room and event are
            // checked, then the slot is cleared.
            o = run.Play(PlayerRun.SignIn + @"tap panelbackuprestore.Setup
tap panelbackuprestore.Restore backupCell[0]
popup YES
popup Later
show rr_manager._projectsDD
tap rr_manager.LoadCollectData
show
tap rr_manager.PressedEvent
show
tap panelbackuprestore.Setup
tap panelbackuprestore.Clear backupCell[0]
popup YES
show panelbackuprestore
");
            Assert.Contains("_projectsDD [dropdown 0]: Cottage", o);
            Assert.Contains("_dateTXT: Bathroom", o);
            Assert.Contains("_descriptionTXT: Demolition", o);
            Assert.Contains("[popup] : Backup deleted", o);
            // A cleared slot shows as AVAILABLE again.
            Assert.Contains("_bcells0/_cellTXT: AVAILABLE", After(o, "show panelbackuprestore"));
            Assert.DoesNotContain("Exception", o);
            // The rows and photos reached the server again: another fresh device gets them from there.
            run.FreshDataFolder();
            o = run.Play(PlayerRun.SignIn + "popup Later\nshow rr_manager._projectsDD\ntap rr_manager.LoadCollectData\nshow\ntap rr_manager.PressedEvent\n");
            Assert.Contains("_projectsDD [dropdown 0]: Cottage", o);
            Assert.Contains("_dateTXT: Bathroom", o);
            // Opening the room list and the event on this device fetches two image files.
            Assert.Equal(2, Directory.GetFiles(run.Data, "image_*.jpg", SearchOption.AllDirectories).Length);
        }
    }

    [Fact]
    public void RestoringEmptySlotIsRefused()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap panelbackuprestore.Setup\ntap panelbackuprestore.Restore backupCell[0]\n");
            Assert.Contains("[popup] Restore Error: This slot is empty", o);
        }
    }

    [Fact]
    public void ChangedCatalogueIsDownloadedOnFocus()
    {
        using (var run = new PlayerRun())
        {
            // Picks space, element and action 1, then product index 3. Before the update that
            // index holds no Vinyl Sheet.
            const string planning = @"tap rr_manager.LoadNewPlanning
pick panelnewplanning._spacesDD 1
pick panelnewplanning._elementsDD 1
pick panelnewplanning._actionDD 1
pick panelnewplanning._productDD 3
show
";
            // The Room constant doesn't save, so AddData is appended here.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Room + "tap panelnewcollectdata.AddData\n" + planning);
            Assert.DoesNotContain("Vinyl Sheet", o);

            // The server's catalogue gains a product.
            string sql = Path.Combine(run.ServerData, "catalogue.sql");
            // The server catalogue becomes the shipped SQL seed plus rows that add a product item,
            // an element, a product and the link between them.
            File.WriteAllText(sql, File.ReadAllText(Path.Combine(PlayerRun.Root(), "src", "StreamingAssets", "ellatix_guest_db.sql")) + @"
INSERT INTO data_productitem VALUES (7, 'Vinyl Sheet');
INSERT INTO data_element VALUES (10, 1, 1, 1, 7, 0);
INSERT INTO data_product VALUES (100, 1, 2, 'Cushioned Vinyl Sheet 2m', 'HT-VNS-200', 29.00, '3', '');
INSERT INTO data_elementproduct VALUES (100, 10, 100, 0, 0);
");
            run.StopServer();
            // The restarted server serves the written file, and the next Play picks up the change.
            run.ServerArgs = "--catalogue \"" + sql + "\"";
            run.StartServer();
            o = run.Play(planning);
            // The same dropdown index now holds the new product item, and its supplier product is
            // listed.
            Assert.Contains("_productDD [dropdown 3]: Vinyl Sheet", o);
            Assert.Contains("_supplierproductTXT: Cushioned Vinyl Sheet 2m", o);
        }
    }
}
