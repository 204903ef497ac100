/*
 * About screen built on panel. Setup records a page view, starts GetAboutInfo, and shows the
 * panel. It reloads the provider logo from the first partner if the logo is missing, and it logs a
 * partner page view when exactly one partner is loaded. GetAboutInfo fetches the rows, destroys
 * the previous cells, and builds a heading cell and a content cell for each row under the
 * template's parent. ResetCells hides every other cell's content, so one section stays open at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class panelabout : panel
{

    public aboutCell _aboutCellPrefab;
    public aboutContentCell _aboutContentCellPREFAB;
    public aboutRow rows;
    public List<aboutCell> _aboutCells = new List<aboutCell>();

    ////////////////////////////
    void Start()
    {
        // The prefab sits in the scene as a hidden template. Its clones are switched on once they
        // are set up.
        _aboutCellPrefab.gameObject.SetActive(false);
    }

    public void Setup()
    {
        rr_manager.instance._firebseAuth.SetPageView("about");

        StartCoroutine(GetAboutInfo());

        setPosition(true);

        // if logo is not there try and reload
        if(rr_manager.instance._myof._providerLogo._image.texture == null)
        {
            rr_manager.instance.DebugLog("NEEEEEEE D TOOOOOOOOO LOAD LOGOOOOOOOOOOOO");
             // Uses the first partner's code as the folder and its logo file as the image.
             if(partners.instance._partners.partnerrow.Length>0)
            {
                partners.instance.LoadImage(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].logo, rr_manager.instance._myof._providerLogo, string.Empty, true);
            }
        }

        // A page view is logged against a partner only when exactly one partner is loaded.
        if(partners.instance._partners.partnerrow.Length==1)
        {
            StartCoroutine(rrm_Database.instance.UpdatePageView(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].partnerid, "about"));
        }

    } // end of setup

    public void ResetCells(aboutCell ac)
    {
        for(int a=0;a<_aboutCells.Count;a++)
        {
            // The cell passed in is skipped, so its content keeps its current visibility.
            if(ac!=_aboutCells[a])
            {
                _aboutCells[a]._aboutContentCell._hideme.SetActive(false);
            }
        }
    }

    IEnumerator GetAboutInfo()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        
        // The about content is requested for the current activation code.
        form.AddField("code", rr_manager.instance._currentActivationCode);
        
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getabout.php",form);
        
        yield return www;
        
        if(!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DatabaseError();
            rr_manager.instance.DebugLog("ERROR " + www.error);
        }
        else
        {
            try
            {
                rr_manager.instance.DebugLog(www.text);
                rows = JsonUtility.FromJson<aboutRow>(www.text);
                
                rr_manager.instance.DebugLog("NEED TO SET UP CELLS AGAIN");
                
                 // destroy then
                for(int c=0;c<_aboutCells.Count;c++)
                {
                    // Each row owns two objects, so both are destroyed before the list is cleared
                    // and rebuilt.
                    Destroy(_aboutCells[c]._aboutContentCell.gameObject);
                    Destroy(_aboutCells[c].gameObject);
                }
                _aboutCells.Clear();
                
                for (int i = 0; i < rows.aboutContent.Length; i++)
                {
                    aboutCell cell = Instantiate(_aboutCellPrefab);
                    // Heading cells go under the template's parent, in row order.
                    cell.Setup(rows.aboutContent[i].heading, _aboutCellPrefab.transform.parent);
                    aboutContentCell acc = Instantiate(_aboutContentCellPREFAB);
                    acc.Setup(rows.aboutContent[i].content, rows.aboutContent[i].url);

                    // add content
                    cell.AddContent(acc, _aboutCellPrefab.transform.parent);
                    
                    // store list so could either hide or destroy
                    _aboutCells.Add(cell);
                    
                    cell.gameObject.SetActive(true);
                }
                
            }
            catch(Exception e)
            {
                rr_manager.instance.DatabaseError();
                rr_manager.instance.DebugLog(e.ToString());
            }
        } // end of else no error
        
        www.Dispose();
        www = null;
    }
    ////////////////////////////

	[System.Serializable]
	public struct aboutRow
	{
        /// <summary>
        /// JsonUtility maps these names directly to the JSON keys, so the field names must match
        /// the server's keys exactly.
        /// </summary>
        public aboutContentRows[] aboutContent;
        
		[System.Serializable]	
		public struct aboutContentRows
		{
            
			public int aboutcontentd;
            public string content;
            public string lastupdate;
            public string heading;
            public string logo;
            public string folder;
            public string url;
		}
	}
    

} // end of class
