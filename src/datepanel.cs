/*
 * Holds a reference to a label for a date panel and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class datepanel : MonoBehaviour {
	public Text _label;
}
