/*
 * Two facts play scripts through PlayerRun and read the text it prints. A first run lands on the
 * login panel with the region dropdown still at index 0, and picking a region sets the manager's
 * units and date format and keeps the pick for a later play.
 */
using Xunit;

// J1 start and J3 region, played through the player.
public class StartTests
{
    [Fact]
    public void StartReachesLoginWithRegionDropdown()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play("show\nshow loading\n");
            Assert.Contains("== panellogin", o);
            Assert.Contains("_regionDD [dropdown 0]: Select Region", o);
            // Showing an object that isn't on screen prints a plain notice and does not raise.
            Assert.Contains("no object of loading", o);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void RegionSetsUnitsAndIsRemembered()
    {
        using (var run = new PlayerRun())
        {
            // SignUp raises a popup asking for a region before anything else, which Ok dismisses;
            // index 4 is then picked on the login panel.
            string o = run.Play("tap panellogin.SignUp\npopup Ok\npick panellogin._regionDD 4\nshow rr_manager\n");
            Assert.Contains("[popup] Select Region", o);
            Assert.Contains("._measurementstring=in", o);
            Assert.Contains("._dateformatstring=MM/dd/yyyy", o);
            Assert.Contains("._defaultCode=realrenous", o);
            // A second Play on the same run still shows index 4, so the region pick outlasts the
            // first session.
            Assert.Contains("_regionDD [dropdown 4]: United States", run.Play("show\n"));
        }
    }
}
