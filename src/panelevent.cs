using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one event of the current project at a time with its photo; the arrows page through the
/// local event list and editing goes through the shared event editor on rr_manager.
/// </summary>
public class panelevent : panel
{
    public Text _descriptionTXT;
    public Text _dateTXT;
    public Text _countTXT;
    public photomanager _photomanager;
    public int _currentEvent;
    public int _currentEventID;

    /// <summary>
    /// Callers pass the event's values, not its id, so the event is found again in the reloaded
    /// list by those values; the last event is used when none matches.
    /// </summary>
    public void Setup(string d, int dt, string img, bool show)
    {
        rrm_LocalDatabase.instance.GetLocalEvents(false);
        _currentEvent = rrm_LocalDatabase.instance.rrm_events.Count - 1;
        for (int i = rrm_LocalDatabase.instance.rrm_events.Count - 1; i >= 0; i--)
        {
            if (rrm_LocalDatabase.instance.rrm_events[i].description == d && rrm_LocalDatabase.instance.rrm_events[i].date == dt && rrm_LocalDatabase.instance.rrm_events[i].image == img)
            {
                _currentEvent = i;
                break;
            }
        }
        changeEvent(0);
        if (show)
        {
            setPosition(true, true, false);
        }
    }

    /// <summary>
    /// Steps v events through the list, stopping at either end; 0 reloads and shows the current
    /// one, as after a delete.
    /// </summary>
    public void changeEvent(int v)
    {
        rrm_LocalDatabase.instance.GetLocalEvents(false);
        int count = rrm_LocalDatabase.instance.rrm_events.Count;
        if (count == 0)
        {
            return;
        }
        _currentEvent = _currentEvent + v;
        if (_currentEvent < 0)
        {
            _currentEvent = 0;
        }
        else if (_currentEvent >= count)
        {
            _currentEvent = count - 1;
        }

        _currentEventID = rrm_LocalDatabase.instance.rrm_events[_currentEvent].eventid;
        _descriptionTXT.text = rrm_LocalDatabase.instance.rrm_events[_currentEvent].description;
        _dateTXT.text = rr_manager.instance.getDateFromInt(rrm_LocalDatabase.instance.rrm_events[_currentEvent].date).ToLongDateString();
        _photomanager._imageSTR = rrm_LocalDatabase.instance.rrm_events[_currentEvent].image;
        _photomanager._origimageSTR = _photomanager._imageSTR;
        _photomanager.CheckImage(_photomanager._imageSTR);
        _countTXT.text = (_currentEvent + 1).ToString() + "/" + count.ToString();
    }

    public void EditEvent()
    {
        rr_manager.instance.LoadNewEvent(_currentEventID);
    }
}
