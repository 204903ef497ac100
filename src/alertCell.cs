using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One alert slot of an appointment. A negative _duration marks the slot empty; _resetDuration
/// is the slot's own empty value (-1 for the first slot, -2 for the second).
/// </summary>
public class alertCell : MonoBehaviour {
	public int _alertID;
	public int _duration;
	public int _resetDuration;
	public int _unit;
	public string _unitSTR;
	public Text _label;
	// yyyyMMddHHmmss of the alert, its seconds from now, and its minutes before the start.
	public string _date;
	public int _seconds;
	public int _minutes;
}
