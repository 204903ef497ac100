// Stands in for the device plug-in's camera/library pick, local notifications and mail sharing: printed, picks answered by the player.
using System;
using System.IO;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : class, new()
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new T();
                return _instance;
            }
        }
    }
}

public class UM_ImagePickResult
{
    public bool IsSucceeded { get; private set; }
    public Texture2D image { get; private set; }

    public UM_ImagePickResult(Texture2D image)
    {
        this.image = image;
        IsSucceeded = image != null;
    }
}

public class UM_Camera : SA.Common.Pattern.Singleton<UM_Camera>
{
    public event Action<UM_ImagePickResult> OnImagePicked = delegate { };

    // The open pick ("camera" or "library", null when none); the player answers it with AnswerPick.
    public static string _open;

    public void GetImageFromGallery()
    {
        _open = "library";
        Console.WriteLine("[photo] pick from library");
    }

    public void GetImageFromCamera()
    {
        _open = "camera";
        Console.WriteLine("[photo] take with camera");
    }

    // Answers the open pick with an image file (null: cancelled). As on the device, the picked image
    // is also saved as persistentDataPath/ellatix_tempimage.jpg, where the app takes it from.
    // False when no pick is open.
    public static bool AnswerPick(string file)
    {
        if (_open == null)
            return false;
        _open = null;
        Texture2D image = null;
        if (file != null)
        {
            image = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (image.LoadImage(File.ReadAllBytes(file)))
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "ellatix_tempimage.jpg"), image.EncodeToJPG());
            else
                image = null;
        }
        Instance.OnImagePicked(new UM_ImagePickResult(image));
        return true;
    }
}

public class UM_NotificationController : SA.Common.Pattern.Singleton<UM_NotificationController>
{
    // Ids keep increasing across runs and scheduled notifications stay until cancelled (both kept in PlayerPrefs), as the device's do.
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        int id = PlayerPrefs.GetInt("UM_LastNotificationId") + 1;
        PlayerPrefs.SetInt("UM_LastNotificationId", id);
        PlayerPrefs.SetString("UM_Scheduled", PlayerPrefs.GetString("UM_Scheduled") + " " + id + " ");
        PlayerPrefs.Save();
        Console.WriteLine("[notification " + id + "] at " + DateTime.Now.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm") + " " + title + ": " + message);
        return id;
    }

    public void CancelLocalNotification(int id)
    {
        string scheduled = PlayerPrefs.GetString("UM_Scheduled");
        if (!scheduled.Contains(" " + id + " "))
            return;
        PlayerPrefs.SetString("UM_Scheduled", scheduled.Replace(" " + id + " ", ""));
        PlayerPrefs.Save();
        Console.WriteLine("[notification " + id + "] cancelled");
    }
}

public static class UM_ShareUtility
{
    public static void SendMail(string subject, string body, string recipients)
    {
        Console.WriteLine("[e-mail] to: " + recipients + " subject: " + subject);
        Console.WriteLine("[e-mail] body: " + body);
    }
}
