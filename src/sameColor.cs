using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the label text colour in step with the button's normal colour every frame.
/// </summary>
public class sameColor : MonoBehaviour
{

	public Button _sourceBTN;
	public Text _text;

	// Update is called once per frame
	void Update()
	{

		_text.color = _sourceBTN.colors.normalColor;

	}
}
