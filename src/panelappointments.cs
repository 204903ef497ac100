/*
 * Lists the user's appointments and passes one to the shared appointment editor on rr_manager,
 * either an existing record by ID and data or a blank new one, then calls the editor's Setup.
 */
using UnityEngine;

public class panelappointments : panel
{
    public scrollappointments _scrollAppointments;



    public void Setup(bool setpos = true)
    {
        _scrollAppointments.AddScrollAppointments(true);
        // Passing false refreshes the list without logging a page view or repositioning the panel.
        if (setpos)
        {
            rr_manager.instance._firebseAuth.SetPageView("appointments");
            setPosition(true, true, false);
        }
    }

    public void CreateAlertAppointment()
    {
    }

    public void EditAppointment(dataappointments da)
    {
        rr_manager.instance._aapt._currentAppointment = da._ID;
        rr_manager.instance._aapt._currentAppointmentData = da;
        rr_manager.instance._aapt.Setup();
    }

    public void NewAppointment()
    {
        // 0 marks a new appointment; the editor gets no existing data to prefill.
        rr_manager.instance._aapt._currentAppointment = 0;
        rr_manager.instance._aapt._currentAppointmentData = null;
        rr_manager.instance._aapt.Setup();
    }
}
