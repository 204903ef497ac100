/*
 * Fills one blog post cell with its heading, body text, an optional item list and an optional
 * image, and keeps lowercased copies of the title, blurb, tag and category for searching. Each
 * '~'-separated item is either looked up by name in the local database or, when it contains '|',
 * shown as a disabled heading. SearchCell adds at most one to _result per call, so the caller can
 * count matched terms across several calls and reset the count with ResetResult.
 */
using UnityEngine;
using UnityEngine.UI;

public class blogCell : MonoBehaviour {
	public RawImage _image;
	public AspectRatioFitter _arf;
	public Text _text;
	public Text _heading;
	public int _partnerid;
	public int _ID;
	public string _title;
	public string _blurb;
	public string _link;
	public string _tag;
	public string _category;

	public string _items;
	public GameObject _listPNL;
	public rrlist _listPFB;

	public string _imageURL;
	public GameObject[] _imagePNLS;
	public string bullet;

	public int _result;
	public bool seen;

	public void Setup(int bid, int pid, string tle, string b, string i, string l, string tg, string c, string items, Transform _offparent, Transform _parent){
		_ID = bid;
		_partnerid = pid;
		_text.text = b;
		_heading.text = tle;
		_title = tle.ToLower();
		_blurb = b.ToLower ();
		_link = l;
		_tag = tg.ToLower();
		_category = c.ToLower ();
		_items = items;
		if(string.IsNullOrEmpty(_items)){
			_listPNL.SetActive(false);
		}else{
			_listPNL.SetActive(true);

			_listPFB.gameObject.SetActive(false);
			// Example: "Paint~|Tools|~Brush" gives three rows; "|Tools|" becomes the disabled
			// heading "Tools".
			string[] separateItems = _items.Split('~');
			for(int j = 0;j < separateItems.Length;++j){
				rrlist r = Instantiate(_listPFB);
				if(!separateItems[j].Contains("|")){
					// This call fills rrm_projectdataextras, which the lines below read.
					rrm_LocalDatabase.instance.GetProjectDataExtraFromName(separateItems[j],1);
					// The grey background and quantity appear only when the lookup finds exactly
					// one match. Zero or several matches give a white row with id 0.
					if(rrm_LocalDatabase.instance.rrm_projectdataextras.Count == 1){
						r._bg.color = new Color(0.9f,0.9f,0.9f,1f);
						r._quantity.text = "x "+rrm_LocalDatabase.instance.rrm_projectdataextras[0].quantity;
						r.id = rrm_LocalDatabase.instance.rrm_projectdataextras[0].projectdataextraid;
						r._qnty = rrm_LocalDatabase.instance.rrm_projectdataextras[0].quantity;
						r._cost = rrm_LocalDatabase.instance.rrm_projectdataextras[0].cost;
						r._actual = rrm_LocalDatabase.instance.rrm_projectdataextras[0].actual;
					}else{
						r._bg.color = Color.white;
						r._quantity.text = string.Empty;
						r.id = 0;
					}
					r._name.text = "\t"+bullet+" "+separateItems[j];
				}else{
					// The bars become spaces and then the ends are trimmed, so bars at the ends
					// vanish entirely.
					r._name.text = separateItems[j].Replace('|',' ').Trim();
					r._button.interactable = false;
				}
				r.transform.SetParent(_listPFB.transform.parent);
				r.gameObject.SetActive(true);
			}
		}
		if (!string.IsNullOrEmpty (i)) {
			//LOAD BLOG IMAGE
			if(i.ToLower().Contains("dropbox")){
				_imageURL = i.Substring (0, i.Length - 1) + "1";
			}else{
				_imageURL = i;
			}
			string fn = System.IO.Path.GetFileNameWithoutExtension(_imageURL);
			string ex = System.IO.Path.GetExtension(_imageURL);
			// The extension is cut to four characters including the dot. Example: "x.jpg?dl=1" has
			// extension ".jpg?dl=1", which is cut to ".jpg", so the local file name is "x.jpg".
			if(ex.Length > 4){
				ex = ex.Substring(0,4);
			}
			string fullpathname = fn+ex;
			rr_manager.instance.LoadDropBoxImage(_imageURL,fullpathname,_image, _arf, "appimages");
		} else {
			// With no image URL, both image panels are hidden.
			_imagePNLS[0].SetActive(false);
			_imagePNLS[1].SetActive(false);
		}
		transform.SetParent (_parent, false);
		gameObject.SetActive (true);
	}

	public void TurnON(Transform _parent){
		transform.SetParent (_parent, false);
		gameObject.SetActive (true);
	}

	public void TurnOff(Transform _parent){
		transform.SetParent (_parent, false);
		gameObject.SetActive (false);
	}

	public void ClickedBlog(){
		StartCoroutine(rrm_Database.instance.UpdateBlogClick(_ID, _partnerid, _link));
	}

	public void ResetResult(){
		_result = 0;
	}

	/// <summary>
	/// The stored fields are already lowercase. The checks run in the order title, category, tag,
	/// blurb, and the first hit returns, so one call adds at most 1.
	/// </summary>
	public void SearchCell(string s){
		s = s.ToLower ();
		if (_title.ToLower ().Contains (s)) {
			++_result;
			return;
		} else if (_category.ToLower ().Contains (s)) {
			++_result;
			return;
		} else if (_tag.ToLower ().Contains (s)) {
			++_result;
			return;
		} else {
			if (_blurb.ToLower ().Contains (s)) {
			++_result;
			}
		}

	}
}
