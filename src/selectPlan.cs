/*
 * Highlights plan tab cp and dims the others, then reloads plan data for whichever screens are
 * active. The highlighted tab uses index 0 of _planCLR and _planTXTCLR and moves to sibling index
 * 2, while the rest use index 1. The data calls take cp + 1, so cp counts from zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class selectPlan : MonoBehaviour
{

	public Image[] _planIMG;
	public Image[] _planTopIMG;
	public Text[] _planTXT;
	public Color[] _planCLR;
	public Color[] _planTXTCLR;

	public void Setup(int cp)
	{

		for (int f = 0; f < _planIMG.Length; f++) {
		
			if (f == cp) {
			
				_planIMG [f].color = _planCLR [0];
				_planTopIMG [f].color = _planCLR [0];
				_planTXT [f].color = _planTXTCLR [0];

				_planIMG [f].transform.SetSiblingIndex (2);

			} else {
			
				_planIMG [f].color = _planCLR [1];
				_planTopIMG [f].color = _planCLR [1];
				_planTXT [f].color = _planTXTCLR [1];
			}

		}

		if (rr_manager.instance._bugt.active || rr_manager.instance._prgs.active) {
		
			rrm_LocalDatabase.instance.GetProjectPlannings (cp + 1);
		}

		if (rr_manager.instance._spls.active) {
		
			rr_manager.instance._spls._currentplan = cp + 1;
			rr_manager.instance._spls.SetUpPage ();
		}



	}

}
