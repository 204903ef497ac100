/*
 * Controls a five-button toolbar, indexes 0 to 4. Buttons 2 and 4 toggle the track and more
 * panels, and indexes 5 to 15 are entries inside those panels. PressedBTN either toggles a panel
 * or loads the page through ActionBTN and records the index in _currentBTN. When the index is
 * above 4, the toolbar highlights whichever panel button it came from. ButtonON and ButtonOFF swap
 * a button's background sprite and colours. ResetTrackIMG marks the active panel entry. The Show
 * and Hide methods keep the panel flags in step with their animators.
 */
using UnityEngine;
using UnityEngine.UI;

public class navButtonManager : MonoBehaviour
{

    public Color _btnIMGCLR;
    public Color _navCLR;
    public int _currentBTN = -1;
    public Sprite[] _bgIMG;
    public Image[] _buttonBG;
    public Button[] _buttons;
    public Image[] _trackIMG;
    public Animator _trackPanelANM;
    public Animator _morePanelANM;
    public bool trackPanelON;
    public bool morePanelON;

    public void ButtonON(int b)
    {
        // Panel entries have no toolbar button of their own, so they light the track button. For
        // example, ButtonON(10) highlights button 2.
        if(b>4)
        {
            b = 2;
        }

        _buttonBG[b].sprite = _bgIMG[1];

        var colors = _buttons[b].colors;
        colors.normalColor = _btnIMGCLR;
        colors.highlightedColor = _btnIMGCLR;
        _buttons[b].colors = colors;
    }

    /// <summary>
    /// A non-negative v tints only that entry and leaves the others as they are. Any negative v
    /// turns every entry white, which is how ActionBTN clears the marks first.
    /// </summary>
    public void ResetTrackIMG(int v)
    {
        if(v>=0)
        {
            _trackIMG[v].color = _navCLR;
        }
        else
        {
            for (int i=0;i<_trackIMG.Length;i++)
            {
                _trackIMG[i].color = Color.white;
            }
        }
    }

    public void ButtonOFF(int b)
    {
        // Indexes above 4 are ignored because only five toolbar buttons exist.
        if(b>4)
        {
            return;
        }

        _buttonBG[b].sprite = _bgIMG[0];

        var colors = _buttons[b].colors;
        colors.normalColor = Color.white;
        colors.highlightedColor = Color.white;
        _buttons[b].colors = colors;
    }

    public void PressedBTN(int b)
    {
        // Pressing the page that is already current does nothing. For example, a second press of 6
        // does not reload planning.
        if(_currentBTN == b)
        {
            return;
        }

        // SPECIAL BUTTONS TRACK AND MORE
        // if PRESS MORE BUTTON
        if(b==4)
        {
            // it open .. then target the current tab
            if(morePanelON)
            {
                HideMorePanel();
                // remove the on BTN
                ButtonOFF(4);

                // Only a toolbar index 0 to 4 is relit. The initial -1 and panel entries above 4
                // leave every button off.
                if(_currentBTN>=0 && _currentBTN<=4)
                {
                    ButtonON(_currentBTN);
                }
            }
            else
            {
                ShowMorePanel();
                // remove focus from _currentbtn
                ButtonON(4);

                if(_currentBTN>=0 && _currentBTN<=4)
                {
                    ButtonOFF(_currentBTN);
                }

                // if track open
                if(trackPanelON)
                {
                    HideTrackPanel();
                    // remove the on BTN
                    ButtonOFF(2);
                }
            }

            return;
        }

        // if PRESS TRACK BUTTON
        if(b==2)
        {
            // it open .. then target the current tab
            if(trackPanelON)
            {
                HideTrackPanel();
                rr_manager.instance.DebugLog("TURING OFF BUTTON " + 2);
                // remove the on BTN
                ButtonOFF(2);

                if(_currentBTN>=0 && _currentBTN<=4)
                {
                    rr_manager.instance.DebugLog("TURING ON BUTTON " + _currentBTN);
                    ButtonON(_currentBTN);
                }
            }
            else
            {
                ShowTrackPanel();
                // remove focus from _currentbtn
                ButtonON(2);

                if(_currentBTN>=0 && _currentBTN<=4)
                {
                    ButtonOFF(_currentBTN);
                }

                // if more  open
                if(morePanelON)
                {
                    HideMorePanel();
                    // remove the on BTN
                    ButtonOFF(4);
                    
                }

            }

            return;
        }

        // Loads the page first, then clears the old highlight and both special buttons before
        // lighting the new one.
        ActionBTN(b);
        
        // remove on btn from current
        if(_currentBTN >=0 && _currentBTN <=4)
        {
            ButtonOFF(_currentBTN);
        }
        
        ButtonOFF(2);
        
         // remove the on BTN
        ButtonOFF(4);

        ////////////////////////////////////
        // if show button on if special

        _currentBTN=b;
        // Which special button to light is decided before the panel is hidden. Picking 7 from the
        // open track panel lights 2, and picking 12 from the more panel lights 4.
        if(b>4)
        {
            if(trackPanelON)
            {
                b = 2;
            }
            else
            {
                b = 4;
            }
        }

        // Hides whichever panel is open. When the track panel is closed, this hides the more
        // panel, which does nothing if that panel is closed too.
        if(trackPanelON)
        {
            HideTrackPanel();
        }
        else
        {
            HideMorePanel();
        }

        rr_manager.instance.DebugLog("END TURING ON BUTTON " + b);

        // Every normal navigation sets the manager's switchproject flag.
        rr_manager.instance.switchproject = true;

        //turn on curennt
        ButtonON(b);

    }

