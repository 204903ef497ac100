/*
 * Base for screens that slide on and off by moving their transform. Awake parks the panel at
 * offPos. One frame later, waitForLayout records onPos at x 0 and shows the panel if loadfirst is
 * set. setPosition(true) hides the manager's current panel, sets the heading, and pushes the
 * previous panel onto the back list when needed. It then makes this panel current, moves it on
 * screen, and sets the back button and partner logo visibility.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class panel : MonoBehaviour
{
    public Transform _transform;
    public GameObject[] _memberON;
    public Vector3 onPos = Vector3.zero;
    public Vector3 offPos;
    public Text _headingTXT;
    public string _headingSTR;
    public bool _addProjectName;
    public bool _showLogo;
    public bool active;
    public bool loadfirst;
    public bool _topBarPhoto;
    public bool showbackBTN;

    void Awake()
    {
        _transform = transform;

        StartCoroutine("waitForLayout");

        offPos = _transform.position;
        // A panel laid out at x 0 is pushed to x 2000 so it starts off screen.
        if(offPos.x == 0)
        {
            offPos.x = 2000;
        }
        _transform.position = offPos;
        active = false;

        if(_headingTXT !=null)
        {
            if(string.IsNullOrEmpty(_headingSTR))
            {
                // Keeps the designed heading so SetHeading can rebuild it without stacking project
                // names.
                _headingSTR = _headingTXT.text;
            }
        }
    }

    IEnumerator waitForLayout()
    {
        yield return null;

        // Runs a frame after Awake so layout has settled. It keeps the y and z the panel already
        // has.
        onPos = new Vector3(0,_transform.position.y,_transform.position.z);

        if(loadfirst)
        {
            setPosition(true,true,false);

            rr_manager.instance._login.Setup();
        }
    }

    public void SetHeading()
    {
        if(_headingTXT != null)
        {
            _headingTXT.text = _headingSTR;

            if(_addProjectName)
            {
                _headingTXT.text += "\n" + rr_manager.instance._currentProjectName;
            }
        }
    }

    public void setPosition(bool show, bool setheading = true, bool back = false)
    {
       

        if(show)
        {

            if(showbackBTN)
            {
                rr_manager.instance._backBTN.SetActive(true);
            }
            else
            {
                rr_manager.instance._backBTN.SetActive(false);
            }

            if(rr_manager.instance._currentPanel)
            {
                // When this panel is already current, it is hidden here and shown again below.
                rr_manager.instance._currentPanel.setPosition(false);
            }

            SetHeading();

            // if this is a new page
            if(this != rr_manager.instance._currentPanel)
            {
                // Back navigation never pushes. Otherwise only panels that show a back button push
                // the panel they replace, so going from A to a panel B with a back button adds A
                // to the list.
                if(!back)
                {
                    if(showbackBTN)
                    {
                        rr_manager.instance._previousPanel.Add(rr_manager.instance._currentPanel);
                    }
                }

                rr_manager.instance._currentPanel = this;
            }

            _transform.position = onPos;
            active = true;

            

            if(_showLogo)
            {
                rr_manager.instance._partnerLogoGO.Show(true);
            }
            else
            {
                rr_manager.instance._partnerLogoGO.Show(false);
            }
        }
        else
        {
            _transform.position = offPos;
            active = false;
        }
    }

} // end of class
