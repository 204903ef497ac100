// Stands in for the device plug-in's native date/time picker: printed, and answered by the player with a value or a cancel.
using System;
using UnityEngine;

public class NativePicker
{
    public static readonly NativePicker Instance = new NativePicker();

    // The open picker ("date" or "time", null when none) and its callbacks.
    public static string _open;
    static Action<long> _onSelected;
    static Action _onCanceled;

    static readonly DateTime epoch = new DateTime(1970, 1, 1);

    // Values are seconds since 1970-01-01 00:00 on the wall clock.
    public static DateTime ConvertToDateTime(long value)
    {
        return epoch.AddSeconds(value);
    }

    public static long DateTimeForDate(int year, int month, int day)
    {
        return (long)(new DateTime(year, month, day) - epoch).TotalSeconds;
    }

    public static long DateTimeForTime(int hour, int minute, int second)
    {
        return (long)(DateTime.Today.Add(new TimeSpan(hour, minute, second)) - epoch).TotalSeconds;
    }

    public void ShowDatePicker(Rect screenRect, Action<long> onSelected, Action onCanceled)
    {
        Open("date", string.Empty, onSelected, onCanceled);
    }

    public void ShowDatePicker(Rect screenRect, long selected, Action<long> onSelected, Action onCanceled)
    {
        Open("date", " " + ConvertToDateTime(selected).ToString("yyyy-MM-dd"), onSelected, onCanceled);
    }

    public void ShowTimePicker(Rect screenRect, Action<long> onSelected, Action onCanceled)
    {
        Open("time", string.Empty, onSelected, onCanceled);
    }

    public void ShowTimePicker(Rect screenRect, long selected, Action<long> onSelected, Action onCanceled)
    {
        Open("time", " " + ConvertToDateTime(selected).ToString("HH:mm"), onSelected, onCanceled);
    }

    static void Open(string kind, string shown, Action<long> onSelected, Action onCanceled)
    {
        Console.WriteLine("[" + kind + " picker]" + shown);
        _open = kind;
        _onSelected = onSelected;
        _onCanceled = onCanceled;
    }

    // Picks the value (for a time picker, the time of day of it); false when no picker is open.
    public static bool Answer(DateTime value)
    {
        if (_open == null)
            return false;
        Action<long> done = _onSelected;
        Close();
        done((long)(value - epoch).TotalSeconds);
        return true;
    }

    public static bool Cancel()
    {
        if (_open == null)
            return false;
        Action cancelled = _onCanceled;
        Close();
        if (cancelled != null)
            cancelled();
        return true;
    }

    static void Close()
    {
        _open = null;
        _onSelected = null;
        _onCanceled = null;
    }
}
