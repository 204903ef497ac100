/*
 * Drives the supplies page, where the user picks a space and a supplier, sees the matching product
 * lines, adds or removes supplier extras and fills the details that _pdfCreator prints. SetUpPage
 * fills both dropdowns and _projectDataID and resets both selections to -1. SelectSpace, and
 * SelectSupplier for any supplier past index 0, turn dropdown indexes into ids and call
 * GetProjectPlannings, which rebuilds the rows from lists held by rrm_LocalDatabase. The same
 * handlers copy project, space and partner details into _pdfCreator, whose logo width and height
 * are filled later by a coroutine. Each shown row is a clone of _ppPREFAB kept in
 * _projectplanninglist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;

public class panelsupplies : panel
{
    public Dropdown _supplierDD;
    public Dropdown _spacesDD;
    public GameObject _storeLocationGO;
    public GameObject _suppliersStoreListGO;
    public Text _supplierTXT;
    public GameObject _supplierExtraGO;
    public Text _supplierExtraTXT;
    public GameObject _findStoreGO;
    public Button _sendBTN;
    public dataappointments _slPREFAB;
    public GameObject _projectplanningGO;
    public dataappointments _ppPREFAB;
    /// <summary>
    /// One projectdataid per space option after index 0: _spacesDD option n maps to element n-1, in
    /// the order rrm_projectdatas had when SetUpPage ran.
    /// </summary>
    public List<int> _projectDataID = new List<int>();
    public List<int> _projectPlanningID = new List<int>();
    public int _currentsupplierstoreID;
    public int _currentsupplierextraID;
    /// <summary>
    /// Supplier id looked up from the chosen option's text, or -1 when index 0 is chosen.
    /// </summary>
    public int _selectedSupplier;
    /// <summary>
    /// projectdataid of the chosen space, or -1 for index 0; ShowSupplierExtra rejects any value of
    /// 0 or below.
    /// </summary>
    public int _selectedProjectData;
    public List<dataappointments> _storeLists = new List<dataappointments>();
    /// <summary>
    /// Rows currently shown; GetProjectPlannings destroys and clears them before it builds new
    /// ones.
    /// </summary>
    public List<dataappointments> _projectplanninglist = new List<dataappointments>();
    public Text _storeLocationTXT;
    public InputField _supplierExtraIF;
    public Button _addBTN;
    public SimplePDF _pdfCreator;
    /// <summary>
    /// Plan number passed to the lookups, adds and deletes on this page; it starts at plan 1.
    /// </summary>
    public int _currentplan = 1;
    public selectPlan _selectPlan;

	/// <summary>
	/// Sets the PDF's space label from _spacesDD: index 0 gives "ALL ROOMS", any other option gives
	/// the caption's first space-separated word, so a caption "Kitchen upstairs" yields "Kitchen".
	/// </summary>
	void ResetPDFDetails(){
		if(_spacesDD.value==0){
			_pdfCreator.projectspace = "ALL ROOMS";
		}else{
			string[] str = _spacesDD.captionText.text.Split(' ');
			_pdfCreator.projectspace = str[0];
		}
	}


	/// <summary>
	/// Removes the extra shown in the row. Its _ID and _start are the supplierextraid and
	/// projectdataid that were set when the row was built in GetProjectPlannings.
	/// </summary>
	public void DeleteSupplierExtra(dataappointments se){
		rr_manager.instance.DebugLog("DELETING "+se._ID);
		// Runs as a coroutine; the row's delete button goes along with its ids, the current
		// project, the selected supplier and _currentplan.
		StartCoroutine (rrm_Database.instance.DeleteSupplierExtra(se._ID,rr_manager.instance._currentProjectID ,se._start,_selectedSupplier,_currentplan,se._delBTN,true));
	}
    void Start ()
    {
        // The prefabs are templates cloned by Instantiate, so they are hidden here and each clone
        // is switched on by itself; the panels stay hidden until a selection needs them.
        _storeLocationGO.SetActive(false);
        _slPREFAB.gameObject.SetActive(false);
        _ppPREFAB.gameObject.SetActive(false);
        _suppliersStoreListGO.SetActive(false);
        _supplierExtraGO.SetActive(false);
        _projectplanningGO.SetActive(false);
		
    }

    public void SetUpPage()
    {
        _findStoreGO.SetActive(false);
        _suppliersStoreListGO.SetActive(false);
        _supplierExtraGO.SetActive(false);
        _projectplanningGO.SetActive(false);
        _storeLocationGO.SetActive(false);
        _storeLocationTXT.text = "STORE LOCATION";

        // -1 marks no selection for both; SelectSpace and SelectSupplier set real ids later.
        _selectedProjectData = -1;
        _selectedSupplier = -1;
        _supplierDD.ClearOptions();
        _projectPlanningID.Clear();
        _supplierDD.AddOptions(rrm_guestlocal.instance.GetSupplierNames());
	
        _spacesDD.ClearOptions();
        _spacesDD.AddOptions(rrm_LocalDatabase.instance.GetDataSpaces("ALL SPACES / SELECT"));
        _projectDataID.Clear();

        // Index 0 in both dropdowns is the entry that the select handlers map to no selection.
        _spacesDD.value = 0;
        _supplierDD.value = 0;
        // Built in the order of rrm_projectdatas, which SelectSpace depends on when it indexes
        // this list with the dropdown value minus one.
        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdatas.Count; i++)
        {
            _projectDataID.Add(rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid);
        }

        rr_manager.instance._firebseAuth.SetPageView("suppplies");


		_pdfCreator.myemail = rrm_LocalDatabase.instance.GetLocalUserContactEmail();
		_pdfCreator.myphone = rrm_LocalDatabase.instance.GetLocalUserContactPhone();
		_pdfCreator.mypostcode = rrm_LocalDatabase.instance.GetLocalUserPostcode();

		_pdfCreator.myname = rr_manager.instance._currentUserName;
		_pdfCreator.projectname = rr_manager.instance._currentProjectName;
		_pdfCreator.projectstyle = rr_manager.instance._currentProjectStyle;
        
        // Finish 0, 1 and 2 map to GOOD, BETTER and BEST; any other value leaves projectfinish as
        // it was.
        if (rr_manager.instance._currentProjectFinish == 0)
        {
            _pdfCreator.projectfinish = "GOOD";
        }
        else if (rr_manager.instance._currentProjectFinish == 1)
        {
            _pdfCreator.projectfinish = "BETTER";
        }
        else if (rr_manager.instance._currentProjectFinish == 2)
        {
            _pdfCreator.projectfinish = "BEST";
        }

		// With the space dropdown just set to 0, this sets projectspace to "ALL ROOMS".
		ResetPDFDetails ();

    }
    public void Setup ()
    {
        SetUpPage();
        setPosition(true, true, false);
        _selectPlan.Setup(0);


        // A single option means nothing exists past index 0, which SelectSpace treats as no space,
        // so the user is asked to create one.
        if (_spacesDD.options.Count == 1)
        {
            rr_manager.instance.ShowPopup("No Space Data", "Please create a space using the TRACK/PROJECT DATA page.");
        }

        // Yes and No store the key, so the prompt does not come back; "remind me later" and
        // dismissing leave it unset, so it shows again on the next Setup.
        if (!PlayerPrefs.HasKey("show_supplier_video"))
        {
            MNPopup popup = new MNPopup("New to the App?", "We have noticed it is your first time on the Supplies page. Check out our short video on sending order enquiries.");
            popup.AddAction("Yes", () =>
            {
                Application.OpenURL("https://youtu.be/ojGdv7gVNDg");
                PlayerPrefs.SetString("show_supplier_video", "no");
                PlayerPrefs.Save();
            });
            popup.AddAction("No", () =>
            {
                PlayerPrefs.SetString("show_supplier_video", "no");
                PlayerPrefs.Save();
            });
            popup.AddAction("Not now but remind me later", () =>
            {
            });
            popup.AddDismissListener(() =>
            {
            });
            popup.Show();
        }
    }

    public void AddSupplierExtra()
    {
        // A blank description stops here, before any request starts.
        if (string.IsNullOrEmpty(_supplierExtraIF.text))
        {
            rr_manager.instance.ShowPopup("Supplier Extra Error", "Please enter a product description.");
            return;
        }
        // The text is read into the coroutine's arguments at this call, so clearing the field in
        // ShowSupplierExtra(false) right after does not change what is added.
        StartCoroutine(rrm_Database.instance.AddSupplierExtra(rr_manager.instance._currentProjectID,_selectedProjectData,_selectedSupplier,_supplierExtraIF.text,_currentplan,0,0,1,_addBTN,true,0,-1));
        ShowSupplierExtra(false);
        rr_manager.instance.ShowPopup("Supplier Product", "Don't forget to add a price on the budget page");
    }

    public void ShowSupplierExtra(bool v)
    {

        // Opening and closing both need a space id above 0 and a supplier past index 0; otherwise
        // a popup shows and the panel is left as it is.
        if (_selectedProjectData <= 0 || _supplierDD.value<=0)
        {
            rr_manager.instance.ShowPopup(string.Empty, "Please select a supplier and a space.");
            return;
        }
        if (v)
        {
            _supplierExtraTXT.text = "ADD EXTRA SUPPLIER PRODUCT: " + _supplierDD.captionText.text;
        }
        else
        {
            // Closing clears the description so the next open starts empty.
            _supplierExtraIF.text = string.Empty;
        }
        _supplierExtraGO.SetActive(v);
    }
    public void GetProjectPlannings()
    {
        // Index 0 means no supplier, so nothing is looked up or redrawn.
        if (_supplierDD.value <= 0) return;

        // Index 1 is treated as the local supplier. For it, suppliername stays "Local Supplier"; for
        // higher indexes suppliername is the chosen supplier's name. providername is options[2]'s text
        // whenever that option exists.
        string suppliername = "Local Supplier";
        string providername = "TTTTTTTTTTT";
        if (_supplierDD.options.Count > 2)
        {
            providername = _supplierDD.options[2].text;
        }
        
        if (_supplierDD.value > 1)
        {
            rr_manager.instance.DebugLog("_selectedSupplier " + _selectedSupplier);
            rr_manager.instance.DebugLog("SUPPLIER NAME IS  "+_supplierDD.options[_supplierDD.value].text);
            suppliername = _supplierDD.options[_supplierDD.value].text;
        }
		// These lookups take providername, the selected space, the plan and the supplier; the
		// loops below then read rrm_projectplannings, rrm_supplierextras and rrm_projectdataextras
		// from rrm_LocalDatabase.
		rrm_LocalDatabase.instance.GetProjectPlanningProjectDataSupplier(providername,_selectedProjectData,_currentplan,suppliername);
        rrm_LocalDatabase.instance.GetSupplierExtra(_selectedSupplier, _selectedProjectData, _currentplan);

        // Cleared after the two lookups, so project data extras only appear when the caption is
        // "local supplier" in any letter case.
        rrm_LocalDatabase.instance.rrm_projectdataextras.Clear();
        if (_supplierDD.captionText.text.ToLower().Equals("local supplier"))
        {
            rrm_LocalDatabase.instance.GetProjectDataExtraFromProjectDataID(_currentplan, _selectedProjectData);
        }

        rr_manager.instance.DebugLog("GetProjectPlannings " + rrm_LocalDatabase.instance.rrm_projectplannings.Count);

        // Old rows are replaced only when at least one of the three lists has entries; when all
        // three are empty the panel is hidden and sending is turned off instead.
        if (rrm_LocalDatabase.instance.rrm_projectplannings.Count > 0 || rrm_LocalDatabase.instance.rrm_supplierextras.Count>0 ||  rrm_LocalDatabase.instance.rrm_projectdataextras.Count > 0)
        {
            for (int i = 0; i < _projectplanninglist.Count; i++)
            {
                Destroy(_projectplanninglist[i].gameObject);
            }
            _projectplanninglist.Clear();

            for (int i = 0; i <   rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++)
            {

                rr_manager.instance.DebugLog("GetProjectPlannings " + rrm_LocalDatabase.instance.rrm_projectplannings[i].product);

                dataappointments da = Instantiate(_ppPREFAB);
                // The full name is looked up by row index i; when it is empty, the name comes from
                // the element product id and sku.
                string productname = rrm_LocalDatabase.instance.GetFullProductName(i);
                if (string.IsNullOrEmpty(productname))
                {
                    productname = rrm_guestlocal.instance.GetProductNameFromElementProductID(rrm_LocalDatabase.instance.rrm_projectplannings[i].elementproductid, rrm_LocalDatabase.instance.rrm_projectplannings[i].sku);
                }
                da._dateTXT.text =productname;
				da._timeTXT.text =  rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity.ToString();
				// Amount is quantity times unit price, so quantity 3 at 12.5 shows "$37.50".
				da._amountTXT.text = "$" +(rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity*rrm_LocalDatabase.instance.rrm_projectplannings[i].price).ToString("n2");

                // The product code is tried first; the sku is only used when no code is found.
                da._typeTXT.text = rrm_guestlocal.instance.GetProductCodeFromElementProductID(rrm_LocalDatabase.instance.rrm_projectplannings[i].elementproductid);

                if (string.IsNullOrEmpty(da._typeTXT.text))
                {
                    string sku = rrm_LocalDatabase.instance.rrm_projectplannings[i].sku;
                    if (!string.IsNullOrEmpty(sku))
                    {
                        // A sku of the form "x|CODE" shows only CODE. Any other sku is shown
                        // whole, with the row's supplier on the line above when that supplier
                        // differs from suppliername.
                        string[] bits = sku.Split('|');
                        if (bits.Length == 2)
                        {
                            da._typeTXT.text = bits[1];

                        }
                        else
                        {

                            da._typeTXT.text = sku;
                            if (!string.IsNullOrEmpty(rrm_LocalDatabase.instance.rrm_projectplannings[i].supplier)
                                && !suppliername.Equals(rrm_LocalDatabase.instance.rrm_projectplannings[i].supplier))
                            {
                                da._typeTXT.text = rrm_LocalDatabase.instance.rrm_projectplannings[i].supplier + "\n" + sku;
                            }

                        }
                    }
                }

                // Clones go under the template's parent with worldPositionStays false, so they
                // take the layout's local placement.
                da.transform.SetParent(_ppPREFAB.transform.parent, false);
                da.gameObject.SetActive(true);
                _projectplanninglist.Add(da);


            }
            // A supplier extra shows its quantity and its unit price times that quantity.
            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_supplierextras.Count; i++)
            {
                dataappointments da = Instantiate(_ppPREFAB);
                da._dateTXT.text = rrm_LocalDatabase.instance.rrm_supplierextras[i].product;
                da._amountTXT.text = "$" + (rrm_LocalDatabase.instance.rrm_supplierextras[i].price * rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity).ToString("n2");
                da._timeTXT.text = rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity.ToString();
                da._typeTXT.text = string.Empty;
                da._ID = rrm_LocalDatabase.instance.rrm_supplierextras[i].supplierextraid;
                da._start = rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid;
                da.transform.SetParent(_ppPREFAB.transform.parent, false);
                da.gameObject.SetActive(true);
                _projectplanninglist.Add(da);
            }

            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; i++)
            {
                // Only extras of type 0 become rows; any other type is skipped.
                if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].type == 0)
                {
                    dataappointments da = Instantiate(_ppPREFAB);
                    da._dateTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras[i].details;
                    // A quantity of 0 shows as 1 with the cost as the amount, so cost 40 gives "1"
                    // and "$40.00", while quantity 2 at the same cost gives "$80.00".
                    if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity == 0)
                    {
                        da._timeTXT.text = "1";
                        da._amountTXT.text = "$" + rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost.ToString("n2");
                    }
                    else
                    {
                        da._timeTXT.text = rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity.ToString();
                        da._amountTXT.text = "$" + (rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity * rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost).ToString("n2");
                    }

                    da._typeTXT.text = string.Empty;
                    da._ID = rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataextraid;
                    da.transform.SetParent(_ppPREFAB.transform.parent, false);
                    da.gameObject.SetActive(true);
                    _projectplanninglist.Add(da);
                }
            }


            _projectplanningGO.SetActive(true);
            // Sending is possible only while at least one row is listed.
            _sendBTN.interactable = true;
        }
        else
        {
            _projectplanningGO.SetActive(false);
            _sendBTN.interactable = false;
        }
    }
    
    public void SelectSpace()
    {
        if (_spacesDD.value == 0)
        {
            _selectedProjectData = -1;
        }
        else
        {
            // Option n maps to _projectDataID[n-1], so value 2 picks the second projectdataid
            // stored by SetUpPage.
            _selectedProjectData = _projectDataID[_spacesDD.value - 1];
        }

		// Same space label as ResetPDFDetails, set before the rows are rebuilt.
		if(_spacesDD.value==0){
			_pdfCreator.projectspace = "ALL ROOMS";
		}else{
		string[] str = _spacesDD.captionText.text.Split(' ');
			_pdfCreator.projectspace = str[0];
		}

        GetProjectPlannings();
    }

    public void SelectSupplier()
    {
        // Index 0 clears the supplier and returns early, so the PDF partner fields and space label
        // keep their previous values.
        if (_supplierDD.value == 0)
        {
            _selectedSupplier = -1;
            return;
        }
        else
        {
            _selectedSupplier = rrm_guestlocal.instance.GetSupplierID(_supplierDD.options[_supplierDD.value].text);

            string suppliername = _supplierDD.captionText.text;
            // The selected_supplier event is sent only for names that do not contain "local" in
            // any letter case.
            if (!suppliername.ToLower().Contains("local"))
            {
                rr_manager.instance._firebseAuth.SetEvent("selected_supplier", suppliername, rr_manager.instance._currentUserEmail);
            }
            GetProjectPlannings();

            _storeLocationTXT.text = "STORE LOCATION";



			// All partner fields are emptied and width and height set to zero first, so a local
			// supplier's PDF carries none of the previous partner's details.
			_pdfCreator._partner = _supplierDD.options[_supplierDD.value].text;
			_pdfCreator.width =0;
			_pdfCreator.height =0;
			_pdfCreator.currentfolder = string.Empty;
			_pdfCreator.currentlogo = string.Empty;
			_pdfCreator._mainphone =string.Empty;
			_pdfCreator._store =string.Empty;
			_pdfCreator._phone =string.Empty;
			_pdfCreator._address1 =string.Empty;
			_pdfCreator._address2 =string.Empty;
			_pdfCreator._storemail =string.Empty;
			_pdfCreator._mainurl =string.Empty;


			// Partner details are copied only for indexes above 1, which GetProjectPlannings
			// treats as not local, and always from the first partner row, whichever of those
			// suppliers is chosen.
			if (partners.instance._partners.partnerrow.Length > 0) {
				if (_supplierDD.value >1) {
					_pdfCreator.currentfolder = partners.instance._partners.partnerrow [0].code;
					_pdfCreator.currentlogo = partners.instance._partners.partnerrow [0].logo;
					_pdfCreator._mainphone =partners.instance._partners.partnerrow [0].footerphone;
					_pdfCreator._store =partners.instance._partners.partnerrow [0].storename;
					_pdfCreator._phone =partners.instance._partners.partnerrow [0].storephone;
					_pdfCreator._mainurl =partners.instance._partners.partnerrow [0].url;
					_pdfCreator._storemail =partners.instance._partners.partnerrow [0].storeemail;
					_pdfCreator._address1 =partners.instance._partners.partnerrow [0].address1;
					// address2 becomes address2, suburb and postcode joined by single spaces, or
					// just suburb and postcode when address2 is empty.
					if (!string.IsNullOrEmpty (partners.instance._partners.partnerrow [0].address2)) {
						_pdfCreator._address2 =partners.instance._partners.partnerrow [0].address2 +" "+partners.instance._partners.partnerrow [0].suburb +" " +partners.instance._partners.partnerrow [0].postcode;
					} else {
						_pdfCreator._address2 =partners.instance._partners.partnerrow [0].suburb +" " +partners.instance._partners.partnerrow [0].postcode;
					}
				}
			}
		
			// The logo path is persistentDataPath/currentfolder/currentlogo; when the file is
			// there its size is read now, and otherwise partners.GetImage fetches it through a
			// contentCell added to this object. Width and height stay 0 until GetImageDimensions
			// finishes.
			if (!string.IsNullOrEmpty (_pdfCreator.currentlogo)) {
				string imageName = System.IO.Path.Combine (Application.persistentDataPath, System.IO.Path.Combine (_pdfCreator.currentfolder, _pdfCreator.currentlogo));
				if (System.IO.File.Exists (imageName)) {
					rr_manager.instance.DebugLog ("LETS GET IMAGE DIMENSIONS");
					StartCoroutine (GetImageDimensions (imageName));
				} else {
					rr_manager.instance.DebugLog ("LETS DOWNLOAND IMAGE AND GET IMAGE DIMENSIONS");
					StartCoroutine (partners.instance.GetImage (_pdfCreator.currentfolder, _pdfCreator.currentlogo, gameObject.AddComponent<contentCell>(),"partners",true));
				}
			}
        }

		// Runs for every supplier past index 0, after the partner fields are set.
		ResetPDFDetails ();
    }
		
	public IEnumerator GetImageDimensions (string imageName)
	{
		var www = new WWW ("file://" + imageName);
		yield return www;
		// Each read of www.texture makes a new texture, so it is read once and destroyed after.
		Texture2D tex = www.texture;
		Debug.Log ("Adding Image Length " + www.bytes.Length +" HEIGTH :"+tex.height+ " WIDTH :"+tex.width);

		_pdfCreator.width =tex.width;
		_pdfCreator.height =tex.height;
		Destroy (tex);
		www.Dispose ();
	}
}
