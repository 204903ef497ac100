using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One heading of the about accordion, with its content cell placed right below it. Tapping the
/// heading opens or closes the content; opening it closes every other one.
/// </summary>
public class aboutCell : MonoBehaviour {
	public Text _headingTXT;
	public aboutContentCell _aboutContentCell;

	public void Setup(string heading, Transform _parent){
		_headingTXT.text = heading;
		transform.SetParent (_parent, false);
	}

	public void AddContent(aboutContentCell acc, Transform _parent){
		_aboutContentCell = acc;
		acc.transform.SetParent (_parent, false);
	}

	public void ShowContent(){
		bool open = !_aboutContentCell._hideme.activeSelf;
		rr_manager.instance._abot.ResetCells (this);
		_aboutContentCell._hideme.SetActive (open);
	}
}
