/*
 * Keeps a local SQLite catalogue behind EasySQLiteManager and turns it into id lookups,
 * find-or-insert helpers and dropdown string lists. Name tables such as spaces, element items,
 * actions, product items, options, units, trades and suppliers map text to integer ids. A
 * data_element row combines five of those ids, and a data_elementproduct row links an element to a
 * product for one colour and finish. Most methods re-run a Select and store the result in the
 * matching public list, so each list holds whatever the last query on that table returned, which
 * may be a filtered subset. Name matching ignores case, and 0 means "no id".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class rrm_guestlocal : MonoBehaviour
{
	/// <summary>
	/// Every query and insert goes through this manager, and nothing in this class assigns it, so
	/// it must be set before any method here runs.
	/// </summary>
	public EasySQLiteManager dynamicDB;
	/// <summary>
	/// Set in Awake, so other components reach this object as rrm_guestlocal.instance once it has
	/// awoken.
	/// </summary>
	public static rrm_guestlocal instance;
	/// <summary>
	/// Written only by GetSpaceElementActionProductOption, which sets it once per element row. It
	/// therefore shows whether the last row it examined had a product for the current colour and
	/// finish.
	/// </summary>
	public bool hasproduct;

	// List-based tables with a designated primary key
	public List<data_actionitem> data_actionitems = new List<data_actionitem>();
	public List<data_element> data_elements = new List<data_element>();
	public List<data_elementitem> data_elementitems = new List<data_elementitem>();
	public List<data_elementproduct> data_elementproducts = new List<data_elementproduct>();
	public List<data_optionitem> data_optionitems = new List<data_optionitem>();
	public List<data_product> data_products = new List<data_product>();
	public List<data_productitem> data_productitems = new List<data_productitem>();
	public List<data_space> data_spaces = new List<data_space>();
	public List<data_supplier> data_suppliers = new List<data_supplier>();
	public List<data_trade> data_trades = new List<data_trade>();
	public List<data_unit> data_units = new List<data_unit>();

	/// <summary>
	/// Publishes this component as the shared instance; a later Awake on another copy would replace
	/// it.
	/// </summary>
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
	}
	/// <summary>
	/// Unless mainscene is set, this replaces data_actionitems with the whole action table.
	/// </summary>
	public void GetActionItems(bool mainscene = false)
	{
		// With mainscene set, the rows are read and discarded, leaving data_actionitems
		// unchanged.
		if (!mainscene)
		{
			data_actionitems =  dynamicDB.Select<data_actionitem>("Select * from data_actionitem");
		}
		else
		{
			dynamicDB.Select<data_actionitem>("Select * from data_actionitem");
		}
	}
	public void GetElements()
	{
		data_elements =  dynamicDB.Select<data_element>("Select * from data_element");
	}
	public void GetSpaceData()
	{
		data_spaces = dynamicDB.Select<data_space>("Select * from data_space");
	}
	public void GetSuppliers()
	{
		data_suppliers = dynamicDB.Select<data_supplier>("Select * from data_supplier");
	}
	public void GetTradeData()
	{
		// Sorted by name in SQL, unlike GetTradeID, which reads the table in its stored order.
		data_trades = dynamicDB.Select<data_trade>("Select * from data_trade ORDER BY trade ASC");
	}
	public void GetElementItems()
	{
		data_elementitems =  dynamicDB.Select<data_elementitem>("Select * from data_elementitem");
	}
	public void GetOptionItems()
	{
		data_optionitems =  dynamicDB.Select<data_optionitem>("Select * from data_optionitem");
	}
	public void GetProductItems()
	{
		data_productitems =  dynamicDB.Select<data_productitem>("Select * from data_productitem");
	}
	public void GetElementProducts()
	{
		data_elementproducts =  dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct");
	}

	public void GetUnits()
	{
		data_units = dynamicDB.Select<data_unit>("Select * from data_unit");
	}
	/// <summary>
	/// Refreshes data_units, then returns the heading "SELECT UNIT" followed by every unit name.
	/// The name at list index n is therefore data_units[n-1].
	/// </summary>
	public List<string> GetUnitsNames()
    {
		data_units = dynamicDB.Select<data_unit>("Select * from data_unit");
		List<string> temp = new List<string>();
		temp.Add("SELECT UNIT");

		for (int u = 0; u < data_units.Count; u++)
        {			
			temp.Add(data_units[u].unit);			
		}

        return temp;
    }

	public void GetProducts()
	{
		data_products = dynamicDB.Select<data_product>("Select * from data_product");
	}
	/// <summary>
	/// Refreshes data_trades in name order and returns "SELECT TRADE" followed by the names. With
	/// trades Paint and Tiling, the result is ["SELECT TRADE","Paint","Tiling"].
	/// </summary>
	public List<string> GetTrades()
	{
		data_trades = dynamicDB.Select<data_trade>("Select * from data_trade ORDER BY trade ASC");
		List<string> k = new List<string>();
		k.Add("SELECT TRADE");

		for (int i = 0; i < data_trades.Count; i++)
        {
			k.Add(data_trades[i].trade);
        }
		return k;
	}

	/// <summary>
	/// Lists supplier names and may add the name of a partner held by partners.instance. The
	/// heading goes in last with Insert(0), so it stays first even after that extra name.
	/// </summary>
	public List<string> GetSupplierNames()
    {
		data_suppliers = dynamicDB.Select<data_supplier>("Select * from data_supplier");
		List<string> temp = new List<string>();

		for (int s=0;s< data_suppliers.Count;s++)
        {			
			temp.Add(data_suppliers[s].supplier);			
        }

		// The partner name is added only when there is exactly one partner row, it is flagged as a
		// supplier with is_supplier == 1, and its exact name is not already listed. For suppliers
		// A and B and a lone supplier partner C, the result is ["SELECT SUPPLIER","A","B","C"].
		if(partners.instance._partners.partnerrow.Length == 1 &&
            partners.instance._partners.partnerrow[0].is_supplier == 1 &&
            !temp.Contains(partners.instance._partners.partnerrow[0].name))
        {
			temp.Add(partners.instance._partners.partnerrow[0].name);

		}
		temp.Insert(0, "SELECT SUPPLIER");

		return temp;
    }
	/// <summary>
	/// Reads temp[0] with no count check, so it expects a space with this id to exist.
	/// </summary>
	public string GetSpaceName(int id)
    {
		List<data_space> temp = dynamicDB.Select<data_space>("Select * from data_space WHERE spaceid = " + id);
		return temp[0].space;
    }

	/// <summary>
	/// Resolves a space name to its id by scanning the whole table and comparing lower-cased text,
	/// so "Kitchen" matches a stored "kitchen". The first match wins. Null, empty or unmatched
	/// input gives 0, and data_spaces is left holding the full table.
	/// </summary>
	public int GetSpaceID(string s)
    {
		if (string.IsNullOrEmpty(s))
			return 0;
	   data_spaces = dynamicDB.Select<data_space>("Select * from data_space");

		for (int i = 0; i < data_spaces.Count; i++)
		{
			if (data_spaces[i].space.ToLower().Equals(s.ToLower()))
			{
				return data_spaces[i].spaceid;

			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the element name for an id, or an empty string when no row has that id.
	/// </summary>
	public string GetElementItemName(int eiid)
	{
		List<data_elementitem> temp = dynamicDB.Select<data_elementitem>("Select * from data_elementitem WHERE elementitemid = " + eiid);
		if (temp.Count == 0)
		{
			return string.Empty;
		}
		return temp[0].element;		
	}
	/// <summary>
	/// Same scan as GetSpaceID over element items: the first case-insensitive match gives its
	/// elementitemid, and empty or unknown input gives 0.
	/// </summary>
	public int GetElementItemID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		data_elementitems = dynamicDB.Select<data_elementitem>("Select * from data_elementitem");

		for (int i = 0; i < data_elementitems.Count; i++)
		{
			if (data_elementitems[i].element.ToLower().Equals(s.ToLower()))
			{
				return data_elementitems[i].elementitemid;

			}
		}
		return 0;
	}
	/// <summary>
	/// Returns the action text for an id, or an empty string when no row matches.
	/// </summary>
	public string GetActionItemName(int aiid)
	{
		List<data_actionitem> temp = dynamicDB.Select<data_actionitem>("Select * from data_actionitem WHERE actionitemid = " + aiid);
		if (temp.Count == 0)
		{
			return string.Empty;
		}
		return temp[0].action;
	}
	/// <summary>
	/// Case-insensitive scan of the action table; returns 0 for empty or unknown text.
	/// </summary>
	public int GetActionItemID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		data_actionitems = dynamicDB.Select<data_actionitem>("Select * from data_actionitem");

		for (int i = 0; i < data_actionitems.Count; i++)
		{
			if (data_actionitems[i].action.ToLower().Equals(s.ToLower()))
			{
				return data_actionitems[i].actionitemid;

			}
		}
		return 0;
	}
	/// <summary>
	/// Case-insensitive scan of product items; returns 0 for empty or unknown text.
	/// </summary>
	public int GetProductItemID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		data_productitems = dynamicDB.Select<data_productitem>("Select * from data_productitem");

		for (int i = 0; i < data_productitems.Count; i++)
		{
			if (data_productitems[i].product.ToLower().Equals(s.ToLower()))
			{
				return data_productitems[i].productitemid;
			}
		}
		return 0;
	}
	/// <summary>
	/// Case-insensitive scan of option names; returns 0 for empty or unknown text.
	/// </summary>
	public int GetOptionItemID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;

		data_optionitems = dynamicDB.Select<data_optionitem>("Select * from data_optionitem");
		for (int i = 0; i < data_optionitems.Count; i++)
		{
			if (data_optionitems[i].optionname.ToLower().Equals(s.ToLower()))
			{
				return data_optionitems[i].optionitemid;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the name only when exactly one row has this id. No row, or more than one, gives an
	/// empty string.
	/// </summary>
	public string GetOptionItemName(int id)
    {
		List<data_optionitem> temp = dynamicDB.Select<data_optionitem>("Select * from data_optionitem WHERE optionitemid = " + id);
        if (temp.Count == 1)
        {
			return temp[0].optionname;
        }
		return string.Empty;
    }
	/// <summary>
	/// Case-insensitive scan of units; returns 0 for empty or unknown text. AddProduct uses it to
	/// fill unitid.
	/// </summary>
	public int GetUnitID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		data_units = dynamicDB.Select<data_unit>("Select * from data_unit");
		for (int i = 0; i < data_units.Count; i++)
		{
			if (data_units[i].unit.ToLower().Equals(s.ToLower()))
			{
				return data_units[i].unitid;
			}
		}
		return 0;
	}
	/// <summary>
	/// Case-insensitive scan of trades, in stored rather than sorted order; returns 0 for empty or
	/// unknown text.
	/// </summary>
	public int GetTradeID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		data_trades = dynamicDB.Select<data_trade>("Select * from data_trade");
		for (int i = 0; i < data_trades.Count; i++)
		{
			if (data_trades[i].trade.ToLower().Equals(s.ToLower()))
			{
				return data_trades[i].tradeid;
			}
		}
		return 0;
	}

	/// <summary>
	/// Case-insensitive scan of suppliers; returns 0 for empty or unknown text. AddProduct uses it,
	/// so an unknown supplier is stored as 0.
	/// </summary>
	public int GetSupplierID(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;

		data_suppliers = dynamicDB.Select<data_supplier>("Select * from data_supplier");

		for (int i = 0; i < data_suppliers.Count; i++)
		{
			if (data_suppliers[i].supplier.ToLower().Equals(s.ToLower()))
			{
				return data_suppliers[i].supplierid;
			}
		}
		return 0;
	}
	/// <summary>
	/// Finds or creates the element that combines five named parts, each first resolved to an id. A
	/// name that is empty or not yet in its table resolves to 0, so callers that want real ids add
	/// the names with the Add methods first. The existing id is returned only when exactly one row
	/// matches all five ids; with no match, or several, a new row is inserted and its id returned.
	/// </summary>
	public int AddElement(string s, string e, string a, string p, string o)
	{
		data_elements = dynamicDB.Select<data_element>("Select * from data_element");
		// The new id is the last row's elementid plus one, taken from the full table before any
		// filtering. With rows 1..7 it is 8, and with an empty table it is 1.
		int c = 1;
		if (data_elements.Count > 0)
		{
			c = data_elements[data_elements.Count - 1].elementid + 1;
		}
		int spaceid = GetSpaceID(s);
		int elementitemid = GetElementItemID(e);
		int actionitemid = GetActionItemID(a);
		int productitemid = GetProductItemID(p);
		int optionitemid = GetOptionItemID(o);

		// Overwrites data_elements with just the rows matching all five ids.
		data_elements = dynamicDB.Select<data_element>("Select * from data_element WHERE spaceid =" + spaceid + " AND elementitemid = " + elementitemid + " AND actionitemid = " + actionitemid + " AND productitemid = " + productitemid + " AND optionitemid = " + optionitemid);

		if (data_elements.Count == 1)
		{
			Debug.Log("I HAVE ELEMENT " + data_elements[0].elementid);
			return data_elements[0].elementid;
		}
		data_element en = new data_element();
		en.elementid = c;
		en.spaceid = spaceid;
		en.elementitemid = elementitemid;
		en.actionitemid = actionitemid;
		en.productitemid = productitemid;
		en.optionitemid = optionitemid;
		Debug.Log("ADDING ELEMENT " + c);
		dynamicDB.Insert<data_element>(en);

		return c;
	}
	/// <summary>
	/// Inserts the action only when no row has the same text ignoring case. It keeps the caller's
	/// casing, and its id is the row count plus one, so 4 existing rows give id 5. Empty input does
	/// nothing.
	/// </summary>
	public void AddActionItem(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;
		data_actionitems = dynamicDB.Select<data_actionitem>("Select * from data_actionitem");
		int c = data_actionitems.Count + 1;
		bool e = true;

		for (int i = 0; i < data_actionitems.Count; i++)
		{
			if (s.ToLower().Equals(data_actionitems[i].action.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_actionitem ai = new data_actionitem();
			ai.action = s;
			ai.actionitemid = c;
			dynamicDB.Insert<data_actionitem>(ai);
		}
	}
	/// <summary>
	/// Same find-or-insert as AddActionItem, for product item names: the id is the count plus one,
	/// and nothing is added on a case-insensitive match or empty input.
	/// </summary>
	public void AddProductItem(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;
		data_productitems = dynamicDB.Select<data_productitem>("Select * from data_productitem");
		int c = data_productitems.Count + 1;
		bool e = true;

		for (int i = 0; i < data_productitems.Count; i++)
		{
			if (s.ToLower().Equals(data_productitems[i].product.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_productitem ai = new data_productitem();
			ai.product = s;
			ai.productitemid = c;
			dynamicDB.Insert<data_productitem>(ai);
		}
	}
	/// <summary>
	/// Same find-or-insert as AddActionItem, for option names.
	/// </summary>
	public void AddOptionItem(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;
		data_optionitems = dynamicDB.Select<data_optionitem>("Select * from data_optionitem");
		int c = data_optionitems.Count + 1;
		bool e = true;

		for (int i = 0; i < data_optionitems.Count; i++)
		{
			if (s.ToLower().Equals(data_optionitems[i].optionname.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_optionitem ai = new data_optionitem();
			ai.optionname = s;
			ai.optionitemid = c;
			dynamicDB.Insert<data_optionitem>(ai);
		}
	}


	/// <summary>
	/// Same find-or-insert as AddActionItem, for element names.
	/// </summary>
	public void AddElementItem(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;
		
		data_elementitems = dynamicDB.Select<data_elementitem>("Select * from data_elementitem");
		int c = data_elementitems.Count + 1;
		bool e = true;

		for (int i = 0; i < data_elementitems.Count; i++)
		{

			if (s.ToLower().Equals(data_elementitems[i].element.ToLower()))
			{				
				e = false;
				break;
			}
		}
		if (e)
		{
			data_elementitem ai = new data_elementitem();
			ai.element = s;
			ai.elementitemid = c;
			dynamicDB.Insert<data_elementitem>(ai);
		}
	}
	/// <summary>
	/// Find-or-insert for space names with the id set to the count plus one. It leaves color unset
	/// and has no empty check. It calls s.ToLower for each existing row, so s must not be null once
	/// the table has rows.
	/// </summary>
	public void AddSpace(string s)
	{
		data_spaces = dynamicDB.Select<data_space>("Select * from data_space");
		int c = data_spaces.Count + 1;
		bool e = true;

		for (int i = 0; i < data_spaces.Count; i++)
		{
			

			if (s.ToLower().Equals(data_spaces[i].space.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_space ai = new data_space();
			ai.space = s;
			ai.spaceid = c;
			dynamicDB.Insert<data_space>(ai);
		}
	}

	/// <summary>
	/// Like the other Add methods, but it returns an id. A case-insensitive match returns the
	/// existing supplierid, a new name returns count plus one after inserting, and empty input
	/// returns 0.
	/// </summary>
	public int AddSupplier(string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;

		data_suppliers = dynamicDB.Select<data_supplier>("Select * from data_supplier");
		int c = data_suppliers.Count + 1;
		bool e = true;

		for (int i = 0; i < data_suppliers.Count; i++)
		{
			if (s.ToLower().Equals(data_suppliers[i].supplier.ToLower()))
			{
				e = false;
				return data_suppliers[i].supplierid;
			}
		}
		if (e)
		{
			data_supplier ds = new data_supplier();
			ds.supplier = s;
			ds.supplierid = c;
			dynamicDB.Insert<data_supplier>(ds);
		}
		return c;
	}
	/// <summary>
	/// Find-or-insert for unit names, with the id set to the count plus one; like AddSpace, it has
	/// no empty check and calls s.ToLower per row.
	/// </summary>
	public void AddUnit(string s)
	{
		data_units= dynamicDB.Select<data_unit>("Select * from data_unit");
		int c = data_units.Count + 1;
		bool e = true;

		for (int i = 0; i < data_units.Count; i++)
		{
			if (s.ToLower().Equals(data_units[i].unit.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_unit ds = new data_unit();
			ds.unit = s;
			ds.unitid = c;
			dynamicDB.Insert<data_unit>(ds);
		}
	}
	/// <summary>
	/// Find-or-insert for trade names, with the same id rule and the same lack of an empty check as
	/// AddUnit.
	/// </summary>
	public void AddTrade(string s)
	{
		data_trades = dynamicDB.Select<data_trade>("Select * from data_trade");
		int c = data_trades.Count + 1;
		bool e = true;

		for (int i = 0; i < data_trades.Count; i++)
		{
			if (s.ToLower().Equals(data_trades[i].trade.ToLower()))
			{
				e = false;
				break;
			}
		}
		if (e)
		{
			data_trade dt = new data_trade();
			dt.trade = s;
			dt.tradeid = c;
			dynamicDB.Insert<data_trade>(dt);
		}
	}

	/// <summary>
	/// Doubles every occurrence of the quote q, the usual way to put that quote inside a SQL string
	/// literal, so O'Neil becomes O''Neil. A null value is returned as null, which string
	/// concatenation then adds as empty text.
	/// </summary>
	static string EscapeSql(string v, string q)
	{
		if (v == null)
			return v;
		return v.Replace(q, q + q);
	}

	/// <summary>
	/// Finds or inserts a product for a supplier and returns its productid. A product that has a
	/// code is matched on supplier plus code; one without a code is matched on supplier plus name
	/// plus price. Only a single match counts as existing. Otherwise a new row is written with id
	/// equal to the full table's count plus one, unit resolved from u, and t stored as the trade
	/// text.
	/// </summary>
	public int AddProduct(string u, string t, productdata pd)
	{
		data_products = dynamicDB.Select<data_product>("Select * from data_product");
		// Counted from the unfiltered table before the match query below replaces data_products.
		int c = data_products.Count + 1;
		int supplierid = GetSupplierID(pd._supplier);

		if (string.IsNullOrEmpty(pd._code))
		{
			// The name is escaped for a quoted literal. The price is written as the stored value
			// exactly, with a decimal point whatever the culture.
			data_products = dynamicDB.Select<data_product>("Select * from data_product WHERE supplierid = " + supplierid + " AND product = '" + EscapeSql(pd._product, "'") + "' AND price = " + ((double)pd._price).ToString("R", CultureInfo.InvariantCulture));
		}
		else
		{
			data_products = dynamicDB.Select<data_product>("Select * from data_product WHERE supplierid = " + supplierid + " AND code = '" + EscapeSql(pd._code, "'") + "'");
		}

		// Zero matches, or several, fall through to inserting a new product.
		if (data_products.Count == 1)
		{
			return data_products[0].productid;
		}
		data_product dp = new data_product();
		dp.productid = c;
		dp.unitid = GetUnitID(u);
		dp.supplierid = supplierid;
		dp.product = pd._product;
		dp.code = pd._code;
		dp.price = pd._price;
		dp.image = pd._image;
		dp.tradeid = t;
		dynamicDB.Insert<data_product>(dp);
		return c;
	}
	/// <summary>
	/// Removes every element-product link; rows in the other tables are kept.
	/// </summary>
	public void DeleteAllElementProduct()
	{
		dynamicDB.DeleteAll<data_elementproduct>();

	}
	/// <summary>
	/// Inserts a link using the caller's id, with no duplicate check. As an iterator, it does
	/// nothing until it is run, for example by StartCoroutine or MoveNext. The insert then happens
	/// on the first step, before it yields one frame.
	/// </summary>
	public IEnumerator InsertElementProduct(int epid, int eid, int pid, int c, int f)
	{
		data_elementproduct item = new data_elementproduct();
		item.elementproductid = epid;
		item.elementid = eid;
		item.productid = pid;
		item.colour = c;
		item.finish = f;
		dynamicDB.Insert<data_elementproduct>(item);
		yield return null;
	}
	/// <summary>
	/// Inserts a link only when no row already has the same element, product, colour and finish.
	/// The new id is the full table's count plus one, taken before the filtered query overwrites
	/// data_elementproducts.
	/// </summary>
	public void AddElementProduct(int eid, int pid, int c, int f)
	{
		data_elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct");
		int count = data_elementproducts.Count+1;
		data_elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementid = " + eid + " AND productid = " + pid + " AND colour = " + c + " AND finish = " + f);


		if (data_elementproducts.Count == 0)
		{
			data_elementproduct item = new data_elementproduct();
			item.elementproductid = count;
			item.elementid = eid;
			item.productid = pid;
			item.colour = c;
			item.finish = f;
			dynamicDB.Insert<data_elementproduct>(item);
		}
	}

	/// <summary>
	/// Resolves an element-product id in three steps, logging and returning 0 if any step finds
	/// nothing. First it takes the first element with the five ids, with a negative option id
	/// treated as 0. It then takes that element's links for colour c and finish f, and finally
	/// checks that the chosen link's product exists.
	/// </summary>
	public int GetElementProductID(int spid, int eiid, int aiid, int piid, int oiid, int c, int f, int whichproduct)
	{
		if (oiid < 0)
			oiid = 0;
		data_elements = dynamicDB.Select<data_element>("Select * from data_element WHERE spaceid = " + spid + " AND elementitemid = " + eiid + " AND actionitemid = " + aiid + " AND productitemid = " + piid + " AND optionitemid = " + oiid);

		if (data_elements.Count == 0)
		{
			rr_manager.instance.DebugLog("NO ELEMENT FOUND");
			return 0;
		}
		int id = data_elements[0].elementid;
		rr_manager.instance.DebugLog("ELEMENT ID:" + id + ":FINISH = " + f);

		data_elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementid = " + id + " AND colour = " + c + " AND finish = " + f);
		
		if (data_elementproducts.Count == 0)
		{
			rr_manager.instance.DebugLog("NO ELEMENT PRODUCT FOUND");
			return 0;
		}
		// whichproduct indexes the matching links, so it must be at least 0 and less than their
		// count; only an empty list is checked above.
		data_products = dynamicDB.Select<data_product>("Select * from data_product WHERE productid = " + data_elementproducts[whichproduct].productid);

		if (data_products.Count == 0)
		{
			rr_manager.instance.DebugLog("NO PRODUCT FOUND");
			return 0;
		}
	
		return  data_elementproducts[whichproduct].elementproductid; 
	}

	/// <summary>
	/// Falls back to the placeholder "SUPPLIER/PRODUCT" rather than an empty string when the id is
	/// unknown.
	/// </summary>
	public string GetSupplierName(int s)
	{
		data_suppliers = dynamicDB.Select<data_supplier>("Select * from data_supplier WHERE supplierid = " + s);
		if (data_suppliers.Count > 0)
		{
			return data_suppliers[0].supplier;
		}
		return "SUPPLIER/PRODUCT";
	}
	/// <summary>
	/// Returns the unit name, or an empty string when the id is unknown.
	/// </summary>
	public string GetUnitName(int s)
	{
		data_units = dynamicDB.Select<data_unit>("Select * from data_unit WHERE unitid = " + s);
		if (data_units.Count > 0)
		{
			return data_units[0].unit;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the id of the first link for this element, colour and finish, or 0 if none exists.
	/// </summary>
	public int GetElementProducts( int e, int c, int f)
	{
		data_elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementid = " + e + " AND colour = " + c + " AND finish = " + f);
		if (data_elementproducts.Count > 0)
		{
			return data_elementproducts[0].elementproductid;
		}
		return 0;
	}


	/// <summary>
	/// Returns nothing; the matching row, if any, is left in data_elementproducts.
	/// </summary>
	public void GetElementProduct( int epid)
	{
		data_elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
	}


	/// <summary>
	/// Returns nothing; the matching product, if any, is left in data_products.
	/// </summary>
	public void GetProduct(int p)
	{
		data_products = dynamicDB.Select<data_product>("Select * from data_product WHERE productid = " + p);
	}

	/// <summary>
	/// Returns the product name, or an empty string when the id is unknown.
	/// </summary>
	public string GetProductName(int pid)
	{
		List<data_product> temp = dynamicDB.Select<data_product>("Select * from data_product WHERE productid = " + pid);
		if (temp.Count > 0)
		{
			return temp[0].product;
		}
		return string.Empty;
	}


	/// <summary>
	/// Builds the element dropdown for a space. It runs one query per element row, keeps each
	/// element name once, and sorts with the default string comparer. The heading is inserted after
	/// sorting, so it stays at index 0.
	/// </summary>
	public List<string> GetSpaceElements(int sid)
	{
		List<string> temp = new List<string>();
		data_elements = dynamicDB.Select<data_element>("Select * from data_element WHERE spaceid = " + sid);

		for (int i = 0; i < data_elements.Count; i++)
		{
			int eiid = data_elements[i].elementitemid;
			List<data_elementitem> temp2 = dynamicDB.Select<data_elementitem>("Select * from data_elementitem WHERE elementitemid = " + eiid);
			if (temp2.Count > 0)
			{
				if (!temp.Contains(temp2[0].element))
				{
					temp.Add(temp2[0].element);
				}
			}
		}

		temp.Sort();
		temp.Insert(0, "SELECT ELEMENT");
		return temp;
	}
	/// <summary>
	/// eid is an elementitemid. Filtering happens in memory over the whole element table. Actions
	/// follow element-row order, unsorted, after the heading "SELECT ACTION", and each name appears
	/// once.
	/// </summary>
	public List<string> GetSpaceElementActions(int sid, int eid)
	{
		data_elements = dynamicDB.Select<data_element>("Select * from data_element");
		List<string> temp = new List<string>();
		temp.Add("SELECT ACTION");
		for (int i = 0; i < data_elements.Count; i++)
		{
			if (data_elements[i].spaceid == sid && data_elements[i].elementitemid == eid)
			{
				int aiid = data_elements[i].actionitemid;
				List<data_actionitem> temp2 = dynamicDB.Select<data_actionitem>("Select * from data_actionitem WHERE actionitemid = " + aiid);
				if (temp2.Count > 0)
				{
					if (!temp.Contains(temp2[0].action))
						temp.Add(temp2[0].action);

				}
			}
		}

		return temp;
	}
	/// <summary>
	/// Lists distinct product item names for a space, element and action. After sorting, the two
	/// Insert(0) calls leave "SELECT PRODUCT" at index 0 and "Add Your Own Product" at index 1. For
	/// items Tile and Board, the result is ["SELECT PRODUCT","Add Your Own
	/// Product","Board","Tile"].
	/// </summary>
	public List<string> GetSpaceElementActionProduct(int sid, int eid, int aid)
	{
		data_elements = dynamicDB.Select<data_element>("Select * from data_element");
		List<string> temp = new List<string>();
		for (int i = 0; i < data_elements.Count; i++)
		{
			if (data_elements[i].spaceid == sid && data_elements[i].elementitemid == eid && data_elements[i].actionitemid == aid)
			{
				int piid = data_elements[i].productitemid;
				List<data_productitem> temp2 = dynamicDB.Select<data_productitem>("Select * from data_productitem WHERE productitemid = " + piid);
				if (temp2.Count > 0)
				{
					if (!temp.Contains(temp2[0].product))
					{
						temp.Add(temp2[0].product);
					}
				}
			}
		}

		temp.Sort();
		temp.Insert(0, "Add Your Own Product");
		temp.Insert(0, "SELECT PRODUCT");
		return temp;
	}
	
	/// <summary>
	/// Lists distinct option names for the given space, element, action and product item, with the
	/// same two-heading layout as the product list. Links are checked for the project colour from
	/// rr_manager.instance and the given finish. hasproduct is set from the last element row, and
	/// is left unchanged when no rows match.
	/// </summary>
	public List<string> GetSpaceElementActionProductOption(int sid, int eid, int aid, int pid, int _finish)
	{
		data_elements = dynamicDB.Select<data_element>("Select * from data_element WHERE spaceid = " + sid + " AND elementitemid = " + eid + " AND actionitemid = " + aid + " AND productitemid = " + pid);
		List<string> temp = new List<string>();
		for (int j = 0; j < data_elements.Count; j++)
		{
			int oiid = data_elements[j].optionitemid;
			int elementid = data_elements[j].elementid;

			List<data_elementproduct> elementproducts = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementid = " + elementid + " AND colour = " + rr_manager.instance._currentProjectColour +
				" AND finish = " + _finish);

			if (elementproducts.Count > 0)
            {
				hasproduct = true;
            }
            else
            {
				hasproduct = false;
            }

			rr_manager.instance.DebugLog("NUMBER OR PRODUCTS ARE BUT WE DONT CARE ABOUT " + elementproducts.Count);


			List<data_optionitem> temp2 = dynamicDB.Select<data_optionitem>("Select * from data_optionitem WHERE optionitemid = " + oiid);
			if (temp2.Count > 0)
			{
				if (!temp.Contains(temp2[0].optionname))
				{
					temp.Add(temp2[0].optionname);
				}
			}
		}

		temp.Sort();
		temp.Insert(0, "Add Your Own Option");
		temp.Insert(0, "SELECT OPTION");
		return temp;
	}
	/// <summary>
	/// Reads data_spaces[0] with no count check, so a space with this id must exist.
	/// </summary>
	public string GetColor(int rid)
	{
		data_spaces = dynamicDB.Select<data_space>("Select * from data_space WHERE spaceid = " + rid);
		return data_spaces[0].color;
	}
	/// <summary>
	/// Returns the name only when exactly one space has this id; otherwise it returns an empty
	/// string.
	/// </summary>
	public string GetSpace(int rid)
	{
		data_spaces = dynamicDB.Select<data_space>("Select * from data_space WHERE spaceid = " + rid);

		if (data_spaces.Count == 1)
		{
			return data_spaces[0].space;
		}
		return string.Empty;
	}
	/// <summary>
	/// Names are sorted in SQL. With addheading, "ADD SPACE/ROOM" comes first, so list index n maps
	/// to data_spaces[n-1]; without it, indexes line up directly.
	/// </summary>
	public List<string> GetSpaces(bool addheading = true)
	{
		List<string> temp = new List<string>();

		if (addheading)
		{
			temp.Add("ADD SPACE/ROOM");
		}
		data_spaces = dynamicDB.Select<data_space>("Select * from data_space ORDER BY space ASC");
		for (int i = 0; i < data_spaces.Count; i++)
		{
			temp.Add(data_spaces[i].space);
		}
		return temp;
	}
	/// <summary>
	/// Looks up the element, then its option item; returns an empty string if either row is
	/// missing.
	/// </summary>
	public string GetOptionNameFromElementID(int eid)
	{
		string s = string.Empty;
		List<data_element> temp = dynamicDB.Select<data_element>("Select * from data_element WHERE elementid = " + eid);
		if (temp.Count > 0)
		{
			List<data_optionitem> temp2 = dynamicDB.Select<data_optionitem>("Select * from data_optionitem WHERE optionitemid = " + temp[0].optionitemid);

			if (temp2.Count > 0)
			{
				s = temp2[0].optionname;
			}
		}
		return s;
	}
	
	/// <summary>
	/// Id 0 maps to "Add Your Own Product", the same text GetSpaceElementActionProduct puts at
	/// index 1. An unknown non-zero id gives an empty string.
	/// </summary>
	public string GetProductItemName(int piid)
	{
		if (piid == 0)
		{
			return "Add Your Own Product";
		}
		List<data_productitem> temp = dynamicDB.Select<data_productitem>("Select * from data_productitem WHERE productitemid = " + piid);
		if (temp.Count == 0)
		{
			return string.Empty;
		}
		return temp[0].product;
	}

	/// <summary>
	/// Looks up the element, then its product item; returns an empty string if either row is
	/// missing.
	/// </summary>
	public string GetProductNameFromElementID(int eid)
	{
		string s = string.Empty;
		List<data_element> temp = dynamicDB.Select<data_element>("Select * from data_element WHERE elementid = " + eid);
		if (temp.Count > 0)
		{
			List<data_productitem> temp2 = dynamicDB.Select<data_productitem>("Select * from data_productitem WHERE productitemid = " + temp[0].productitemid);

			if (temp2.Count > 0)
			{
				s = temp2[0].product;
			}
		}
		return s;
	}
	/// <summary>
	/// Looks up the element, then its action item; returns an empty string if either row is
	/// missing.
	/// </summary>
	public string GetActionNameFromElementID(int eid)
	{
		string s = string.Empty;
		List<data_element> temp = dynamicDB.Select<data_element>("Select * from data_element WHERE elementid = " + eid);
		if (temp.Count > 0)
		{
			List<data_actionitem> temp2 = dynamicDB.Select<data_actionitem>("Select * from data_actionitem WHERE actionitemid = " + temp[0].actionitemid);

			if (temp2.Count > 0)
			{
				s = temp2[0].action;
			}
		}
		return s;
	}
	/// <summary>
	/// Looks up the element, then its element item; returns an empty string if either row is
	/// missing.
	/// </summary>
	public string GetElementNameFromElementID(int eid)
	{
		string s = string.Empty;
		List<data_element> temp = dynamicDB.Select<data_element>("Select * from data_element WHERE elementid = " + eid);
		if (temp.Count > 0)
		{
			List<data_elementitem> temp2 = dynamicDB.Select<data_elementitem>("Select * from data_elementitem WHERE elementitemid = " + temp[0].elementitemid);

			if (temp2.Count > 0)
			{
				s = temp2[0].element;
			}
		}
		return s;
	}
	/// <summary>
	/// Follows the link to its product and returns the code, or an empty string if the link or
	/// product is missing.
	/// </summary>
	public string GetProductCodeFromElementProductID(int epid)
	{
		rr_manager.instance.DebugLog("GetProductNameFromElementProductID");
		List<data_elementproduct> temp = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
		if (temp.Count > 0)
		{
			List<data_product> temp2 = dynamicDB.Select<data_product>("Select * from data_product WHERE productid = " + temp[0].productid);
			if (temp2.Count > 0)
			{
				return temp2[0].code;
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// Follows the link to its product name. When extradetail has text, its part before the first
	/// '|' is added on a new line, so "Matt|x" with product Tile gives "Tile\nMatt".
	/// </summary>
	public string GetProductNameFromElementProductID(int epid, string extradetail)
	{
		rr_manager.instance.DebugLog("GetProductNameFromElementProductID " + extradetail + ":");
		List<data_elementproduct> temp = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
		if (temp.Count > 0)
		{
			List<data_product> temp2 = dynamicDB.Select<data_product>("Select * from data_product WHERE productid = " + temp[0].productid);
			if (temp2.Count > 0)
			{
				string z = temp2[0].product;
				if (!string.IsNullOrEmpty(extradetail))
				{
					string[] ss = extradetail.Split('|');
					z = z + "\n" + ss[0];
				}
				return z;
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// Starts from _name as the fallback and follows link, then element, then product item. When
	/// the element's optionitemid is positive and found, "-&gt;" and the option are appended,
	/// giving for example "Tile-&gt;Gloss". A missing product item still keeps _name before the
	/// option.
	/// </summary>
	public string GetProductNameFromElementProduct(int epid, string _name)
	{
		rr_manager.instance.DebugLog("GetProductNameFromElementProduct " + _name);
		string s = _name;
		List<data_elementproduct> temp = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
		if (temp.Count > 0)
		{

			List<data_element> temp3 = dynamicDB.Select<data_element>("Select * from data_element WHERE elementid = " + temp[0].elementid);
			if (temp3.Count > 0)
			{

				List<data_productitem> temp2 = dynamicDB.Select<data_productitem>("Select * from data_productitem WHERE productitemid = " + temp3[0].productitemid);

				if (temp2.Count > 0)
				{
					s = temp2[0].product;
				}
				if (temp3[0].optionitemid > 0)
				{
					List<data_optionitem> temp4 = dynamicDB.Select<data_optionitem>("Select * from data_optionitem WHERE optionitemid = " + temp3[0].optionitemid);
					if (temp4.Count > 0)
					{
						s = s + "->" + temp4[0].optionname;
					}
				}
			}
		}
		return s;
	}
	/// <summary>
	/// Returns -1, not 0, when the link is unknown.
	/// </summary>
	public int GetElementIDFromElementProduct(int epid)
	{
		int z = -1;
		List<data_elementproduct> temp = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
		if (temp.Count > 0)
		{
			z = temp[0].elementid;

		}
		return z;
	}
	/// <summary>
	/// Returns -1 when the link is unknown, so callers can tell that apart from a stored finish of
	/// 0.
	/// </summary>
	public int GetElementFinishFromElementProduct(int epid)
	{
		int z = -1;
		List<data_elementproduct> temp = dynamicDB.Select<data_elementproduct>("Select * from data_elementproduct WHERE elementproductid = " + epid);
		if (temp.Count > 0)
		{
			z = temp[0].finish;

		}
		return z;
	}

	/// <summary>
	/// A row of the action table; the PrimaryKey attribute marks the id column for
	/// EasySQLiteManager.
	/// </summary>
	[System.Serializable]
	public class data_actionitem
	{
		public data_actionitem() { }
		[EasySQLiteManager.PrimaryKey]
		public int actionitemid { get; set; }
		public string action { get; set; }
	}

	/// <summary>
	/// An element row: a space, element item, action, product item and option id combined, where 0
	/// stands for a part that AddElement could not resolve.
	/// </summary>
	[System.Serializable]
	public class data_element
	{
		public data_element() { }
		[EasySQLiteManager.PrimaryKey]
		public int elementid { get; set; }
		public int spaceid { get; set; }
		public int elementitemid { get; set; }
		public int actionitemid { get; set; }
		public int productitemid { get; set; }
		public int optionitemid { get; set; }
	}

	[System.Serializable]
	public class data_elementitem
	{
		public data_elementitem() { }
		[EasySQLiteManager.PrimaryKey]
		public int elementitemid { get; set; }
		public string element { get; set; }
	}

	/// <summary>
	/// Links an element to a product for one colour and finish value; several links may share an
	/// element.
	/// </summary>
	[System.Serializable]
	public class data_elementproduct
	{
		public data_elementproduct() { }
		[EasySQLiteManager.PrimaryKey]
		public int elementproductid { get; set; }
		public int elementid { get; set; }
		public int productid { get; set; }
		public int colour { get; set; }
		public int finish { get; set; }
	}

	[System.Serializable]
	public class data_optionitem
	{
		public data_optionitem() { }
		[EasySQLiteManager.PrimaryKey]
		public int optionitemid { get; set; }
		public string optionname { get; set; }
	}

	/// <summary>
	/// A product row, where price is a float and tradeid holds the trade text passed to AddProduct.
	/// </summary>
	[System.Serializable]
	public class data_product
	{
		public data_product() { }
		[EasySQLiteManager.PrimaryKey]
		public int productid { get; set; }
		public int unitid { get; set; }
		public int supplierid { get; set; }
		public string product { get; set; }
		public string code { get; set; }
		public float price { get; set; }
		public string tradeid { get; set; }
		public string image { get; set; }
	}

	[System.Serializable]
	public class data_productitem
	{
		public data_productitem() { }
		[EasySQLiteManager.PrimaryKey]
		public int productitemid { get; set; }
		public string product { get; set; }
	}

	/// <summary>
	/// A space row; color is read by GetColor but never set by AddSpace.
	/// </summary>
	[System.Serializable]
	public class data_space
	{
		public data_space() { }
		[EasySQLiteManager.PrimaryKey]
		public int spaceid { get; set; }
		public string space { get; set; }
		public string color { get; set; }
	}

	[System.Serializable]
	public class data_supplier
	{
		public data_supplier() { }
		[EasySQLiteManager.PrimaryKey]
		public int supplierid { get; set; }
		public string supplier { get; set; }
	}

	[System.Serializable]
	public class data_trade
	{
		public data_trade() { }
		[EasySQLiteManager.PrimaryKey]
		public int tradeid { get; set; }
		public string trade { get; set; }
	}

	[System.Serializable]
	public class data_unit
	{
		public data_unit() { }
		[EasySQLiteManager.PrimaryKey]
		public int unitid { get; set; }
		public string unit { get; set; }
	}
}
