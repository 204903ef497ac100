/*
 * Shows a content entry's text and either its image or the _smtorGO object, plus an optional link
 * row. The choice depends on whether the current activation code is one of seven fixed codes and,
 * for other codes, on whether an image value was given.
 */
using UnityEngine;
using UnityEngine.UI;

public class contentCell : MonoBehaviour {

	public RawImage _image;
	public AspectRatioFitter _arf;
	public Text _text;
	public GameObject _smtorGO;
	public string _url;
	public Text _urlTXT;
	public bool _mainLogo;

	/// <summary>
	/// Returns false whenever _smtorGO is unassigned, so listed codes are handled like any other
	/// code in that case. The unguarded _smtorGO call in Setup depends on this.
	/// </summary>
	private bool IsDefaultProvider(string c){
		if (_smtorGO == null)
			return false;
		if (c.Equals ("ellatixau")) {
			return true;
		}
		if (c.Equals ("ellatixca")) {
			return true;
		}
		if (c.Equals ("ellatixeu")) {
			return true;
		}
		if (c.Equals ("ellatixnz")) {
			return true;
		}
		if (c.Equals ("ellatixrw")) {
			return true;
		}
		if (c.Equals ("ellatixuk")) {
			return true;
		}
		if (c.Equals ("ellatixus")) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// t only decides between showing the image and showing _smtorGO; its value is not otherwise
	/// used here.
	/// </summary>
	public void Setup(string u, string c, string t = ""){
		rr_manager.instance.DebugLog ("______________________Setup CONTENT CELL");
		_text.text = c;
		if (!IsDefaultProvider (rr_manager.instance._currentActivationCode)) {
			if (string.IsNullOrEmpty (t)) {
				_image.gameObject.SetActive (false);
				if (_smtorGO != null) {
					_smtorGO.gameObject.SetActive (true);
				}
			} else {
				_image.gameObject.SetActive (true);
				if (_smtorGO != null)
					_smtorGO.gameObject.SetActive (false);
			}
		} else {
			_smtorGO.SetActive (true);
			_image.gameObject.SetActive (false);
		}

		if (!string.IsNullOrEmpty (u)) {
			_url = u;
			_urlTXT.text = u;
			// The link text's parent object is the link row that gets shown or hidden.
			_urlTXT.transform.parent.gameObject.SetActive (true);
		} else {
			_urlTXT.transform.parent.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Show(false) hides both the image and _smtorGO. Show(true) repeats Setup's code rule but
	/// always shows the image for codes that are not listed.
	/// </summary>
	public void Show(bool v){
		if (!v) {
			_image.gameObject.SetActive(false);
			if (_smtorGO != null)
				_smtorGO.SetActive(false);
		} else {
			if (!IsDefaultProvider (rr_manager.instance._currentActivationCode)) {
				_image.gameObject.SetActive (true);
				if (_smtorGO != null)
					_smtorGO.SetActive (false);
			} else {
				if (_smtorGO != null)
					_smtorGO.SetActive (true);
				_image.gameObject.SetActive (false);
			}
		}
	}

	public void OpenURL(){
		if(string.IsNullOrEmpty(_url)){
			return;
		}
		Application.OpenURL(_url);
	}
}
