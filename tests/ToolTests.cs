/*
 * Each test runs an importer scene of the player on a file in tests/data, then checks its log, the
 * guest SQLite database it writes in the run's data folder, or the run's HTTP endpoints. Tool
 * plays a scene with an empty script on the file named after it; ImportedOnce runs the same scene
 * again to show a second import adds nothing; Post sends a form to the run's server. Some tests
 * pass other files, run twice or change the locale to test rows that are short, have no space or
 * have no code.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using SQLite;
using Xunit;

// J33 catalogue importers and J34 blog and member import, each played in its tool scene on a file of tests/data.
public class ToolTests
{
    static string Tool(PlayerRun run, string tool)
    {
        // The arguments name the scene, then its input file, then the folder the file is read
        // from.
        return run.Play("", "--scene " + tool + " " + tool + ".txt --streaming tests/data");
    }

    // A second run finds every element the first added in the catalogue of the data folder.
    static void ImportedOnce(PlayerRun run, string tool)
    {
        // A rerun must log I HAVE ELEMENT for found rows and never ADDING ELEMENT.
        string again = Tool(run, tool);
        Assert.Contains("I HAVE ELEMENT", again);
        Assert.DoesNotContain("ADDING ELEMENT", again);
        Assert.DoesNotContain("Exception", again);
    }

    static string Post(PlayerRun run, string call, Dictionary<string, string> form)
    {
        using (var http = new HttpClient())
        {
            // Blocks on Result for both the response and its body and returns the raw body text,
            // whatever the status code.
            return http.PostAsync(run.Url + call, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }
    }

    [Fact]
    public void AllAddsElementsPerSpaceAndOption()
    {
        using (var run = new PlayerRun())
        {
            string o = Tool(run, "rr_all");
            // Each log line gives an id, then space, element, action, product and option joined by
            // arrows; an element with no option ends in a bare arrow, as the ceiling paint line
            // shows.
            Assert.Contains("10::Kitchen->Benchtop->Replace->Stone Benchtop->Polished", o);
            Assert.Contains("13::Bathroom->Benchtop->Replace->Stone Benchtop->Honed", o);
            Assert.Contains("14::Living Room->Ceiling->Paint->Ceiling Paint->", o);
            Assert.Contains("FIN FILES", o);
            ImportedOnce(run, "rr_all");
        }
    }

    [Fact]
    public void AllGoesOnPastAFirstRowWithNoSpace()
    {
        using (var run = new PlayerRun())
        {
            // nospace.txt is read first; lines from rr_all.txt still appear, so the import carries
            // on past a first row with no space.
            string o = run.Play("", "--scene rr_all nospace.txt rr_all.txt --streaming tests/data");
            Assert.Contains("::Kitchen->Sink->Replace->Kitchen Sink->Granite", o);
            Assert.Contains("::Living Room->Ceiling->Paint->Ceiling Paint->", o);
            Assert.Contains("FIN FILES", o);
        }
    }

    [Fact]
    public void PlantsAddsElements()
    {
        using (var run = new PlayerRun())
        {
            string o = Tool(run, "rr_plants");
            // An element shared by several spaces logs their names joined by colons before the
            // first arrow.
            Assert.Contains("Living Room:Kitchen:->Planter->Replace->Indoor Plant->Small Pot", o);
            Assert.Contains("FIN FILES", o);
            ImportedOnce(run, "rr_plants");
        }
    }

    [Fact]
    public void BelratorAddsPricedProductsWithTheirTrades()
    {
        using (var run = new PlayerRun())
        {
            string o = Tool(run, "rr_belrator");
            // The trailing 5:6 matches the tradeid stored for the product below.
            Assert.Contains("5:Bathroom->Shower Screen->Replace->Frameless Screen->Frosted Glass:5:6", o);
            Assert.Contains("FIN GetGuestPaint", o);
            using (var db = new SQLiteConnection(Path.Combine(run.Data, "ellatix_guest_db.bytes")))
            {
                // The database file is opened directly after the scene has finished writing it.
                var p = db.Query<rrm_guestlocal.data_product>("SELECT * FROM data_product WHERE code = ?", "CG-FSS-900F");
                Assert.Equal("Frosted Shower Screen 900mm", p[0].product);
                // 699.5 is exact as a float, so the stored price can be compared with Equal.
                Assert.Equal(699.5f, p[0].price);
                Assert.Equal("5:6", p[0].tradeid);
                // Exactly one link row ties the product to its element.
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT count(*) FROM data_elementproduct WHERE productid = ?", p[0].productid));
            }
            ImportedOnce(run, "rr_belrator");
        }
    }

    // A first row with no space, a row cut short after its option, a product with no code and a lone quote for its link.
    [Fact]
    public void BelratorImportsShortAndCodelessRowsOnce()
    {
        using (var run = new PlayerRun())
        {
            // The same file is imported twice; the second run must still finish, and Single and
            // the count of one show no duplicate product or link was added.
            run.Play("", "--scene rr_belrator nospace.txt --streaming tests/data");
            Assert.Contains("FIN GetGuestPaint", run.Play("", "--scene rr_belrator nospace.txt --streaming tests/data"));
            using (var db = new SQLiteConnection(Path.Combine(run.Data, "ellatix_guest_db.bytes")))
            {
                var p = db.Query<rrm_guestlocal.data_product>("SELECT * FROM data_product WHERE product = ?", "Granite Sink 45L");
                Assert.Single(p);
                // The float compare is exact, so the imported price must parse to the same float
                // as the literal.
                Assert.Equal(189.95f, p[0].price);
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT count(*) FROM data_elementproduct WHERE productid = ?", p[0].productid));
            }
        }
    }

    [Fact]
    public void GuestDoorsAddGoodBetterBestProducts()
    {
        using (var run = new PlayerRun())
        {
            string o = Tool(run, "rrm_guest");
            Assert.Contains("29GREY TAUPE GOOD:Flush Door 820mm:$89:1:4", o);
            Assert.Contains("31GREY TAUPE BEST:Oak Veneer Door 820mm:$289:1:4", o);
            Assert.Contains("32GREY TAUPE GOOD:Glass Panel Door 820mm:$349:1", o);
            Assert.Contains("FIN BRABETO DOOR", o);
            // The same products (by supplier and code) are found again.
            Assert.Contains("31GREY TAUPE BEST:Oak Veneer Door 820mm", Tool(run, "rrm_guest"));
            ImportedOnce(run, "rrm_guest");
        }
    }

    [Fact]
    public void GuestDoorRowsWithNoOptionsOrCutShortAddTheirProducts()
    {
        using (var run = new PlayerRun())
        {
            // Rows with no option or cut short still log their product, with an empty last field
            // after the price.
            string o = run.Play("", "--scene rrm_guest doors_nooption.txt --streaming tests/data");
            Assert.Contains("GREY TAUPE GOOD:Barn Door 900mm:$310:", o);
            Assert.Contains("GREY TAUPE GOOD:Cavity Slider 820mm:$420:", o);
            Assert.Contains("FIN BRABETO DOOR", o);
        }
    }

    [Fact]
    public void GuestPricesReadTheSameInACommaLocale()
    {
        // In the German locale the comma is the decimal separator, yet prices must come out as 89
        // and 349, so the import doesn't follow the process locale.
        using (var run = new PlayerRun { Locale = "de_DE.UTF-8" })
        {
            Tool(run, "rrm_guest");
            using (var db = new SQLiteConnection(Path.Combine(run.Data, "ellatix_guest_db.bytes")))
            {
                Assert.Equal(89f, db.ExecuteScalar<float>("SELECT price FROM data_product WHERE code = ?", "HT-DR-820"));
                Assert.Equal(349f, db.ExecuteScalar<float>("SELECT price FROM data_product WHERE code = ?", "VH-DR-820G"));
            }
        }
    }

    [Fact]
    public void BlogPostsArticlesTheReferenceReads()
    {
        using (var run = new PlayerRun())
        {
            Assert.Contains("FIN imprtblog.txt", Tool(run, "imprtblog"));
            // The category endpoint returns JSON whose fields hold the imported title and tag.
            string bathrooms = Post(run, "appdetails_api/getblogcategory.php", new Dictionary<string, string> { ["key"] = "YOUR_API_KEY", ["category"] = "Bathrooms", ["partnerid"] = "0" });
            Assert.Contains("\"title\":\"Sealing shower grout\"", bathrooms);
            Assert.Contains("\"tag\":\"grout sealer\"", bathrooms);
            // search[] is the PHP form naming for an array field.
            string search = Post(run, "appdetails_api/getblogsearch.php", new Dictionary<string, string> { ["key"] = "YOUR_API_KEY", ["search[]"] = "hinges", ["partnerid"] = "2" });
            Assert.Contains("\"title\":\"Hanging a kitchen door\"", search);
            Assert.Contains("\"image\":\"hinges.png\"", search);
        }
    }

    [Fact]
    public void MemberRegistersMembersCheckmemberFinds()
    {
        using (var run = new PlayerRun())
        {
            string o = Tool(run, "imprtmember");
            Assert.Contains("FIN REGISTER Ana Maria Lopez", o);
            // The lookup is by activation code with an empty email, and Equal on the whole body
            // means only these two fields are returned, in this order.
            string found = Post(run, "rrmapp_api/checkmember.php", new Dictionary<string, string> { ["activationcode"] = "M1002", ["email"] = "", ["pass"] = "YOUR_API_KEY" });
            Assert.Equal("{\"email\":\"ana.lopez@example.com\",\"name\":\"Ana Maria Lopez\"}", found);
            Assert.Contains("Jo Citizen", Post(run, "rrmapp_api/checkmember.php", new Dictionary<string, string> { ["activationcode"] = "M1001", ["email"] = "", ["pass"] = "YOUR_API_KEY" }));
        }
    }
}
