/*
 * An editable cost row that shows the entered amount and can trigger a recalculation of the
 * related costs.
 */
using UnityEngine;
using UnityEngine.UI;

public class holdingCostCell : MonoBehaviour {

	public Text _detailTXT;
	public Text _costTXT;
	public InputField _costIF;
	public int _projectdataextraid;
	public float _cost;
	public int type = 2;

	/// <summary>
	/// Empty text gives 0, negatives are clamped to 0, and the value is shown with two decimals.
	/// Text that is not a number makes float.Parse throw.
	/// </summary>
	public void EditCost(bool ended){
			if (string.IsNullOrEmpty (_costIF.text)) {
				_cost = 0;
			} else {
				_cost = float.Parse(_costIF.text);
			}
			if(_cost < 0f){
				_cost = 0f;
			}
			_costTXT.text = _cost.ToString("n2");
			// Costs are reprocessed only once editing ends: through _selc for type 1, through
			// _byhc for type 2, and not at all for any other type.
			if (ended) {
				if (type == 1) {
					rr_manager.instance._selc.ProcessCosts ();
				} else if (type == 2) {
					rr_manager.instance._byhc.ProcessCosts ();
				}
			}
	}
}
