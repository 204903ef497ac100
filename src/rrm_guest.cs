/*
 * Loads catalogue spreadsheets saved as text in StreamingAssets and turns their rows into spaces,
 * elements, actions, product items, options, suppliers, trades and products held by
 * rrm_guestlocal, then posts those stored records to a web service. Each file is read through WWW,
 * split into rows on '~' and into cells on '|', and every loader except GetStoreListing treats
 * rows 0 to 3 as headers. In the loaders that build elements, a blank space, element or action
 * cell carries the value from the row above, so a group of rows can share one heading. Loaders and
 * uploaders walk their lists one index at a time: each coroutine starts the next one for index v+1
 * or i+1 as it ends. GetFloorData hands over to GetGuestData, and GetGuestData2 to GetGuestPaint,
 * once their own lists run out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using System.Linq;
using System.Globalization;
public class rrm_guest : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. With more than one rrm_guest in a scene, the last one to wake is the one kept
	/// here.
	/// </summary>
	public static rrm_guest instance;

	/// <summary>
	/// Read by GetFloorData. A file name containing "taupe" puts all of that file's links under
	/// colour 1; any other name puts them under colour 0.
	/// </summary>
	public string[] _elementFiles;
	/// <summary>
	/// Read by GetBlindData, with the same file-name rule for colour as _elementFiles.
	/// </summary>
	public string[] _blindsFiles;
	/// <summary>
	/// Read by GetBT_TilesData, one file per call; the caller picks the index.
	/// </summary>
	public string[] _bt_tilesFiles;
	/// <summary>
	/// Read by GetGuestData, which is started at index 0 once GetFloorData has gone through
	/// _elementFiles.
	/// </summary>
	public string[] _guest_Files;
	/// <summary>
	/// Read by GetGuestData2 in order. After the last entry, GetGuestPaint starts at index 0.
	/// </summary>
	public string[] _guest_Files_2;
	/// <summary>
	/// Paths are relative to Application.streamingAssetsPath, as in every file list here.
	/// </summary>
	public string[] _Brabeto_Doors;
	/// <summary>
	/// Read by GetGuestPaint in order, one coroutine per entry.
	/// </summary>
	public string[] _Bristol_Paint;
	/// <summary>
	/// Each entry is a file name and an integer joined by ':'. For example "stores.txt:12" gives
	/// the file stores.txt and the number 12. A missing or non-numeric second part makes int.Parse
	/// throw before the file is read.
	/// </summary>
	public string[] _PartnerStores;
	/// <summary>
	/// Needs at least 10 entries: ProcessBT_TilesData reads _styles[0] to _styles[9] as the option
	/// names of the ten style blocks in each tile row.
	/// </summary>
	public string[] _styles;

	public Text _debug;

	/// <summary>
	/// Base address for the upload scripts. Each uploader appends a script name straight onto it,
	/// so the value must end with '/'.
	/// </summary>
	public string appdetailsurl = "https://www.catalogue-service.example/appdetails_api/";
	
	void DebugLog (string s)
	{
		Debug.Log(s);
	}

	void Awake ()
	{
		// Awake runs before any Start in the scene, so instance is set before Start launches the
		// first loader.
		instance = this;
	}

	void Start ()
	{
		// Only the door file at index 0 is read at start-up. BrabetoDoors does not move on to a
		// next index or start any other loader.
		StartCoroutine(BrabetoDoors(0));
	}

	/// <summary>
	/// Reads the partner store file at index v, splitting its text into rows and cells, then starts
	/// itself for the next entry of _PartnerStores.
	/// </summary>
	IEnumerator GetStoreListing (int v)
	{
		string[] s = _PartnerStores[v].Split(':');

		string p = Path.Combine(Application.streamingAssetsPath, s[0]);

		int supplierID = int.Parse(s[1]);

		// This existence check only writes a log line. The WWW load below runs either way, and a
		// missing file shows up as data.error.
		if (File.Exists(p))
		{
			DebugLog("PATH " + p);
		} else
		{
			DebugLog("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			// data
			// actionitem | spaceitem | elementitem | productitem | supplier | brand | taxonomyitem

			string[] lines = data.text.Split('~');

			// Here only row 0 is taken as a header, unlike the other loaders, which skip four
			// rows.
			for (int l = 1; l < lines.Length; l++)
			{
				if (!string.IsNullOrEmpty(lines[l].Trim()))
				{
					string[] entries = lines[l].Split('|');
				}
			}
		}

		// The next file runs in a new coroutine and this one ends, so files are read one at a
		// time. The chain moves on even when this file failed to load.
		v++;
		if (v < _PartnerStores.Length)
		{
			StartCoroutine(GetStoreListing(v));
		} else
		{
			DebugLog("FIN GetGuestPaint");
		}
	}

	/// <summary>
	/// Reads one door file. Each data row can give up to three tiers of product for every brand and
	/// every space it names.
	/// </summary>
	IEnumerator BrabetoDoors (int v)
	{
		string p = Path.Combine(Application.streamingAssetsPath, _Brabeto_Doors[v]);

		if (File.Exists(p))
		{
			DebugLog("PATH " + p);
		} else
		{
			DebugLog("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			// DATA
			//  | COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H
			// spaceitem | elementitem | actionitem | productitem | options | trades |  supplier | unit | product | code | better | code | best | code | product | code | better | code | best | code | product | code | better | code | best | code | bed 1 | bed 2 | dox-id's
			// $0 | $1 | $2 | $3 | $4 | $5 | $6 | $7 | $8 | $9 | $10 | $11 | $12 | $13 | $14 | $15 | $16 | $17

			string[] lines = data.text.Split('~');
			DebugLog(lines.Length.ToString());

			string[] spaces = new string[0];
			string element = string.Empty;
			string action = string.Empty;
			string productitem = string.Empty;
			string brand = string.Empty;
			string supplier = string.Empty;

			// Rows 0 to 3 are headers; data starts at row 4.
			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				// Rows with fewer than 6 fields are ignored. Higher indexes, up to 17, are read
				// below; a row cut short reads blank in the rest.
				if (entries.Length >= 6)
				{
					if (entries.Length < 18)
					{
						// Worked example: a row of 10 cells has 9 '|'. Adding 18 - 10 = 8 more
						// gives 17 separators and so 18 cells, indexes 0 to 17, with the new ones
						// empty.
						entries = (lines[l] + new string('|', 18 - entries.Length)).Split('|');
					}
					// valentries becomes true when the row has at least one non-blank cell. Only
					// those rows are processed, so fully blank rows are dropped.
					bool valentries = false;
					for (int e = 0; e < entries.Length; e++)
					{
						if (!string.IsNullOrEmpty(entries[e].Trim()))
						{
							valentries = true;
							break;
						}
					}

					if (valentries)
					{
						// A blank space, element, action or product-item cell carries the value
						// from the row above. This lets a group of rows share one heading. Before
						// a row fills column 0 there are no spaces.
						if (!string.IsNullOrEmpty(StripString(entries[0])))
						{
							// Column 0 can name several spaces separated by ':'. The raw parts are
							// kept and cleaned by StripString where they are used, so "Kitchen:
							// Bathroom" gives two spaces.
							spaces = entries[0].Split(':');
						}
						// Only writes each space name with the id GetSpaceID returns; nothing here
						// is stored.
						for (int e = 0; e < spaces.Length; e++)
						{
							DebugLog(StripString(spaces[e]) + ":" + rrm_guestlocal.instance.GetSpaceID(StripString(spaces[e])));
						}

						if (!string.IsNullOrEmpty(StripString(entries[1])))
						{
							element = StripString(entries[1]);
							// Only rows that name an element register it; a row that carries the
							// element over adds nothing.
							rrm_guestlocal.instance.AddElementItem(element);
						}

						if (!string.IsNullOrEmpty(StripString(entries[2])))
						{
							action = StripString(entries[2]);
						}

						if (!string.IsNullOrEmpty(StripString(entries[3])))
						{
							productitem = StripString(entries[3]);
							rrm_guestlocal.instance.AddProductItem(productitem);
						}

						// Brand is not carried over from the row above. A blank brand gives one
						// element with no option, as in the other loaders.
						brand = StripString(entries[4]);
						string[] brands = new string[] { brand };
						if (!string.IsNullOrEmpty(brand))
						{
							// Several brands in one cell are separated by ','. Each one becomes an
							// option item here and, below, gets its own elements and products; "A,
							// B" gives A and B after StripString.
							brands = brand.Split(',');
							for (int b = 0; b < brands.Length;b++)
                                rrm_guestlocal.instance.AddOptionItem(StripString(brands[b]));
						}

						string unit = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[5])))
						{
							unit = StripString(entries[5]);
						}

						string taxonomy = string.Empty;
						// Column 16 holds trade names separated by '/'. GetTradesIDs turns them
						// into a list of ids joined by ':'.
						if (!string.IsNullOrEmpty(StripString(entries[16])))
						{
							taxonomy = GetTradesIDs(StripString(entries[16]));
						}

						string code = string.Empty;
						// Column 17 is passed into every productdata built from this row, for all
						// brands and tiers.
						if (!string.IsNullOrEmpty(StripString(entries[17])))
						{
							code = StripString(entries[17]);
						}

						// The default is set again on each row, so the supplier does not carry
						// over. A blank cell gives the fallback name.
						supplier = "Local Supplier";
						if (!string.IsNullOrEmpty(entries[6].Trim()))
						{
							supplier = StripString(entries[6]);
						}
						rrm_guestlocal.instance.AddSupplier(supplier);

						// Everything below repeats for each brand. With spaces "Kitchen:Bath" and
						// brands "A,B", four elements are added. Each tier that has a product gets
						// two AddProduct calls, one per brand, and each of those is linked to two
						// elements.
						for (int b = 0; b < brands.Length; b++)
						{
							brand = StripString(brands[b]);

							// Holds one element id per space for the current brand, in the same
							// order as spaces.
							int[] elementid = new int[spaces.Length];
							for (int s = 0; s < spaces.Length; s++)
							{
								elementid[s] = rrm_guestlocal.instance.AddElement(StripString(spaces[s]), element, action, productitem, brand);
							}

							// GOOD
							string product = StripProduct(entries[7]);
							if (!string.IsNullOrEmpty(product))
							{
								string productcode = StripString(entries[8]);
								float price = StripPrice(entries[9]);
								int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier,product,productcode,price,code));
								DebugLog(productid + "GREY TAUPE GOOD:" + product + ":$" + price + ":" + taxonomy);
								for (int s = 0; s < elementid.Length; s++)
								{
									// The third argument is the colour, as GetBlindData and
									// GetFloorData pass their file colour there, and the fourth is
									// the tier. Doors link each product under colour 0 and colour
									// 1 with the same tier.
									rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 0);
									rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 0);
								}
							}

							// BETTER
							product = StripProduct(entries[10]);
							if (!string.IsNullOrEmpty(product))
							{
								string productcode = StripString(entries[11]);
								float price = StripPrice(entries[12]);
								int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, productcode, price,code));
								DebugLog(productid + "GREY TAUPE BETTER:" + product + ":$" + price + ":" + taxonomy);
								for (int s = 0; s < elementid.Length; s++)
								{
									rrm_guestlocal.instance.AddElementProduct(elementid[s],productid, 0, 1);
									rrm_guestlocal.instance.AddElementProduct(elementid[s],productid, 1, 1);
								}
							}

							// BEST
							product = StripProduct(entries[13]);
							if (!string.IsNullOrEmpty(product))
							{
								string productcode = StripString(entries[14]);
								float price = StripPrice(entries[15]);
								int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, productcode, price, code));
								DebugLog(productid + "GREY TAUPE BEST:" + product + ":$" + price + ":" + taxonomy);
								for (int s = 0; s < elementid.Length; s++)
								{
									rrm_guestlocal.instance.AddElementProduct(elementid[s],productid, 0, 2);
									rrm_guestlocal.instance.AddElementProduct(elementid[s],productid, 1, 2);
								}
							}
						}
					}
				}
			}
		}

		DebugLog("FIN BRABETO DOOR");
	}

	/// <summary>
	/// Reads one paint file and then moves on through _Bristol_Paint. Each row gives at most one
	/// product, and that product stands for all three tiers.
	/// </summary>
	IEnumerator GetGuestPaint (int v)
	{
		string p = Path.Combine(Application.streamingAssetsPath, _Bristol_Paint[v]);

		if (File.Exists(p))
		{
			DebugLog("PATH " + p);
		} else
		{
			DebugLog("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			//  | COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H
			// spaceitem | elementitem | actionitem | productitem | options | trades |  supplier | unit | product | code | better | code | best | code
			// $0 | $1 | $2 | $3 | $4 | $5 | $6 | $7 | $8 | $9 | $10 | $11 | $12

			string[] lines = data.text.Split('~');
			DebugLog(lines.Length.ToString());

			string[] spaces = null;
			string element = string.Empty;
			string action = string.Empty;
			string productitem = string.Empty;
			string brand = string.Empty;
			string supplier = string.Empty;

			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				if (entries.Length >= 6)
				{
					bool valentries = false;
					for (int e = 0; e < entries.Length; e++)
					{
						if (!string.IsNullOrEmpty(entries[e].Trim()))
						{
							valentries = true;
							break;
						}
					}

					if (valentries)
					{
						DebugLog(entries[0]);
						if (!string.IsNullOrEmpty(StripString(entries[0])))
						{
							// The spaces set here stay in use for later rows until another row
							// fills column 0.
							spaces = entries[0].Split(':');
							DebugLog("_SPACES " + spaces.Length);
						}

						if (!string.IsNullOrEmpty(StripString(entries[1])))
						{
							element = StripString(entries[1]);
							rrm_guestlocal.instance.AddElementItem(element);
						}

						if (!string.IsNullOrEmpty(StripString(entries[2])))
						{
							action = StripString(entries[2]);
						}

						if (!string.IsNullOrEmpty(StripString(entries[3])))
						{
							productitem = StripString(entries[3]);
							rrm_guestlocal.instance.AddProductItem(productitem);
						}

						// One option per row. Unlike BrabetoDoors, commas are not split, so "A, B"
						// is a single option.
						brand = StripString(entries[4]);
						if (!string.IsNullOrEmpty(brand))
						{
							rrm_guestlocal.instance.AddOptionItem(brand);
						}

						string unit = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[5])))
						{
							unit = StripString(entries[5]);
						}

						string taxonomy = string.Empty;
						// In this layout, trades are in column 11 and the extra code is in column
						// 12.
						if (!string.IsNullOrEmpty(StripString(entries[11])))
						{
							taxonomy = GetTradesIDs(StripString(entries[11]));
						}

						string code = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[12])))
						{
							code = StripString(entries[12]);
						}

						supplier = "Local Supplier";
						if (!string.IsNullOrEmpty(entries[6]))
						{
							supplier = StripString(entries[6]);
						}
						rrm_guestlocal.instance.AddSupplier(supplier);

						DebugLog(l + ":" + StripString(spaces[0]) + "->" + element + "->" + action + "->" + productitem + "->" + brand + ":" + unit);
						// One element per space, with the row's brand as its option.
						int[] elementid = new int[spaces.Length];
						for (int s = 0; s < spaces.Length; s++)
						{
							elementid[s] = rrm_guestlocal.instance.AddElement(StripString(spaces[s]), element, action, productitem, brand);
						}
					
						// GOOD
						string product = StripProduct(entries[8]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[7]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price, code));
							DebugLog(productid + "GREY TAUPE GOOD:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
                                // The one product is linked under both colours and all three
                                // tiers, which makes six links for each element.
                                rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 0);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 0);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 1);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 1);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 2);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 2);
							}
						}
					}
				}
			}
		}

        // Moves on to the next paint file in a new coroutine, whether or not this one loaded.
        v++;
        if (v < _Bristol_Paint.Length)
        {
            StartCoroutine(GetGuestPaint(v));
        }
        else
        {
            DebugLog("FIN GetGuestPaint");
        }

    }

	/// <summary>
	/// Uses the same column layout as BrabetoDoors, but with one brand per row and no padding of
	/// short rows. After its last file it starts GetGuestPaint at index 0.
	/// </summary>
	IEnumerator GetGuestData2 (int v)
	{
		string p = Path.Combine(Application.streamingAssetsPath, _guest_Files_2[v]);

		if (File.Exists(p))
		{
			DebugLog("PATH " + p);
		} else
		{
			DebugLog("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			//  | COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H
			// spaceitem | elementitem | actionitem | productitem | options | trades |  supplier | unit | product | code | better | code | best | code | product | code | better | code | best | code | product | code | better | code | best | code | bed 1 | bed 2 | dox-id's
			// $0 | $1 | $2 | $3 | $4 | $5 | $6 | $7 | $8 | $9 | $10 | $11 | $12 | $13 | $14 | $15 | $16 | $17

			string[] lines = data.text.Split('~');
			DebugLog(lines.Length.ToString());

			string[] spaces = null;
			string element = string.Empty;
			string action = string.Empty;
			string productitem = string.Empty;
			string brand = string.Empty;
			string supplier = string.Empty;

			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				if (entries.Length >= 6)
				{
					bool valentries = false;
					for (int e = 0; e < entries.Length; e++)
					{
						if (!string.IsNullOrEmpty(entries[e].Trim()))
						{
							valentries = true;
							break;
						}
					}

					if (valentries)
					{
						if (!string.IsNullOrEmpty(StripString(entries[0])))
						{
							spaces = entries[0].Split(':');
						}
						// Only writes each space with its looked-up id. Spaces carry over from the
						// last row that filled column 0.
						for (int e = 0; e < spaces.Length; e++)
						{
							DebugLog(StripString(spaces[e]) + ":" + rrm_guestlocal.instance.GetSpaceID(StripString(spaces[e])));
						}

						if (!string.IsNullOrEmpty(StripString(entries[1])))
						{
							element = StripString(entries[1]);
							rrm_guestlocal.instance.AddElementItem(element);
						}

						if (!string.IsNullOrEmpty(StripString(entries[2])))
						{
							action = StripString(entries[2]);
						}

						if (!string.IsNullOrEmpty(StripString(entries[3])))
						{
							productitem = StripString(entries[3]);
							rrm_guestlocal.instance.AddProductItem(productitem);
						}

						brand = StripString(entries[4]);
						if (!string.IsNullOrEmpty(brand))
						{
							rrm_guestlocal.instance.AddOptionItem(brand);
						}

						string unit = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[5])))
						{
							unit = StripString(entries[5]);
						}

						string taxonomy = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[16])))
						{
							taxonomy = GetTradesIDs(StripString(entries[16]));
						}

						string code = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[17])))
						{
							code = StripString(entries[17]);
						}

						supplier = "Local Supplier";
						if (!string.IsNullOrEmpty(entries[6]))
						{
							supplier = StripString(entries[6]);
						}
						rrm_guestlocal.instance.AddSupplier(supplier);

						DebugLog(l + ":" + StripString(spaces[0]) + "->" + element + "->" + action + "->" + productitem + "->" + brand + ":" + unit);
						int[] elementid = new int[spaces.Length];
						for (int s = 0; s < spaces.Length; s++)
						{
							elementid[s] = rrm_guestlocal.instance.AddElement(StripString(spaces[s]), element, action, productitem, brand);
						}

						// GOOD
						string product = StripProduct(entries[7]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[9]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price, code));
							DebugLog(productid + "GREY TAUPE GOOD:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								// Each tier is linked under colour 0 and colour 1 with the
								// matching tier index.
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 0);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 0);
							}
						}

						// BETTER
						product = StripProduct(entries[10]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[12]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price, code));
							DebugLog(productid + "GREY TAUPE BETTER:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 1);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 1);
							}
						}

						// BEST
						product = StripProduct(entries[13]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[15]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price, code));
							DebugLog(productid + "GREY TAUPE BEST:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 2);
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 2);
							}
						}
					}
				}
			}
		}

		// When _guest_Files_2 is finished, control passes to the paint loader rather than ending.
		v++;
		if (v < _guest_Files_2.Length)
		{
			StartCoroutine(GetGuestData2(v));
		} else
		{
			StartCoroutine(GetGuestPaint(0));
			DebugLog("FIN GetGuestData 2");
		}
	}

	/// <summary>
	/// Reads two colour groups of three tiers from each row. Grey tiers link under colour 0 and
	/// taupe tiers under colour 1, each product once.
	/// </summary>
	IEnumerator GetGuestData (int v)
	{
		string p = Path.Combine(Application.streamingAssetsPath, _guest_Files[v]);

		if (File.Exists(p))
		{
			DebugLog("PATH " + p);
		} else
		{
			DebugLog("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			//  | COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H
			// spaceitem | elementitem | actionitem | productitem | options | trades |  supplier | unit | product | code | better | code | best | code | product | code | better | code | best | code | product | code | better | code | best | code | bed 1 | bed 2 | dox-id's
			// $0 | $1 | $2 | $3 | $4 | $5 | $6 | $7 | $8 | $9 | $10 | $11 | $12 | $13 | $14 | $15 | $16 | $17

			string[] lines = data.text.Split('~');
			DebugLog(lines.Length.ToString());

			string[] spaces = null;
			string element = string.Empty;
			string action = string.Empty;
			string productitem = string.Empty;
			string brand = string.Empty;
			// The supplier is fixed for this loader and is never read from the row.
			string supplier = "Local Supplier";

			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				if (entries.Length >= 6)
				{
					bool valentries = false;
					for (int e = 0; e < entries.Length; e++)
					{
						if (!string.IsNullOrEmpty(entries[e].Trim()))
						{
							valentries = true;
							break;
						}
					}

					if (valentries)
					{
						if (!string.IsNullOrEmpty(StripString(entries[0])))
						{
							spaces = entries[0].Split(':');
						}
						for (int e = 0; e < spaces.Length; e++)
						{
							DebugLog(StripString(spaces[e]) + ":" + rrm_guestlocal.instance.GetSpaceID(StripString(spaces[e])));
						}
						if (!string.IsNullOrEmpty(StripString(entries[1])))
						{
							element = StripString(entries[1]);
							rrm_guestlocal.instance.AddElementItem(element);
						}

						if (!string.IsNullOrEmpty(StripString(entries[2])))
						{
							action = StripString(entries[2]);
						}

						if (!string.IsNullOrEmpty(StripString(entries[3])))
						{
							productitem = StripString(entries[3]);
							rrm_guestlocal.instance.AddProductItem(productitem);
						}

						brand = StripString(entries[4]);
						if (!string.IsNullOrEmpty(brand))
						{
							rrm_guestlocal.instance.AddOptionItem(brand);
						}

						string unit = string.Empty;
						if (!string.IsNullOrEmpty(StripString(entries[5])))
						{
							unit = StripString(entries[5]);
						}

						string taxonomy = string.Empty;
						// In this layout, trades come from column 18.
						if (!string.IsNullOrEmpty(StripString(entries[18])))
						{
							taxonomy = GetTradesIDs(StripString(entries[18]));
						}

						DebugLog(l + ":" + StripString(spaces[0]) + "->" + element + "->" + action + "->" + productitem + "->" + brand + ":" + unit);

						int[] elementid = new int[spaces.Length];
						for (int s = 0; s < spaces.Length; s++)
						{
							elementid[s] = rrm_guestlocal.instance.AddElement(StripString(spaces[s]), element, action, productitem, brand);
						}

						// FIRST
						string product = StripProduct(entries[7]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[9]);
							// The four-argument form of productdata is used, so no extra code is
							// passed.
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "GREY GOOD:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								// Grey products are linked only under colour 0; the taupe blocks
								// below use colour 1.
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 0);
							}
						}

						// SECOND
						product = StripProduct(entries[11]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[13]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "GREY BETTER:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 1);
							}
						}

						// THIRD
						product = StripProduct(entries[15]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[17]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "GREY BEST:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 0, 2);
							}
						}

						// FIRST
						product = StripProduct(entries[21]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[23]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "TAUPE GOOD:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 0);
							}
						}


						// SECOND
						product = StripProduct(entries[25]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[27]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "TAUPE BETTER:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 1);
							}
						}

						// THIRD
						product = StripProduct(entries[29]);
						if (!string.IsNullOrEmpty(product))
						{
							float price = StripPrice(entries[31]);
							int productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy, new productdata(supplier, product, string.Empty, price));
							DebugLog(productid + "TAUPE BEST:" + product + ":$" + price + ":" + taxonomy);
							for (int s = 0; s < elementid.Length; s++)
							{
								rrm_guestlocal.instance.AddElementProduct(elementid[s], productid, 1, 2);
							}
						}
					}
				}
			}
		}

		// This coroutine does not go on to index v + 1.
		DebugLog("FIN GetGuestData");
	}

	/// <summary>
	/// Loads one tile file and hands its text to ProcessBT_TilesData. v picks the file and also
	/// feeds the tier v - v2. Nothing starts afterwards, so the caller decides which files are
	/// read.
	/// </summary>
	IEnumerator GetBT_TilesData (int v, int v2)
	{

		DebugLog("IMPORTING TILEDS " + _bt_tilesFiles[v] + ":");

		string p = Path.Combine(Application.streamingAssetsPath, _bt_tilesFiles[v]);

		WWW data = new WWW("file://" + p);
		yield return data;

		if (string.IsNullOrEmpty(data.error))
		{
			ProcessBT_TilesData(data.text, v, v2);
		}
		// Disposal comes after ProcessBT_TilesData has returned; that call runs to the end before
		// this line.
		data.Dispose();
		data = null;
	}

	/// <summary>
	/// Each row holds ten style blocks. Every block with a product becomes one product, linked to
	/// every pairing of the row's spaces and elements under both colours at tier v - v2. For
	/// example, v = 5 and v2 = 3 link at tier 2.
	/// </summary>
	void ProcessBT_TilesData(string data, int v, int v2)
	{
		// DATA
		// TILES | COL B | COL C | COL D | COL E | COL F | COL G | COL H | COL I | COL J | COL K | COL L | COL M | COL N | COL O | COL P |
		// $0 | $1 | $2 | $3 | $4 | $5 | $6 | $7 |  $8 | $9 | $10 | $11 | $12 | $13 | $14 | $15 |

		string[] spaces = null;
		string[] element = null;
		string action = string.Empty;
		string productitem = string.Empty;

		string[] lines = data.Split('~');

		for (int l = 4; l < lines.Length; l++)
		{
			string[] entries = lines[l].Split('|');

			// Only empty or blank lines are skipped. A line of blanks and '|' still counts as a row.
			if (!string.IsNullOrEmpty(lines[l].Trim()))
			{
				if (!string.IsNullOrEmpty(entries[0].Trim()))
				{
					// Here both spaces and elements are lists separated by ':', and both carry
					// over to later rows until a row fills that column again.
					spaces = entries[0].Trim().Split(':');
				}
				if (!string.IsNullOrEmpty(entries[1].Trim()))
				{
					element = entries[1].Trim().Split(':');
					for (int e = 0; e < element.Length; e++)
					{
						rrm_guestlocal.instance.AddElementItem(element[e].Trim());
					}
				}

				if (!string.IsNullOrEmpty(entries[2].Trim()))
				{
					action = entries[2].Trim();
					rrm_guestlocal.instance.AddActionItem(action);
				}

				if (!string.IsNullOrEmpty(entries[3].Trim()))
				{
					productitem = entries[3].Trim();
					rrm_guestlocal.instance.AddProductItem(productitem);
				}

				// Column 4 is the product's unit, and column 46 is stored in productdata as its
				// extra field. Column 45 names a single trade, which is looked up with GetTradeID
				// and not added first as GetTradesIDs does.
				string unit = entries[4].Trim();

				string unitraw = entries[46].Trim();

				int taxonomy = rrm_guestlocal.instance.GetTradeID(entries[45].Trim());
				string supplier = "Norrerio Tiles";
				
				// Holds the id from the latest block that had a product.
				int productid = -1;
				// Style q uses columns 6 + 4q for the name, 7 + 4q for the code and 8 + 4q for the
				// price. For q = 9 these are 42, 43 and 44, just before columns 45 and 46. Cell 9
				// + 4q is never read.
				for (int q = 0; q < 10; q++)
				{
					string option =_styles[q];
					// Every style is added as an option item, even when its block has no product.
					rrm_guestlocal.instance.AddOptionItem(option);

					string product = entries[6 + 4 * q].Trim();

					if (!string.IsNullOrEmpty(product))
					{
						string code = entries[7 + 4 * q].Trim();
						float price = StripPrice(entries[8 + 4 * q].Trim());

						// Each non-empty style has its own product, code and price.
						productid = rrm_guestlocal.instance.AddProduct(unit, taxonomy.ToString(),new productdata(supplier,product,code,price,unitraw));
						
						for (int s = 0; s < spaces.Length; s++)
						{
							// Blank parts, such as the one left by a trailing ':', are skipped.
							if (!string.IsNullOrEmpty(spaces[s]))
							{
								for (int e = 0; e < element.Length; e++)
								{
									int elementid = 0;
									if (!string.IsNullOrEmpty(element[e]))
									{ 
										elementid = rrm_guestlocal.instance.AddElement(spaces[s].Trim(), element[e].Trim(), action, productitem, option);

										// Links under colour 0 and colour 1 at the tier the caller
										// picked through v and v2.
										rrm_guestlocal.instance.AddElementProduct(elementid, productid, 0, v-v2);
										rrm_guestlocal.instance.AddElementProduct(elementid, productid, 1, v - v2);
									}
								}
							}
						}
					}
				}
			}
		}

		v++;
		DebugLog("FINNNNNN");
	}

	/// <summary>
	/// Reads one blind file. Each row gives one product, shared by all three tiers under the colour
	/// taken from the file name. It then moves on through _blindsFiles.
	/// </summary>
	IEnumerator GetBlindData (int v, bool coloursheet=false)
	{
		int color = 0;
		// string.Contains is case-sensitive, so only a lowercase "taupe" in the name selects
		// colour 1.
		if (_blindsFiles[v].Contains("taupe")) color = 1;

		string p = Path.Combine(Application.streamingAssetsPath, _blindsFiles[v]);

		if (File.Exists(p))
		{
			Debug.Log("PATH " + p);
		} else
		{
			Debug.Log("NO PATH " + p);
		}

		WWW data = new WWW("file://" + p);
		yield return data;

		// DATA
		// COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H | COL I | COL J | COL K

		string[] spaces = null;
		string element = string.Empty;
		string unit = string.Empty;
		string action = string.Empty;
		string productitem = string.Empty;
		string supplier = string.Empty;
		string optionitem = string.Empty;

		if (string.IsNullOrEmpty(data.error))
		{
			string[] lines = data.text.Split('~');

			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				// No minimum cell count is checked here. A row that passes needs at least 12
				// cells, indexes 0 to 11, for the reads below.
				bool valentries = false;
				for (int e = 0; e < entries.Length; e++)
				{
					if (!string.IsNullOrEmpty(entries[e].Trim()))
					{
						valentries = true;
						break;
					}
				}

				if (valentries)
				{
					if (!string.IsNullOrEmpty(entries[1].Trim()))
					{
						element = entries[1].Trim();
						rrm_guestlocal.instance.AddElementItem(element);
					}

					if (!string.IsNullOrEmpty(entries[2].Trim()))
					{
						action = entries[2].Trim();
						rrm_guestlocal.instance.AddActionItem(action);
					}

					// Product item, option, supplier and unit are taken from every row as they
					// are, with no carry-over, so a blank cell stores an empty value.
					productitem = entries[3].Trim();
					rrm_guestlocal.instance.AddProductItem(productitem);
					optionitem = entries[7].Trim();
					rrm_guestlocal.instance.AddOptionItem(optionitem);

					supplier = entries[4].Trim();
					rrm_guestlocal.instance.AddSupplier(supplier);

					unit = entries[5].Trim();
					// The name joins column 8 and column 6 across two lines: "Roller" in 8 and
					// "White" in 6 give "Roller", a line break, then "White".
					string product = entries[8].Trim() + "\n" + entries[6].Trim();
					float price = StripPrice(entries[10].Trim());

					// The product is added with no trade ids and with column 11 as its extra
					// field, before any space is checked, so it is stored even if no element links
					// to it.
					int productid = rrm_guestlocal.instance.AddProduct(unit, string.Empty,new productdata(supplier,product,string.Empty,price, entries[11].Trim()));
					Debug.Log("SPACES " + entries[0].Trim());
					if (!string.IsNullOrEmpty(entries[0].Trim()))
					{
						spaces = entries[0].Trim().Split(':');
					}
					// Spaces carry over from the last row that filled column 0.
					for (int s = 0; s < spaces.Length; s++)
					{
						int elementid = 0;
						// A blank option skips element creation, and then this row's product gets
						// no links.
						if (!string.IsNullOrEmpty(spaces[s]) && !string.IsNullOrEmpty(optionitem))
						{
							elementid = rrm_guestlocal.instance.AddElement(spaces[s].Trim(), element, action, productitem, optionitem);

							// One product fills tiers 0, 1 and 2 under this file's colour.
							rrm_guestlocal.instance.AddElementProduct(elementid, productid, color, 0);
							rrm_guestlocal.instance.AddElementProduct(elementid, productid, color, 1);
							rrm_guestlocal.instance.AddElementProduct(elementid, productid, color, 2);
						}
					}
				}
			}
		}
		// Releases the request once all rows have been read.
		data.Dispose();
		data = null;

		// The next blind file runs in a new coroutine. The chain ends after the last index.
		v++;
		if (v < _blindsFiles.Length)
		{
			StartCoroutine(GetBlindData(v));
		} else
		{
			Debug.Log("FIN BLIND DATA");
		}
	}

	/// <summary>
	/// Reads one floor file. Each row offers three options, each with its own unit, product, price
	/// and extra field, and each is linked at a fixed tier under the colour taken from the file
	/// name. After the last file it starts GetGuestData at index 0.
	/// </summary>
	IEnumerator GetFloorData (int v, bool coloursheet = false)
	{
		int color = 0;
		if (_elementFiles[v].Contains("taupe")) color = 1;

		string p = Path.Combine(Application.streamingAssetsPath, _elementFiles[v]);

		WWW data = new WWW("file://" + p);
		yield return data;

		// DATA
		// COL A | COL B | COL C | COL D | COL E | COL F | COL G | COL H | COL I | COL J | COL K

		string[] spaces = null;
		string action = string.Empty;
		string element = string.Empty;
		string productitem = string.Empty;
		string supplier = string.Empty;
		// Index k in unit and optionitem belongs to option block k. Both are filled again from
		// every row.
		string[] unit = new string[3];
		string[] optionitem = new string[3];

		if (string.IsNullOrEmpty(data.error))
		{
			string[] lines = data.text.Split('~');

			for (int l = 4; l < lines.Length; l++)
			{
				string[] entries = lines[l].Split('|');

				bool valentries = false;
				for (int e = 0; e < entries.Length; e++)
				{
					if (!string.IsNullOrEmpty(entries[e].Trim()))
					{
						valentries = true;
						break;
					}
				}

				if (valentries)
				{
					if (!string.IsNullOrEmpty(entries[1].Trim()))
					{
						element = entries[1].Trim();
						rrm_guestlocal.instance.AddElementItem(element);
					}

					if (!string.IsNullOrEmpty(entries[2].Trim()))
					{
						action = entries[2].Trim();
						rrm_guestlocal.instance.AddActionItem(action);
					}

					productitem = entries[3].Trim();
					rrm_guestlocal.instance.AddProductItem(productitem);

					// Option blocks are five cells wide, starting at column 5: option, unit,
					// product, an unread cell, then price. Block 0 uses 5-9, block 1 uses 10-14
					// and block 2 uses 15-19. The extra fields for the three products follow at
					// 20, 21 and 22.
					optionitem[0] = entries[5].Trim();
					unit[0] = entries[6].Trim();
					rrm_guestlocal.instance.AddOptionItem(optionitem[0]);

					optionitem[1] = entries[10].Trim();
					unit[1] = entries[11].Trim();
					rrm_guestlocal.instance.AddOptionItem(optionitem[1]);

					optionitem[2] = entries[15].Trim();
					unit[2] = entries[16].Trim();
					rrm_guestlocal.instance.AddOptionItem(optionitem[2]);

					supplier = entries[4].Trim();
					rrm_guestlocal.instance.AddSupplier(supplier);

					// Stays -1 when the product cell is blank. The link below uses whatever id is
					// held here.
					int product1id = -1;
					string product = entries[7].Trim();
					float price = StripPrice(entries[9].Trim());
					if (!string.IsNullOrEmpty(product))
					{
						product1id = rrm_guestlocal.instance.AddProduct(unit[0], string.Empty,new productdata(supplier,product,string.Empty,price,entries[20].Trim()));
					}

					int product2id = -1;
					product = entries[12].Trim();
					price = StripPrice(entries[14].Trim());
					if (!string.IsNullOrEmpty(product))
					{
						product2id = rrm_guestlocal.instance.AddProduct(unit[1], string.Empty,new productdata(supplier, product, string.Empty, price, entries[21].Trim()));
					}

					int product3id = -1;
					product = entries[17].Trim();
					price = StripPrice(entries[19].Trim());
					if (!string.IsNullOrEmpty(product))
					{
						product3id = rrm_guestlocal.instance.AddProduct(unit[2], string.Empty,new productdata(supplier, product, string.Empty, price, entries[22].Trim()));
					}

					if (!string.IsNullOrEmpty(entries[0].Trim()))
					{
						spaces = entries[0].Trim().Split(':');
					}
					for (int s = 0; s < spaces.Length; s++)
					{
						int elementid = 0;
						if (!string.IsNullOrEmpty(spaces[s]))
						{
							// Each option that is not blank gets its own element for each space,
							// linked at tier 0, 1 or 2 by block position.
							if (!string.IsNullOrEmpty(optionitem[0]))
							{
								elementid = rrm_guestlocal.instance.AddElement(spaces[s].Trim(), element, action, productitem, optionitem[0]);
								rrm_guestlocal.instance.AddElementProduct(elementid, product1id, color, 0);
							}

                            if (!string.IsNullOrEmpty(optionitem[1]))
							{
                                elementid = rrm_guestlocal.instance.AddElement(spaces[s].Trim(), element, action, productitem, optionitem[1]);
								rrm_guestlocal.instance.AddElementProduct(elementid, product2id, color, 1);
							}

							if (!string.IsNullOrEmpty(optionitem[2]))
							{
                                elementid = rrm_guestlocal.instance.AddElement(spaces[s].Trim(), element, action, productitem, optionitem[2]);
								rrm_guestlocal.instance.AddElementProduct(elementid, product3id, color, 2);
							}
						}
					}
				}
			}
		}
		data.Dispose();
		data = null;

		// Moves on through _elementFiles. The guest loader starts only once all floor files are
		// done.
		v++;
		if (v < _elementFiles.Length)
		{
			StartCoroutine(GetFloorData(v));
		} else
		{
			StartCoroutine(GetGuestData(0));
			DebugLog("FIN______________________________  GetFloorData");
		}
	}

	/// <summary>
	/// Turns a list of trade names separated by '/' into their ids joined by ':'. Each name is
	/// passed to AddTrade before GetTradeID looks it up. For example, "Painter / Plasterer" with
	/// ids 3 and 7 gives "3:7". A single name gives just its id, and the order of the input is
	/// kept.
	/// </summary>
	string GetTradesIDs (string t)
	{
		string taxonomy = string.Empty;
		string[] taxo = t.Trim().Split('/');
		for (int n = 0; n < taxo.Length; n++)
		{
			rrm_guestlocal.instance.AddTrade(StripString(taxo[n]));
			int tradeid = rrm_guestlocal.instance.GetTradeID(StripString(taxo[n]));
			if (n == 0)
			{
				taxonomy += tradeid.ToString();
			} else
			{
				taxonomy += ":" + tradeid.ToString();
			}
		}

		return taxonomy;
	}

	/// <summary>
	/// Turns a price cell into a float. One leading and one trailing quote are removed, and text
	/// that does not parse gives 0. A quoted "1,234.50" gives 1234.5, because thousands separators
	/// are allowed.
	/// </summary>
	float StripPrice (string v)
	{
		v = v.Trim();
		if (string.IsNullOrEmpty(v))
			return 0.0f;

		// A cell that is only a quote mark becomes empty here, which is why the next test checks
		// the length first.
		if (v[0].ToString().Equals("\""))
		{
			v = v.Substring(1, v.Length - 1);
		}

		if (v.Length > 0 && v[v.Length - 1].ToString().Equals("\""))
		{
			v = v.Substring(0, v.Length - 1);
		}

		v = v.Trim();
		float price = 0.0f;
		// The files write prices with a decimal point, whatever the device locale. A "$" makes the
		// price 0.
		float.TryParse(v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out price);
		// TryParse leaves price at 0 when parsing fails, so bad input gives 0 rather than
		// throwing.
		return price;
	}

	/// <summary>
	/// Trims the cell and removes one surrounding quote at each end, like StripPrice, but returns
	/// text. Quotes inside the name and line breaks are kept, unlike in StripString.
	/// </summary>
	string StripProduct (string v)
	{
		v = v.Trim();
		if (string.IsNullOrEmpty(v))
			return string.Empty;

		if (v[0].ToString().Equals("\""))
		{
			v = v.Substring(1, v.Length - 1);
		}

		if (v.Length > 0 && v[v.Length - 1].ToString().Equals("\""))
		{
			v = v.Substring(0, v.Length - 1);
		}

		v = v.Trim();
		return v;
	}

	/// <summary>
	/// Removes every double quote anywhere in the value and, unless removenewline is false, every
	/// '\n'. A '\r' goes only when the Trim finds it at an end. Each call logs the value before and
	/// after.
	/// </summary>
	string StripString (string v, bool removenewline = true)
	{
		Debug.Log(v);
		v = v.Trim();
		v = v.Replace("\"", string.Empty);
		if (removenewline)
			v = v.Replace("\n", string.Empty);
		Debug.Log(v);
		return v;
	}

	/// <summary>
	/// Posts data_productitems[i] to the product-item script, then starts itself for i + 1, so
	/// records go one request at a time until the list ends. The chain goes on whatever the
	/// response.
	/// </summary>
	IEnumerator UploadProductItem (int i)
	{
		// GetProductItems runs first when the list is empty. Reading index i below needs the list
		// to hold at least i + 1 entries by then.
		if (rrm_guestlocal.instance.data_productitems.Count == 0)
		{
			Debug.Log("START UploadElementProduct");
			rrm_guestlocal.instance.GetProductItems();
		}

		WWWForm form = new WWWForm();
		form.AddField("v1", rrm_guestlocal.instance.data_productitems[i].productitemid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_productitems[i].product.ToString());
		WWW www = new WWW(appdetailsurl + "insertproductitemdata.php", form);
		yield return www;
		www.Dispose();
		www = null;

		if (i + 1 < rrm_guestlocal.instance.data_productitems.Count)
		{
			i++;
			StartCoroutine(UploadProductItem(i));
		} else
		{
			Debug.Log("FIN UploadProductItem");
		}
	}

	/// <summary>
	/// Posts one product record per request. GetProducts runs only when the chain starts at i = 0,
	/// so later steps reuse that list. An error is logged and the chain still moves on.
	/// </summary>
	IEnumerator UploadProduct (int i)
	{

		if (i == 0)
		{
			rrm_guestlocal.instance.GetProducts();
		}

		WWWForm form = new WWWForm();
		// Fields v1 to v8 carry the product id, unit id, supplier id, name, code, price, trade id
		// and image, in that order.
		form.AddField("v1", rrm_guestlocal.instance.data_products[i].productid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_products[i].unitid.ToString());
		form.AddField("v3", rrm_guestlocal.instance.data_products[i].supplierid.ToString());
		form.AddField("v4", rrm_guestlocal.instance.data_products[i].product.ToString());
		form.AddField("v5", rrm_guestlocal.instance.data_products[i].code.ToString());
		form.AddField("v6", rrm_guestlocal.instance.data_products[i].price.ToString());
		form.AddField("v7", rrm_guestlocal.instance.data_products[i].tradeid.ToString());
		form.AddField("v8", rrm_guestlocal.instance.data_products[i].image.ToString());
		WWW www = new WWW(appdetailsurl + "insertproductdata.php", form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		} else
		{
			Debug.Log(i + ":" + www.text + ":" + rrm_guestlocal.instance.data_products[i].product);
		}
		// Each request is disposed before the next one is made, so only one is held at a time.
		www.Dispose();
		www = null;

		if (i + 1 < rrm_guestlocal.instance.data_products.Count)
		{
			i++;
			StartCoroutine(UploadProduct(i));
		}
	}

	/// <summary>
	/// Posts data_optionitems[i] with its id and name, then starts itself for i + 1. If the list is
	/// empty, GetOptionItems is called before index i is read.
	/// </summary>
	IEnumerator UploadOptionItem (int i)
	{
		if (rrm_guestlocal.instance.data_optionitems.Count == 0)
		{
			Debug.Log("START UploadElementProduct");
			rrm_guestlocal.instance.GetOptionItems();
		}

		WWWForm form = new WWWForm();
		form.AddField("v1", rrm_guestlocal.instance.data_optionitems[i].optionitemid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_optionitems[i].optionname.ToString());
		WWW www = new WWW(appdetailsurl + "insertoptionitemdata.php", form);
		yield return www;
		www.Dispose();
		www = null;

		if (i + 1 < rrm_guestlocal.instance.data_optionitems.Count)
		{
			i++;
			StartCoroutine(UploadOptionItem(i));
		} else
		{
			Debug.Log("FIN UploadElementProduct");
		}
	}

	/// <summary>
	/// Sends each element-product link with its element id, product id, colour and finish. If the
	/// list is empty, GetElementProducts is called before index i is read.
	/// </summary>
	IEnumerator UploadElementProduct (int i)
	{
		if (rrm_guestlocal.instance.data_elementproducts.Count == 0)
		{
			Debug.Log("START UploadElementProduct");
			rrm_guestlocal.instance.GetElementProducts();
		}

		WWWForm form = new WWWForm();
		form.AddField("v1", rrm_guestlocal.instance.data_elementproducts[i].elementproductid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_elementproducts[i].elementid.ToString());
		form.AddField("v3", rrm_guestlocal.instance.data_elementproducts[i].productid.ToString());
		form.AddField("v4", rrm_guestlocal.instance.data_elementproducts[i].colour.ToString());
		form.AddField("v5", rrm_guestlocal.instance.data_elementproducts[i].finish.ToString());
		WWW www = new WWW(appdetailsurl + "insertelementproductdata.php", form);
		yield return www;
		www.Dispose();
		www = null;

		if (i + 1 < rrm_guestlocal.instance.data_elementproducts.Count)
		{
			i++;
			StartCoroutine(UploadElementProduct(i));
		} else
		{
			Debug.Log("FIN UploadElementProduct");
		}
	}

	/// <summary>
	/// Posts each element item's id and name. The list is refreshed only at i = 0, and each step
	/// logs either the error or the reply before moving on.
	/// </summary>
	IEnumerator UploadElementItem (int i)
	{
		if (i == 0)
		{
			rrm_guestlocal.instance.GetElementItems();
		}
		WWWForm form = new WWWForm();
		form.AddField("v1", rrm_guestlocal.instance.data_elementitems[i].elementitemid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_elementitems[i].element.ToString());
		WWW www = new WWW(appdetailsurl + "insertelementitemdata.php", form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		} else
		{
			Debug.Log(i + ":" + www.text);
		}
		www.Dispose();
		www = null;

		if (i + 1 < rrm_guestlocal.instance.data_elementitems.Count)
		{
			i++;
			StartCoroutine(UploadElementItem(i));
		}
	}

	/// <summary>
	/// Sends each element with the ids of its space, element item, action item, product item and
	/// option item. As in UploadProduct, the list is refreshed only at i = 0, and errors are logged
	/// without stopping the chain.
	/// </summary>
	IEnumerator UploadElement (int i)
	{
		if (i == 0)
		{
			rrm_guestlocal.instance.GetElements();
		}
		WWWForm form = new WWWForm();
		form.AddField("v1", rrm_guestlocal.instance.data_elements[i].elementid.ToString());
		form.AddField("v2", rrm_guestlocal.instance.data_elements[i].spaceid.ToString());
		form.AddField("v3", rrm_guestlocal.instance.data_elements[i].elementitemid.ToString());
		form.AddField("v4", rrm_guestlocal.instance.data_elements[i].actionitemid.ToString());
		form.AddField("v5", rrm_guestlocal.instance.data_elements[i].productitemid.ToString());
		form.AddField("v6", rrm_guestlocal.instance.data_elements[i].optionitemid.ToString());
		WWW www = new WWW(appdetailsurl + "insertelementdata.php", form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		} else
		{
			Debug.Log(i + ":" + www.text);
		}
		www.Dispose();
		www = null;

		// The chain stops once i + 1 reaches the list count; no message is logged at the end.
		if (i + 1 < rrm_guestlocal.instance.data_elements.Count)
		{
			i++;
			StartCoroutine(UploadElement(i));
		}
	}
}
