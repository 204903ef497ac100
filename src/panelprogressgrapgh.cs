/*
 * Draws budget-versus-spending bar graphs from the room lists held on rr_manager.instance._prgs.
 * Setup rebuilds the dropdown as a total entry, one entry per room name and a final entry for
 * individual budgets. CalcProgress then reloads the plan's extras, plannings and supplier extras
 * and sums them into either one graph or one graph per room. When more than one graph is drawn,
 * each is padded so that all bars share the scale of the largest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class panelprogressgrapgh : panel
{
    public Dropdown _spacesDD;
    public graphpanel _gpPREFAB;
    public List<graphpanel> _gp = new List<graphpanel>();
    public float _height;

    public ScrollRect _scroll;

    IEnumerator Start()
    {
        // The template's container height is read after one frame of layout and before the
        // template is hidden; graphs are later scaled to this height.
        yield return new WaitForEndOfFrame();
        _height = _gpPREFAB._container.rect.height;
        _gpPREFAB.gameObject.SetActive(false);
    }

    public void Setup()
    {
        for (int i = 0; i < _gp.Count; i++)
        {
            Destroy(_gp[i].gameObject);
        }
        _gp.Clear();
        _spacesDD.ClearOptions();
        _spacesDD.value = 0;
        List<string> l = new List<string>();
        l.Add("TOTAL ENTIRE PROJECT");
        // Dropdown index k, for k from 1 to n, thus names room k-1 of the rooms list, which
        // CalcProgress relies on.
        l.AddRange(rr_manager.instance._prgs._rooms);
        l.Add("VIEW INDIVIDUAL BUDGETS");
        _spacesDD.AddOptions(l);

        setPosition(true, true, false);
        CalcProgress();
    }

    public void Back()
    {
        rr_manager.instance.Back();
    }

    public void SelectedSpace()
    {
        CalcProgress();
    }

    IEnumerator SetScroll()
    {
        yield return new WaitForEndOfFrame();
        _scroll.horizontalNormalizedPosition = -1f;
    }

    void CalcProgress()
    {
        // Maps the dropdown to a range. Value 0 gives one pass over everything (entire), and a
        // value k from 1 to n gives room k-1, labelled by option k. The last value, such as 4 with
        // three rooms, puts start at 3, past the ids list, so every room is walked from index 0
        // with labels from option 1 onward.
        int start = _spacesDD.value - 1;
        int end = _spacesDD.value;
        bool entire = false;
        int roomcount = 1;

        if (start < 0)
        {
            start = 0;
            entire = true;
        }
        else if (start >= rr_manager.instance._prgs._projectDataIDs.Count)
        {
            start = 0;
            end = 1;
            roomcount = rr_manager.instance._prgs._projectDataIDs.Count;
        }


        for (int i = 0; i < _gp.Count; i++)
        {
            Destroy(_gp[i].gameObject);
        }
        _gp.Clear();

        rrm_LocalDatabase.instance.GetProjectDataExtra(rr_manager.instance._prgs._currentplan);
        rrm_LocalDatabase.instance.GetProjectPlannings(rr_manager.instance._prgs._currentplan);
        rrm_LocalDatabase.instance.GetSupplierExtras(rr_manager.instance._prgs._currentplan);
        // The largest bar across all graphs, used below to put them on one scale.
        float max=0;

        for (int z = 0; z < roomcount; z++)
        {
            float thiscost = 0;
            float tracost = 0;
            float trevcost = 0;

            int projectdataid = rr_manager.instance._prgs._projectDataIDs[start];
            rr_manager.instance.DebugLog("CalcProgress " + start + ":" + roomcount + ":" + projectdataid);

            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdataextras.Count; i++)
            {
                if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].projectdataid == projectdataid || entire)
                {
                    if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].type < 2)
                    {
                        // thiscost sums budgets, tracost sums recorded actuals and trevcost sums
                        // the budgets of records with no positive actual; budget 100 spent 120
                        // plus budget 50 unspent gives 150, 120 and 50.
                        thiscost += rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost * rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity;
                        if (rrm_LocalDatabase.instance.rrm_projectdataextras[i].actual > 0) {
                            tracost += rrm_LocalDatabase.instance.rrm_projectdataextras[i].actual;
                        } else {
                            trevcost += rrm_LocalDatabase.instance.rrm_projectdataextras[i].cost * rrm_LocalDatabase.instance.rrm_projectdataextras[i].quantity;
                        }
                    }
                }
            }

            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectplannings.Count; i++)
            {
                if (rrm_LocalDatabase.instance.rrm_projectplannings[i].projectdataid == projectdataid || entire)
                {
                    thiscost += rrm_LocalDatabase.instance.rrm_projectplannings[i].price * rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
                    if (rrm_LocalDatabase.instance.rrm_projectplannings[i].actual > 0)
                    {
                        tracost += rrm_LocalDatabase.instance.rrm_projectplannings[i].actual;
                    }
                    else
                    {
                        trevcost += rrm_LocalDatabase.instance.rrm_projectplannings[i].price * rrm_LocalDatabase.instance.rrm_projectplannings[i].quantity;
                    }
                }
            }

            for (int i = 0; i < rrm_LocalDatabase.instance.rrm_supplierextras.Count; i++)
            {
                // In the entire pass, supplier extras with id 0 count only if they match
                // projectdataid, while the other two sources take every record.
                if (rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid == projectdataid || (entire && rrm_LocalDatabase.instance.rrm_supplierextras[i].projectdataid!=0))
                {
                    thiscost += rrm_LocalDatabase.instance.rrm_supplierextras[i].price * rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity;
                    if (rrm_LocalDatabase.instance.rrm_supplierextras[i].actual > 0)
                    {
                        tracost += rrm_LocalDatabase.instance.rrm_supplierextras[i].actual;
                    }
                    else
                    {
                        trevcost += rrm_LocalDatabase.instance.rrm_supplierextras[i].price * rrm_LocalDatabase.instance.rrm_supplierextras[i].quantity;
                    }
                }
            }

            rr_manager.instance.DebugLog(thiscost + ":" + tracost + ":" + trevcost + ":" + _gpPREFAB._container.rect.height + ":" + roomcount);
            // Rooms with no budget get no graph, so _gp can hold fewer graphs than there are
            // rooms.
            if (thiscost > 0)
            {
                graphpanel gp = Instantiate(_gpPREFAB);
                _gp.Add(gp);
                float fmax = thiscost;
                // The bar height is the larger of the budget and spent plus remaining, so 150
                // against 120 + 50 gives 170.
                if (tracost+trevcost>fmax)
                {
                    fmax = tracost + trevcost;
                }
                if (fmax > max)
                {
                    max = fmax;
                }
                gp.SetGraph(thiscost, tracost, trevcost, _spacesDD.options[end].text, _gpPREFAB.transform.parent, _height);
            }

            start++;
            end++;

        }

        if (_gp.Count > 1)
        {
            for (int i = 0; i < _gp.Count; i++)
            {
                // Top padding shrinks the smaller graphs: a max of 200, a graph _max of 100 and a
                // height of 400 give 200 pixels of padding, and the inner paddings scale by the
                // same ratio.
                int pad = (int)((max - _gp[i]._max) / max * (_height));
                _gp[i]._thisHLG.padding.top = pad;
                _gp[i]._actualVLG.padding.top = (int)(_gp[i]._actualVLG.padding.top*(_gp[i]._max/max));
                _gp[i]._spentremainderVLG.padding.top = (int)(_gp[i]._spentremainderVLG.padding.top * (_gp[i]._max / max));
                _gp[i]._thisLE.preferredWidth = 360;
            }
            // The scroll is set after a frame so that the new graphs' layout is in place.
            StartCoroutine(SetScroll());
        }
    } 
}
