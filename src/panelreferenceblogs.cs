/*
 * Shows blog articles for a chosen category or a word search, and ranks and hides them locally by
 * search text. It also lets a list item inside an article be added to the current project as an
 * extra, or updated there. GetBlogCategoryInfo and GetBlogSearchInfo post to the server, parse the
 * JSON into blogRow and rebuild the cells from an inactive prefab. SearchBTN scores each cell,
 * sorts the cells by score and moves each one under either the visible parent or the prefab's
 * parent. Each reorder removes the scroll occlusion component first, and SetScroll attaches a
 * fresh one a frame later. The add-extra popup keeps the pressed item in currentListItem until
 * UpdateListCell writes the saved values back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class panelreferenceblogs : panel
{
    public blogCell _blogCellPrefab;
    public Transform _blogParent;
    public blogRow _blogRows;
    public InputField _searchIF;
    public UI_ScrollRectOcclusion _scrollrectOcc;
    public ScrollRect _scrollrect;
    /// <summary>
    /// Live cells. After a sort, the order in this list is also their sibling order on screen.
    /// </summary>
    public List<blogCell> _blogCell = new List<blogCell>();

    public GameObject _addExtraGO;
    public InputField _addExtraDetailIF;
    public InputField _addExtraCostIF;
    public InputField _addExtraQuantityIF;
    public Text _addBTN;
    /// <summary>
    /// Cost entered in the popup, held as a number apart from the text field. It is 0 when the
    /// field is empty.
    /// </summary>
    public float _extracost;
    public Text _extracostTXT;
    /// <summary>
    /// Item the popup is editing. An id of 0 means it has not been saved to the project yet.
    /// </summary>
    public rrlist currentListItem;
    public Button _addExtraButton;

    private void Start()
    {
        // The prefab stays hidden so only its clones show, and the popup starts closed.
        _blogCellPrefab.gameObject.SetActive(false);
        _addExtraGO.SetActive(false);
    }

    public void Setup()
    {
        setPosition(true, true, false);
    }

    /// <summary>
    /// Waits to the end of the frame so the new cell order has been laid out before
    /// UI_ScrollRectOcclusion is attached. A reference to the component is kept so it can be
    /// removed before the next reorder.
    /// </summary>
    IEnumerator SetScroll()
    {
        yield return new WaitForEndOfFrame();

        _scrollrect.gameObject.AddComponent<UI_ScrollRectOcclusion>();
        _scrollrectOcc = _scrollrect.gameObject.GetComponent<UI_ScrollRectOcclusion>();
    }

    public void RemoveBlogCells()
    {
        for (int i = 0; i < _blogCell.Count; i++)
        {
            Destroy(_blogCell[i].gameObject);
        }

        _blogCell.Clear();
        // EnableGridComponents is called before the component is destroyed, so the layout
        // components work again for the next list.
        if (_scrollrectOcc)
        {
            _scrollrectOcc.EnableGridComponents();
            Destroy(_scrollrectOcc);
            _scrollrectOcc = null;
        }
    }

    public IEnumerator GetBlogCategoryInfo(string cat)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("category", cat);

        int id = 0;
        // Same partner-id rule as the category panel: 0 unless partner rows exist and the
        // activation code lacks the marker.
        if (partners.instance._partners.partnerrow.Length > 0 && !rr_manager.instance._currentActivationCode.ToLower().Contains("realreno"))
        {
            id = partners.instance._partners.partnerrow[0].partnerid;
        }
        rr_manager.instance.DebugLog("GetBlogCategoryInfo " + id);
        form.AddField("partnerid", id);




        rr_manager.instance.DebugLog("GetBlogCategoryInfo " + cat + ":" + id + ":");

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getblogcategory.php", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DatabaseError();
            rr_manager.instance.DebugLog("EROR" + www.error);
        }
        else if (!string.IsNullOrEmpty(www.text.Trim()))
        {
            rr_manager.instance.DebugLog("GetBlogCategoryInfo " + www.text);
            try
            {
                _blogRows = JsonUtility.FromJson<blogRow>(www.text);

                // Old cells are removed only after the new reply has parsed, so a reply that fails
                // to parse leaves the previous list in place.
                RemoveBlogCells();
                for (int i = 0; i < _blogRows.categoryBlogData.Length; i++)
                {
                    rr_manager.instance.DebugLog("GetBlogCategoryInfo " + _blogRows.categoryBlogData[i].link);

                    blogCell bc = Instantiate(_blogCellPrefab);
                    // Both parents are passed to the cell: the prefab's parent, which TurnOff also
                    // receives, and _blogParent, which TurnON receives.
                    bc.Setup(_blogRows.categoryBlogData[i].blogID, _blogRows.categoryBlogData[i].partnerid, _blogRows.categoryBlogData[i].title, _blogRows.categoryBlogData[i].blurb, _blogRows.categoryBlogData[i].image, _blogRows.categoryBlogData[i].link, _blogRows.categoryBlogData[i].tag, _blogRows.categoryBlogData[i].category, _blogRows.categoryBlogData[i].items, _blogCellPrefab.transform.parent, _blogParent);
                    _blogCell.Add(bc);
                }
                setPosition(true, true, false);
                StartCoroutine(SetScroll());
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

    public IEnumerator GetBlogSearchInfo(string search)
    {
        // Words are split on single spaces, and each is sent lower-cased as one entry of the
        // search[] array field. Two spaces in a row give an empty word, which is sent as well.
        string[] srch = search.Split(' ');

        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        for (int i = 0; i < srch.Length; i++)
        {
           Debug.Log(srch[i]);
            form.AddField("search[]", srch[i].ToLower());
        }

        int id = 0;
        if (partners.instance._partners.partnerrow.Length > 0 && !rr_manager.instance._currentActivationCode.ToLower().Contains("realreno"))
        {
            id = partners.instance._partners.partnerrow[0].partnerid;
        }
        rr_manager.instance.DebugLog("GetBlogSearchInfo " + id);
        form.AddField("partnerid", id);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getblogsearch.php", form);
        yield return www;
        // A request error is only logged here, while the category request also reports a database
        // error.
        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog("EROR" + www.error);
        }
        else if (!string.IsNullOrEmpty(www.text.Trim()))
        {
            rr_manager.instance.DebugLog(www.text);
            try
            {
                _blogRows = JsonUtility.FromJson<blogRow>(www.text);

                // Cells are destroyed directly here, so the occlusion component stays until
                // SearchBTN removes it.
                for (int i = 0; i < _blogCell.Count; i++)
                {
                    Destroy(_blogCell[i].gameObject);
                }
                _blogCell.Clear();
                for (int i = 0; i < _blogRows.categoryBlogData.Length; i++)
                {
                    blogCell bc = Instantiate(_blogCellPrefab);
                    bc.Setup(_blogRows.categoryBlogData[i].blogID, _blogRows.categoryBlogData[i].partnerid, _blogRows.categoryBlogData[i].title, _blogRows.categoryBlogData[i].blurb, _blogRows.categoryBlogData[i].image, _blogRows.categoryBlogData[i].link, _blogRows.categoryBlogData[i].tag, _blogRows.categoryBlogData[i].category, _blogRows.categoryBlogData[i].items, _blogCellPrefab.transform.parent, _blogParent);
                    _blogCell.Add(bc);
                }
                rr_manager.instance.DebugLog("GetBlogSearchInfo " + search);
                // Ranks the new cells locally against the same search text, which also reorders
                // them and shows or hides each one.
                SearchBTN(search);
               setPosition(true, true, false);
            }
            catch (Exception)
            {
                rr_manager.instance.DatabaseError();
            }
        }
        else
        {
           // A blank reply shows a popup and leaves the current cells in place.
           rr_manager.instance.ShowPopup("No Blogs Found", "Oops!  It appears that our database is sleeping on the job.  Please try again shortly.");
        }


        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Shape of the blog JSON reply for both the category request and the search request. Field
    /// names must match the JSON keys.
    /// </summary>
    [Serializable]
    public struct blogRow
    {
        public blogRows[] categoryBlogData;

        [Serializable]
        public struct blogRows
        {
            public int blogID;
            public int partnerid;
            public string title;
            public string link;
            public string blurb;
            public string tag;
            public string category;
            public string items;
            public string image;
        }
    }

    /// <summary>
    /// Each cell scores itself against s. SearchBTN resets every score first and then sorts the
    /// cells by _result after its Search calls.
    /// </summary>
    public void Search(string s)
    {
        for (int i = 0; i < _blogCell.Count; i++)
        {
            _blogCell[i].SearchCell(s);
        }
    }

    public void ClearSearch()
    {
        _searchIF.text = string.Empty;
        EndSearchCriteria();
    }

    public void EndSearchCriteria()
    {
        // An empty box restores the unfiltered view: occlusion is removed, cells are sorted by _ID
        // in ascending order and every cell is shown. Non-empty text is ranked again instead.
        if (string.IsNullOrEmpty(_searchIF.text))
        {
            if (_scrollrectOcc)
            {
                _scrollrectOcc.EnableGridComponents();
                Destroy(_scrollrectOcc);
                _scrollrectOcc = null;
            }
            // For example, ids 7, 2 and 5 come back in the order 2, 5, 7 and take sibling indexes
            // 0, 1 and 2.
            _blogCell.Sort((x, y) => x._ID.CompareTo(y._ID));
            for (int i = 0; i < _blogCell.Count; i++)
            {
                _blogCell[i].TurnON(_blogParent);
                _blogCell[i].transform.SetSiblingIndex(i);
            }
            StartCoroutine(SetScroll());
        }
        else
        {
            SearchBTN();
        }
    }

    /// <summary>
    /// With no argument, the search box text is used. The whole phrase is searched first, then each
    /// word on its own when there are two or more. For "tile grout" that makes three Search calls:
    /// "tile grout", "tile" and "grout". Cells are then sorted by _result, highest first.
    /// </summary>
    public void SearchBTN(string _search = "")
    {
        for (int i = 0; i < _blogCell.Count; i++)
        {
            _blogCell[i].ResetResult();
        }
        string[] srch = null;
         if (string.IsNullOrEmpty(_search))
         {
             srch = _searchIF.text.Split(' ');
         }
         else
         {
             srch = _search.Split(' ');
         }
            Search(string.Join(" ", srch));
        if (srch.Length > 1)
        {
            for (int i = 0; i < srch.Length; i++)
            {
                Search(srch[i]);
            }
        }
        _blogCell.Sort((x, y) => y._result.CompareTo(x._result));
        if (_scrollrectOcc)
        {
            _scrollrectOcc.EnableGridComponents();
            Destroy(_scrollrectOcc);
            _scrollrectOcc = null;
        }
        for (int i = 0; i < _blogCell.Count; i++)
        {
            _blogCell[i].transform.SetSiblingIndex(i);
            // A score of zero hides the cell under the prefab's parent. Any other score shows it
            // under _blogParent.
            if (_blogCell[i]._result == 0)
            {
                _blogCell[i].TurnOff(_blogCellPrefab.transform.parent);
            }
            else
            {
                _blogCell[i].TurnON(_blogParent);
            }
        }
        StartCoroutine(SetScroll());
    }

    public void LogBlog(int id, string title)
    {
        // The view event is sent only when the id maps to a partner name.
        string pname = partners.instance.GetPartnerName(id);
        if (!string.IsNullOrEmpty(pname))
        {
            rr_manager.instance._firebseAuth.SetEvent("reference_view", pname, title);
        }
    }

    public void PressedListItem(rrlist rl)
    {
        currentListItem = rl;

        // Bullet characters become spaces and the ends are trimmed, leaving the bare item name for
        // the detail field.
        _addExtraDetailIF.text = rl._name.text.Replace('•', ' ').Trim();

        // An unsaved item opens an empty form with the button labelled ADD. A saved item fills in
        // its quantity and cost, and the button reads UPDATE.
        if (currentListItem.id == 0)
        {
            _addExtraCostIF.text = string.Empty;
            _addExtraQuantityIF.text = string.Empty;
            _extracost = 0;
            _addBTN.text = "<size=60>+</size> ADD";
        }
        else
        {
            _addExtraQuantityIF.text = currentListItem._qnty.ToString();
            _extracost = currentListItem._cost;
            _addExtraCostIF.text = _extracost.ToString();
            _addBTN.text = "<size=60>+</size> UPDATE";
        }

        ShowAddExtra(true);


    }

    public void EnterExtraCOST()
    {
        // Empty text resets the cost to 0 and clears the label. Otherwise the text is parsed with
        // the current culture and shown with two decimals and group separators, so in an English
        // culture 1234.5 shows as 1,234.50.
        if (string.IsNullOrEmpty(_addExtraCostIF.text)) { _extracost = 0; _extracostTXT.text = string.Empty; return; }
        _extracost = float.Parse(_addExtraCostIF.text);
        _extracostTXT.text = _extracost.ToString("n2");

    }

    public void ShowAddExtra(bool v)
    {
        _addExtraGO.SetActive(v);
    }

    public void AddExtra()
    {
        // Quantity defaults to 1 when the field is empty or holds 0. A value such as 3 is kept as
        // it is.
        int _qnt = 1;
        if (!string.IsNullOrEmpty(_addExtraQuantityIF.text))
        {
            _qnt = int.Parse(_addExtraQuantityIF.text);
        }
        if (_qnt == 0) { _qnt = 1; }

         // An unsaved item is added. A saved item is edited under its id and keeps its existing
         // _actual value.
         if (currentListItem.id == 0)
         {
             StartCoroutine(rrm_Database.instance.AddProjectDataExtra(rr_manager.instance._currentProjectID, 0, 1, _addExtraDetailIF.text, _extracost, 0, _qnt, 0, _addExtraButton, true));
         }
         else
         {
             StartCoroutine(rrm_Database.instance.EditProjectDataExtra(currentListItem.id, rr_manager.instance._currentProjectID, 0, 1, _addExtraDetailIF.text, _extracost, currentListItem._actual, _qnt, 0, _addExtraButton, true));
         }
     }

    /// <summary>
    /// Writes the saved quantity and cost back to the pressed item and greys its background. The
    /// popup closes even when no item is set.
    /// </summary>
    public void UpdateListCell(int q, float c)
    {
        if (currentListItem != null)
        {
            currentListItem._bg.color = new Color(0.9f, 0.9f, 0.9f, 1);

            currentListItem._quantity.text = "x " + q;
            currentListItem._cost = c;
            currentListItem._qnty = q;
            // A new item takes the id it was just saved under, so a later save edits it.
            if (currentListItem.id == 0)
            {
                // Looks up the detail text in the local database, then takes the id from the last
                // entry of rrm_projectdataextras that this lookup leaves behind.
                rrm_LocalDatabase.instance.GetProjectDataExtraFromName(_addExtraDetailIF.text, 1);
                currentListItem.id = rrm_LocalDatabase.instance.rrm_projectdataextras[rrm_LocalDatabase.instance.rrm_projectdataextras.Count - 1].projectdataextraid;
            }
        }

        ShowAddExtra(false);
    }
}
