using UnityEngine;

/// <summary>
/// Room list of the current project, one row per room; editing and adding both go through the
/// shared room editor on rr_manager.
/// </summary>
public class panelcollectdata : panel
{
    public scrollappointments _scrollDatas;

    /// <summary>
    /// Rebuilds the rows from the local database; setpos false only refreshes the list, as after a
    /// room is deleted.
    /// </summary>
    public void Setup(bool setpos = true)
    {
        _scrollDatas.AddScrollDatas(true);
        if (setpos)
        {
            setPosition(true, true, false);
        }
    }

    public void EditData(dataappointments da)
    {
        // The editor reads the room by its index in the local list, so the list is reloaded and the
        // row's room looked up by id rather than trusting the row position.
        rrm_LocalDatabase.instance.GetLocalDatas(false);
        for (int i = 0; i < rrm_LocalDatabase.instance.rrm_projectdatas.Count; i++)
        {
            if (rrm_LocalDatabase.instance.rrm_projectdatas[i].projectdataid == da._ID)
            {
                rr_manager.instance._ncdt._currentData = i;
                rr_manager.instance._ncdt._currentprojectdataid = da._ID;
                rr_manager.instance.LoadNewCollectData();
                return;
            }
        }
    }

    public void NewData()
    {
        // 0 marks a new room; the editor opens blank.
        rr_manager.instance._ncdt._currentData = 0;
        rr_manager.instance._ncdt._currentprojectdataid = 0;
        rr_manager.instance.LoadNewCollectData();
    }
}