    public void ShowTrackPanel()
    {
        // The guard plays the animation only when the state really changes. Both panels use the
        // same clip names on their own animators.
        if(!trackPanelON)
        {
            _trackPanelANM.Play("trackPanel_ON");
            trackPanelON = true;
        }
    }

    public void ShowMorePanel()
    {
        if(!morePanelON)
        {
            _morePanelANM.Play("trackPanel_ON");
            morePanelON = true;
        }
    }

    public void HideTrackPanel()
    {
        if(trackPanelON)
        {
            _trackPanelANM.Play("trackPanel_off");
            trackPanelON = false;
        }
    }

    public void HideMorePanel()
    {
        if(morePanelON)
        {
            _morePanelANM.Play("trackPanel_off");
            morePanelON = false;
        }
    }

    /// <summary>
    /// Clears every entry mark, then runs the page for b. For entries 5 to 14 it marks track image
    /// b minus 5. Entry 15 marks 6, the same as 11. Indexes 2, 4 and anything above 15 only clear
    /// the marks.
    /// </summary>
    private void ActionBTN(int b)
    {
        // remove trackIMG
        ResetTrackIMG(-1);

        ///////////////
        // toolbar
        ///////////////
        // home screen
        if(b == 0)
        {
            rr_manager.instance.LoadHome();
            return;
        }

        // supplies & services
        if(b == 1)
        {
            rr_manager.instance.LoadSupplies();
            return;
        }

        // offers
        if(b == 3)
        {
            rr_manager.instance.LoadOffers();
            return;
        }

        ///////////////
        // TRACK PANEL
        ///////////////
        // DATACOLLECTION
        if(b == 5)
        {
            rr_manager.instance.LoadCollectData();
            // track is on
            ResetTrackIMG(0);
            return;
        }

        // PLANNING
        if(b == 6)
        {
            rr_manager.instance.LoadNewPlanning();
            // track is on
            ResetTrackIMG(1);
            return;
        }

        // BUDGET
        if(b == 7)
        {
            rr_manager.instance.LoadBudget();
            // track is on
            ResetTrackIMG(2);
            return;
        }

        // PROGRESS
        if(b == 8)
        {
            rr_manager.instance.LoadProgress();
            // track is on
            ResetTrackIMG(3);
            return;
        }

        ///////////////
        // MORE PANEL
        ///////////////
        // SUPPLY & SERVICE
        if(b == 9)
        {
            rr_manager.instance.LoadSupplies();
            // track is on
            ResetTrackIMG(4);
            return;
        }

        // APPOINTMENTS
        if(b == 10)
        {
            rr_manager.instance.LoadAppointment();
            // track is on
            ResetTrackIMG(5);
            return;
        }

        // REFERENCE
        if(b == 11)
        {
            rr_manager.instance.LoadReference();
            // track is on
            ResetTrackIMG(6);
            return;
        }
        
        // ABOUT
        if(b == 12)
        {
            rr_manager.instance.LoadAbout();
            // track is on
            ResetTrackIMG(7);
            return;
        }
        
        // SETTINGS
        if(b == 13)
        {
            rr_manager.instance.LoadSettings();
            // track is on
            ResetTrackIMG(8);
            return;
        }

         // PROFIT MAXIMITION
        if(b == 14)
        {
            rr_manager.instance.LoadProfit();
            // track is on
            ResetTrackIMG(9);
            return;
        }

        // LOAD CONTENT FOR REFERENCE
        if(b == 15)
        {
            rr_manager.instance.LoadReferenceHelp();
            // track is on
            ResetTrackIMG(6);
            return;
        }

    }

    /// <summary>
    /// Makes appointments (10) the current page and lights the track button. It does not open the
    /// track panel or call ActionBTN.
    /// </summary>
    private void SetTrackButton()
    {
        // remove the on btn from current button
        if(_currentBTN >=0 && _currentBTN <=4)
        {
            ButtonOFF(_currentBTN);
        }

        // update current button
        _currentBTN = 10;
        ButtonON(2);
    }

    /// <summary>
    /// Because _currentBTN becomes 10, a later PressedBTN(10) returns at once until another page is
    /// chosen.
    /// </summary>
    public void LoadAppointments()
    {
        SetTrackButton();
        rr_manager.instance._aptm.Setup(true);
    }
	
} // end of class
