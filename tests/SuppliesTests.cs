/*
 * Scenario tests drive the app through PlayerRun scripts built from the string fragments below,
 * joined in order, so each fragment relies on the panel state the one before left. The supplies
 * test adds a room and one plan line, adds supplier extras per plan and space, deletes one, and
 * checks the order enquiry mail and its PDF. The costs test fills the buying and selling panels,
 * then checks every derived figure after a second Play and after the local database file is
 * deleted and refilled by signing in. The extension tests check estimates per space and the
 * minimum area rule.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// J25 supplies and order enquiry, J26 costs and profit, J27 extension estimate, played through the player.
public class SuppliesTests
{
    // A bathroom of 4 x 3 m with one plan 1 line: 12 gloss floor tiles from Harbour Trade Supplies at $42.
    const string RoomAndLine = @"tap rr_manager.LoadCollectData
tap panelcollectdata.NewData
pick panelnewcollectdata._spacesDD 1
type panelnewcollectdata._floorLIF 4
tap panelnewcollectdata.ChangeLFloor panelnewcollectdata._floorLIF
type panelnewcollectdata._floorWIF 3
tap panelnewcollectdata.ChangeWFloor panelnewcollectdata._floorWIF
type panelnewcollectdata._ceilingHIF 2.4
tap panelnewcollectdata.ChangeHCeiling panelnewcollectdata._ceilingHIF
tap panelnewcollectdata.AddData
tap rr_manager.LoadNewPlanning
pick panelnewplanning._spacesDD 1
tap panelnewplanning.SelectedSpace
pick panelnewplanning._elementsDD 1
tap panelnewplanning.SelectedElement
pick panelnewplanning._actionDD 1
tap panelnewplanning.SelectedAction
pick panelnewplanning._productDD 2
tap panelnewplanning.SelectedProduct
pick panelnewplanning._optionDD 2
tap panelnewplanning.SelectedOption
type panelnewplanning._quantityIF 12
tap panelnewplanning.ChangePrice
tap panelnewplanning.AddProductPlanning
";

    /// <summary>
    /// Each pick is followed by the tap that reads it; this pair is repeated whenever a plan is set
    /// up again.
    /// </summary>
    const string Supplier = "pick panelsupplies._supplierDD 2\ntap panelsupplies.SelectSupplier\n";
    /// <summary>
    /// Opening the supplies panel raises a popup before a supplier can be chosen; it is answered No
    /// here.
    /// </summary>
    const string Supplies = "tap rr_manager.LoadSupplies\npopup No\n" + Supplier;

    /// <summary>
    /// Space index 1 is the one room RoomAndLine adds; index 0 is used later as ALL SPACES.
    /// </summary>
    const string Bathroom = "pick panelsupplies._spacesDD 1\ntap panelsupplies.SelectSpace\n";

    /// <summary>
    /// The name is typed up to the end of its script line, so it may hold spaces; the popup raised
    /// by adding is dismissed with Ok.
    /// </summary>
    static string Extra(string name)
    {
        return "tap panelsupplies.ShowSupplierExtra true\ntype panelsupplies._supplierExtraIF " + name + "\ntap panelsupplies.AddSupplierExtra\npopup Ok\n";
    }

    // The text shown by the PDF's (compressed) page content.
    static string PdfText(byte[] pdf)
    {
        // Latin1 maps every byte to one char and back, so the regex can run over binary data and
        // GetBytes returns the exact stream bytes.
        var text = new StringBuilder();
        // The lazy match with Singleline spans newlines inside a stream and stops at its first
        // endstream.
        foreach (Match m in Regex.Matches(Encoding.Latin1.GetString(pdf), "stream\r?\n(.*?)\r?\nendstream", RegexOptions.Singleline))
        {
            try
            {
                // ZLibStream expects the zlib header that Flate page content carries.
                using (var z = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(m.Groups[1].Value)), CompressionMode.Decompress))
                using (var r = new StreamReader(z, Encoding.Latin1))
                    text.Append(r.ReadToEnd());
            }
            catch (InvalidDataException) { }
        }
        // Streams whose data isn't zlib throw InvalidDataException and are skipped, so only the
        // decompressed content is returned.
        return text.ToString();
    }

    [Fact]
    public void SuppliesListExtrasPerPlanAndOrderEnquiryPdf()
    {
        using (var run = new PlayerRun())
        {
            // Four shows in order: plan 1 with its line and adhesive extra, after which the PDF is
            // sent; plan 2 with the grout extra; plan 2 under ALL SPACES after deleting its first
            // listed row; plan 1 again.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + RoomAndLine + Supplies + Bathroom + Extra("Tile adhesive 20kg")
                + "show panelsupplies\ntap SimplePDF.PressButton\n"
                + "tap panelsupplies._selectPlan.Setup 1\n" + Supplier + Bathroom + Extra("Grout grey") + "show panelsupplies\n"
                + "pick panelsupplies._spacesDD 0\ntap panelsupplies.SelectSpace\ntap panelsupplies.DeleteSupplierExtra panelsupplies._projectplanninglist[0]\nshow panelsupplies\n"
                + "tap panelsupplies._selectPlan.Setup 0\n" + Supplier + "tap panelsupplies.SelectSpace\nshow panelsupplies\n");
            // shows[0] is everything before the first show, so shows[1] to shows[4] are the four
            // shows in order.
            string[] shows = o.Split("== panelsupplies");
            Assert.Contains("_dateTXT: Floor Tiles Gloss Gloss Porcelain Floor Tile 600x600", shows[1]);
            // 12 tiles at $42 each give 12 × 42 = $504.00.
            Assert.Contains("_amountTXT: $504.00", shows[1]);
            Assert.Contains("_typeTXT: HT-FTG-601", shows[1]);
            Assert.Contains("_dateTXT: Tile adhesive 20kg", shows[1]);
            // Plan 2 lists only its own extra; deleted under ALL SPACES it is gone, while plan 1 keeps its line and extra.
            Assert.Contains("_dateTXT: Grout grey", shows[2]);
            Assert.DoesNotContain("Tile adhesive", shows[2]);
            Assert.DoesNotContain("_dateTXT", shows[3]);
            Assert.Contains("Porcelain Floor Tile", shows[4]);
            Assert.Contains("_dateTXT: Tile adhesive 20kg", shows[4]);
            Assert.DoesNotContain("Grout", shows[4]);

            // The mail lines must name this same file in the run's data folder as the attachment.
            string pdf = Path.Combine(run.Data, "Order_Enquiry.pdf");
            Assert.Contains("[e-mail] to: help@advice.example cc: ann@example.com subject: Order Enquiry from ", o);
            Assert.Contains(" Application attachment: " + pdf + " (pdf)", o);
            byte[] bytes = File.ReadAllBytes(pdf);
            // A PDF starts with the four header bytes %PDF.
            Assert.StartsWith("%PDF", Encoding.Latin1.GetString(bytes, 0, 4));
            // Both logos are stamped on the page, and the page lists the supplier's lines.
            Assert.Equal(2, Regex.Matches(Encoding.Latin1.GetString(bytes), "/Subtype\\s*/Image").Count);
            string text = PdfText(bytes);
            // Drawn text is a parenthesised string in the content stream, so each expected value
            // is matched as one whole string; the page upper-cases names, so Tile adhesive 20kg
            // reads TILE ADHESIVE 20KG.
            foreach (string s in new[] { "ORDER / ENQUIRY FORM", "ANN BUILDER", "COTTAGE", "BATHROOM", "SUPPLIER/SKU", "FLOOR TILES GLOSS GLOSS PORCELAIN FLOOR TILE 600X600", "HT-FTG-601", "TILE ADHESIVE 20KG" })
                Assert.Contains("(" + s + ")", text);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void SupplierExtraNeedsASpace()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + RoomAndLine + Supplies + "tap panelsupplies.ShowSupplierExtra true\nshow panelsupplies\n");
            Assert.Contains("[popup] : Please select a supplier and a space.", o);
            Assert.DoesNotContain("ADD EXTRA SUPPLIER PRODUCT", o);
        }
    }

    [Fact]
    public void CostsSummaryAndSweetSpotSurviveRestartAndDownload()
    {
        using (var run = new PlayerRun())
        {
            // The commission field takes a percentage, and the two dates are set through the date
            // picker with ISO input.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + @"tap panelbuyingholding.Setup
type panelbuyingholding._purchaseIF._costIF 350000
type panelbuyingholding._stampdutyIF._costIF 12000
type panelbuyingholding._bankinterestIF._costIF 4000
type panelbuyingholding._otherIF._costIF 500
tap panelbuyingholding.SaveHoldingCosts
tap panelsellingcosts.Setup
type panelsellingcosts._salePriceIF._costIF 500000
type panelsellingcosts._legalIF._costIF 2000
type panelsellingcosts._commisionIF._costIF 3
tap panelsellingcosts.OnEndDateExchange panelsellingcosts._exchangedateTXT
date 2027-04-01
tap panelsellingcosts.OnEndDate panelsellingcosts._settlementdateTXT
date 2027-05-15
tap panelsellingcosts.SaveSellCosts
show panelsellingcosts
");
            // 3% of 500,000 gives 15,000.00.
            Assert.Contains("_commisionPriceTXT: 15,000.00", o);
            // 15,000 commission + 2,000 legal = 17,000.00.
            Assert.Contains("_totalTXT: 17,000.00", o);
            // After a restart, and after a fresh download into an empty local database.
            const string check = @"tap panelbuyingholding.Setup
show
tap panelsellingcosts.Setup
show
tap panelprojectsummary.Setup
type panelprojectsummary._hoursHC._costIF 100
show
tap panelsweetspot.Setup
type panelsweetspot._predictedCostHC[1]._costIF 600000
show
";
            // The check script sets up each panel again, types the hours and the plan 2 predicted
            // cost, and shows everything; this Play on the same run is the restart.
            string restarted = run.Play(check);
            // With the local database file gone, signing in must refill it from the server, and
            // the same check has to give the same figures.
            File.Delete(Path.Combine(run.Data, "realrenoapp_local.bytes"));
            string downloaded = run.Play("tap panellogin.SignIn\ntype panelsignin._emailIF ann@example.com\ntype panelsignin._passwordIF secret123\ntap panelsignin.SignInUser\n" + check);
            foreach (string r in new[] { restarted, downloaded })
            {
                Assert.Contains("_purchaseIF/_costIF [input]: 350000", r);
                // 350,000 + 12,000 + 4,000 + 500 = 366,500.00.
                Assert.Contains("_totalTXT: 366,500.00", r);
                Assert.Contains("_salePriceIF/_costIF [input]: 500000", r);
                // Dates typed as 2027-04-01 are shown day first.
                Assert.Contains("_exchangedateTXT: 01/04/2027", r);
                Assert.Contains("_settlementdateTXT: 15/05/2027", r);
                Assert.Contains("_totalTXT: 17,000.00", r);
                // 366,500 + 17,000 = 383,500 of cost; 500,000 - 383,500 = 116,500 profit over 100 hours.
                Assert.Contains("_totalProjectCostHC/_costTXT: 383,500.00", r);
                Assert.Contains("_profictHC/_costTXT: 116,500.00", r);
                // 116,500 profit over 100 hours is 1,165.00 an hour.
                Assert.Contains("_hourlyRateHC/_costTXT: 1,165.00", r);
                // 116,500 / 383,500 ≈ 0.30378, shown as 30.38%.
                Assert.Contains("_netProfitHC/_costTXT: 30.38%", r);
                Assert.Contains("_totalCostTXT2: Total Costs: 383,500.00", r);
                Assert.Contains("_purchaseTXT1: Purchase Price: 350,000.00", r);
                // Plan 2's own figure: 600,000 less its total of 383,500, which holds the purchase price.
                Assert.Contains("_predictedCostTXT1: $216,500.00", r);
                // Only _predictedCostHC[1] is typed, so no predicted text for the first plan
                // appears.
                Assert.DoesNotContain("_predictedCostTXT0", r);
                Assert.DoesNotContain("Exception", r);
            }
        }
    }

    /// <summary>
    /// The first estimate cell is set to space index 2, the bathroom in the test below.
    /// </summary>
    const string Extension = "tap panelextension.Setup\npick estimateCell[0]._spacesDD 2\ntap estimateCell[0].ChangedSpace\n";

    [Fact]
    public void ExtensionEstimate()
    {
        using (var run = new PlayerRun())
        {
            // After 20 square metres, the cell is switched to index 8 with no area typed.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Extension + @"type estimateCell[0]._meterIF 20
tap estimateCell[0].EnteredMeters
show
pick estimateCell[0]._spacesDD 8
tap estimateCell[0].ChangedSpace
show
");
            // Bathroom at $2,600 a square metre; a deck at its flat figure, with no area asked.
            Assert.Contains("estimateCell0/_estimateTXT: $52,000.00", o);
            // The newline and indent make the estimate the line printed right after the dropdown,
            // so $15,000.00 belongs to the deck.
            Assert.Contains("estimateCell0/_spacesDD [dropdown 8]: Deck\n  estimateCell0/_estimateTXT: $15,000.00", o);
        }
    }

    [Fact]
    public void ExtensionAreaOfThreeSquareMetresOrLessIsRefused()
    {
        using (var run = new PlayerRun())
        {
            // 18 gives an estimate first; 3 is then refused, because the area must be strictly
            // greater than 3.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Extension + "type estimateCell[0]._meterIF 18\ntap estimateCell[0].EnteredMeters\ntype estimateCell[0]._meterIF 3\ntap estimateCell[0].EnteredMeters\nshow\n");
            Assert.Contains("[popup] Measurement Error: Measurement needs to be greater than 3m squared.", o);
            // The refused area leaves the input empty up to the newline.
            Assert.Contains("estimateCell0/_meterIF [input]: \n", o);
            // The refused area clears the estimate the previous area gave.
            Assert.Contains("estimateCell0/_estimateTXT: $\n", o);
        }
    }
}
