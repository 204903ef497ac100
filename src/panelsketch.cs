/*
 * Highlights one colour swatch: SelectColor paints the chosen index with _selectedCLR[0] and all
 * others with _selectedCLR[1], and ShowHide resets the choice to swatch 0 whenever the panel is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class panelsketch : MonoBehaviour
{
    public Image[] _selected;
    public Color[] _selectedCLR;

    public Color _currentCLR;

    public void SelectColor(int v)
    {
        for (int i = 0; i < _selected.Length; i++)
        {
            // A v outside the array leaves every swatch unselected.
            if(i==v)
            {
                _selected[i].color = _selectedCLR[0];
            }
            else
            {
                _selected[i].color = _selectedCLR[1];
            }
        }
    }
    public void ShowHide(bool v)
    {
        if(v)
        {
            SelectColor(0);
        }
        this.gameObject.SetActive(v);
    }
}
