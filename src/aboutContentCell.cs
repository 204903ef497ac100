using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Content of one about heading. It starts closed: _hideme is what the heading shows and hides.
/// </summary>
public class aboutContentCell : MonoBehaviour {
	public Text _contentTXT;
	public GameObject _hideme;
	public string _url;

	public void Setup(string content, string url){
		_contentTXT.text = content;
		_url = url;
		gameObject.SetActive (true);
		_hideme.SetActive (false);
	}

	public void OpenURL(){
		if(string.IsNullOrEmpty(_url)){
			return;
		}
		Application.OpenURL(_url);
	}
}
