/*
 * Imports the files named in _erpFiles from StreamingAssets in sequence, using the same fill-down
 * row layout as the other importers, and extends each row with trade ids, a supplier and an
 * optional product. Columns 0 to 4 register elements, element types, products and options with the
 * shared rrm_guestlocal instance, and column 6 registers a supplier. Columns 7 to 10 describe a
 * product that is then linked to every element the row resolves to. The trade ids and the supplier
 * come from the current row only and do not fill down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Globalization;

public class rr_belrator : MonoBehaviour {	
	public static rr_belrator instance;
	public string[] _erpFiles;
	public Text _debug;

	/// <summary>
	/// Writes only to the Unity console.
	/// </summary>
	void DebugLog(string s){
		Debug.Log (s);
	}

	void Awake(){		
		instance = this;
	}

	void Start(){

		StartCoroutine (ImportFiles (0));
	}

	IEnumerator ImportFiles(int v){
		string read_path = Path.Combine (Application.streamingAssetsPath, _erpFiles[v]);
		if (File.Exists (read_path)) {			
			DebugLog ("PATH " + read_path);
		} else {			
			DebugLog ("NO PATH " + read_path);
		}
		WWW data = new WWW ("file://" + read_path);
		yield return data;
		if (string.IsNullOrEmpty (data.error)) {
			string[] rows = data.text.Split ('~');
			DebugLog (rows.Length.ToString ());
			string[] elements = new string[0];
			string modtype = string.Empty;
			string mod = string.Empty;
			string item = string.Empty;
			string option = string.Empty;
			string tradeIDs = string.Empty;
			// Rows 0 to 3 are skipped, and a row needs at least six fields and at least one
			// non-blank field.
			for (int i = 4; i < rows.Length; i++) {
				string[] element = rows [i].Split ('|');
				if (element.Length >= 6) {
					// Fields up to index 10 are read below; a row cut short reads blank in the rest.
					if (element.Length < 11) {
						element = (rows [i] + new string ('|', 11 - element.Length)).Split ('|');
					}
					bool valentries = false;
					for (int e = 0; e < element.Length ; e++) {
						if (!string.IsNullOrEmpty (element [e].Trim ())) {
							valentries = true;
							break;
						}
					}
					if (valentries) {
						DebugLog (element [0]);
						if (!string.IsNullOrEmpty(StripString (element [0]))) {
							elements = element [0].Split (':');
						}
						if (!string.IsNullOrEmpty(StripString(element [1]))) {
							modtype = StripString(element [1]);
							rrm_guestlocal.instance.AddElementItem(modtype);
						}
						if (!string.IsNullOrEmpty(StripString(element [2]))) {
							mod = StripString(element [2]);
						}
						if (!string.IsNullOrEmpty(StripString(element [3]))) {
							item = StripString(element [3]);
							rrm_guestlocal.instance.AddProductItem(item);
						}
						option = StripString(element [4]);
						if (!string.IsNullOrEmpty (option)) {
							rrm_guestlocal.instance.AddOptionItem (option);
						}
						tradeIDs = string.Empty;
						if (!string.IsNullOrEmpty (StripString (element [5]))) {
							tradeIDs = StripString (element [5]);
						}
						// A blank supplier cell becomes "Local Supplier".
						string supplier = "Local Supplier";
						if (!string.IsNullOrEmpty (element [6].Trim ())) {
							supplier = StripString (element [6]);
						}
						rrm_guestlocal.instance.AddSupplier (supplier);
						DebugLog (i+":"+(elements.Length > 0 ? StripString(elements [0]) : string.Empty) + "->" + modtype + "->" + mod + "->" + item + "->" + option+":"+ tradeIDs);
						// IDs are kept so the product below links to every element named in column
						// 0 (none before a row names one).
						int[] elementIDs = new int[elements.Length];
						for (int e = 0; e < elements.Length; e++) {							
							elementIDs[e] = rrm_guestlocal.instance.AddElement (StripString(elements [e]), modtype, mod, item, option);
						}
						// A product is added only when column 7 has a name, and its code, price
						// and URL come from columns 8 to 10.
						string itemS = StripProduct (element [7]);
						if (!string.IsNullOrEmpty (itemS)) {
							string itemSCode = StripProduct (element [8]);
							float itemSPrice = StripPrice (element [9]);
							string itemSURL = StripProduct (element [10]);
							// The column 5 text goes in as it stands, and the product id returned
							// here is linked to each element id gathered above.
							int productID = rrm_guestlocal.instance.AddProduct ("1", tradeIDs, new productdata (supplier,itemS, itemSCode, itemSPrice, itemSURL));
							for (int e = 0; e < elementIDs.Length; e++) {
								rrm_guestlocal.instance.AddElementProduct (elementIDs[e], productID, 0, 0);
							}
						}
					}
				}
			}
		}

		v++;
		if (v < _erpFiles.Length) {			
			StartCoroutine (ImportFiles (v));
		} else {			
			DebugLog ("FIN GetGuestPaint");
		}

	}

	/// <summary>
	/// Splits the text on '/', registers each stripped trade and joins the ids it looks up with
	/// ':', so trades with ids 3 and 7 give "3:7" and a single trade gives just its id.
	/// </summary>
	string GetTradesIDs(string t){
		string ids = string.Empty;
		string[] trades = t.Trim().Split('/');
		for (int i = 0; i < trades.Length; i++) {
			rrm_guestlocal.instance.AddTrade (StripString(trades[i]));
			int tradeID = rrm_guestlocal.instance.GetTradeID (StripString(trades[i]));
			if (i == 0) {
				ids += tradeID.ToString ();
			} else {
				ids += ":" + tradeID.ToString ();
			}
		}
		return ids;
	}

	/// <summary>
	/// Strips at most one quote from each end, so "\"1,234.50\"" parses as 1234.5 under the
	/// invariant culture, and blank or unparsable text yields 0.
	/// </summary>
	float StripPrice(string v){		
		v = v.Trim ();
		if (string.IsNullOrEmpty (v)) {
			return 0;
		}
		if (v [0].ToString ().Equals ("\"")) {
			v = v.Substring (1, v.Length - 1);
		}
		if (v.Length > 0 && v [v.Length - 1].ToString ().Equals ("\"")) {
			v = v.Substring (0, v.Length - 1);
		}
		v = v.Trim ();
		float price = 0f;
		float.TryParse (v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out price);
		return price;
	}

	/// <summary>
	/// Works like StripPrice without the parse, and keeps inner quotes, unlike StripString, which
	/// removes them all.
	/// </summary>
	string StripProduct(string v){
		v = v.Trim ();
		if (string.IsNullOrEmpty (v)) {
			return string.Empty;
		}
		if (v [0].ToString ().Equals ("\"")) {
			v = v.Substring (1, v.Length - 1);
		}
		if (v.Length > 0 && v [v.Length - 1].ToString ().Equals ("\"")) {
			v = v.Substring (0, v.Length - 1);
		}
		v = v.Trim ();
		return v;
	}

/// <summary>
/// Logs the value before and after stripping, so each call adds two console lines.
/// </summary>
string StripString(string v, bool removenewline = true){
Debug.Log (v);
v = v.Trim ();
v = v.Replace ("\"", string.Empty);
if (removenewline) {
	v = v.Replace ("\n", string.Empty);
}
Debug.Log (v);
return v;
}
}
