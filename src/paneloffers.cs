/*
 * Lists partner offers as a grid of cloned offer prefabs inside a scroll view. Start hides the
 * template and, after one frame of layout, measures the panel's width and height. Setup destroys
 * the previous offers, loads the first partner's logo, shows the panel and calls SetAdSize.
 * SetAdSize sizes the grid cells from the measured width and then calls SetupAds, which creates
 * one offer per colon-separated campaign id of every partner. The scroll position is reset one
 * frame later so that it applies to the filled grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class paneloffers : panel
{

    public offer _offerPFB;

    public Transform _offerPNL;
    public float width;
    public float height;
    public int rows;

    public ScrollRect _scroll;
    public contentCell _providerLogo;
    public int _currentoffer;

    IEnumerator Start()
    {
        _offerPFB.gameObject.SetActive(false);
        // Rect sizes are only reliable once layout has run, so the measurement waits until the end
        // of the first frame.
        yield return new WaitForEndOfFrame();
        RectTransform r = _offerPNL.GetComponent<RectTransform>();
        width = r.rect.size.x;
        height = r.rect.size.y;
    }

    public void Setup()
    {
        rr_manager.instance._firebseAuth.SetPageView("offers");

        // With no partner loaded the heading carries no name.
        _headingSTR = "MY OFFERS " + (partners.instance._partners.partnerrow.Length > 0 ? partners.instance._partners.partnerrow[0].name : string.Empty);
        for (int i = 0; i < _offers.Count; i++)
        {
            Destroy(_offers[i].gameObject);
        }
        _offers.Clear();
        int np = 1;

        if (partners.instance._partners.partnerrow.Length > 0)
        {
            // Counts campaign ids: "12:15:20" gives 3, and an empty string still gives 1.
            np = partners.instance._partners.partnerrow[0].campaignloop.Split(new Char[] { ':' }).Length;
            partners.instance.LoadImage(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].logo, _providerLogo, string.Empty, _showLogo);
        }

        setPosition(true, true, false);
        SetAdSize(np);

        if (partners.instance._partners.partnerrow.Length == 1)
        {
            StartCoroutine(rrm_Database.instance.UpdatePageView(partners.instance._partners.partnerrow[0].code, partners.instance._partners.partnerrow[0].partnerid, "offers"));
        }
    }

    public List<offer> _offers = new List<offer>();

    public GridLayoutGroup _glg;
    public void SetAdSize(int np)
    {
        rr_manager.instance.DebugLog("====================SetAdSize " + np);
        float ys = 400;
        rr_manager.instance.DebugLog("SetAdSize " + width);
        // Cells are square at width / 2.5, so a panel 1000 wide gives 400 by 400; width stays 0
        // until Start has measured it.
        ys = (width / 2.5f);
        _glg.cellSize = new Vector2(ys, ys);
        SetupAds();
    }
    public void SetupAds()
    {
        {
            for (int i = 0; i < partners.instance._partners.partnerrow.Length; i++) 
            {
                if (!string.IsNullOrEmpty(partners.instance._partners.partnerrow[i].campaignloop))
                {
                    string[] campaignIds = partners.instance._partners.partnerrow[i].campaignloop.Split(new Char[] { ':' });
                    for (int x = 0; x < campaignIds.Length; x++)
                    {
                        offer o = Instantiate(_offerPFB);
                        o.transform.SetParent(_offerPNL, false);
                        // Each id must parse as an integer, or int.Parse throws.
                        o.Setup(partners.instance._partners.partnerrow[i].name, partners.instance._partners.partnerrow[i].code, partners.instance._partners.partnerrow[i].partnerid, int.Parse(campaignIds[x]));
                        _offers.Add(o);
                    }
                }
            }           
        }
        StartCoroutine(WaitForFrame());
    }
    IEnumerator WaitForFrame()
    {
        yield return new WaitForEndOfFrame();
        // A value of 1 places the vertical scroll at the top.
        _scroll.verticalNormalizedPosition = 1f;
    }
}
