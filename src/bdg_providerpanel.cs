/*
 * Fetches the provider list from the server, parses the JSON reply into nested structs, and
 * rebuilds a list of cloned UI cells from a template that is hidden at start. Sync always fetches,
 * while Show fetches only when there is no data or the array is empty. The three search methods
 * show the cells whose postcode, name or suburb contains the text, ignoring case. If a search
 * finds nothing, they show every cell again and return false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class bdg_providerpanel : MonoBehaviour {
	/// <summary>
	/// Last parsed reply. It stays null until a parse succeeds, and Show uses that to decide
	/// whether to fetch again.
	/// </summary>
	private providerdataRow rows;
	[System.Serializable]
	public struct providerdataRow {
		[System.Serializable]
		public struct providerdataRows {
			public string code;
			public string name;
			public string logo;
			public string address1;
			public string address2;
			public string suburb;
			public string state;
			public string postcode;
			public string country;
			public string phone;
			public float latitude;
			public float longitude;
		}	
		/// <summary>
		/// JsonUtility fills fields by name, so the reply must be an object holding an array under
		/// "providerData".
		/// </summary>
		public providerdataRows[] providerData;
	}

	/// <summary>
	/// Template cell. Each clone is placed under this template's own parent.
	/// </summary>
	public providerCell _pcPrefab;

	/// <summary>
	/// Cleared and refilled on each successful fetch, so a cell is never listed twice.
	/// </summary>
	public System.Collections.Generic.List<providerCell> _providerCells = new System.Collections.Generic.List<providerCell>();

	// Use this for initialization
	void Start () {
		_pcPrefab.gameObject.SetActive (false);
	}
	
	public void Sync(){
		StartCoroutine(getProviders());
	}

	public void Show(){
		//if something's wrong re-sync
		if(rows.providerData == null){
			StartCoroutine(getProviders());
		}else{
			if(rows.providerData.Length == 0){
				StartCoroutine(getProviders());
			}
		}
	}

	public IEnumerator getProviders(){
		WWWForm form = new WWWForm();
		// The key goes in the "pass" form field.
		form.AddField ("pass", rr_manager.instance.GetKey());
		WWW www = new WWW (rr_manager.instance.Get_LanranoAppurl()+"getproviders.php", form);
		yield return www;
		rr_manager.instance.DebugLog ("getProviders "+www.error+":"+www.text+":");
		if (string.IsNullOrEmpty (www.error)) {
			// A reply that is only whitespace counts as a database error, not as an empty list.
			if (!string.IsNullOrEmpty (www.text.Trim ())) {
				rr_manager.instance.DebugLog(www.text);
				try{
					// Parsing happens before the old cells are destroyed, so a parse exception
					// leaves the current list on screen. If the parse succeeds but the reply has
					// no "providerData" array, rows is replaced and the Length read below throws,
					// which reaches the same popup.
					rows = JsonUtility.FromJson <providerdataRow> (www.text);
					rr_manager.instance.DebugLog("DID I GET HERE "+rows.providerData.Length);
					for(int i = 0; i < _providerCells.Count; ++i){
						Destroy(_providerCells[i].gameObject);
					}
					_providerCells.Clear();
					for(int i = 0;i < rows.providerData.Length ; ++i){
						rr_manager.instance.DebugLog(rows.providerData[i].name);
						providerCell pc = Instantiate(_pcPrefab);
						pc.transform.SetParent(_pcPrefab.transform.parent, false);
						// Only code, name, both address lines, suburb, state and postcode go to
						// the cell.
						pc.SetupProviderCell(rows.providerData[i].code, rows.providerData[i].name, rows.providerData[i].address1,rows.providerData[i].address2,rows.providerData[i].suburb,rows.providerData[i].state,rows.providerData[i].postcode);
						_providerCells.Add(pc);
					}
				}catch(System.Exception e){
					rr_manager.instance.DebugLog("System. Error:"+e.ToString());
					rr_manager.instance.ShowPopup ("PROVIDER SEARCH ERROR", "Something has gone wrong with our Database. Please try again.");
				}
			} else {
				rr_manager.instance.ShowPopup ("PROVIDER SEARCH ERROR", "Something has gone wrong with our Database. Please try again.");
			}
		}else{
			rr_manager.instance.ShowPopup ("PROVIDER SEARCH ERROR", "There may be an issue at our end.\nAlso please check your internet connection.");
		}
		// Reached on every path, after success and after each error popup.
		www.Dispose();
		www = null;
	}

	public void TurnOnCells(){
		for(int i = 0; i < _providerCells.Count;++i){
			_providerCells[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Case-insensitive substring match: "30" matches both "3000" and "2300". An empty search
	/// matches every cell. An empty cell list returns false.
	/// </summary>
	public bool SearchPostcode(string s){
		bool found = false;
		for (int i = 0; i < _providerCells.Count; ++i) {
			if (_providerCells [i]._postcode.ToLower ().Contains(s.ToLower())) {
				found = true;
				_providerCells[i].gameObject.SetActive (true);
			} else {
				_providerCells[i].gameObject.SetActive (false);
			}
		}
		// When nothing matches, the full list is shown again rather than an empty one.
		if (!found) {
			TurnOnCells ();
		}
		return found;
	}

	/// <summary>
	/// Same rule as the postcode search, applied to the provider name.
	/// </summary>
	public bool SearchProviderName(string s){
		bool found = false;
		for(int i = 0; i < _providerCells.Count;++i){
			if(_providerCells[i]._name.ToLower().Contains(s.ToLower())){
				found = true;
				_providerCells[i].gameObject.SetActive (true);
			}else{
				_providerCells[i].gameObject.SetActive (false);
			}
		}
		if(!found){
			TurnOnCells();
		}
		return found;

	}

	/// <summary>
	/// Same rule again, applied to the suburb.
	/// </summary>
	public bool SearchProviderSuburb(string s){
		bool found = false;
		for (int i = 0; i < _providerCells.Count; ++i) {
			if (_providerCells [i]._suburb.ToLower ().Contains(s.ToLower())) {
				found = true;
				_providerCells[i].gameObject.SetActive (true);
			} else {
				_providerCells[i].gameObject.SetActive (false);
			}
		}
		if(!found){
			TurnOnCells();
		}
		return found;
	}
}
