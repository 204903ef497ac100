/*
 * Shows a category label with an optional image. On click, it joins the label's lines into one
 * name and asks the manager's blog component for that category.
 */
using UnityEngine;
using UnityEngine.UI;

public class categoryCell : MonoBehaviour {
	public Text _categoryTXT;
	public RawImage _image;
	public AspectRatioFitter _arf;

	public void Setup(string c, string t, Transform _parent){
		_categoryTXT.text = c;
		if (!string.IsNullOrEmpty (t)) {
			//LOAD BLOG IMAGE
			rr_manager.instance.LoadImage(t,_image, _arf, "appimages");
		}
		transform.SetParent (_parent, false);
		gameObject.SetActive (true);
	}

	public void LoadCategory() {
		// The lines of a wrapped label are trimmed and joined with spaces: "Home\nReno " becomes
		// "Home Reno".
		string[] categoryPieces = _categoryTXT.text.Split ('\n');
		string fullCategory = categoryPieces [0].Trim ();
		for (int i = 1; i < categoryPieces.Length; ++i) {
			fullCategory = fullCategory + " " + categoryPieces [i].Trim ();
		}
		StartCoroutine (rr_manager.instance._refb.GetBlogCategoryInfo(fullCategory));
	}
}
