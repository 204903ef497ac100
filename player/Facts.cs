// Stands in for what Unity's scene files say beyond plain wiring: the one table of scene facts a line of the app needs.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

static partial class scene
{
    // The importers play in their own scenes (--scene), never in scene 1.
    static readonly Type[] tools = { typeof(rr_all), typeof(rr_plants), typeof(rr_belrator), typeof(rrm_guest), typeof(imprtblog), typeof(imprtmember) };

    // A tool scene also holds the catalogue manager: rr_all.cs:77 reaches it through rrm_guestlocal.instance.
    static Type[] ToolScene(Type tool)
    {
        return new[] { typeof(rrm_guestlocal), tool };
    }

    // Object names the code compares.
    static readonly Dictionary<Type, string> names = new Dictionary<Type, string>
    {
        [typeof(panelprovider)] = "Panel_Provider", // rr_manager.cs:639
        [typeof(panelhome)] = "panel_ataglance", // rr_manager.cs:378
    };

    static readonly string[] regions = { "Select Region", "Australia", "New Zealand", "Canada", "United States", "United Kingdom", "Europe", "Rest of World" };

    // Applied after an object of the class is wired (scene objects and fresh cells alike).
    static readonly Dictionary<Type, Action<object>> facts = Table(
        // rr_manager.cs:99, :101: the server addresses keep their path and take --server's scheme, host and port
        Fact<rr_manager>(m => { m.appurl = Server(m.appurl); m.rapidrenomatappeurl = Server(m.rapidrenomatappeurl); }),
        Fact<loading>(l => l.apiurl = Server(l.apiurl)), // loading.cs:20
        Fact<imprtblog>(b => b.appdetailsurl = Server(b.appdetailsurl)), // imprtblog.cs:16
        Fact<imprtmember>(b => b.ralleniaappeurl = Server(b.ralleniaappeurl)), // imprtmember.cs:18
        Fact<rrm_guest>(b => b.appdetailsurl = Server(b.appdetailsurl)), // rrm_guest.cs:33
        // loading.cs:25, :125: the CanvasGroup sits on a child of the splash; loading.cs:75 shows the logo image only for a provider
        Fact<loading>(l => { Child("Canvas", l).gameObject.AddComponent<CanvasGroup>(); l._image.gameObject.SetActive(false); }),
        // panel.cs:58: the login panel is shown first and sets itself up
        Fact<panellogin>(p => p.loadfirst = true),
        // panellogin.cs:22, :73, rr_manager.cs:137-190: region entries 0 (none) to 7, each change runs OnRegionSelected
        Fact<panellogin>(p => { p._regionDD.options = Options(regions); p._regionDD.onValueChanged.AddListener(v => rr_manager.instance.OnRegionSelected(p._regionDD)); }),
        Fact<panelsettings>(p => { p._regionDD.options = Options(regions); p._regionDD.onValueChanged.AddListener(v => rr_manager.instance.OnRegionSelected(p._regionDD)); }), // panelsettings.cs:42
        // navButtonManager.cs:34-76, :50-56, :307-400: five toolbar buttons with their backgrounds, two background sprites, ten Track and More images
        Fact<navButtonManager>(n => { n._buttons = Many<Button>(n, "_buttons", 5); n._buttonBG = Many<Image>(n, "_buttonBG", 5); n._bgIMG = new[] { new Sprite(), new Sprite() }; n._trackIMG = Many<Image>(n, "_trackIMG", 10); }),
        // rr_manager.cs:349-353, :470: setting the project dropdown's value relies on ProjectChanged running
        Fact<rr_manager>(m => m._projectsDD.onValueChanged.AddListener(v => m.ProjectChanged())),
        // panelhome.cs:212-224, :253-292: the rooms, timeline and budget templates sit hidden in the home's lists their copies join;
        // :221-222, :313: a timeline row's layout group places its bar, which holds the Image that takes the room's colour
        Fact<panelhome>(p => { foreach (dataappointments d in new[] { p._spaceDTA_prefab, p._spaceTimeDTA_prefab, p._combinedaDTA_prefab }) d.transform.SetParent(Child("list", p), false);
            Child("bar", p._spaceTimeDTA_prefab._contentRCT).gameObject.AddComponent<Image>(); Child("row", p._spaceTimeDTA_prefab._contentLY).gameObject.AddComponent<HorizontalLayoutGroup>(); }),
        // paneladdproject.cs:52-59, :72, :79: the budget banner's two texts (each on its own banner object) and the two scroll sizes
        Fact<panelbudget>(p => { p._bannerTXT = Many<Text>(p, "_bannerTXT", 2); foreach (Text t in p._bannerTXT) t.transform.SetParent(Child("banner", p), false); }),
        Fact<paneladdproject>(p => p._scrollSize = new Vector2[2]),
        // rr_manager.cs:251-258 reads the colour and finish by name; paneladdproject.cs:119-146 finds each saved text among the options
        Fact<paneladdproject>(p => { p._typeDD.options = Options("Renovation", "Extension"); p._colourDD.options = Options("GREY", "TAUPE"); p._guestcolourDD.options = Options("GREY", "TAUPE"); p._finishDD.options = Options("GOOD", "BETTER", "BEST"); p._styleDD.options = Options("Modern", "Classic"); }),
        // paneladdproject.cs:49 reads partner row 0 before the first download ends: the scene holds one blank row (panelwelcomeback.cs:26 takes it for not loaded)
        Fact<partners>(p => { object r = new partners.partner.partnerRows(); Wire(r, new List<Type>()); p._partners.partnerrow = new[] { (partners.partner.partnerRows)r }; }),
        // paneladdappointment.cs:162, :332-333: two alert slots, empty at -1 and -2; :121, :190-203 read the unit names by index (0 minutes to 3 weeks)
        Fact<paneladdappointment>(p => { p._alertCells = Many<alertCell>(p, "_alertCells", 2); p._alertCells[0]._resetDuration = -1; p._alertCells[1]._resetDuration = -2; p._alertunitDD.options = Options("Minutes", "Hours", "Days", "Weeks"); }),
        // paneladdappointment.cs:83, :158: no alert slot is open until PressedAlert sets one
        Fact<paneladdappointment>(p => { UnityEngine.Object.Destroy(p._currentAlertCell.gameObject); p._currentAlertCell = null; }),
        // scrollappointments.cs:137: the date header prefab sits in the list, so its copies go between the rows
        Fact<scrollappointments>(s => s._date_prefab.transform.SetParent(s._appPRT, false)),
        // panel.cs:112, panelnewevent.cs:72: the event screens have a back button, so saving an event goes back to where it was opened
        Fact<panelevent>(p => p.showbackBTN = true),
        Fact<panelnewevent>(p => p.showbackBTN = true),
        // bdg_providerpanel.cs:41, :91 and panelabout.cs:22, :103, :108: the cell template sits hidden in the list its copies join
        Fact<bdg_providerpanel>(b => b._pcPrefab.transform.SetParent(Child("list", b), false)),
        Fact<panelabout>(p => p._aboutCellPrefab.transform.SetParent(Child("list", p), false)),
        // panelprovider.cs:121-135: clearing a search field runs its EndEdit
        Fact<panelprovider>(p => { p._nearbyIF.onEndEdit.AddListener(v => p.EndEditNearby()); p._nameIF.onEndEdit.AddListener(v => p.EndEditName()); }),
        // panel.cs:112, panelprovider.cs:96: the sign-up and provider screens have a back button, so from sign-up the provider list is two screens deep
        Fact<panelwelcome>(p => p.showbackBTN = true),
        Fact<panelprovider>(p => p.showbackBTN = true),
        // rr_manager.cs:445-452, :503-509, panelprogressgrapgh.cs:49-52, panelsettings.cs:271-278: the article list, the room editor, the graph, settings' About and
        // Disclaimer, the profit screen's sub-screens and backup are opened from another screen and have a back button to it
        Fact<panelreferenceblogs>(p => p.showbackBTN = true),
        Fact<panelnewcollectdata>(p => p.showbackBTN = true),
        Fact<panelprogressgrapgh>(p => p.showbackBTN = true),
        Fact<rr_manager>(m => { m._abut.showbackBTN = true; m._disc.showbackBTN = true; }),
        Fact<panelbuyingholding>(p => p.showbackBTN = true),
        Fact<panelsellingcosts>(p => p.showbackBTN = true),
        Fact<panelprojectsummary>(p => p.showbackBTN = true),
        Fact<panelsweetspot>(p => p.showbackBTN = true),
        Fact<panelextension>(p => p.showbackBTN = true),
        Fact<panelbackuprestore>(p => p.showbackBTN = true),
        // aboutCell.cs:22-25, aboutContentCell.cs:17: the content text sits inside _hideme, which the heading opens and closes
        Fact<aboutContentCell>(c => c._contentTXT.transform.SetParent(c._hideme.transform, false)),
        // panelabout.cs:108: a heading gets its content cell from AddContent, none from the scene
        Fact<aboutCell>(c => { UnityEngine.Object.Destroy(c._aboutContentCell.gameObject); c._aboutContentCell = null; }),
        // panelextension.cs:13-17, estimateCell.cs:17: rates per square metre for options 0 (none) to 7, flat figures from option 8; one estimate line on the panel
        Fact<panelextension>(p => { p._ratePerMeter = new float[] { 0, 2200, 2600, 3500, 3000, 2400, 2000, 1200 }; p._flatRate = new float[] { 15000, 9000 }; Many<estimateCell>(p, "estimateCell", 1); }),
        Fact<estimateCell>(c => c._spacesDD.options = Options("Select Space", "Bedroom", "Bathroom", "Kitchen", "Living", "Dining", "Laundry", "Garage", "Deck", "Carport")),
        // panelnewplanning.cs:192, :865: each dropdown change walks down the chain (space, element, action, product, option); the quantity and price fields reprice; :974 the own product's cost
        Fact<panelnewplanning>(p => { p._spacesDD.onValueChanged.AddListener(v => p.SelectedSpace()); p._elementsDD.onValueChanged.AddListener(v => p.SelectedElement()); p._actionDD.onValueChanged.AddListener(v => p.SelectedAction()); p._productDD.onValueChanged.AddListener(v => p.SelectedProduct()); p._optionDD.onValueChanged.AddListener(v => p.SelectedOption()); }),
        Fact<panelnewplanning>(p => { p._quantityIF.onValueChanged.AddListener(v => p.ChangePrice()); p._priceIF.onValueChanged.AddListener(v => p.ChangePriceValue()); p._priceIF.onEndEdit.AddListener(v => p.EndChangePriceValue()); p._addBespokeCostIF.onEndEdit.AddListener(v => p.EnterBespokeCOST()); }),
        // panelbudget.cs:119, :554: the room dropdowns run their handlers; :454 the trade field's text change runs EnterTrade; the cost fields parse as typed
        Fact<panelbudget>(p => { p._spacesDD.onValueChanged.AddListener(v => p.SeletcedSpaceDD()); p._spacesTradeDD.onValueChanged.AddListener(v => p.SeletcedSpaceTradeDD()); p._addTradeDD.onValueChanged.AddListener(v => p.SelectTrade()); p._addTradeIF.onValueChanged.AddListener(v => p.EnterTrade()); p._addTradeCostIF.onValueChanged.AddListener(v => p.EnterTradeCOST()); p._addExtraCostIF.onValueChanged.AddListener(v => p.EnterExtraCOST()); }),
        // panelprogress.cs:46, panelprogressgrapgh.cs:54: picking a room shows its lines or bars
        Fact<panelprogress>(p => p._spacesDD.onValueChanged.AddListener(v => p.SelectedSpace())),
        // panelnewplanning.cs:132-133, :286, :324; panelbudget.cs:73-75, :294, :308, :368; panelprogress.cs:28, :220; panelprogressgrapgh.cs:25, graphpanel.cs:72: the rows are cloned beside their hidden template inside the panel's lists
        Fact<panelnewplanning>(p => { p._spaceProductDTA_prefab.transform.SetParent(p._spaceProductsGO.transform, false); p._ppPrefab.transform.SetParent(p.transform, false); }),
        Fact<panelbudget>(p => { p._extraDTA_prefab.transform.SetParent(p.transform, false); p._tradeDTA_prefab.transform.SetParent(p.transform, false); p._combinedaDTA_prefab.transform.SetParent(p.transform, false); }),
        Fact<panelprogress>(p => p._itemLinePrefab.transform.SetParent(p.transform, false)),
        Fact<panelprogressgrapgh>(p => p._gpPREFAB.transform.SetParent(p.transform, false)),
        // itemLine.cs:47, :51: the actual's colour at or under budget (0) and over it (1)
        Fact<panelprogress>(p => p._actualCLR = new[] { new Color(0, 0.6f, 0, 1), new Color(0.8f, 0, 0, 1) }),
        Fact<panelprogressgrapgh>(p => p._spacesDD.onValueChanged.AddListener(v => p.SelectedSpace())),
        // panelsupplies.cs:300, :357: the product rows are cloned beside their prefab inside the list that GetProjectPlannings shows
        Fact<panelsupplies>(p => p._ppPREFAB.transform.SetParent(p._projectplanningGO.transform, false)),
        // holdingCostCell.cs:17: each cost field runs EditCost(true) when its edit ends
        Fact<holdingCostCell>(c => c._costIF.onEndEdit.AddListener(v => c.EditCost(true))),
        // holdingCostCell.cs:29-33: the selling costs' fields recalculate _selc (type 1)
        Fact<panelsellingcosts>(p => { foreach (holdingCostCell c in new[] { p._salePriceIF, p._legalIF, p._commisionIF, p._otherIF }) c.type = 1; }),
        // panelprojectsummary.cs:44: the hours field runs ProcessHours when its edit ends (and recalculates no other panel)
        Fact<panelprojectsummary>(p => { p._hoursHC.type = 0; p._hoursHC._costIF.onEndEdit.AddListener(v => p.ProcessHours()); }),
        // panelsweetspot.cs:25-60: three plans, each with its texts, toggle and predicted-figure field, which runs ProcessPredicted(plan) when its edit ends
        Fact<panelsweetspot>(p =>
        {
            p._pnlheadingTXT = Many<Text>(p, "_pnlheadingTXT", 3); p._purchaseTXT = Many<Text>(p, "_purchaseTXT", 3); p._totalCostTXT = Many<Text>(p, "_totalCostTXT", 3);
            p._predictedCostTXT = Many<Text>(p, "_predictedCostTXT", 3); p._toggles = Many<Toggle>(p, "_toggles", 3); p._totalcost = new float[3];
            p._predictedCostHC = Many<holdingCostCell>(p, "_predictedCostHC", 3);
            for (int i = 0; i < 3; i++) { int v = i; p._predictedCostHC[i].type = 0; p._predictedCostHC[i]._costIF.onEndEdit.AddListener(s => p.ProcessPredicted(v)); }
        }),
        // panelnewcollectdata.cs:569-665: each size field hands its text over when its edit ends (metres one by one, feet and inches by pair)
        Fact<panelnewcollectdata>(p => { p._floorLIF.onEndEdit.AddListener(v => p.ChangeLFloor(p._floorLIF)); p._floorWIF.onEndEdit.AddListener(v => p.ChangeWFloor(p._floorWIF)); p._ceilingHIF.onEndEdit.AddListener(v => p.ChangeHCeiling(p._ceilingHIF));
            foreach (InputField f in new[] { p._floorLIF_ft, p._floorLIF_in }) f.onEndEdit.AddListener(v => p.ChangeLFloor_ft_in());
            foreach (InputField f in new[] { p._floorWIF_ft, p._floorWIF_in }) f.onEndEdit.AddListener(v => p.ChangeWFloor_ft_in());
            foreach (InputField f in new[] { p._ceilingHIF_ft, p._ceilingHIF_in }) f.onEndEdit.AddListener(v => p.ChangeHCeiling_ft_in()); }),
        // DrawingCanvas.cs:34, :132: the eraser clears to transparent over the photo
        Fact<DrawingCanvas>(d => d.eraseColor = new Color(0, 0, 0, 0)),
        // DrawingCanvas.cs:62-85: six colour highlights (0-5), then pencil 5, 10, 20 and the eraser (6-9), lit and normal tints;
        // the canvas toolbar's six SetColorButtons (SetColorButton.cs:23) and one SetSticker with its art, an orange dot (SetSticker.cs:16)
        Fact<DrawingCanvas>(d => { d._selected = Many<Image>(d, "_selected", 10); d._selectedCLR = new[] { new Color(1, 0.8f, 0, 1), Color.white };
            Color[] colours = { Color.black, new Color(1, 0, 0, 1), new Color(0, 0.6f, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1), Color.white };
            SetColorButton[] buttons = Many<SetColorButton>(d, "colour", 6);
            for (int i = 0; i < 6; i++) { buttons[i].color = colours[i]; buttons[i].id = i; buttons[i].drawingCanvas = d; }
            SetSticker sticker = Many<SetSticker>(d, "sticker", 1)[0]; sticker.drawingCanvas = d;
            TextureDrawingAux art = new TextureDrawingAux(16, 16, 1); art.Clear(new Color(0, 0, 0, 0)); art.DrawCircleFill(8, 8, 14, new Color(1, 0.5f, 0, 1), false); sticker.texture = art.Texture; }),
        // sketchFitIMage.cs:36-53: one layout element sizes the photo under the sketch
        Fact<sketchFitIMage>(s => s._lyo = Many<LayoutElement>(s, "_lyo", 1)),
        // panelreference.cs:152, blogCell.cs:83: the category template sits hidden in the grid, a list row's template in the article's list, their copies joining them
        Fact<panelreference>(p => p._ccPrefab.transform.SetParent(p._glg.transform, false)),
        Fact<blogCell>(c => c._listPFB.transform.SetParent(c._listPNL.transform, false)),
        // blogCell.cs:103-104: an article without an image hides its two image panels
        Fact<blogCell>(c => c._imagePNLS = new[] { Child("_imagePNLS0", c).gameObject, Child("_imagePNLS1", c).gameObject }),
        // blogCell.cs:74, panelreferenceblogs.cs:338: a list row starts with the bullet the form strips off
        Fact<blogCell>(c => c.bullet = "•"),
        // panelreferenceblogs.cs:36, :364: the add-item form's fields sit on the form it opens and closes
        Fact<panelreferenceblogs>(p => { foreach (Component f in new Component[] { p._addExtraDetailIF, p._addExtraCostIF, p._addExtraQuantityIF, p._addBTN, p._extracostTXT, p._addExtraButton }) f.transform.SetParent(p._addExtraGO.transform, false); }),
        // panelreferenceblogs.cs:399: no list row is picked until PressedListItem picks one
        Fact<panelreferenceblogs>(p => { UnityEngine.Object.Destroy(p.currentListItem.gameObject); p.currentListItem = null; }),
        // panelbackuprestore.cs:148, :174: three backup slots
        Fact<panelbackuprestore>(p => p._bcells = Many<backupCell>(p, "_bcells", 3)),
        // the database files: rrm_localdatabase.cs:55, rrm_appDetailsDB.cs:34, rrm_guestlocal.cs:147
        Fact<rrm_LocalDatabase>(d => d.dynamicDB.databaseName = "realrenoapp_local.bytes"),
        Fact<rrm_appDetailsDB>(d => d.dynamicDB.databaseName = "realrenoapp_local.bytes"),
        Fact<rrm_guestlocal>(d => d.dynamicDB.databaseName = "ellatix_guest_db.bytes")
    );

    static KeyValuePair<Type, Action<object>> Fact<T>(Action<T> set)
    {
        return new KeyValuePair<Type, Action<object>>(typeof(T), o => set((T)o));
    }

    static Dictionary<Type, Action<object>> Table(params KeyValuePair<Type, Action<object>>[] rows)
    {
        var d = new Dictionary<Type, Action<object>>();
        foreach (var r in rows)
        {
            Action<object> before;
            d[r.Key] = d.TryGetValue(r.Key, out before) ? before + r.Value : r.Value;
        }
        return d;
    }
}
