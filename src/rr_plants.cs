/*
 * Reads each file named in _files from StreamingAssets in turn and registers its rows with the
 * shared rrm_guestlocal instance, using the same row layout and fill-down rules as the other
 * element importers. Columns 0 to 3 keep their last non-blank value across rows, and column 4 is
 * read fresh on each row. One summary line is logged for each accepted row rather than one for
 * each element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class rr_plants : MonoBehaviour {	
	public static rr_plants instance;
	public string[] _files;
	public Text _debug;

	/// <summary>
	/// When a _debug template is set, each message also appears as a new copy of it under the
	/// template's parent.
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
							// The cell is split before stripping, and each name is stripped when
							// it is added, so ' "Fern" : Moss ' yields Fern and Moss.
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
						if (!string.IsNullOrEmpty (StripString (element [4]))) {
							rrm_guestlocal.instance.AddOptionItem (option);
						}
						// Names are joined unstripped, with a trailing ':', for the log only, so
						// [A, B] logs as "A:B:".
						string elementnames = string.Empty;
						for (int e = 0; e < elements.Length; e++) {
							elementnames += elements [e] + ":";
						}
						for (int e = 0; e < elements.Length; e++) {
							// The element id returned here is not kept.
							rrm_guestlocal.instance.AddElement (StripString(elements [e]), modtype, mod, item, option);
						}
						DebugLog (elementnames + "->" + modtype + "->" + mod + "->" + item + "->" + option);
					}
				}
			}
		}
		data.Dispose ();
		data = null;

		// The next file starts only after every row of this one has been processed.
		v++;
		if (v < _files.Length) {			
			StartCoroutine (ImportFiles (v));
		} else {			
			DebugLog ("FIN FILES");
		}

	}

	string StripString(string v, bool removenewline = true){
		v = v.Trim ();
		v = v.Replace ("\"", string.Empty);
		if (removenewline) {
			v = v.Replace ("\n", string.Empty);
		}
		return v;
	}
}
