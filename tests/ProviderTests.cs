/*
 * Plays the provider directory, provider choice, offers and about screens, and splits each
 * transcript at its show commands to check what each step displayed. The search tests need no
 * account: they pick a region on the login panel and open the provider list straight away. The
 * other tests sign up and add a project first, then check popups, partner fields, offer tiles and
 * printed URLs.
 */
using Xunit;

// J9 provider directory, J10 partner and offers, J11 about, played through the player.
public class ProviderTests
{
    /// <summary>
    /// Picks region 1 on the login panel and opens the provider list, with no sign-up needed.
    /// </summary>
    const string Providers = "pick panellogin._regionDD 1\ntap panelprovider.Setup\n";

    [Fact]
    public void SearchByPostcodeSuburbAndName()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(Providers + "show providerCell[]\ntype panelprovider._nearbyIF 3121\ntap panelprovider.SearchPostcode\nshow providerCell[]\n"
                + "type panelprovider._nearbyIF lakes\ntap panelprovider.SearchPostcode\nshow providerCell[]\n"
                + "tap panelprovider.PressedByName\ntype panelprovider._nameIF renovation\ntap panelprovider.SearchName\nshow providerCell[]\n");
            // Element 0 is everything before the first show. Elements 1 to 4 are the full list,
            // then the results for postcode 3121, for "lakes" and for the name "renovation".
            string[] shows = o.Split("> show providerCell[]");
            Assert.Contains("providerCell[2] code=realrenoau", shows[1]);
            Assert.Contains("Hillview VIC 3121", shows[1]);
            Assert.Contains("providerCell[1] code=cornerbuild", shows[2]);
            // Cells that don't match stay in the list marked "(hidden)" and keep their index, so
            // the same index names the same provider in every view.
            Assert.Contains("providerCell[2] (hidden) code=realrenoau", shows[2]);
            Assert.Contains("providerCell[9] (hidden) code=valleytimber", shows[2]);
            Assert.Contains("providerCell[1] (hidden) code=cornerbuild", shows[3]);
            Assert.Contains("providerCell[9] code=valleytimber", shows[3]);
            Assert.Contains("providerCell[2] code=realrenoau", shows[4]);
            Assert.Contains("providerCell[9] (hidden) code=valleytimber", shows[4]);
            // A successful search raises no popup.
            Assert.DoesNotContain("[popup]", o);
        }
    }

    [Fact]
    public void SearchThatFindsNothingSaysSoAndShowsAll()
    {
        using (var run = new PlayerRun())
        {
            // The postcode 9999 finds nothing, and its popup is closed with Ok. The name search
            // for plumbing also finds nothing.
            string o = run.Play(Providers + "type panelprovider._nearbyIF 9999\ntap panelprovider.SearchPostcode\npopup Ok\nshow providerCell[]\n"
                + "type panelprovider._nameIF plumbing\ntap panelprovider.SearchName\nshow panelprovider\n");
            Assert.Contains("[popup] Search: No results found.", o);
            Assert.Contains("providerCell[1] code=cornerbuild", o);
            Assert.Contains("providerCell[9] code=valleytimber", o);
            // Searching only after the name search proves the second "no results" popup came from
            // it and not from the postcode search.
            Assert.Contains("[popup] Search: No results found.", o.Substring(o.IndexOf("tap panelprovider.SearchName")));
            // After the failed name search, the name field is cleared. \r is stripped so the
            // newline right after the empty value matches.
            Assert.Contains("_nameIF [input]: \n", o.Replace("\r", ""));
        }
    }

    [Fact]
    public void EmptySearchFieldAsksForInputAndClearingShowsAll()
    {
        using (var run = new PlayerRun())
        {
            // Both searches with empty fields raise popups. Then a postcode is searched, the field
            // is emptied with an argument-less type, and the full list shows again.
            string o = run.Play(Providers + "tap panelprovider.SearchPostcode\npopup Ok\ntap panelprovider.SearchName\npopup Ok\n"
                + "type panelprovider._nearbyIF 4350\ntap panelprovider.SearchPostcode\ntype panelprovider._nearbyIF\nshow providerCell[]\n");
            Assert.Contains("[popup] Missing information: You need to enter a suburb or postcode.", o);
            Assert.Contains("[popup] SEARCH ERROR: You need to enter a name.", o);
            Assert.Contains("providerCell[1] code=cornerbuild", o);
            Assert.Contains("providerCell[2] code=realrenoau", o);
        }
    }

    [Fact]
    public void ProviderPickedDuringSignUpIsTheUsersProvider()
    {
        using (var run = new PlayerRun())
        {
            // Inserts the provider pick just before the new user is saved. This relies on SignUp
            // holding that exact line, or Replace changes nothing.
            string signUp = PlayerRun.SignUp.Replace("tap panelwelcome.SaveNewUser\n", "tap panelprovider.Setup\ntap panelprovider.SelectedProvider providerCell[1]\nshow\ntap panelwelcome.SaveNewUser\n");
            string o = run.Play(signUp + PlayerRun.AddProject + "show partners\n");
            Assert.Contains("_memberIF [input]: cornerbuild", o);
            // The chosen provider's code becomes the member code, an analytics property and the
            // partner shown on the profile.
            Assert.Contains("[analytics] property activationcode=cornerbuild", o);
            Assert.Contains("_providerTXT: CORNER BUILDING SUPPLIES", o);
        }
    }

    [Fact]
    public void SwitchingProviderChangesThePartner()
    {
        using (var run = new PlayerRun())
        {
            // Provider 9 is picked twice. The first pick succeeds and its popup is closed, the
            // second is refused as already subscribed.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap panelprovider.Setup\ntap panelprovider.SelectedProvider providerCell[9]\npopup Ok\n"
                + "tap panelprovider.SelectedProvider providerCell[9]\n");
            Assert.Contains("[popup] Provider Changed: You have successfully changed your provider.", o);
            Assert.Contains("[popup] Provider Error: You are already subscribed to this provider.", o);
            // The partner logo, partner name and offers heading all follow the new provider.
            o = run.Play("show partners\ntap rr_manager.LoadOffers\nshow\n");
            Assert.Contains("valleytimber:valley_logo.png", o);
            Assert.Contains("_providerTXT: VALLEY TIMBER YARD", o);
            Assert.Contains("== paneloffers: MY OFFERS Valley Timber Yard", o);
        }
    }

    [Fact]
    public void OffersShowOneTilePerCampaignAndOpenItsUrl()
    {
        using (var run = new PlayerRun())
        {
            // Shows the offer tiles, then taps the second tile.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadOffers\nshow offer[]\ntap offer[1].ClickAd\n");
            Assert.Contains("offer[0] _partnerID=1 _campaignID=1 _folder=realrenoau", o);
            Assert.Contains("_partnerTXT: FREE PLANNING SESSION", o);
            Assert.Contains("_partnerTXT: RENOVATION WORKSHOP", o);
            // Only offer[0] and offer[1] may exist.
            Assert.DoesNotContain("offer[2]", o);
            Assert.Contains("[url] https://advice.example/workshop", o);
        }
    }

    [Fact]
    public void OffersOpenWithNoPartnerLoaded()
    {
        using (var run = new PlayerRun())
        {
            // The code passes the provider check but finds no partner row.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadSettings\ntype panelsettings._activationCodeIF \"cornerbuild \"\n"
                + "tap panelsettings.ChangeProvider\npopup Ok\ntap rr_manager.LoadOffers\nshow\n");
            // The offers screen must still open, and printing its heading is enough.
            Assert.Contains("== paneloffers: MY OFFERS", o);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void AboutOpensOneSectionAtATime()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadAbout\nshow\ntap aboutCell[1].ShowContent\nshow\n"
                + "tap aboutCell[2].ShowContent\nshow\ntap aboutContentCell[0].OpenURL\n");
            // Element 1 is right after opening About, element 2 after opening section 1, and
            // element 3 after opening section 2.
            string[] shows = o.Split("> show\n");
            Assert.Contains("_headingTXT: Who we are", shows[1]);
            Assert.Contains("_headingTXT: How to use the planner", shows[1]);
            // When About opens, only the headings are shown and no section is expanded.
            Assert.DoesNotContain("_contentTXT", shows[1]);
            Assert.Contains("_contentTXT: We help home owners", shows[2]);
            Assert.DoesNotContain("_contentTXT: Add a project", shows[2]);
            // Opening section 2 closes section 1.
            Assert.DoesNotContain("_contentTXT: We help home owners", shows[3]);
            Assert.Contains("_contentTXT: Add a project", shows[3]);
            // OpenURL on the first content cell prints its link.
            Assert.Contains("[url] https://advice.example/about", o);
        }
    }
}
