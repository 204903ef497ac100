/*
 * Builds the grid of reference categories and hands category and search requests on to the blog
 * panel reached through rr_manager. Setup clears old cells, asks the server for the partner's
 * category list, then fetches all categories and keeps only those found in that list. SetupHelp
 * skips the partner request, shows every category and then loads the help articles. Both paths run
 * as coroutines chained one after another, and they share the partner list and the autosearch flag
 * held in fields. Cells are cloned from an inactive prefab and tracked in a list, so each rebuild
 * or resume can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;

public class panelreference : panel
{
    /// <summary>
    /// Cells cloned from the prefab. Each rebuild destroys their GameObjects and empties this list
    /// before new ones are added.
    /// </summary>
    public List<categoryCell> _categoryCells = new List<categoryCell>();
    categoryRow rows;
    public InputField _searchIF;
    public categoryCell _ccPrefab;
    public GridLayoutGroup _glg;

    bool autosearch;
    /// <summary>
    /// Trimmed, lower-cased reply from GetPartnerCategoryInfo. In partner mode GetCategoryInfo
    /// tests category names against it, so it has to be filled before that request runs.
    /// </summary>
    private string partnercategorylist = string.Empty;

    /// <summary>
    /// Hides the template prefab so only its clones show. It then waits for the end of the frame so
    /// the grid's RectTransform has its laid-out width. Square cells take that width divided by
    /// 3.15, so three fit per row with spare room: a 630 wide grid gives 200 by 200 cells.
    /// </summary>
    IEnumerator Start()
    {
        _ccPrefab.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();

        float _width = _glg.GetComponent<RectTransform>().rect.width / 3.15f;
        _glg.cellSize = new Vector2(_width, _width);
    }

    public void Setup()
    {
        // Partner mode: GetCategoryInfo filters by partnercategorylist and does not open help
        // articles.
        autosearch = false;

        rr_manager.instance.DebugLog("panelreference SETUP---------------------------------");
        rr_manager.instance._refb.RemoveBlogCells();

        for (int i = 0; i < _categoryCells.Count; i++)
        {
            Destroy(_categoryCells[i].gameObject);
        }

        _categoryCells.Clear();

        // The coroutine is started, not awaited, so the page-view call below runs without waiting
        // for the categories.
        StartCoroutine(GetPartnerCategoryInfo());
         // A page view is logged only when exactly one partner row is loaded, using that row's
         // code and id.
         if(partners.instance._partners.partnerrow.Length == 1)
          {
              StartCoroutine(rrm_Database.instance.UpdatePageView(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].partnerid, "reference"));
          }
    }

    public void SetupHelp()
    {
        rr_manager.instance._refb.RemoveBlogCells();
        for (int i = 0; i < _categoryCells.Count; i++)
        {
            Destroy(_categoryCells[i].gameObject);
        }

        _categoryCells.Clear();
        // This flag, not the calling screen, decides whether GetCategoryInfo skips the partner
        // filter and goes on to open the help articles.
        autosearch = true;
        StartCoroutine(GetCategoryInfo());
    }

    IEnumerator GetPartnerCategoryInfo()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());

        int id = 0;
        // The partner id stays 0 when no partner rows exist or when the activation code contains
        // the marker tested here. Otherwise the first partner's id is sent.
        if (partners.instance._partners.partnerrow.Length > 0 && !rr_manager.instance._currentActivationCode.ToLower().Contains("realreno"))
        {
            id = partners.instance._partners.partnerrow[0].partnerid;
        }
        rr_manager.instance.DebugLog("GetPartnerCategoryInfo " + id);
        form.AddField("partnerid", id);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getpartnercategory.php", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog("EROR" + www.error);
            rr_manager.instance.DatabaseError();
        }
        else if (!string.IsNullOrEmpty(www.text.Trim()))
        {
            rr_manager.instance.DebugLog("LIST" + www.text.Trim() );

            // The reply is stored lower-cased so the match against lower-cased names in
            // GetCategoryInfo ignores case. The category request starts only after this, so the
            // list is ready when it is used.
            partnercategorylist = www.text.Trim().ToLower();
            StartCoroutine(GetCategoryInfo());
        }
        else
        {
            // A blank reply is reported as a connection error, and no categories are requested.
            rr_manager.instance.ConnectionError();
        }


        // Reached on every outcome, so the request is released whether it failed or succeeded.
        www.Dispose();
        www = null;
    }

    IEnumerator GetCategoryInfo()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());


        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getcategory.php", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog("EROR" + www.error);
            rr_manager.instance.DatabaseError();
        }
        else if (!string.IsNullOrEmpty(www.text.Trim()))
        {
            try
            {
                // JsonUtility needs a top-level object, so the reply must wrap its array in a
                // categoryData key. A reply that fails to parse lands in the catch below and is
                // reported as a database error.
                rows = JsonUtility.FromJson<categoryRow>(www.text);

                for (int i = 0; i < rows.categoryData.Length; i++)
                {
                    // This is a substring test on the raw text, so a category name that appears
                    // inside a longer listed name also passes. Help mode lists every category.
                    if (autosearch || partnercategorylist.Contains(rows.categoryData[i].name.ToLower()))
                    {
                        rr_manager.instance.DebugLog(rows.categoryData[i].name);


                        categoryCell cc = Instantiate(_ccPrefab);
                        // Each clone is given the prefab's own parent, so it joins the same grid.
                        cc.Setup(rows.categoryData[i].name, rows.categoryData[i].logo, _ccPrefab.transform.parent);
                        _categoryCells.Add(cc);
                    }
                }
                setPosition(true, true, false);

                if (autosearch)
                {
                    // Help mode then loads the fixed help category into the blog panel and empties
                    // the search box.
                    StartCoroutine(rr_manager.instance._refb.GetBlogCategoryInfo("REAL RENO HELP"));
                    ClearSearch();
                }
            }
            catch (Exception)
            {
                rr_manager.instance.DatabaseError();
            }
        }
        else
        {
            rr_manager.instance.DatabaseError();
        }


        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Shape of the getcategory.php JSON reply. JsonUtility fills these fields only when their
    /// names match the JSON keys.
    /// </summary>
    [Serializable]
    public struct categoryRow
    {
        public categoryRows[] categoryData;

        [Serializable]
        public struct categoryRows
        {
            public int id;
            public string name;
            public string logo;
            public string lastupdate;
        }
    }

    public void SearchInputEnd()
    {

        // An empty box does nothing. Otherwise the whole text goes to the blog panel's word
        // search, and then the box is cleared.
        if (!string.IsNullOrEmpty(_searchIF.text))
        {
           
            StartCoroutine(rr_manager.instance._refb.GetBlogSearchInfo(_searchIF.text));
            ClearSearch();
        }
    }

    public void ClearSearch()
    {
        _searchIF.text = string.Empty;
    }

    /// <summary>
    /// On resume, the cells are destroyed only when neither this panel nor the blog panel is
    /// active, so the next Setup builds them again.
    /// </summary>
    void OnApplicationPause(bool pause)
     {
         if (!pause)
         {
             if (active)
             {
                 return;
             }
             rr_manager.instance.DebugLog("panelReference OnApplicationPause");
             if (rr_manager.instance._refb.active)
             {
                 return;
             }

             for (int i = 0; i < _categoryCells.Count; i++)
             {
                 Destroy(_categoryCells[i].gameObject);
             }

             _categoryCells.Clear();
         }
     }
}
