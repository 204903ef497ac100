/*
 * Plays scripted sessions through the built player and checks its printed output for planning
 * lines, own products, quantity estimates, budget totals, progress actuals and the progress graph.
 * Each test opens a PlayerRun, builds one script by joining the constants below, and asserts on
 * what the player printed. Later Play calls in the same test reuse the run's data folder, so they
 * see what earlier calls saved. Scripts are newline-separated commands such as tap, pick, type and
 * show. The format constants take dropdown indexes, paths or amounts through string.Format.
 */
using System.IO;
using Xunit;

// J21 planning, J22 budget, J23 budget progress, J24 progress graph, the quantity estimates and their error popups, played through the player.
public class PlanningTests
{
    /// <summary>
    /// Opens the room data screen and starts a new entry; Rooms uses it once per room, so the
    /// Bathroom becomes space 1 and the Kitchen space 2.
    /// </summary>
    const string NewRoom = "tap rr_manager.LoadCollectData\ntap panelcollectdata.NewData\n";
    // Bathroom 4 x 3 x 2.4 and Kitchen 5 x 3.5 x 2.7.
    const string Rooms = NewRoom + @"pick panelnewcollectdata._spacesDD 1
type panelnewcollectdata._floorLIF 4
type panelnewcollectdata._floorWIF 3
type panelnewcollectdata._ceilingHIF 2.4
tap panelnewcollectdata.AddData
" + NewRoom + @"pick panelnewcollectdata._spacesDD 2
type panelnewcollectdata._floorLIF 5
type panelnewcollectdata._floorWIF 3.5
type panelnewcollectdata._ceilingHIF 2.7
tap panelnewcollectdata.AddData
";
    /// <summary>
    /// Opens the planning screen; it is repeated at the start of later Play calls because each call
    /// starts a new player process.
    /// </summary>
    const string Plan = "tap rr_manager.LoadNewPlanning\n";
    // Space, element, action, product (and option) picked down the chain.
    const string Pick = @"pick panelnewplanning._spacesDD {0}
pick panelnewplanning._elementsDD {1}
pick panelnewplanning._actionDD {2}
pick panelnewplanning._productDD {3}
";
    // Bathroom floor tiles, gloss: 12 square metres.
    static readonly string FloorTiles = string.Format(Pick, 1, 1, 1, 2) + "pick panelnewplanning._optionDD 2\n";
    // An own product for the Bathroom vanity.
    static readonly string Mirror = string.Format(Pick, 1, 2, 1, 1) + @"type panelnewplanning._addBespokeNameIF Feature Mirror
type panelnewplanning._addBespokeDetailIF Round mirror 900mm
type panelnewplanning._addBespokeCostIF 180
type panelnewplanning._addBespokeSupplierIF Corner Glass Shop
pick panelnewplanning._addBespokeUnitDD 4
";
    /// <summary>
    /// The {0} slot takes a full file path; the photo is picked through the Library choice of the
    /// popup.
    /// </summary>
    const string Photo = "tap panelnewplanning._photoManager.PressedPhoto\npopup Library\nphoto {0}\n";
    /// <summary>
    /// Saves the current picks as a planning line, or saves the edits to the line that was opened.
    /// </summary>
    const string Add = "tap panelnewplanning.AddProductPlanning\n";
    /// <summary>
    /// Printing the budget text after each step lets the tests follow the running total.
    /// </summary>
    const string Budget = "show panelnewplanning._budgetTXT\n";
    /// <summary>
    /// Opens the first planning's line list and selects line {0}, so the following type or tap
    /// edits that line.
    /// </summary>
    const string Line = "tap panelnewplanning.ShowSpaceProducts panelnewplanning._pplannings[0]\ntap panelnewplanning.SelectedSpaceProduct panelnewplanning._spaceProductDTA[{0}]\n";
    /// <summary>
    /// Adds one extra to the Bathroom on the budget screen: 3 at 25 each, so 75 is added to that
    /// room's total.
    /// </summary>
    const string Extra = @"tap rr_manager.LoadBudget
pick panelbudget._spacesDD 1
tap panelbudget.ShowAddExtra true
type panelbudget._addExtraDetailIF Grout and adhesive
type panelbudget._addExtraQuantityIF 3
type panelbudget._addExtraCostIF 25
tap panelbudget.AddExtra
";
    /// <summary>
    /// Adds a trade of 1200 from the trade dropdown; it expects the budget screen to be open
    /// already, so it follows Extra or a LoadBudget tap.
    /// </summary>
    const string Trade = @"tap panelbudget.ShowAddTrade true
pick panelbudget._addTradeDD 6
type panelbudget._addTradeCostIF 1200
tap panelbudget.AddTrade
";
    /// <summary>
    /// {0} is the item line index and is used for both the input and the tap; {1} is the actual
    /// cost typed in.
    /// </summary>
    const string Actual = "type panelprogress._itemLines[{0}]._actualIF {1}\ntap panelprogress._itemLines[{0}].EnterActualCost true\n";

