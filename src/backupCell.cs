using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One backup slot. A taken slot holds the 12-character timestamp folder of its backup.
/// </summary>
public class backupCell : MonoBehaviour {
	public bool _free = true;
	public string _folder;
	public Text _cellTXT;
}
