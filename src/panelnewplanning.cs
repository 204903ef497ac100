/*
 * Drives a project-planning screen where the user narrows a choice through cascading space,
 * element, action, product and option dropdowns, then adds or updates a priced plan line for the
 * current plan. Each level's handler reads the chosen text and looks up its id through
 * rrm_guestlocal. Up to the product level it also refills the next dropdown, and it clears lower
 * levels with ClearDD unless a saved line is being restored, which the selectedprojectplanning
 * flag marks. A saved line is keyed by a colon-separated bespoke tree string. When
 * rrm_LocalDatabase finds such a line, GetBespokeProduct loads it; otherwise FindSupplierProduct
 * fills the form from catalog data. Custom products and options are entered in a dialog that
 * ShowAddBespoke opens and applies, saves run as rrm_Database coroutines, and budget totals are
 * kept in per-space list rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Rows in both lists are dataappointments clones whose general fields are reused with planning
/// meanings, as set in AddSpaceProductData and AddProjectDataBudget.
/// </summary>
public class panelnewplanning : panel
{
	#region referrences
	[Header("Referrences")]
    public ScrollRect _scroll;

	/// <summary>
	/// Length, width and height of the room chosen in the spaces dropdown, copied from its project
	/// data record by SelectedSpace and used by FindSupplierProduct to estimate a quantity.
	/// </summary>
	public float 		_l;
	public float 		_w;	
	public float 		_h;

	public selectPlan		_selectPlan;
	public GameObject		_spaceProductsGO;
	public GameObject		_semblePNL;
	public GameObject		_paintPNL;
	public GameObject		_imagePNL;
	public RawImage			_imageRAW;
	public AspectRatioFitter _imageARF;
	public Text				_spaceProductsHeadingTXT;
	/// <summary>
	/// Template row that Start hides; AddSpaceProductData clones it and parents each clone beside
	/// it.
	/// </summary>
	public dataappointments	_spaceProductDTA_prefab;
	public Dropdown		_spacesDD;
	public Dropdown		_elementsDD;
	public Dropdown		_actionDD;
	public Dropdown		_productDD;
	public Text			_showProductTXT;
    public Dropdown	    _optionDD;
	public Text			_showOptionTXT;
	public Dropdown		_finishDD;
	public Dropdown		_colourDD;
	public Dropdown		_productsDD;
	public InputField	_elementsIF;
	public InputField	_productsIF;
	public InputField	_quantityIF;
	public InputField	_priceIF;
	public InputField 	_colourIF;
	public Text 		_unitTXT;
	public Text			_supplierTXT;
	public Text			_supplierproductTXT;
	public Text 		_skuCodeTXT;
	/// <summary>
	/// Catalog product name, kept so ChangedSupplierProduct can put it back when the description
	/// label is emptied.
	/// </summary>
	public string		_supplierproductSTR;
	public Text			_priceTXT;
	public Text			_addTXT;
	public Text			_budgetTXT;
	/// <summary>
	/// Id of the saved plan line being shown; AddProductPlanning edits that line when the id is
	/// nonzero and adds a new one when it is 0.
	/// </summary>
	public int 			_projectplanningID;
    /// <summary>
    /// Parsed by ChangePrice from the quantity field; it falls back to 1 when the text is not an
    /// integer.
    /// </summary>
    public int			_quantity;
	/// <summary>
	/// Unit price; the shown total is _quantity * _price.
	/// </summary>
	public float		_price;
	/// <summary>
	/// Actual amount read from a saved line and passed through unchanged when that line is edited.
	/// </summary>
	public float		_actual;
	public Button		_addeBTN;
	public Button		_bespokeBTN;
	public Button		_deleteBTN;

	public GameObject	_nextProductBTN;
	public Text			_addbespokeproductBTNTXT;
	public Text			addBespokeHeadingTXT;
	public Text			addBespokeOptionTXT;
	public Text			addBespokeDescriptionTXT;

	public photomanager	_photoManager;
	/// <summary>
	/// Template for budget rows, cloned by AddProjectDataBudget.
	/// </summary>
	public dataappointments	_ppPrefab;
	#endregion

	#region variables
	[Header("Constants")] 
	public bool isOption = false;
	public List<dataappointments>	_spaceProductDTA 	= new List<dataappointments>();
	/// <summary>
	/// Project data ids in the same order as the spaces dropdown entries after its placeholder, so
	/// dropdown index i maps to _projectDataIDs[i - 1]; ClearDD rebuilds it.
	/// </summary>
	public List<int> 				_projectDataIDs 	= new List<int>();
	
	/// <summary>
	/// Plan number, counted from 1; ChangePlan passes v - 1 to _selectPlan.
	/// </summary>
	public int	_currentplan 					= 1;
	/// <summary>
	/// The id fields below use -1 for nothing chosen; _supplierID starts at 1.
	/// </summary>
	public int	_projectdataID					= -1;
	public int	_elementproductID				= -1;
	public int	_spaceID							= -1;
	public int	_elementItemID						= -1;
	public int	_actionItemID						= -1;
	public int	_supplierID							= 1;
	public int	_productItemID						= -1;	
	public string _productItemName					= string.Empty;
	public int	_optionItemID						= -1;
	public string	_optionItemName					= string.Empty;

	/// <summary>
	/// True while a saved line is restored through the dropdown chain. The Selected* handlers then
	/// skip ClearDD and preselect saved values, and GetBespokeProduct sets it false once the line
	/// has loaded.
	/// </summary>
	private bool selectedprojectplanning			= false;
	public List<dataappointments> _pplannings		= new List<dataappointments>();

	/// <summary>
	/// Ids taken from a chosen list row, -1 when none. SelectedProduct resets the element id after
	/// using it to preselect an option, and FindSupplierProduct resets the element product id once
	/// it has matched it.
	/// </summary>
	private int _selectedelementid					= -1;
	private int _selectedelementproductid			= -1;

	public InputField	_addBespokeNameIF;
	public InputField	_addBespokeDetailIF;
	public InputField	_addBespokeCostIF;
	public InputField	_addBespokeSupplierIF;
	public Dropdown		_addBespokeUnitDD;
	public GameObject	_addBespokeGO;
	public Text			_bespokeTXT;
	private float		_bespokecost;

	/// <summary>
	/// Parts of the bespoke tree for the current line, filled from a parsed tree or as the user
	/// picks each level, and joined again into bespoketree.
	/// </summary>
	public int _bespokeSpaceID						= -1;
	public int _bespokeElementItemID				= -1;
	public int _bespokeActionItemID					= -1;
	public string _bespokeProductItemName			= string.Empty;
	public string _bespokeOptionItemName			= string.Empty;
	public string _bespokeSupplier					= string.Empty;
	public string _bespokeUnit						= string.Empty;	
	public string _bespokeSKU						= string.Empty;
	public string _bespokeImage						= string.Empty;
	public string _bespokeOriginalImage				= string.Empty;
	public string _bespokeProductDescription		= string.Empty;
	/// <summary>
	/// Set to -1 when no tree has been parsed, and to 0, also pushed to the finish dropdown, when
	/// one has.
	/// </summary>
	public int _bespokeFinsh						= -1;
	/// <summary>
	/// Key of the current line in the form "space:element:action:product:option:0:0". For example,
	/// "3:12:4:Tiles::0:0" is product Tiles with no option. It is looked up with
	/// GetProjectPlanningFromBespoke and sent with saves.
	/// </summary>
	public string bespoketree						= string.Empty;
	private bool checkSupplier						= true;

	/// <summary>
	/// Colour suggestions; EditedColourIF shows them in the colour dropdown and ChangedColourIF
	/// takes the first one.
	/// </summary>
	public List<string>	_colouroptions				= new List<string>();
	
	/// <summary>
	/// Supplier id sent with a save; AddProductPlanning copies _supplierID into it just before
	/// saving.
	/// </summary>
	public int _currentSupplierID					= 1;

	private string oldbespokeProduct				= string.Empty;
	private string oldbespokeOption					= string.Empty;
	/// <summary>
	/// False right after code writes _colourIF, so the next EditedColourIF call only sets it back
	/// to true instead of refreshing suggestions.
	/// </summary>
	private bool processtyping						= false;

	/// <summary>
	/// Index of the catalog alternative on show, and the number of alternatives; GetNextProduct
	/// cycles through them.
	/// </summary>
	public int whichproduct							= 0;
	public int maxproduct							= 0;
    #endregion
    #region General
    /// <summary>
    /// Returning IEnumerator makes Unity run Start as a coroutine; it waits for the end of the
    /// first frame before hiding the templates and optional panels.
    /// </summary>
    IEnumerator Start ()
	{
		yield return new WaitForEndOfFrame();
		
		_ppPrefab.gameObject.SetActive(false);
		_spaceProductDTA_prefab.gameObject.SetActive(false);
		_nextProductBTN.SetActive(false);
		_semblePNL.SetActive(false);
		_paintPNL.SetActive(false);
		_colourIF.gameObject.SetActive(false);

	}

    /// <summary>
    /// A ScrollRect's vertical normalized position runs from 0 at the bottom to 1 at the top.
    /// </summary>
    public void ScrollToBottom()
    {
		rr_manager.instance.DebugLog("ScrollToBottom: " + _scroll.verticalNormalizedPosition);
        _scroll.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Restores a saved line from plain ids, as SelectedSpaceProduct does from a row. It resets
    /// every dropdown to its placeholder, clears the bespoke parts, parses the tree if given, marks
    /// the restore and selects the matching space. The dropdown chain then preselects the lower
    /// levels.
    /// </summary>
    public void ReloadProduct(int eid, int epid, int pdid, int ppid, string bespoketree)
    {
        // Assigning a Dropdown's value runs its onValueChanged listeners whenever the index
        // actually changes.
        _spacesDD.value = 0;
        _elementsDD.value = 0;
        _actionDD.value = 0;
        _productDD.value = 0;
        _optionDD.value = 0;
        _selectedelementid = eid;
        _selectedelementproductid = epid;
        _projectdataID = pdid;
        _bespokeSpaceID = -1;
        _bespokeElementItemID = -1;
        _bespokeActionItemID = -1;
        _bespokeProductItemName = string.Empty;
        _bespokeOptionItemName = string.Empty;
        _bespokeSupplier = string.Empty;
        _bespokeUnit = string.Empty;
        _bespokeFinsh = -1;
        _projectplanningID = ppid;
        rr_manager.instance.DebugLog("ReloadProduct SEARCHING FOR SPACE " + _spaceProductsHeadingTXT.text + ":" + selectedprojectplanning);
        rr_manager.instance.DebugLog("ReloadProduct SelectedSpaceProduct " + bespoketree);
        if (!string.IsNullOrEmpty(bespoketree))
        {
            // Fields are read by position, so the tree needs at least five fields, and the first
            // three must be integers or int.Parse throws. "3:12:4:Tiles:Matt:0:0" gives space 3,
            // element 12, action 4, product "Tiles" and option "Matt". A name holding a colon
            // would shift the later fields.
            string[] btarray = bespoketree.Split(":"[0]);
            _bespokeFinsh = 0;
            _finishDD.value = _bespokeFinsh;
            _bespokeSpaceID = int.Parse(btarray[0]);            
            _bespokeElementItemID = int.Parse(btarray[1]);
            _bespokeActionItemID = int.Parse(btarray[2]);
            _bespokeProductItemName = btarray[3];
            rr_manager.instance.DebugLog("ReloadProduct--------OPTION PARSE = " + btarray[4]);
            _bespokeOptionItemName = btarray[4];
        }

		// Set before the space is selected below, so the handlers it triggers preselect saved
		// values instead of clearing the lower levels.
		selectedprojectplanning = true;

		// With _projectDataIDs [7, 9] and pdid 9, the spaces dropdown goes to 2; an id not in the
		// list leaves it at 0.
		for (int i = 0; i < _projectDataIDs.Count; i++)
		{
			if (_projectdataID == _projectDataIDs[i])
			{
				_spacesDD.value = i + 1;
				break;
			}
		}

		// Hides the list and destroys its rows.
		ShowSpaceProducts(false);
    }

	/// <summary>
	/// Row fields map back as set in AddSpaceProductData: _ID is the element id, _date the element
	/// product id, _end the project data id, _start the plan line id and _supplierid the supplier.
	/// The rest matches ReloadProduct.
	/// </summary>
	public void SelectedSpaceProduct(dataappointments da)
	{
		_spacesDD.value = 0;
		_elementsDD.value = 0;
		_actionDD.value = 0;
		_productDD.value = 0;
		_optionDD.value = 0;
		_selectedelementid = da._ID;
		_supplierID = da._supplierid;
		_selectedelementproductid = da._date;
		_projectdataID = da._end;
		_bespokeSpaceID = -1;
        _bespokeElementItemID = -1;
        _bespokeActionItemID = -1;
        _bespokeProductItemName = string.Empty;
        _bespokeOptionItemName = string.Empty;
        _bespokeSupplier = string.Empty;
        _bespokeUnit = string.Empty;
        _bespokeFinsh = -1;
		_projectplanningID = da._start;
		rr_manager.instance.DebugLog("SEARCHING FOR SPACE " + _spaceProductsHeadingTXT.text + ":" + selectedprojectplanning);
		rr_manager.instance.DebugLog("SelectedSpaceProduct " + da._bespoketree);
		if (!string.IsNullOrEmpty(da._bespoketree))
		{
			// Same positional parse as in ReloadProduct: at least five fields, with integers in
			// the first three.
			string[] btarray = da._bespoketree.Split(":"[0]);
			_bespokeFinsh = 0;
			_finishDD.value = _bespokeFinsh;
			_bespokeSpaceID = int.Parse(btarray[0]);			
			_bespokeElementItemID = int.Parse(btarray[1]);
			_bespokeActionItemID = int.Parse(btarray[2]);
			_bespokeProductItemName = btarray[3];
			rr_manager.instance.DebugLog("--------OPTION PARSE = " + btarray[4]);
			_bespokeOptionItemName = btarray[4];
		}

		selectedprojectplanning = true;

		for (int i = 0; i < _projectDataIDs.Count; i++)
		{
			if (_projectdataID == _projectDataIDs[i])
			{
				_spacesDD.value = i + 1;
				break;
			}
		}
		ShowSpaceProducts(false);
	}

	#endregion
	#region Space
	/// <summary>
	/// Sets the list heading from the row's label and asks for that space's plan lines in the
	/// current plan.
	/// </summary>
	public void ShowSpaceProducts(dataappointments da)
	{
		_spaceProductsHeadingTXT.text = da._dateTXT.text;
		rrm_LocalDatabase.instance.GetProjectPlannings(_currentplan, da._ID);
		if (_spaceProductDTA.Count > 0)
		{
			// Looks up the first row's plan line by its _start id and copies supplier and unit
			// from the first record found. With no rows, both keep their values; with rows but no
			// record, index 0 throws.
			rrm_LocalDatabase.instance.GetProjectPlanningFromID(_currentplan, _spaceProductDTA[0]._start);
			_bespokeSupplier = rrm_LocalDatabase.instance.rrm_projectplannings[0].supplier;
			_bespokeUnit = rrm_LocalDatabase.instance.rrm_projectplannings[0].unit;
		}
	}
	/// <summary>
	/// Builds one product row. The label shows the product name, plus the SKU part noted below,
	/// followed by quantity, unit price and line total. With quantity 3 and price 12.5 the price
	/// cell reads "$ 12.50" and the total cell "$ 37.50". f is kept as _posInList.
	/// </summary>
	public void AddSpaceProductData(int _elementID, int f, string product, int quantity, float price, int epid, string _bespoketree, string sku, int ppid, int pdid, int spid)
	{
		dataappointments da 					= Instantiate(_spaceProductDTA_prefab);
		da._ID 									= _elementID;
		da._supplierid 							= spid;
		da._start								= ppid;
		da._posInList							= f;
		da._date 								= epid;
		da._end									= pdid;
		da._bespoketree							= _bespoketree;
		if (!string.IsNullOrEmpty(sku))
		{
			// Only the part of sku before the first '|' is shown under the product name.
			string[] skuparts = sku.Split ("|" [0]);
			product									+= "\n" + skuparts[0];
		}
		rr_manager.instance.DebugLog("AddSpaceProductData " + product + ":" + bespoketree);
		da._dateTXT.text 						= product;
		da._timeTXT.text						= quantity.ToString();
		da._typeTXT.text 						= "$ " + price.ToString("n2");
		da._commentTXT.text						= "$ "+ (quantity * price).ToString("n2");
		// Passing false places the clone by its local layout values under the template's parent,
		// so it lines up as a list row.
		da.transform.SetParent					(_spaceProductDTA_prefab.transform.parent, false);
		da.gameObject.SetActive					(true);
		// The coroutine runs on this panel, so it stops if the panel is disabled or destroyed.
		StartCoroutine(da.resizeCell());
		_spaceProductDTA.Add					(da);
	}
	/// <summary>
	/// Hiding the list also destroys every row and empties _spaceProductDTA, so the next fill does
	/// not stack on old rows.
	/// </summary>
	public void ShowSpaceProducts(bool v)
	{
		_spaceProductsGO.SetActive(v);
		if (!v)
		{
			for (int i = 0; i < _spaceProductDTA.Count; i++)
			{
				Destroy(_spaceProductDTA[i].gameObject);
			}
			_spaceProductDTA.Clear();
		}
	}

	/// <summary>
	/// Keeps one budget row per project data id. A repeat id adds p to that row, while a is stored
	/// only when the row is created. Calls (5, 100) and (5, 50) give one row of $150.00; a further
	/// (6, 20) makes the total $170.00.
	/// </summary>
	public void AddProjectDataBudget(string s, float p, float a, int pdid)
	{
		bool found = false;
		for (int i = 0; i < _pplannings.Count; i++)
		{
			if (_pplannings [i]._ID == pdid)
			{
				found = true;
				_pplannings [i]._price += p;
				_pplannings[i]._timeTXT.text = "$" + _pplannings[i]._price.ToString("F2");
				break;
			}
		}
		if (!found)
		{
			dataappointments pp					= Instantiate(_ppPrefab);
			pp.transform.SetParent				(_ppPrefab.transform.parent, false);
			pp._dateTXT.text					= s;
			pp._price							= p;
			pp._actual							= a;
			pp._timeTXT.text					= "$" + pp._price.ToString("F2");
			pp._ID								= pdid;
			pp.gameObject.SetActive				(true);
			StartCoroutine(pp.resizeCell());
			_pplannings.Add						(pp);
		}

		// The total is summed again from all rows on each call, so it always matches them.
		float price = 0;
		for (int i = 0; i < _pplannings.Count; i++)
		{
			price = price + _pplannings[i]._price;
		}
		_budgetTXT.text = "BUDGET: $" + price.ToString("F2");
	}

	/// <summary>
	/// Clears the total and destroys all budget rows before the database call for the current plan,
	/// so rows from the old plan do not remain.
	/// </summary>
	public void GetBudget()
	{
		_budgetTXT.text = "BUDGET: $0.00";
		for (int i = 0; i < _pplannings.Count; i++)
		{
			Destroy(_pplannings[i].gameObject);
		}
		_pplannings.Clear();
		rrm_LocalDatabase.instance.GetProjectPlannings(_currentplan);
	}
	#endregion


	/// <summary>
	/// Full reset: clears the bespoke dialog fields and ids, returns to plan 1, clears every
	/// dropdown level and the photo, hides the product list and bespoke state, then reselects the
	/// first plan button and reloads the budget.
	/// </summary>
	public void Setup()
	{
		_addBespokeCostIF.text = string.Empty;
		_addBespokeDetailIF.text = string.Empty;
		_addBespokeNameIF.text = string.Empty;
		_addBespokeSupplierIF.text = string.Empty;
		_projectplanningID = 0;
		_supplierID = 1;
		ChangePlan(1);
		SetButtons(true, "ADD", false, true, false, false);
		ClearDD(true, true, true, true, true);
		setPosition(true, true, false);
		_photoManager.ClearImage();
		ShowSpaceProducts(false);
		bespoketree = string.Empty;
        _selectedelementid = -1;
		_selectedelementproductid = -1;
		_bespokeSpaceID = -1;
		_bespokeElementItemID = -1;
		_bespokeActionItemID = -1;
		_bespokeProductItemName = string.Empty;
		_bespokeOptionItemName = string.Empty;
        _bespokeSupplier = string.Empty;
        _productItemName = string.Empty;
        _optionItemName = string.Empty;
        _bespokeSKU = string.Empty;
        _bespokeUnit = string.Empty;
        _bespokeFinsh = -1;
        _bespokeSKU = string.Empty;
        _colouroptions.Clear();
        _colourDD.ClearOptions();
        _colourIF.text = string.Empty;
        _finishDD.value = 0;
		_selectPlan.Setup(0);
		GetBudget();
	}

	/// <summary>
	/// Plans are numbered from 1. Changing plan clears the dropdowns and reloads the budget, and
	/// when a catalog element product is held (id 0 or above) it refreshes price and quantity for
	/// the new plan.
	/// </summary>
	public void ChangePlan(int v)
	{
		_spacesDD.value = 0;
		_elementsDD.value = 0;
		_actionDD.value = 0;
		_productDD.value = 0;
		_optionDD.value = 0;
		_selectedelementid = -1;	
		_supplierproductSTR = string.Empty;
		_selectPlan.Setup(v - 1);
		_currentplan = v;
		GetBudget();
		if (_elementproductID >= 0) FindSupplierProduct();		
	}

	/// <summary>
	/// Each flag rebuilds one level with just its placeholder entry. Whatever the flags, the price,
	/// quantity, SKU, unit, image, bespoke parts and tree are cleared and the buttons go to ADD
	/// mode, with add and bespoke disabled.
	/// </summary>
	void ClearDD(bool clearspace, bool clearelement, bool clearaction, bool clearproduct, bool clearoption = true)
	{
		List<string> options 		= new List<string>();
		_currentSupplierID = 1;
		if (clearspace)
		{
			_spaceID				= -1;
			_spacesDD.ClearOptions();
			// SelectedSpace reads rrm_projectdatas[value - 1], so this list and the dropdown
			// entries after the placeholder must stay in the same order.
			_spacesDD.AddOptions(rrm_LocalDatabase.instance.GetDataSpaces("SELECT SPACE/ROOM"));
			_projectDataIDs.Clear();
			for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdatas.Count; i++)
			{
				_projectDataIDs.Add(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid);
			}
			_spacesDD.value 		= 0;
			// A single entry means only the placeholder, so there is no project data to plan
			// against.
			if (_spacesDD.options.Count == 1)
			{
				rr_manager.instance.ShowPopup("Project Planning Warning", "Please enter some project data.");
			}
		}
		if (clearelement)
		{
			_elementItemID			= -1;
			_elementsDD.ClearOptions();
			options.Clear();
			options.Add("SELECT ELEMENT");
			_elementsDD.AddOptions(options);
			_optionDD.value			= 0;
		}
		if (clearaction)
		{
			_actionItemID			= -1;
			_actionDD.ClearOptions();
			options.Clear();
			options.Add("SELECT ACTION");
			_actionDD.AddOptions(options);
			_actionDD.value			= 0;
		}
		if (clearproduct)
		{
			_productItemID			= -1;
			_productDD.ClearOptions();
			options.Clear();
			options.Add("SELECT PRODUCT");
			_productDD.AddOptions(options);
			_showProductTXT.text = "SELECT PRODUCT";
		}
        if (clearoption)
		{
			_optionItemID			= -1;
			_optionDD.ClearOptions();
			options.Clear();
			options.Add("SELECT OPTION");
			_optionDD.AddOptions(options);
			_optionDD.value			= 0;
			_showOptionTXT.text		= "SELECT OPTION";
		}
		
		_supplierTXT.text			= "SUPPLIER/PRODUCT";
		_price						= 0;
		_actual						= 0;
		_bespokeSKU					= string.Empty;
		_colourIF.text				= string.Empty;
		_colourIF.gameObject.SetActive(false);
		_paintPNL.SetActive			(false);
		_quantityIF.text			= string.Empty;
		_unitTXT.text				= string.Empty;
		_supplierproductSTR			= string.Empty;
		_selectedelementproductid	= -1;
        _supplierID                 = 1;
		_supplierproductTXT.text	= string.Empty;
		_bespokeProductDescription	= _supplierproductTXT.text;

		SetButtons(true, "ADD", false, true, false, false);
		// The texture is destroyed before its reference is dropped, because Unity textures hold
		// native memory that garbage collection alone does not free.
		Destroy(_imageRAW.texture);
		_imageRAW.texture			= null;
		_imagePNL.SetActive			(true);
		_bespokeOriginalImage		= string.Empty;
		_bespokeSpaceID				= -1;
        _bespokeElementItemID		= -1;
        _bespokeActionItemID		= -1;
        _bespokeProductItemName		= string.Empty;
		rr_manager.instance.DebugLog("ClearDD bespokeOptionItemName = ");
        _bespokeOptionItemName		= string.Empty;
        _bespokeFinsh				= -1;
		bespoketree					= string.Empty;
	}

	/// <summary>
	/// Handles a space choice. The placeholder clears everything, including the space list.
	/// Otherwise it copies the room's ids and sizes, refills the elements and, while restoring,
	/// preselects the saved element.
	/// </summary>
	public void SelectedSpace()
	{
		rr_manager.instance.DebugLog("SelectedSpace " + selectedprojectplanning + ":" + _spacesDD.value);
		if (_spacesDD.value == 0) 
		{
			ClearDD(true, true, true, true, true);
			return; 
		}
		if (!selectedprojectplanning) ClearDD(false, true, true, true, true);
		// Dropdown index 2 reads _projectDataIDs[1] and rrm_projectdatas[1], skipping the
		// placeholder.
		_projectdataID			= _projectDataIDs[_spacesDD.value - 1];
		_spaceID				= rrm_LocalDatabase.instance.rrm_projectdatas[_spacesDD.value - 1].roomid;
		_bespokeSpaceID			= _spaceID;
		_l						= rrm_LocalDatabase.instance.rrm_projectdatas[_spacesDD.value - 1].length;
		_w						= rrm_LocalDatabase.instance.rrm_projectdatas[_spacesDD.value - 1].width;
		_h						= rrm_LocalDatabase.instance.rrm_projectdatas[_spacesDD.value - 1].height;
		rr_manager.instance.DebugLog("SPACE ID IS " + _spaceID);
		_elementItemID			= -1;
		_elementsDD.ClearOptions();
		_elementsDD.AddOptions(rrm_guestlocal.instance.GetSpaceElements(_spaceID));
		// && binds tighter than ||, so the placeholder is chosen when there is neither a saved
		// element id nor a bespoke element id, or when no restore is running.
		if (_selectedelementid < 0 && _bespokeElementItemID <= 0 || !selectedprojectplanning)
		{			
			_elementsDD.value 	= 0;
			_projectplanningID	= 0;
		}
		else
		{
			// The name comes from the saved element id, unless a bespoke element id above 0 is
			// set; that id's name then takes precedence.
			string temp = rrm_guestlocal.instance.GetElementNameFromElementID(_selectedelementid);
			if (_bespokeElementItemID > 0)
			{
				temp = rrm_guestlocal.instance.GetElementItemName(_bespokeElementItemID);
			}
			rr_manager.instance.DebugLog("LOOKING FOR ELEMENT " + temp);
			for (int i = 0; i < _elementsDD.options.Count; i++)
			{
				if (temp.Equals(_elementsDD.options[i].text))
				{
					_elementsDD.value	= i;
					break;
				}
			}
			// A saved name missing from the list is appended and selected. For example, ["SELECT
			// ELEMENT", "Floor"] with "Ceiling" becomes ["SELECT ELEMENT", "Floor", "Ceiling"] at
			// index 2.
			if (_elementsDD.value == 0)
			{
				List<string> dds = new List<string>();
				for (int i = 0; i < _elementsDD.options.Count; i++)
				{
					dds.Add (_elementsDD.options[i].text);
				}
				dds.Add(temp);
				_elementsDD.ClearOptions();
				_elementsDD.AddOptions(dds);
				_elementsDD.value = _elementsDD.options.Count - 1;
			}
		}
	}

	/// <summary>
	/// Handles an element choice. The placeholder is ignored unless restoring. It clears the lower
	/// levels, finds the element id from its name and refills the actions for that space and
	/// element.
	/// </summary>
	public void SelectedElement()
	{
		if (_elementsDD.value == 0 && !selectedprojectplanning) return;
		if (!selectedprojectplanning) ClearDD(false, false, true, true, true);
		
		_elementItemID				= rrm_guestlocal.instance.GetElementItemID(_elementsDD.options[_elementsDD.value].text);
		_bespokeElementItemID		= _elementItemID;
		rr_manager.instance.DebugLog("ELEMENT " + _elementsDD.options[_elementsDD.value].text + ":" + _elementItemID);
		_actionItemID				= -1;
		_actionDD.ClearOptions();
		_actionDD.AddOptions(rrm_guestlocal.instance.GetSpaceElementActions(_spaceID, _elementItemID));
		// Same precedence as in SelectedSpace: (no saved element and no bespoke action) or no
		// restore.
		if (_selectedelementid < 0 && _bespokeActionItemID <= 0 || !selectedprojectplanning)
		{
			rr_manager.instance.DebugLog("ELEMENT _selectedelementid < 0 && _bespokeActionItemID <= 0) || !selectedprojectplanning");
			_actionDD.value 			= 0;
			_projectplanningID			= 0;
		}
		else
		{			
			string temp 				= rrm_guestlocal.instance.GetActionNameFromElementID(_selectedelementid);
			
			if (_bespokeActionItemID > 0)
			{
				temp = rrm_guestlocal.instance.GetActionItemName(_bespokeActionItemID);
			}
			rr_manager.instance.DebugLog ("ELEMENT GET ACTION " + temp + ":" + _selectedelementid);
			for (int i = 0; i < _actionDD.options.Count; i++)
			{
				if (temp.Equals(_actionDD.options[i].text))
				{
					_actionDD.value	= i;
					break;
				}
			}
			// A saved action name not found is appended and selected, as in SelectedSpace.
			if (_actionDD.value == 0)
			{
				List<string> dds = new List<string>();
				for (int i = 0; i < _actionDD.options.Count; i++)
				{
					dds.Add (_actionDD.options[i].text);
				}
				dds.Add(temp);
				_actionDD.ClearOptions();
				_actionDD.AddOptions(dds);
				_actionDD.value = _actionDD.options.Count - 1;
			}
		}
	}

	/// <summary>
	/// Handles an action choice by finding its id and refilling the products for the space, element
	/// and action.
	/// </summary>
	public void SelectedAction()
	{
		if (_actionDD.value == 0 && !selectedprojectplanning) return;
		if (!selectedprojectplanning) ClearDD(false, false, false, true, true);
        _actionItemID				= rrm_guestlocal.instance.GetActionItemID(_actionDD.options[_actionDD.value].text);
		_bespokeActionItemID		= _actionItemID;
		rr_manager.instance.DebugLog("ELEMENT " + _actionDD.options[_actionDD.value].text + ":" + _actionItemID);		
		_productItemID				= -1;
		_productDD.ClearOptions();
		_productDD.AddOptions(rrm_guestlocal.instance.GetSpaceElementActionProduct(_spaceID, _elementItemID, _actionItemID));
		_showProductTXT.text = _productDD.captionText.text;
		// Unlike the levels above, this test has no restore flag, so a saved element id or a
		// bespoke product name leads to preselection even outside a restore.
		if (_selectedelementid < 0 && string.IsNullOrEmpty(_bespokeProductItemName))
		{
			_productDD.value 		= 0;
			_projectplanningID		= 0;
		}
		else
		{
			rr_manager.instance.DebugLog("-------------HERE " + _bespokeProductItemName + ":" + _projectplanningID + ":" + _bespokeOptionItemName + ":");
			string temp 			= rrm_guestlocal.instance.GetProductNameFromElementID(_selectedelementid);
			if (!string.IsNullOrEmpty(_bespokeProductItemName))
			{
				temp = _bespokeProductItemName;
			}
			for (int i = 0; i < _productDD.options.Count; i++)
			{
				if (temp.Equals(_productDD.options[i].text))
				{
					_productDD.value	= i;
					break;
				}
			}
			// A saved custom product is not among the catalog entries, so the index stays 0. The
			// label then shows its name, the option dropdown is hidden and the saved line is
			// loaded by _projectplanningID.
			if (!string.IsNullOrEmpty(_bespokeProductItemName) && _productDD.value == 0)
			{
				_showProductTXT.text = _bespokeProductItemName;
				if (string.IsNullOrEmpty(_bespokeOptionItemName))
				{
					GetBespokeProduct();
					_optionDD.gameObject.SetActive(false);
				}
				else
				{
					rr_manager.instance.DebugLog("-------------HERE NEED TO SORT OUT OPTION NOW " + _bespokeOptionItemName + ":" + _projectplanningID);
					_optionDD.gameObject.SetActive(false);
					
					_showOptionTXT.text = _bespokeOptionItemName;
					GetBespokeProduct();
				}
			}
			else
			{
				rr_manager.instance.DebugLog("I HAVE PROPER PRODUCT " + _bespokeOptionItemName);
			}
		}
	}
	

    /// <summary>
    /// Product index 0 is the placeholder, index 1 starts a custom product and higher indexes are
    /// catalog products. The handler builds the tree key and, if a saved line matches, loads it.
    /// Otherwise it fills the options and looks up a catalog product.
    /// </summary>
    public void SelectedProduct()
    {
		rr_manager.instance.DebugLog("SelectedProduct " + selectedprojectplanning + ":" + _bespokeOptionItemName);
		if (_productDD.value == 0) 
		{
			_showProductTXT.text = _productDD.captionText.text;
			if (!selectedprojectplanning) return;
		}
		// Index 1 clears the bespoke names and plan id, so the tree built below carries an empty
		// product and option.
		if (_productDD.value == 1)
		{
			_projectplanningID = 0;
			_bespokeProductItemName = string.Empty;
			rr_manager.instance.DebugLog("RESETTIUNG BESPOKE IPTKION NAME");
			_bespokeOptionItemName = string.Empty;
		}
		if (!selectedprojectplanning) ClearDD(false, false, false, false, true);
		_productItemID 				= rrm_guestlocal.instance.GetProductItemID(_productDD.options[_productDD.value].text);
		_productItemName			= _productDD.captionText.text;
		// Only catalog entries become the bespoke product name; index 1 leaves the name empty.
		if(_productDD.value > 1) _bespokeProductItemName = _productItemName;
		_showProductTXT.text = _productDD.captionText.text;
		// Space 3, element 12, action 4 and product "Tiles" with no option give
		// "3:12:4:Tiles::0:0".
		bespoketree =  _spaceID.ToString() + ":" + _elementItemID.ToString() + ":" + _actionItemID.ToString() + ":" + _bespokeProductItemName + ":" + _bespokeOptionItemName + ":0:0";
		rrm_LocalDatabase.instance.GetProjectPlanningFromBespoke(_currentplan, bespoketree);
		// A saved line with this key is loaded and the method returns before any catalog lookup.
		if (rrm_LocalDatabase.instance.rrm_projectplannings.Count != 0)
		{
			_projectplanningID = rrm_LocalDatabase.instance.rrm_projectplannings[0].projectplanningid;
    	    _optionDD.ClearOptions();
        	_optionDD.AddOptions(rrm_guestlocal.instance.GetSpaceElementActionProductOption(_spaceID, _elementItemID, _actionItemID, _productItemID, 0));
			string tempstr				= _bespokeOptionItemName;
			if (!string.IsNullOrEmpty(tempstr))
			{
				for (int i = 0; i < _optionDD.options.Count; i++)
				{
					if (tempstr.Equals(_optionDD.options[i].text))
					{
						_optionDD.value	= i;
						break;
					}
				}
				// An option name not in the catalog list is shown as text; the option dropdown is
				// made visible either way.
				if (_optionDD.value > 0)
				{
					_showOptionTXT.text		= _optionDD.captionText.text;
				}
				else
				{
					_showOptionTXT.text = tempstr;
				}
				_optionDD.gameObject.SetActive(true);
			}
			else
			{
				_optionDD.gameObject.SetActive(false);
			}
			rr_manager.instance.DebugLog("GetBespokeProduct " + selectedprojectplanning + ":" + _bespokeOptionItemName);
			GetBespokeProduct();
			return;
		}
		else if(_productDD.value == 1)
		{
			// Index 1 with no saved line opens the dialog in product mode; the option list is
			// still filled below.
			ShowAddBespoke(true, false);
		}
		_optionDD.ClearOptions();
		_optionDD.AddOptions(rrm_guestlocal.instance.GetSpaceElementActionProductOption(_spaceID, _elementItemID, _actionItemID, _productItemID, 0));
		_showOptionTXT.text		= _optionDD.captionText.text;
		// Without a saved element the option placeholder is used; otherwise the saved element's
		// option name is preselected. The id is cleared afterwards, so later choices count as new.
		if (_selectedelementid < 0)
		{
			_optionDD.value = 0;
		}
		else
		{
			string bespokeoptionstrcheck = rrm_guestlocal.instance.GetOptionNameFromElementID(_selectedelementid);
			for (int i = 0; i < _optionDD.options.Count; i++)
			{
				if (bespokeoptionstrcheck.Equals(_optionDD.options[i].text))
				{
					_optionDD.value	= i;
					break;
				}
			}
		}
		_selectedelementid = -1;
		_optionItemID = 0;
		_optionDD.gameObject.SetActive(true);
		// Only the placeholder entry means the product has no options. The dropdown is hidden and
		// the catalog product is found with finish 0 and the first alternative.
		if (_optionDD.options.Count == 1)
		{
			_optionDD.gameObject.SetActive(false);
			rr_manager.instance.DebugLog("-------------HERE " + selectedprojectplanning + ":" + _projectplanningID);
			FindSupplierProduct(0, 0);
		}
		else if (!string.IsNullOrEmpty(_bespokeOptionItemName))
		{
			string temp					= _bespokeOptionItemName;
			rr_manager.instance.DebugLog("I HAVE OPTIONS AND A BESPOKE OPTION OF " + temp);
			for (int i = 0; i < _optionDD.options.Count; i++)
			{
				// The bespoke option name is matched without regard to case.
				if (_optionDD.options[i].text.ToLower().Equals(temp.ToLower()))
				{
					_optionDD.value		= i;
					break;
				}
			}
			_optionDD.gameObject.SetActive(true);
		}
		// When rrm_guestlocal reports a product, a further lookup runs with the project's default
		// finish. With a single option entry both lookups can run, and the later one sets the
		// form.
		if (rrm_guestlocal.instance.hasproduct)
		{
			FindSupplierProduct();
		}
    }

    /// <summary>
    /// Handles an option choice. Index 0 is ignored unless restoring, index 1 starts a custom
    /// option and higher indexes are catalog options. It rebuilds the tree, loads a matching saved
    /// line or else looks up the catalog product.
    /// </summary>
    public void SelectedOption()
    {
		rr_manager.instance.DebugLog("SelectedOption " + _optionDD.value);
		if (_optionDD.value == 0 && !selectedprojectplanning) return;
		string textcheck = string.Empty;
		if (_optionDD.value == 1)
		{
			_projectplanningID		= 0;
			rr_manager.instance.DebugLog("SelectedOption RESETTIUNG BESPOKE OPTION NAME");
			_bespokeOptionItemName = string.Empty;
		}
		if (!selectedprojectplanning) ClearDD(false, false, false, false, false);
		_optionItemID 				= rrm_guestlocal.instance.GetOptionItemID(_optionDD.options[_optionDD.value].text);
		_optionItemName				= _optionDD.captionText.text;
		_showOptionTXT.text = _optionDD.captionText.text;
		// Only catalog options become the bespoke option name; the placeholder and index 1 leave
		// it empty.
		if (_optionDD.value > 1)
		{
			_bespokeOptionItemName = _optionItemName;
		}
		else
		{
			_bespokeOptionItemName = string.Empty;
		}
		_bespokeProductItemName = _productItemName;
        rr_manager.instance.DebugLog("OPTION " + _optionDD.options[_optionDD.value].text + ":" + _optionItemID);
		bespoketree =  _spaceID.ToString() + ":" + _elementItemID.ToString() + ":" + _actionItemID.ToString() + ":" + _bespokeProductItemName + ":" + _bespokeOptionItemName + ":0:0";

		rrm_LocalDatabase.instance.GetProjectPlanningFromBespoke(_currentplan, bespoketree);
		// A saved line with this key is loaded and the method returns.
		if (rrm_LocalDatabase.instance.rrm_projectplannings.Count != 0)
		{
			_projectplanningID = rrm_LocalDatabase.instance.rrm_projectplannings[0].projectplanningid;
			GetBespokeProduct();
			return;
		}	
		else if (_optionDD.value == 1)
		{
			ShowAddBespoke(true, true);
		}		
		rr_manager.instance.DebugLog("NO PROJECT PLANNING FOUND " + bespoketree);
		_projectplanningID = 0;
		// For a custom option without a saved line, only the bespoke button is enabled, so the
		// user has to fill the dialog before adding. Other indexes look up the catalog product
		// with finish 0.
		if (_optionDD.value == 1)
		{
			SetButtons(true, "ADD", false, true, false, true);
		}
		else
		{
			FindSupplierProduct(0, 0);
		}
    }
	/// <summary>
	/// Shows the typed price as entered, without parsing; EndChangePriceValue parses it when
	/// editing ends.
	/// </summary>
	public void ChangePriceValue()
	{
		_priceTXT.text = "$" + _priceIF.text;
	}

	public void EndChangePriceValue()
	{
		float val;
		// Text that is not a number keeps the previous _price; ChangePrice then recomputes the
		// total.
		if (float.TryParse(_priceIF.text, out val))
		{
			_price = val;
		}
		ChangePrice();
	}
	/// <summary>
	/// Recomputes the line total from the quantity field and _price; quantity 3 at 12.5 shows
	/// "$37.50".
	/// </summary>
	public void ChangePrice()
	{
		int		quant;
		if (int.TryParse(_quantityIF.text, out quant))
		{
			// Zero or a negative number only rewrites the field to "1"; _quantity and the total
			// label stay as they were in this call.
			if (quant <= 0)
			{
				_quantityIF.text = "1";
			}
			else
			{
				_quantity	= quant;
				rr_manager.instance.DebugLog("SETTING PROICE " + _price);
				_priceTXT.text				= "$" + (_quantity * _price).ToString("F2");
			}
		}
		else
		{
			// Text that is not an integer sets the quantity to 1 and blanks the total label.
			_quantity = 1;
			_priceTXT.text = string.Empty;
		}
	}

	public void RemoveProductPlanning()
	{
		// The list rows give _start as the plan id: 0 means no line is chosen, and lines added
		// offline have negative ids.
		if (_projectplanningID != 0)
		{
			// The delete runs as a coroutine on this panel. The dropdowns and scroll position are
			// reset at once, without waiting for it to finish, and 1 scrolls the list to the top.
			StartCoroutine(rrm_Database.instance.DeleteProjectPlanning(_projectplanningID, rr_manager.instance._currentProjectID, _currentplan));
			_spacesDD.value = 0;
			_elementsDD.value = 0;
			_actionDD.value = 0;
			_productDD.value = 0;
			_optionDD.value = 0;
			_scroll.verticalNormalizedPosition = 1f;
		}
	}

	public void UpdatePP(int id)
	{
		// Setup resets the plan and the space dropdown, so both are restored afterwards. The add
		// button is then turned off until the next selection.
		int temp = _spacesDD.value;
		int plan = _currentplan;
		Setup();
		ChangePlan(plan);
		_spacesDD.value = temp;
		Debug.Log("Setting ADD BUTTOn INTERACTABLE FALE");
		_addeBTN.interactable = false;
	}
    /// <summary>
    /// Saves the current line: it starts the image upload, then edits the line when
    /// _projectplanningID is nonzero or adds it when it is 0, passing the add button to the
    /// coroutine.
    /// </summary>
    public void AddProductPlanning()
	{
		// The SKU and description are refreshed from their labels only when they already hold a
		// value, so an empty value stays empty.
		if (!string.IsNullOrEmpty (_bespokeSKU))
		{
			_bespokeSKU = _skuCodeTXT.text;
		}
		if (!string.IsNullOrEmpty(_bespokeProductDescription))
		{
			_bespokeProductDescription = _supplierproductTXT.text;
		}
		rr_manager.instance.UploadImage(_bespokeImage, _bespokeOriginalImage, _photoManager.tempimage, string.Empty);
		_currentSupplierID = _supplierID;
		
		if (_projectplanningID != 0)
		{
			rr_manager.instance.DebugLog("NEED TO UPDATE " + _projectplanningID);
			StartCoroutine(rrm_Database.instance.EditProjectPlanning(_bespokeImage, _bespokeSupplier, _bespokeUnit, _projectplanningID, rr_manager.instance._currentProjectID, _projectdataID, _currentplan, _elementproductID, _currentSupplierID, _bespokeProductDescription, _quantity, _bespokeSKU, _price, _actual, bespoketree, _addeBTN));
		}
		else 
		{
			rr_manager.instance.DebugLog("NEED TO CHECK DATA_PRODUTCS " + rrm_guestlocal.instance.data_products.Count);
			// The "added" analytics event is sent only when exactly one catalog product is loaded.
			if (rrm_guestlocal.instance.data_products.Count == 1)
			{
				StartCoroutine(rrm_Database.instance.UpdateProductAnalytics(rrm_guestlocal.instance.data_products[0].productid, rrm_guestlocal.instance.data_products[0].supplierid, "added"));
			}
			StartCoroutine(rrm_Database.instance.AddProjectPlanning(_bespokeImage, _bespokeSupplier, _bespokeUnit, rr_manager.instance._currentProjectID, _projectdataID, _currentplan, _elementproductID, _currentSupplierID, _bespokeProductDescription, _quantity, _bespokeSKU, _price, bespoketree, 0, _addeBTN));
		}
		// After this, reading data_products[0], as GetNextProduct does, throws
		// ArgumentOutOfRangeException until the list is filled again.
		rrm_guestlocal.instance.data_products.Clear();
	}

	/// <summary>
	/// Clears the catalog product state and sets the finish dropdown. Add is disabled and showadd
	/// decides the bespoke button. _elementproductID becomes -1, so ChangePlan no longer looks up a
	/// product.
	/// </summary>
	void ResetProduct(int finish, bool showadd = false)
	{
		checkSupplier				= false;
		_finishDD.value 			= finish;
		SetButtons							(true, "ADD", false, true, false, showadd);
		_supplierTXT.text			= "SUPPLIER/PRODUCT";
		_price						= 0;
		_actual						= 0;
		_quantityIF.text			= string.Empty;
		_unitTXT.text				= string.Empty;
		_supplierproductSTR			= string.Empty;
		rr_manager.instance.DebugLog("CLEARNUG _supplierproductTXT.text");
		_supplierproductTXT.text	= string.Empty;
		_bespokeProductDescription	= _supplierproductTXT.text;
		_skuCodeTXT.text			= string.Empty;
		_bespokeSKU					= string.Empty;
		_elementproductID 			= -1;
        _currentSupplierID          = 1;
	}

	/// <summary>
	/// Opens the dialog filled from the current line. EnterBespokeCOST parses the copied cost into
	/// _bespokecost, and the dialog opens in option mode when the line has an option name.
	/// </summary>
	public void EditBespoke()
	{
		_addBespokeDetailIF.text = _supplierproductTXT.text;
		_addBespokeCostIF.text = _price.ToString("n2");
		_bespokecost = _price;
		EnterBespokeCOST();
		bool isoption = false;
		if (!string.IsNullOrEmpty(_bespokeOptionItemName))
		{
			isoption = true;
		}
		ShowAddBespoke(true, isoption);
	}

	/// <summary>
	/// Closes through ShowAddBespoke in product mode, so whatever is in the name field is applied
	/// as the bespoke product name.
	/// </summary>
	public void CancelBespoke()
	{
		_productsDD.value = 0;
		ShowAddBespoke(false, false);
	}
	/// <summary>
	/// Hides the dialog directly, without applying it. It restores the labels from the saved
	/// bespoke names and clears the dialog fields and photo.
	/// </summary>
	public void CancelAddBespoke()
	{
		_productsDD.value = 0;
		_addBespokeGO.SetActive(false);
		if (!string.IsNullOrEmpty(_bespokeProductItemName))
		{
			_showProductTXT.text = _bespokeProductItemName;
			if (!string.IsNullOrEmpty(_bespokeOptionItemName))
			{
				_showOptionTXT.text = _bespokeOptionItemName;
			}
			else
			{
				_optionDD.value = 0;
			}
		}
		else
		{
			_productsDD.value = 0;
        	_optionDD.value = 0;
		}

		_addBespokeCostIF.text = string.Empty;
		_addBespokeNameIF.text = string.Empty;
		_addBespokeUnitDD.value = 0;
		_addBespokeDetailIF.text = string.Empty;
		_addBespokeSupplierIF.text = string.Empty;
		_photoManager.ClearImage();

	}

    /// <summary>
    /// When v is false, applies and closes the dialog; when v is true, fills and opens it. isoption
    /// picks product or option mode and is stored in isOption for the close.
    /// </summary>
    public void ShowAddBespoke(bool v, bool isoption = false)
    {
		isOption = isoption;
        if (!v)
        {
			// This check must come before the cost field is cleared a few lines below, or it would
			// never pass. A line not yet saved starts at quantity 1.
			if (!string.IsNullOrEmpty(_addBespokeCostIF.text))
			{
				if (_projectplanningID == 0) _quantityIF.text = "1";
				rr_manager.instance.DebugLog("ShowAddBespoke TUENIGN OFF SETTING ADD BUTTON INTERACTABLE TRUE");
				_addeBTN.interactable = true;
				_bespokeBTN.interactable = true;
			}
			_addBespokeDetailIF.text = string.Empty;
			_addBespokeCostIF.text = string.Empty;
			
			if (!string.IsNullOrEmpty(_addBespokeSupplierIF.text))
			{
				_supplierTXT.text = _addBespokeSupplierIF.text;
			}
			// Index 0 of the unit dropdown leaves the unit label unchanged.
			if (_addBespokeUnitDD.value > 0)
			{
				_unitTXT.text = _addBespokeUnitDD.captionText.text;
			}
			_bespokecost = 0;

			if (isOption)
			{
				_bespokeOptionItemName = _addBespokeNameIF.text;
				if (!string.IsNullOrEmpty(_bespokeOptionItemName))
				{
					_showOptionTXT.text = _bespokeOptionItemName;
				}
			}
			else
			{
				_bespokeProductItemName = _addBespokeNameIF.text;
				if (!string.IsNullOrEmpty(_bespokeProductItemName))
				{
					_showProductTXT.text = _bespokeProductItemName;
				}
			}
			// The dropdowns move to the entry matching the entered names, or to 0 when none
			// matches; these assignments run any change listeners.
			int dd = 0;
			for (int i = 0; i < _optionDD.options.Count; i++)
			{
				if (_optionDD.options[i].text.Equals(_bespokeOptionItemName))
				{
					dd = i;
					break;
				}
			}
			_optionDD.value = dd;
			dd = 0;
			for (int i = 0; i < _productDD.options.Count; i++)
			{
				if (_productDD.options[i].text.Equals(_bespokeProductItemName))
				{
					dd = i;
					break;
				}
			}
			_productDD.value = dd;
			oldbespokeProduct = string.Empty;
			oldbespokeOption = string.Empty;
            // The tree is rebuilt only when a product name is present.
            if(!string.IsNullOrEmpty(_bespokeProductItemName))bespoketree = _spaceID.ToString() + ":" + _elementItemID.ToString() + ":" + _actionItemID.ToString() + ":" + _bespokeProductItemName + ":" + _bespokeOptionItemName + ":0:0";
			_addBespokeCostIF.text = string.Empty;
			_addBespokeNameIF.text = string.Empty;
			_addBespokeUnitDD.value = 0;
			_addBespokeDetailIF.text = string.Empty;
			_addBespokeSupplierIF.text = string.Empty;
			rr_manager.instance.DebugLog("BEFORE I CLEAR IMAGE FOR BESPOKE " + _photoManager._imageSTR + ":" + _photoManager._origimageSTR);
			// The photo manager's image string is read here, before ClearImage runs below.
			_bespokeImage = _photoManager._imageSTR;
			UpdateImage();
			_photoManager.ClearImage();
        }
        else
        {
			// Opening records the current names and prefills the name field for the chosen mode
			// before reloading the unit names.
			oldbespokeProduct = _bespokeProductItemName;
			oldbespokeOption = _bespokeOptionItemName;

			if (isoption)
			{
				_addBespokeNameIF.text = _bespokeOptionItemName;
			}
			else
			{
				_addBespokeNameIF.text = _bespokeProductItemName;
			}
			_addBespokeUnitDD.ClearOptions();
			_addBespokeUnitDD.AddOptions(rrm_guestlocal.instance.GetUnitsNames());
        }


		_addBespokeGO.SetActive(v);
		if (v)
		{
			// The heading joins the space, element and action captions; option mode also adds the
			// product name.
			addBespokeHeadingTXT.text = _spacesDD.captionText.text + " - " + _elementsDD.captionText.text + " - " + _actionDD.captionText.text;
			if (isoption)
			{
				addBespokeOptionTXT.text = "OPTION NAME";
				addBespokeDescriptionTXT.text = "OPTION DESCRIPTION";
				addBespokeHeadingTXT.text += " - " + _bespokeProductItemName;
			}
			else
			{
				
				addBespokeOptionTXT.text = "PRODUCT NAME";
				addBespokeDescriptionTXT.text = "PRODUCT DESCRIPTION";
			}
			// rrm_projectplannings holds whatever the last lookup returned, and its first record
			// prefills supplier, unit and image.
			if (rrm_LocalDatabase.instance.rrm_projectplannings.Count > 0)
			{
				_addBespokeSupplierIF.text = rrm_LocalDatabase.instance.rrm_projectplannings[0].supplier;
				string unit = rrm_LocalDatabase.instance.rrm_projectplannings[0].unit;
				if (!string.IsNullOrEmpty(unit))
				{
					for (int i = 0; i < _addBespokeUnitDD.options.Count; i++)
					{
						if (unit.Equals (_addBespokeUnitDD.options [i].text))
						{
							_addBespokeUnitDD.value = i;
							break;
						}
					}
				}
				string imagestr = rrm_LocalDatabase.instance.rrm_projectplannings[0].image;
				if (!string.IsNullOrEmpty(imagestr))
				{
					_photoManager._imageSTR = imagestr;
					_photoManager._origimageSTR = _photoManager._imageSTR;
					_photoManager.CheckImage(_photoManager._imageSTR);
				}
				else
				{
					_photoManager.ClearImage();
				}							
			}
			else
			{
				_addBespokeSupplierIF.text = string.Empty;
				_photoManager.ClearImage();
			}
		}
    }

	/// <summary>
	/// Marks the next EditedColourIF call, caused by the text write below, as one to skip.
	/// </summary>
	public void ChangeColourDD()
	{
		processtyping = false;
		_colourIF.text = _colourDD.captionText.text;
	}
	/// <summary>
	/// A text of more than two characters refills the colour dropdown from the suggestion list;
	/// shorter text empties that list.
	/// </summary>
	public void EditedColourIF()
	{
		if (processtyping)
		{
			rr_manager.instance.DebugLog("EditedColourIF");
			if (_colourIF.text.Length > 2)
			{
				_colourDD.ClearOptions();
				_colourDD.AddOptions(_colouroptions);
			}
			else
			{
				_colouroptions.Clear();
			}
		}
		processtyping = true;
	}

	/// <summary>
	/// On end of editing, the first suggestion, if any, replaces the text, and the colour text
	/// becomes _bespokeSKU.
	/// </summary>
	public void ChangedColourIF()
	{
		processtyping = false;
		rr_manager.instance.DebugLog ("ChangedColourIF");
		if (_colouroptions.Count > 0)
		{
			_colourIF.text = _colouroptions[0];
		}
		_colouroptions.Clear();
		_bespokeSKU = _colourIF.text;
	}

	/// <summary>
	/// Checks name, detail and cost in that order; each failure shows a popup and leaves the dialog
	/// open.
	/// </summary>
	public void AddBespoke()
	{
		if (string.IsNullOrEmpty(_addBespokeNameIF.text))
		{
			rr_manager.instance.ShowPopup("Input Error", "Please add a name for the product.");
			return;
		}
		if (string.IsNullOrEmpty(_addBespokeDetailIF.text))
		{
			rr_manager.instance.ShowPopup("Input Error", "Please add some details."); 
			return;
		}
		// An empty cost field, a non-numeric one or "0" all leave _bespokecost at 0 and are
		// rejected here.
		if (_bespokecost == 0)
		{
			rr_manager.instance.ShowPopup("Input Error", "Please enter a cost."); 
			return;
		}
		_supplierproductTXT.text = _addBespokeDetailIF.text;
		_bespokeProductDescription = _supplierproductTXT.text;
		rr_manager.instance.DebugLog("---------------------------------------------------UPDATING BESPOKE PRODUCT " + _addBespokeSupplierIF.text + ":");
		_bespokeSupplier = _addBespokeSupplierIF.text;
		if (_addBespokeUnitDD.value > 0)
		{
			_unitTXT.text = _addBespokeUnitDD.captionText.text;
		}
		_bespokeUnit = _unitTXT.text;
		// The dialog cost becomes the unit price, and ChangePrice uses the current quantity text;
		// the dialog then closes in the same mode it was opened in.
		_price = _bespokecost;
        ChangePrice();

        _supplierTXT.text = "Local Supplier";

        rr_manager.instance.DebugLog("AddBespoke " + _optionDD.options.Count + ":" +_productDD.options.Count);
		ShowAddBespoke(false, isOption);
	}

    /// <summary>
    /// Parses the dialog cost and shows it with two decimals; "12.5" shows "12.50".
    /// </summary>
    public void EnterBespokeCOST()
    {
		if (string.IsNullOrEmpty(_addBespokeCostIF.text))
		{
			_bespokecost = 0;
		}
		else 
		{
			// Text that is not a number counts as 0, as an empty field does.
			float.TryParse(_addBespokeCostIF.text, out _bespokecost);
		}
        _bespokeTXT.text = _bespokecost.ToString("n2");
    }
    /// <summary>
    /// c sets checkSupplier, s the add button label, d the delete button, a the add button and b
    /// the bespoke button.
    /// </summary>
    void SetButtons(bool c, string s, bool d, bool f, bool a, bool b)
    {
		rr_manager.instance.DebugLog("SetButtons " + b + ":" + a);
        checkSupplier				= c;
        _addTXT.text				= s;
        _deleteBTN.interactable		= d;
		rr_manager.instance.DebugLog ("SETTING ADD BUTTON INTERACTABLE " + a);
        _addeBTN.interactable		= a;
        _bespokeBTN.interactable	= b;
	}

	/// <summary>
	/// Moves to the next catalog alternative and wraps around: with maxproduct 3, whichproduct goes
	/// 0, 1, 2, 0.
	/// </summary>
	public void GetNextProduct()
	{
		whichproduct++;
		if (whichproduct == maxproduct) whichproduct = 0;
		FindSupplierProduct(0, whichproduct);
		_supplierTXT.text = rrm_guestlocal.instance.GetSupplierName(rrm_guestlocal.instance.data_products[0].supplierid);		
		_supplierID = rrm_guestlocal.instance.data_products[0].supplierid;
		if (maxproduct > 0)
		{
			// On the second of three alternatives the label gains " (2 of 3)".
			_supplierTXT.text += " (" + (whichproduct + 1).ToString() + " of " + maxproduct.ToString() + ")";
		}  
	}

	/// <summary>
	/// Loads the saved line _projectplanningID into the form in UPDATE mode. It ends the restore,
	/// fills price, quantity, supplier, unit, SKU, image and tree from the record, and reselects
	/// its space.
	/// </summary>
	void GetBespokeProduct()
	{
		rrm_LocalDatabase.instance.GetProjectPlanningFromID(_currentplan, _projectplanningID);		
		if (rrm_LocalDatabase.instance.rrm_projectplannings.Count > 0)
		{
			// Once the line is loaded, the restore ends, so later handler calls clear the lower
			// levels again.
			selectedprojectplanning = false;
			rr_manager.instance.DebugLog(rrm_LocalDatabase.instance.rrm_projectplannings[0].product + ":" + rrm_LocalDatabase.instance.rrm_projectplannings[0].price);
			_supplierproductTXT.text = rrm_LocalDatabase.instance.rrm_projectplannings[0].product;
			_bespokeProductDescription = _supplierproductTXT.text;
			_skuCodeTXT.text = rrm_LocalDatabase.instance.rrm_projectplannings[0].sku;
			_bespokeSKU = _skuCodeTXT.text;
			int quantity = rrm_LocalDatabase.instance.rrm_projectplannings[0].quantity;
			_price = rrm_LocalDatabase.instance.rrm_projectplannings[0].price;
			_actual = rrm_LocalDatabase.instance.rrm_projectplannings[0].actual;
			_elementproductID = rrm_LocalDatabase.instance.rrm_projectplannings[0].elementproductid;
			_quantityIF.text = quantity.ToString();
			ChangePrice();
			SetButtons(false, "UPDATE", true, false, true, true);
			// "Local Supplier" stays only when the stored supplier is empty.
			_supplierTXT.text = "Local Supplier";			
			if (!string.IsNullOrEmpty(rrm_LocalDatabase.instance.rrm_projectplannings[0].supplier))
			{
				_supplierTXT.text = rrm_LocalDatabase.instance.rrm_projectplannings[0].supplier;
			}
			_unitTXT.text			 = rrm_LocalDatabase.instance.rrm_projectplannings[0].unit;
			Destroy(_imageRAW.texture);
			_imageRAW.texture		 = null;
			_bespokeImage 			 = rrm_LocalDatabase.instance.rrm_projectplannings[0].image;
			// With both image strings equal, UpdateImage loads the stored file rather than the
			// temporary photo.
			_bespokeOriginalImage 	 = _bespokeImage;
			UpdateImage();
			bespoketree				 = rrm_LocalDatabase.instance.rrm_projectplannings[0].bespoketree;
			_addBespokeSupplierIF.text = rrm_LocalDatabase.instance.rrm_projectplannings[0].supplier;
			rr_manager.instance.DebugLog("---------------------------------------------------UPDATING BESPOKE PRODUCT " + _addBespokeSupplierIF.text + ":");
			_bespokeSupplier = _addBespokeSupplierIF.text;
			string unit    = rrm_LocalDatabase.instance.rrm_projectplannings[0].unit;
			_bespokeUnit	= unit;
			if (!string.IsNullOrEmpty(unit))
			{
				for (int i = 0; i < _addBespokeUnitDD.options.Count; i++)
				{
					if (unit.Equals(_addBespokeUnitDD.options[i].text))
					{
						_addBespokeUnitDD.value = i;
						break;
					}
				}
			}
			// The space dropdown moves to the entry whose project data id matches the record,
			// offset by the placeholder.
			for (int i = 0; i < _projectDataIDs.Count; i++)
			{
				if (_projectDataIDs[i] == rrm_LocalDatabase.instance.rrm_projectplannings[0].projectdataid)
				{
					_spacesDD.value = i + 1;
					break;
				}
			}
		}
	}

	/// <summary>
	/// An empty image shows the placeholder panel. A link is loaded as a remote image, a name equal
	/// to the stored one is loaded as is, and anything else loads the new photo from the temporary
	/// file.
	/// </summary>
	void UpdateImage()
	{
		rr_manager.instance.DebugLog("UpdateImageUpdateImageUpdateImageUpdateImageUpdateImageUpdateImage " + _bespokeImage + ":" + _bespokeOriginalImage);
		if (string.IsNullOrEmpty(_bespokeImage))
		{
			_imagePNL.SetActive(true);
		}
		else
		{
			_imagePNL.SetActive(false);
			// The link test ignores case. For one marker, the last character is replaced with "1",
			// so a link ending "0" ends "1".
			if (_bespokeImage.ToLower().Contains("dropbox") || _bespokeImage.ToLower().Contains("http"))
			{
				rr_manager.instance.DebugLog("UpdateImageUpdateImageUpdateImageUpdateImageUpdateImageUpdateImage HTML IMAGE");
				if (_bespokeImage.ToLower().Contains("dropbox"))
				{
					_bespokeImage		= _bespokeImage.Substring(0, _bespokeImage.Length - 1) + "1";
				}
				string uimg				= rr_manager.instance.GetImageString(_bespokeImage);
				rr_manager.instance.LoadDropBoxImage(_bespokeImage, uimg, _imageRAW, _imageARF, rr_manager.instance._currentUserID);
			}
			else if (_bespokeImage.Equals(_bespokeOriginalImage))
			{

                rr_manager.instance.DebugLog("UpdateImageUpdateImageUpdateImageUpdateImageUpdateImageUpdateImage LOADING SAME IMAGE");

                rr_manager.instance.LoadImage(_bespokeImage, _imageRAW, _imageARF, rr_manager.instance._currentUserID);
            }
			else
			{
				rr_manager.instance.DebugLog("UpdateImageUpdateImageUpdateImageUpdateImageUpdateImageUpdateImage NEED TO GET TEMP IMAGE");
				rr_manager.instance.LoadImage(_photoManager.tempimage + ".jpg", _imageRAW, _imageARF, rr_manager.instance._currentUserID);
			}
		}
	}

	/// <summary>
	/// Finds the catalog element product for the chosen levels, finish and alternative index, then
	/// fills the form from a saved line for it or from catalog data, or resets the product when
	/// there is none.
	/// </summary>
	void FindSupplierProduct(int finish = -1, int whp = 0)
	{
		rr_manager.instance.DebugLog("FindSupplierProduct=========================" + " " + _projectdataID + ":" + _spaceID + ":" + _elementItemID + ":" + _actionItemID + ":" + _productItemID + ":" + _optionItemID);
		whichproduct = whp;
		// The default -1 uses the project's finish; callers passing 0 use the first finish.
		if (finish < 0) finish = rr_manager.instance._currentProjectFinish;
		_elementproductID = rrm_guestlocal.instance.GetElementProductID(_spaceID, _elementItemID, _actionItemID, _productItemID, _optionItemID, rr_manager.instance._currentProjectColour, finish, whichproduct);
		rr_manager.instance.DebugLog("FindSupplierProduct=========================_elementproductID " + _elementproductID + ":" + _selectedelementproductid);
		if (_elementproductID == 0)
		{
			SetButtons(true, "ADD", false, true, true, false);
		}
		// A saved row's element product id overrides the catalog result.
		if (_selectedelementproductid != -1)
		{
			_elementproductID = _selectedelementproductid;
		}
		rr_manager.instance.DebugLog("PRODUCT ID IS " + _projectdataID + ":" +  rrm_guestlocal.instance.data_elementproducts.Count + ":" + rrm_guestlocal.instance.data_elements.Count);
		if (rrm_guestlocal.instance.data_elements.Count > 0)
		{
			maxproduct = rrm_guestlocal.instance.data_elementproducts.Count;
			// With several alternatives the next button appears. If a saved id matches alternative
			// i, the lookup reruns for i with finish 0. The saved id is cleared first, so the
			// rerun does not match again.
			if (rrm_guestlocal.instance.data_elementproducts.Count > 1)
			{
				_nextProductBTN.SetActive(true);
				if (_selectedelementproductid != -1)
				{
					for (int i = 0; i < rrm_guestlocal.instance.data_elementproducts.Count; i++)
					{
						rr_manager.instance.DebugLog(_selectedelementproductid + ":" + rrm_guestlocal.instance.data_elementproducts[i].elementproductid);
						if (_selectedelementproductid == rrm_guestlocal.instance.data_elementproducts[i].elementproductid)
						{
							whichproduct = i;
							_selectedelementproductid = -1;
							checkSupplier = false;
							FindSupplierProduct(0, whichproduct);
							return;
						}
					}
				}
			}
			else
			{
				_nextProductBTN.SetActive(false);
				_selectedelementproductid = -1;

			}
			if (_elementproductID > 0)
			{
				rrm_LocalDatabase.instance.GetProjectPlanning(_projectdataID, _elementproductID, _currentplan);
				int quant;
				// With no saved line for this project data, product and plan, the form shows
				// quantity 1 at the catalog price in ADD mode; a saved line gives its own values
				// in UPDATE mode.
				if (rrm_LocalDatabase.instance.rrm_projectplannings.Count == 0)
				{
					rr_manager.instance.DebugLog("NO PROJECT PLANNING ");
					quant = 1;
					rr_manager.instance.DebugLog("CLEARNUG _projectplanningID");
					_projectplanningID = 0;
					_price = rrm_guestlocal.instance.data_products[0].price;
					_actual = 0;
					SetButtons(true, "ADD", false, true, true, false);
				}
				else
				{
					quant = rrm_LocalDatabase.instance.rrm_projectplannings[0].quantity;
					_projectplanningID = rrm_LocalDatabase.instance.rrm_projectplannings[0].projectplanningid;
					_price = rrm_LocalDatabase.instance.rrm_projectplannings[0].price;
					_actual = rrm_LocalDatabase.instance.rrm_projectplannings[0].actual;
					SetButtons(false, "UPDATE", true, false, true, false);
				}
				rr_manager.instance.DebugLog("GETTING NAME FOR PRODUCT ID " + rrm_guestlocal.instance.data_products[0].productid + ":" + rrm_guestlocal.instance.data_products[0].supplierid);
				// A "viewed" analytics event is sent on every lookup that reaches this point.
				StartCoroutine(rrm_Database.instance.UpdateProductAnalytics(rrm_guestlocal.instance.data_products[0].productid, rrm_guestlocal.instance.data_products[0].supplierid, "viewed"));
				_supplierproductSTR = rrm_guestlocal.instance.data_products[0].product;
				_currentSupplierID			 = rrm_guestlocal.instance.data_products[0].supplierid;
                _supplierID = rrm_guestlocal.instance.data_products[0].supplierid;
        rr_manager.instance.DebugLog("IMAGE IS " + rrm_guestlocal.instance.data_products[0].image);
				Destroy(_imageRAW.texture);
				_imageRAW.texture			 = null;

                string tempimg = rrm_guestlocal.instance.data_products[0].image;

                // An empty catalog image falls back to the saved line's image.
                if (string.IsNullOrEmpty(tempimg) && rrm_LocalDatabase.instance.rrm_projectplannings.Count > 0)
                {
                    tempimg = rrm_LocalDatabase.instance.rrm_projectplannings[0].image;
                }
                

                if (string.IsNullOrEmpty(tempimg))
				{
					_imagePNL.SetActive(true);
				}
				else
				{
					if (tempimg.ToLower().Contains("dropbox"))
					{
						tempimg				= tempimg.Substring(0, tempimg.Length - 1) + "1";
					}
					_imagePNL.SetActive(false);
					string uimg				= rr_manager.instance.GetImageString(tempimg);
					rr_manager.instance.LoadDropBoxImage(tempimg, uimg, _imageRAW, _imageARF, rr_manager.instance._currentUserID);
					_photoManager._imageSTR = tempimg;
				}
                string supplier = rrm_guestlocal.instance.GetSupplierName (rrm_guestlocal.instance.data_products[0].supplierid);
				// The viewed event is skipped when the supplier name contains "local" in any case.
				if (!supplier.ToLower ().Contains("local"))
					rr_manager.instance._firebseAuth.SetEvent("viewed_product", supplier, _supplierproductSTR);
				
                if (rrm_LocalDatabase.instance.rrm_projectplannings.Count > 0)
                {
                    _bespokeImage = rrm_LocalDatabase.instance.rrm_projectplannings[0].image;
                    _bespokeSKU = rrm_LocalDatabase.instance.rrm_projectplannings[0].sku;
                }
                else
                {                  
                    _bespokeSKU = string.Empty;
                    _bespokeImage = string.Empty;
                }
				_supplierTXT.text = supplier;
                rr_manager.instance.DebugLog("UPDATING BESPOKE PRODUCT " + supplier + ":");
				_bespokeSupplier = supplier;
				// Shows "(1 of n)" whatever whichproduct is; GetNextProduct rewrites this with the
				// actual index.
				if (maxproduct > 0)
				{
					_supplierTXT.text += " (1 of " + maxproduct.ToString() + ")";
				}
                
                if (rrm_LocalDatabase.instance.rrm_projectplannings.Count != 0)
                {
					// The description comes from the saved line when it has product text,
					// otherwise from the catalog name.
					if (string.IsNullOrEmpty(rrm_LocalDatabase.instance.rrm_projectplannings[0].product))
					{
						_supplierproductTXT.text	= _supplierproductSTR;
						_bespokeProductDescription	= _supplierproductTXT.text;
					}
					else
					{
						_supplierproductTXT.text	= rrm_LocalDatabase.instance.rrm_projectplannings[0].product;
						_skuCodeTXT.text			= rrm_LocalDatabase.instance.rrm_projectplannings[0].sku;
						_bespokeSKU					= _skuCodeTXT.text;
						_addBespokeDetailIF.text	= _supplierproductTXT.text;
						_addBespokeCostIF.text		= _price.ToString();
						_bespokeProductDescription	= _supplierproductTXT.text;
					}
				}
				else
				{
					_supplierproductTXT.text	= _supplierproductSTR;
					_bespokeProductDescription	= _supplierproductTXT.text;
				}				
                
                // The catalog code and image are applied last: a non-empty code replaces the saved
                // SKU, and the catalog image replaces _bespokeImage in every case.
                string tempSKU = rrm_guestlocal.instance.data_products[0].code;
                _bespokeImage = rrm_guestlocal.instance.data_products[0].image;
                if (!string.IsNullOrEmpty(tempSKU))
                {
                    _skuCodeTXT.text = tempSKU;
                    _bespokeSKU = _skuCodeTXT.text;
                }
                _unitTXT.text				 = rrm_guestlocal.instance.GetUnitName(rrm_guestlocal.instance.data_products[0].unitid);
				_bespokeUnit				= _unitTXT.text;
                rr_manager.instance.DebugLog("UNIT IS " + _unitTXT.text);
				// Room sizes are used to estimate a quantity only when no saved plan line gave one.
				if (rrm_LocalDatabase.instance.rrm_projectplannings.Count == 0)
				{
					if (_unitTXT.text.Equals("per lineal metre"))
					{
                        // A room of 4 by 3 gives 12 / 3.66 = 3.28, rounded up to 4.
                        quant = Mathf.CeilToInt((_l * _w) / 3.66f);
					}
					else if (!_unitTXT.text.ToLower().Contains("litre"))
					{
						// Litre units and elements other than floor and walls keep the quantity of
						// 1.
						if (_elementsDD.captionText.text.ToLower().Equals("floor"))
						{
                            // A floor of 4.2 by 3 gives 12.6, rounded up to 13.
                            quant = Mathf.CeilToInt(_l * _w);
                        }
						else if (_elementsDD.captionText.text.ToLower().Equals("walls"))
						{
                            // Walls add both pairs of opposite walls: 4 by 3 at height 2.4 gives
                            // 9.6 + 7.2 + 9.6 + 7.2 = 33.6, rounded up to 34.
                            quant = Mathf.CeilToInt(_l * _h + _w * _h + _l * _h + _w * _h);
						}
					}
					
				}
				_finishDD.value = finish;
				checkSupplier = true;
				_quantityIF.text = quant.ToString();
				
				rr_manager.instance.DebugLog(_productDD.captionText.text);
				// One fixed product caption shows an extra panel; any other caption hides it.
				if (_productDD.captionText.text.Equals("CLICK OUT TO SEMBLE"))
				{
					_semblePNL.SetActive(true);
				}
				else
				{
					_semblePNL.SetActive(false);
				}
				
				// Recomputes the total from the quantity written above and the price set earlier.
				ChangePrice();				
			}
			else
			{
				rr_manager.instance.DebugLog("HERE RESETTING PRODUCT _elementproductID <= 0");
				// No catalog product for this choice: the form is reset with the bespoke button
				// enabled, so a custom product can be added.
				ResetProduct(finish, true);
			}
		}
		else
		{
			_nextProductBTN.SetActive(false);
			_selectedelementproductid = -1;
			// No element data at all: the form is reset with the bespoke button disabled.
			ResetProduct(finish, false);
		}
	}

	public void ClickSemble()
	{
		// Application.OpenURL opens this fixed page outside the app.
		Application.OpenURL("http://www.semble.com.au/campaigns/bratarexwelcome/");
	}

	public void ClickPaintCalculator()
	{
		Application.OpenURL("http://www.bristol.com.au/Calculator/");
	}

	/// <summary>
	/// An emptied description label is filled again with the catalog product name.
	/// </summary>
	public void ChangedSupplierProduct()
	{
		if (string.IsNullOrEmpty(_supplierproductTXT.text))
		{
			_supplierproductTXT.text = _supplierproductSTR;
			_bespokeProductDescription  = _supplierproductTXT.text;
		}
	}
}