    /// <summary>
    /// Returns the output from the last occurrence of mark onward, so asserts see only what
    /// followed the last step; if mark is absent, LastIndexOf gives -1 and Substring throws.
    /// </summary>
    static string After(string o, string mark)
    {
        return o.Substring(o.LastIndexOf(mark));
    }

    [Fact]
    public void PlanningAddsNextUpdatesAndDeletesLinesAndOwnProducts()
    {
        using (var run = new PlayerRun())
        {
            string logo = Path.Combine(PlayerRun.Root(), "src", "StreamingAssets", "rrm_logo_72.jpg");
            string diary = Path.Combine(PlayerRun.Root(), "tests", "data", "diary.png");
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + FloorTiles + "show panelnewplanning\ntap panelnewplanning.GetNextProduct\nshow panelnewplanning\n" + Add + Budget
                + Mirror + string.Format(Photo, logo) + "tap panelnewplanning.AddBespoke\n" + Add + Budget
                + string.Format(Pick, 1, 3, 1, 1) + "type panelnewplanning._addBespokeNameIF Feature Wall\ntype panelnewplanning._addBespokeDetailIF Deep green\ntype panelnewplanning._addBespokeCostIF 45.5\n" + string.Format(Photo, diary) + "tap panelnewplanning.AddBespoke\n" + Add + Budget
                + string.Format(Line, 0) + "type panelnewplanning._quantityIF 14\n" + Add + Budget
                + string.Format(Line, 1) + "show panelnewplanning._supplierproductTXT\ntap panelnewplanning.RemoveProductPlanning\n" + Budget
                + "tap panelnewplanning.ChangePlan 2\n" + Budget + string.Format(Pick, 2, 3, 1, 2) + Add + Budget + "tap panelnewplanning.ChangePlan 1\n" + Budget);
            // Before GetNextProduct the first of two supplier products is shown: 12 square metres
            // at 42 gives 504.
            Assert.Contains("_supplierTXT: Harbour Trade Supplies (1 of 2)", o);
            Assert.Contains("_quantityIF [input]: 12", o);
            Assert.Contains("_priceTXT: $504.00", o);
            // After GetNextProduct the second supplier's product is shown: 12 at 38.50 gives 462,
            // the first budget figure.
            Assert.Contains("_supplierTXT: Valley Hardware (2 of 2)", o);
            Assert.Contains("_skuCodeTXT: VH-FTG-450", o);
            Assert.Contains("_priceTXT: $462.00", o);
            Assert.Contains("_budgetTXT: BUDGET: $462.00", o);
            Assert.Contains("_budgetTXT: BUDGET: $642.00", o);
            Assert.Contains("_budgetTXT: BUDGET: $687.50", o);
            Assert.Contains("_budgetTXT: BUDGET: $764.50", o);
            Assert.Contains("_supplierproductTXT: Round mirror 900mm", o);
            Assert.Contains("_budgetTXT: BUDGET: $584.50", o);
            Assert.Contains("_budgetTXT: BUDGET: $0.00", o);
            Assert.Contains("_budgetTXT: BUDGET: $14.50", o);
            // The last budget printed comes after switching back to plan 1, so that plan's 584.50
            // has to come back unchanged.
            Assert.StartsWith("_budgetTXT: BUDGET: $584.50", After(o, "_budgetTXT: "));
            Assert.DoesNotContain("Exception", o);
            // Each own product keeps its photo; the catalogue line keeps its element product after the update.
            Assert.Equal(2, Directory.GetFiles(run.Data, "image_*.jpg", SearchOption.AllDirectories).Length);
            // A second player process on the same data folder, so the shown line is read back from
            // what the first run saved.
            o = run.Play(Plan + "tap panelnewplanning.ShowSpaceProducts panelnewplanning._pplannings[0]\nshow panelnewplanning._spaceProductDTA[0]\n");
            Assert.Contains("_timeTXT: 14", o);
            // Carriage returns are stripped so the "\n" in the expected text matches on every
            // platform.
            Assert.Contains("._date=2\n", o.Replace("\r", ""));

            // Offline a line gets a negative id and is deleted again.
            run.StopServer();
            // The server is stopped, so this line is added and removed while offline.
            o = run.Play(Plan + string.Format(Pick, 2, 3, 1, 2) + Add + "show panelnewplanning\ntap panelnewplanning.RemoveProductPlanning\n" + Budget);
            Assert.Contains("._projectplanningID=-1", o);
            // 584.50 plus the Kitchen paint line of 14.50 gives 599.00 while the line exists; the
            // last budget shows 584.50 again after it is removed.
            Assert.Contains("_budgetTXT: BUDGET: $599.00", o);
            Assert.StartsWith("_budgetTXT: BUDGET: $584.50", After(o, "_budgetTXT: "));
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void QuantitiesAreEstimatedFromRoomSizes()
    {
        using (var run = new PlayerRun())
        {
            string q = "show panelnewplanning._quantityIF\nshow panelnewplanning._unitTXT\n";
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan
                + FloorTiles + q                      // 4 x 3 = 12 square metres
                + string.Format(Pick, 2, 1, 1, 2) + q // 5 x 3.5 = 17.5, so 18
                + string.Format(Pick, 2, 3, 2, 2) + q // walls (5 + 3.5) x 2 x 2.7 = 45.9, so 46
                + string.Format(Pick, 2, 2, 1, 2) + q // 17.5 / 3.66 = 4.78, so 5 lineal metres
                + string.Format(Pick, 2, 3, 1, 2) + q // paint by the litre is not estimated
            );
            // Splitting on the show command gives the text before the first show plus one part per
            // estimate, so five shows give six parts.
            string[] parts = o.Replace("\r", "").Split("> show panelnewplanning._quantityIF\n");
            Assert.Equal(6, parts.Length);
            Assert.Contains("_quantityIF [input]: 12\n", parts[1]);
            Assert.Contains("_unitTXT: per square metre", parts[1]);
            Assert.Contains("_quantityIF [input]: 18\n", parts[2]);
            Assert.Contains("_quantityIF [input]: 46\n", parts[3]);
            Assert.Contains("_unitTXT: per square metre", parts[3]);
            Assert.Contains("_quantityIF [input]: 5\n", parts[4]);
            Assert.Contains("_unitTXT: per lineal metre", parts[4]);
            // A product sold by the litre keeps the default quantity of 1 instead of an estimate
            // from the room size.
            Assert.Contains("_quantityIF [input]: 1\n", parts[5]);
            Assert.Contains("_unitTXT: per litre", parts[5]);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void SavedQuantityOfOneIsKept()
    {
        using (var run = new PlayerRun())
        {
            // The saved line comes back when the supplier products are stepped through.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + FloorTiles + "type panelnewplanning._quantityIF 1\n" + Add
                + string.Format(Line, 0) + "tap panelnewplanning.GetNextProduct\nshow panelnewplanning._quantityIF\n" + Add + Budget);
            // Only the output after stepping to the next supplier product is checked, so the
            // quantity must survive the step.
            string shown = After(o.Replace("\r", ""), "GetNextProduct");
            Assert.Contains("_quantityIF [input]: 1\n", shown);
            // One unit at 42 gives 42.00, so the saved quantity of 1 is not replaced by the 12
            // square metre estimate.
            Assert.Contains("_budgetTXT: BUDGET: $42.00", shown);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Theory]
    [InlineData("type panelnewplanning._addBespokeNameIF \"\"\n", "[popup] Input Error: Please add a name for the product.")]
    [InlineData("type panelnewplanning._addBespokeCostIF \"\"\n", "[popup] Input Error: Please enter a cost.")]
    public void OwnProductNeedsNameAndPrice(string change, string popup)
    {
        using (var run = new PlayerRun())
        {
            // Each data row clears one field of the mirror form before AddBespoke, so the save is
            // refused.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + Mirror + change + "tap panelnewplanning.AddBespoke\n" + Budget);
            Assert.Contains(popup, o);
            // Nothing was saved, so the budget printed after the refused save is still 0.00.
            Assert.Contains("_budgetTXT: BUDGET: $0.00", After(o, "AddBespoke"));
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void BudgetTotalsRoomsExtrasAndTrades()
    {
        using (var run = new PlayerRun())
        {
            // Prints the Bathroom row of the combined budget table and the overall total after
            // each step.
            string row = "show panelbudget._combinedaDTA[1]\nshow panelbudget._combinedTXT\n";
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + FloorTiles + Add + Mirror + "tap panelnewplanning.AddBespoke\n" + Add
                + "tap rr_manager.LoadBudget\n" + row + Extra + row + Trade + row
                + "tap panelbudget.UpdateExtraData panelbudget._extraDTA[0]\ntype panelbudget._addExtraQuantityIF 4\ntap panelbudget.AddExtra\n" + row
                + "tap panelbudget.UpdateTradeData panelbudget._tradeDTA[0]\ntype panelbudget._addTradeCostIF 1500\ntap panelbudget.AddTrade\n" + row
                + "tap panelbudget.DeleteExtraData panelbudget._extraDTA[0]\n" + row + "tap panelbudget.DeleteTradeData panelbudget._tradeDTA[0]\n" + row
                + "tap panelbudget.GoToBanner\n");
            // Seven row prints give eight parts; the first part is the output before the first
            // print.
            string[] parts = o.Replace("\r", "").Split("> show panelbudget._combinedaDTA[1]\n");
            Assert.Equal(8, parts.Length);
            // The Bathroom's planning is 504 for the tiles plus 180 for the mirror, which gives
            // 684 with no trades yet.
            Assert.Contains("_dateTXT: Bathroom\n  _timeTXT: $ 684.00\n  _typeTXT: $ 0.00\n  _commentTXT: $ 684.00", parts[1]);
            Assert.Contains("_combinedTXT: $684.00", parts[1]);
            Assert.Contains("_timeTXT: $ 759.00\n  _typeTXT: $ 0.00\n  _commentTXT: $ 759.00", parts[2]);
            Assert.Contains("_timeTXT: $ 759.00\n  _typeTXT: $ 1,200.00\n  _commentTXT: $ 1,959.00", parts[3]);
            Assert.Contains("_combinedTXT: $1,959.00", parts[3]);
            // Changing the extra's quantity from 3 to 4 makes it 100, so 1959 plus 25 gives 1984.
            Assert.Contains("_combinedTXT: $1,984.00", parts[4]);
            // Raising the trade from 1200 to 1500 adds 300: 2284.
            Assert.Contains("_combinedTXT: $2,284.00", parts[5]);
            Assert.Contains("_combinedTXT: $2,184.00", parts[6]);
            // After both deletions only the planning total of 684 is left.
            Assert.Contains("_combinedTXT: $684.00", parts[7]);
            Assert.Contains("[url] https://advice.example/budget", parts[7]);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void BudgetWithNoRoomsWarnsAndKeepsOneMiscellaneousTradesEntry()
    {
        using (var run = new PlayerRun())
        {
            // The second trade reuses the Trade script with its cost replaced, so both are added
            // with no rooms in the project.
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + "tap rr_manager.LoadBudget\n" + Trade + Trade.Replace("1200", "300")
                + "pick panelbudget._spacesTradeDD 1\nshow panelbudget\n");
            Assert.Contains("[popup] Budget Warning: Please add some project planning to this plan.", o);
            string shown = After(o, "> show panelbudget");
            // With no rooms, the only trades entry is the miscellaneous one, and both trades go
            // into it: 1200 plus 300 gives 1500.
            Assert.Contains("_spacesTradeDD [dropdown 0]: MISCELLANEOUS TRADES", shown);
            Assert.DoesNotContain("_spacesDD [dropdown", shown);
            Assert.Contains("_combinedTXT: $1,500.00", shown);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void ProgressKeepsLinesWithActualsAndCompletesRoom()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + FloorTiles + Add + Extra + Trade + @"tap rr_manager.LoadSupplies
popup No
pick panelsupplies._supplierDD 2
tap panelsupplies.SelectSupplier
pick panelsupplies._spacesDD 1
tap panelsupplies.SelectSpace
tap panelsupplies.ShowSupplierExtra true
type panelsupplies._supplierExtraIF Tile trim 2.4m
tap panelsupplies.AddSupplierExtra
popup Ok
tap rr_manager.LoadBudget
pick panelbudget._spacesDD 1
tap panelbudget.UpdateExtraData panelbudget._extraDTA[1]
type panelbudget._addExtraCostIF 18
type panelbudget._addExtraQuantityIF 2
tap panelbudget.AddExtra
tap rr_manager.LoadProgress
pick panelprogress._spacesDD 1
" + string.Format(Actual, 0, 520) + string.Format(Actual, 1, 80) + string.Format(Actual, 2, 1250) + "show panelprogress\n" + string.Format(Actual, 3, 20));
            // Up to the fourth actual the Bathroom's completion topic is not subscribed; only
            // after every item line has an actual is it subscribed.
            Assert.DoesNotContain("[topic] subscribe realrenoau_completed_Bathroom", o.Substring(0, o.LastIndexOf("> type panelprogress._itemLines[3]")));
            Assert.Contains("[topic] subscribe realrenoau_completed_Bathroom", After(o, "> type panelprogress._itemLines[3]"));
            Assert.DoesNotContain("Exception", o);

            // The data folder is cleared except for the sign-in accounts, so the panels shown
            // after signing in come from the server data.
            o = run.SignInFresh("popup Later\ntap rr_manager.LoadProgress\npick panelprogress._spacesDD 1\nshow panelprogress._itemLines[0]\nshow panelprogress\ntap panelprogressgrapgh.Setup\npick panelprogressgrapgh._spacesDD 2\nshow panelprogressgrapgh\n"
                + "tap rr_manager.LoadSupplies\npopup No\npick panelsupplies._supplierDD 2\ntap panelsupplies.SelectSupplier\npick panelsupplies._spacesDD 1\ntap panelsupplies.SelectSpace\nshow panelsupplies\n");
            // The line keeps its supplier (Harbour Trade Supplies, 2) after its actual is saved.
            Assert.Contains("._supplierproductid=2\n", o.Replace("\r", ""));
            // The prefab clone prefix is removed so the item assertions can match plain field
            // paths.
            string shown = After(o.Replace("\r", ""), "> show panelprogress\n").Replace("_itemLinePrefab(Clone)/", "");
            Assert.Contains("_itemTXT: Gloss Porcelain Floor Tile 600x600\nHT-FTG-601 x 12\n  _budgetTXT: $ 504.00\n  _actualIF [input]: 520", shown);
            Assert.Contains("_itemTXT: Grout and adhesive x 3\n  _budgetTXT: $ 75.00\n  _actualIF [input]: 80", shown);
            Assert.Contains("_itemTXT: Tiler\n  _budgetTXT: $ 1,200.00\n  _actualIF [input]: 1250", shown);
            // A supplier extra counts its unit price times its quantity, and saving its actual keeps the unit price.
            Assert.Contains("_itemTXT: Tile trim 2.4m x 2\n  _budgetTXT: $ 36.00\n  _actualIF [input]: 20", shown);
            // The Bathroom budget is 504 plus 75 plus 1200 plus 36, which gives 1815.
            Assert.Contains("_spaceTXT: Bathroom\n  _gpPREFAB(Clone)/_actualamountTXT: $ 1,815.00", shown);
            Assert.Contains("_dateTXT: Tile trim 2.4m\n  _ppPREFAB(Clone)/_amountTXT: $36.00\n  _ppPREFAB(Clone)/_timeTXT: 2\n", shown);
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void GraphShowsProjectRoomAndEveryRoom()
    {
        using (var run = new PlayerRun())
        {
            string o = run.Play(PlayerRun.SignUp + PlayerRun.AddProject + Rooms + Plan + FloorTiles + Add + string.Format(Pick, 2, 1, 1, 2) + Add + Extra
                + "tap rr_manager.LoadProgress\npick panelprogress._spacesDD 1\n" + string.Format(Actual, 0, 520)
                + "tap panelprogressgrapgh.Setup\nshow panelprogressgrapgh\npick panelprogressgrapgh._spacesDD 2\nshow panelprogressgrapgh\npick panelprogressgrapgh._spacesDD 4\nshow panelprogressgrapgh\n");
            // Three graph prints give four parts.
            string[] parts = o.Replace("\r", "").Split("> show panelprogressgrapgh\n");
            Assert.Equal(4, parts.Length);
            // The project total is 579 for the Bathroom plus 576 for the Kitchen; lines with no
            // actual, 75 for the grout and 576 for the Kitchen, remain 651; 520 is spent.
            Assert.Contains("_spaceTXT: TOTAL ENTIRE PROJECT\n  _gpPREFAB(Clone)/_actualamountTXT: $ 1,155.00\nBUDGET\n  _gpPREFAB(Clone)/_remainderamountTXT: $ 651.00\nITEMS REMAINING\n  _gpPREFAB(Clone)/_spentamountTXT: $ 520.00\nSPENT", parts[1]);
            // The Bathroom is 504 for the tiles plus 75 for the grout, which gives 579; only the
            // grout, with no actual, remains.
            Assert.Contains("_spaceTXT: Bathroom\n  _gpPREFAB(Clone)/_actualamountTXT: $ 579.00\nBUDGET\n  _gpPREFAB(Clone)/_remainderamountTXT: $ 75.00\nITEMS REMAINING\n  _gpPREFAB(Clone)/_spentamountTXT: $ 520.00", parts[2]);
            // Dropdown entry 4 prints the rooms one after another, so the Bathroom and the Kitchen
            // both appear in this part.
            Assert.Contains("_spaceTXT: Bathroom\n  _gpPREFAB(Clone)/_actualamountTXT: $ 579.00", parts[3]);
            Assert.Contains("_spaceTXT: Kitchen\n  _gpPREFAB(Clone)/_actualamountTXT: $ 576.00\nBUDGET\n  _gpPREFAB(Clone)/_remainderamountTXT: $ 576.00\nITEMS REMAINING\n  _gpPREFAB(Clone)/_spentamountTXT: $ 0.00", parts[3]);
            Assert.DoesNotContain("Exception", o);
        }
    }
}
