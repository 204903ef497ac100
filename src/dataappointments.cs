/*
 * A reusable list row with three ways to fill it. SetupStoreList copies four strings as given. One
 * Setup overload formats start and end times stored as hour*100+minute, plus a date integer. The
 * other shows a space's length, width and height in metres or in feet and inches. Both Setup
 * overloads parent the row and then resize it once layout has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class dataappointments : MonoBehaviour {
	public int _posInList;
	public int _ID;
	public int _date;
	public int _start;
	public int _end;
	public float _price;
	public float _actual;
	public Text _dateTXT;
	public Text _amountTXT;
	public Text _timeTXT;
	public Text _typeTXT;
	public string _bespoketree;
	public Text _commentTXT;
	public LayoutElement _contentLY;
	public RectTransform _contentRCT;
	public int _supplierid;
	public Button _delBTN;
	public bool _isextradata;
	public int _quantity = 1;

	public void SetupStoreList(Transform pt, string sn, string sb, string st, string pc,int splid){
		_dateTXT.text = sn;
		_amountTXT.text = sb;
		_timeTXT.text = st;
		_typeTXT.text = pc;
		_ID = splid;
		if (pt != null) {
			transform.SetParent(pt, false);
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Times are stored as hour*100+minute. Traces: 5 gives "00:05", 45 gives "00:45", 930 gives
	/// "9:30", 1545 gives "15:45".
	/// </summary>
	public void Setup(Transform pt,int d, int st , int en , string ty, string cm, int id){
		_date = d;
		_start = st;
		_end = en;
		if (_start < 10) {
			_dateTXT.text = "00:0"+_start.ToString();
		}
		else if(_start < 100){
			_dateTXT.text = "00:"+_start.ToString().Substring(0,2);
		}else if(_start < 1000){
			_dateTXT.text = _start.ToString().Substring(0,1)+":"+_start.ToString().Substring(1,2);
		}else{
			_dateTXT.text = _start.ToString().Substring(0,2)+":"+_start.ToString().Substring(2,2);
		}
		if (_timeTXT != null) {
			if (_end < 10) {
				_timeTXT.text = "00:0" + _end.ToString ();
			} else if (_end < 100) {
				_timeTXT.text = "00:" + _end.ToString ().Substring (0, 2);
			} else if (_end < 1000) {
				_timeTXT.text = _end.ToString ().Substring (0, 1) + ":" + _end.ToString ().Substring (1, 2);
			} else {
				_timeTXT.text = _end.ToString ().Substring (0, 2) + ":" + _end.ToString ().Substring (2, 2);
			}
		}

		if (_amountTXT != null) {
			// The date integer is converted by the manager and formatted with its date format
			// string.
			_amountTXT.text = rr_manager.instance.getDateFromInt (d).ToString (rr_manager.instance._dateformatstring);
		}
		_typeTXT.text = ty;
		// Uses Unity's object-to-bool test, so an unassigned comment text is skipped.
		if (_commentTXT) {
			_commentTXT.text = cm;
		}
		_ID = id;
		if (pt != null) {
			transform.SetParent(pt, false);
			gameObject.SetActive(true);
		}
		StartCoroutine (resizeCell ());
	}

	public void Setup(Transform pt, int r , float l, float w, float h, string cm, int id){
		string space = rrm_guestlocal.instance.GetSpace (r);
		Debug.Log ("SETTING UP "+space);
		_dateTXT.text = space;
		// Metric output is used only when the unit string is exactly "m"; any other unit gives
		// feet and inches.
		if (rr_manager.instance._measurementstring.Equals ("m")) {
			_timeTXT.text =  (l*rr_manager.instance._measurementratio).ToString("F2")+rr_manager.instance._measurementstring+" x "+(w*rr_manager.instance._measurementratio).ToString("F2")+rr_manager.instance._measurementstring;
			_typeTXT.text = (h*rr_manager.instance._measurementratio).ToString("F2")+rr_manager.instance._measurementstring;
		} else {
			float inchlength = (l*rr_manager.instance._measurementratio);
			float inchwidth = (w*rr_manager.instance._measurementratio);
			float inchheight = (h*rr_manager.instance._measurementratio);
			// The cast applies before the division, so this is whole-number division: 75 inches
			// gives 6 feet and 3.00 inches left over.
			int lfeet = (int)inchlength/12;
			int wfeet = (int)inchwidth/12;
			int hfeet = (int)inchheight/12;
			float lleftoverinches = inchlength%12;
			float wleftoverinches = inchwidth%12;
			float hleftoverinches = inchheight%12;
			_timeTXT.text = lfeet.ToString()+"' "+lleftoverinches.ToString("f2")+"\" x "+wfeet.ToString()+"' "+wleftoverinches.ToString("f2")+"\"";
			_typeTXT.text = hfeet.ToString()+"' "+hleftoverinches.ToString("f2")+"\"";
		}

		_commentTXT.text = cm;
		_ID = id;
		if (pt != null) {
			transform.SetParent(pt, false);
			gameObject.SetActive(true);
		}
		StartCoroutine (resizeCell ());
	}

	/// <summary>
	/// Waits until the end of the frame so the layout has computed the content height before it is
	/// copied into preferredHeight.
	/// </summary>
	public IEnumerator resizeCell(){
		yield return new WaitForEndOfFrame ();
		if(_contentRCT != null){
			_contentLY.preferredHeight = _contentRCT.rect.size.y;
		}
	}
}
