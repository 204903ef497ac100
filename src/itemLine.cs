/*
 * Shows one budget row's actual cost and saves the row. EnterActualCost reads the typed amount,
 * formats it, and colours it against the budget. When doupdate is true, it then calls UpdateActual
 * for the manager's current plan. UpdateActual picks one of three database coroutines. Afterwards
 * it asks the progress panel to check whether everything is done, but only when that panel is
 * active.
 */
using UnityEngine.UI;
using UnityEngine;

public class itemLine : MonoBehaviour
{
	public Text _itemTXT;
	public Text _budgetTXT;
	public InputField _actualIF;
	public Text _actualTXT;
	public float _budget;
	public float _price;
	public float _actual;
	public int _id;
	public int _projectdataid;
	public int _elementproductid;
	public int _supplierproductid;
	public int _supplierid;
	public int _quantity;
	public int _type;
	public string _bespokesupplier;
	public string _bespokeunit;
	public string _bespokeimage;
	public string _bespoke;
	public string _name;
	public string _sku;
	public bool _isItem;

	public void EnterActualCost(bool doupdate)
	{
		if(!string.IsNullOrEmpty(_actualIF.text))
		{
			// Input that does not parse as a float makes float.Parse throw, so the label and
			// _actual keep their earlier values.
			_actual = float.Parse(_actualIF.text);
			_actualTXT.text = "$ " + _actual.ToString("n2");

			// An actual equal to the budget counts as within it. With a budget of 100, 100 gets
			// the first colour and 100.01 gets the second.
			if(_actual <= _budget)
			{
				_actualTXT.color = rr_manager.instance._prgs._actualCLR[0];
			}
			else
			{
				_actualTXT.color = rr_manager.instance._prgs._actualCLR[1];
			}
		}
		else
		{
			// An empty field clears the label and resets the actual to 0. The label colour stays
			// as it was.
			_actualTXT.text = string.Empty;
			_actual = 0;
		}

		if(doupdate)
		{
			UpdateActual(rr_manager.instance._prgs._currentplan);
		}
	}

	/// <summary>
	/// Saves this row for plan p with the name, SKU, quantity and price it was loaded with.
	/// </summary>
	public void UpdateActual(int p)
	{
		// Rows that are not items save as project extras, or as supplier extras when _type is
		// -100. Items save through the planning call along with their bespoke fields. Every call
		// also sends _actual.
		if(!_isItem)
		{
			if(_type != -100)
			{
				StartCoroutine(rrm_Database.instance.EditProjectDataExtra(_id, rr_manager.instance._currentProjectID, _projectdataid, p, _name, _price, _actual, _quantity, _type, null, false));
			}
			else
			{
				StartCoroutine(rrm_Database.instance.EditSupplierExtra(_id, rr_manager.instance._currentProjectID, _projectdataid, _supplierid, p, _name, _price, _actual, _quantity, null, false));
			}
		}
		else
		{
			StartCoroutine(rrm_Database.instance.EditProjectPlanning(_bespokeimage, _bespokesupplier, _bespokeunit, _id, rr_manager.instance._currentProjectID, _projectdataid, p, _elementproductid, _supplierproductid, _name, _quantity, _sku, _price, _actual, _bespoke, null, false));
		}

		// Runs right after the save coroutine starts, not after it finishes.
		if(rr_manager.instance._prgs.active)
		{
			rr_manager.instance._prgs.CheckAllDone();
		}
	}
}
