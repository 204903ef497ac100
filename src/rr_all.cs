/*
 * Reads each file named in _files from StreamingAssets, one after another, and feeds its rows into
 * the shared rrm_guestlocal instance as element types, products, options and elements. Rows are
 * split on '~' and fields on '|'. Columns 0 to 3 fill down, so a blank cell keeps the value from
 * the last row that set it. Each file's coroutine starts the next one when done, and "FIN FILES"
 * is logged after the last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class rr_all : MonoBehaviour {	
	public static rr_all instance;
	public string[] _files;
	public Text _debug;

	/// <summary>
	/// When a _debug template is set, each message is also shown as a new copy of it placed under
	/// the template's parent.
	/// </summary>
	void DebugLog(string s){
		if (_debug) {
			Text d = Instantiate (_debug);
			d.text = s;
			d.transform.SetParent (_debug.transform.parent, false);
		}
		Debug.Log (s);
	}

	void Awake(){		
		instance = this;
	}

	void Start(){
		
		StartCoroutine (ImportFiles (0));
	}

	IEnumerator ImportFiles(int v){
		string read_path = Path.Combine (Application.streamingAssetsPath, _files[v]);
		if (File.Exists (read_path)) {			
			DebugLog ("PATH " + read_path);
		} else {			
			DebugLog ("NO PATH " + read_path);
		}
		WWW data = new WWW ("file://" + read_path);
		yield return data;
		if (string.IsNullOrEmpty (data.error)) {
			string[] rows = data.text.Split ('~');
			string[] elements = new string[0];
			string modtype = string.Empty;
			string mod = string.Empty;
			string item = string.Empty;
			string option = string.Empty;
			// Rows 0 to 3 are skipped, and rows with fewer than six fields or with only blank
			// fields add nothing.
			for (int i = 4; i < rows.Length; i++) {
				string[] element = rows [i].Split ('|');
				if (element.Length >= 6) {
					bool valentries = false;
					for (int e = 0; e < element.Length ; e++) {
						if (!string.IsNullOrEmpty (element [e].Trim ())) {
							valentries = true;
							break;
						}
					}
					if (valentries) {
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
						// Unlike columns 0 to 3, the option is reset on every row, so a blank cell
						// gives an empty option.
						option = StripString(element [4]);
						if (!string.IsNullOrEmpty (StripString (element [4]))) {
							rrm_guestlocal.instance.AddOptionItem (option);
						}
						// Column 0 may list several element names separated by ':', each added
						// with the same type, item and option; if no row so far set column 0,
						// there are none.
						for (int e = 0; e < elements.Length; e++) {
							int elementid = rrm_guestlocal.instance.AddElement (StripString(elements [e]), modtype, mod, item, option);
							DebugLog (elementid + "::" + StripString(elements [e]) + "->" + modtype + "->" + mod + "->" + item + "->" + option);
						}
					}
				}
			}
		}
		data.Dispose ();
		data = null;

		v++;
		if (v < _files.Length) {			
			StartCoroutine (ImportFiles (v));
		} else {			
			DebugLog ("FIN FILES");
		}
	
	}

	/// <summary>
	/// Removes every double quote, not only the outer ones, and by default every newline, so ' "Oak
	/// Red" ' becomes Oak Red.
	/// </summary>
	string StripString(string v, bool removenewline = true){
		v = v.Trim ();
		v = v.Replace ("\"", string.Empty);
		if (removenewline) {
			v = v.Replace ("\n", string.Empty);
		}
		return v;
	}
}
