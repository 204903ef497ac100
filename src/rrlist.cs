/*
 * Holds one list row's UI parts and its quantity and cost values.
 */
using UnityEngine;
using UnityEngine.UI;

public class rrlist : MonoBehaviour
{
    public Text _name;
    public Text _quantity;
    public int _qnty;
    public float _cost;
    public float _actual;

    public Button _button;
    public Image _bg;
    public int id;
}
