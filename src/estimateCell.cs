/*
 * One estimate row, where a dropdown picks the space and a field takes its area. The calculation
 * itself is left to _extn.CalculateEstimate.
 */
using UnityEngine;
using UnityEngine.UI;

public class estimateCell : MonoBehaviour {
	public Dropdown _spacesDD;
	public InputField _meterIF;
	public Text _estimateTXT;
	public int m;
	public int _pos;
	public int _projectdataextraID;
	public int _plan;
	public float _estimate;
	public float _actual;
	public bool updated;

	public void ChangedSpace(){
		// Dropdown indexes 0–7 need an area, while 8 and above hide the field and calculate
		// without one.
		if (_spacesDD.value < 8) {
			_meterIF.gameObject.SetActive (true);
			EnteredMeters();
		} else {
			_meterIF.gameObject.SetActive (false);
			rr_manager.instance._extn.CalculateEstimate(this);
		}
	}

	public void EnteredMeters(){
		if (string.IsNullOrEmpty (_meterIF.text)) {
			_estimate = 0f;
			rr_manager.instance._extn.CalculateEstimate(this);
			return;
		}
		// Text that is not a whole number, such as "4.5", makes int.Parse throw.
		m = int.Parse (_meterIF.text);
		// Values of 3 or less are rejected: the field is cleared, the estimate recalculated and a
		// popup shown.
		if (m <= 3) {
			m = 0;
			_meterIF.text = string.Empty;
			rr_manager.instance._extn.CalculateEstimate(this);
			rr_manager.instance.ShowPopup ("Measurement Error", "Measurement needs to be greater than 3m squared.");
		} else {
			// Index 0 shows only "$" and a zero estimate, with no calculation.
			if (_spacesDD.value > 0) {
				rr_manager.instance._extn.CalculateEstimate (this);
			} else {
				_estimateTXT.text = "$";
				_estimate = 0f;
			}
		}
	}
}
