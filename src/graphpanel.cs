/*
 * Draws a budget column and a stacked spent/remaining column, both scaled against the larger of
 * the total and spent+remainder. The shorter column is lowered by top padding, and the split of
 * the stacked column comes from the ratio of its two parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class graphpanel : MonoBehaviour {
	public HorizontalLayoutGroup _thisHLG;
	public LayoutElement _thisLE;
	public VerticalLayoutGroup _actualVLG;
	public VerticalLayoutGroup _spentremainderVLG;
	public LayoutElement _spentLE;
	public LayoutElement _remainderLE;

	public RectTransform _container;
	public Text _spaceTXT;
	public Text _actualamountTXT;
	public Text _remainderamountTXT;
	public Text _spentamountTXT;
	public float _max = 0f;

	public void SetGraph(float total, float spent, float remainder, string s, Transform t, float h){
		_max = total;
		if (spent + remainder > _max) {
			_max = spent+remainder;
		}		

		int padTop = 0;
		int padBottom = 0;
		// A zero maximum would divide by zero, so both paddings stay 0. Example: total 100, spent
		// 30, remainder 50, h 200 gives padTop 0 and padBottom (100-80)/100*200 = 40.
		if (_max > 0f) {
			padTop = (int)((_max - total)/_max*h) ;
			padBottom = (int)((_max - (spent+remainder))/_max*h);
		}

		_actualVLG.padding.top = padTop;
		_spentremainderVLG.padding.top = padBottom;

		bool remainderLargerthanspent = true;
		if(remainder < spent){
			remainderLargerthanspent = false;
		}

		float flex = 1f;
		_remainderLE.gameObject.SetActive(true);
		_spentLE.gameObject.SetActive(true);
		// The larger part gets flexibleHeight equal to larger/smaller; remainder 50 and spent 30
		// give 1.67. Equal parts take this branch with flex 1. When both are zero, spent is hidden
		// and remainder shown.
		if (remainderLargerthanspent) {
			if (spent == 0f) {
				flex = 0f;
				_spentLE.gameObject.SetActive(false);
			} else {
				flex = remainder / spent;
				_remainderLE.flexibleHeight = flex;
			}
		}else{
			if(remainder == 0f){
				_remainderLE.gameObject.SetActive(false);
			}else{
				flex = spent / remainder;
				_spentLE.flexibleHeight = flex;
			}
		}
		_spaceTXT.text = s;
		// Forces layout so the new padding takes effect immediately.
		_actualVLG.SetLayoutVertical();
		_spentremainderVLG.SetLayoutVertical();
		_actualamountTXT.text = "$ "+total.ToString("n2")+"\nBUDGET";
		_spentamountTXT.text = "$ "+spent.ToString("n2")+"\nSPENT";
		_remainderamountTXT.text = "$ "+remainder.ToString("n2")+"\nITEMS REMAINING";
		transform.SetParent(t, false);
		gameObject.SetActive (true);
	}
}
