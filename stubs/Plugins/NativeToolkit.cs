// Stands in for the device plug-in's NativeToolkit: the mail composer and the rate-app dialog are printed.
using System;

public static class NativeToolkit
{
    public static void SendEmail(string subject, string body, string pathToAttachment, string to, string cc, string bcc, string attachmentType)
    {
        Console.WriteLine("[e-mail] to: " + to + (string.IsNullOrEmpty(cc) ? string.Empty : " cc: " + cc) + (string.IsNullOrEmpty(bcc) ? string.Empty : " bcc: " + bcc)
            + " subject: " + subject + (string.IsNullOrEmpty(pathToAttachment) ? string.Empty : " attachment: " + pathToAttachment + " (" + attachmentType + ")"));
        Console.WriteLine("[e-mail] body: " + body);
    }

    /// <summary>
    /// The callback is never called here, while the plug-in's dialog passes back the button chosen.
    /// </summary>
    public static void RateApp(string title, string message, string positiveBtnText, string neutralBtnText, string negativeBtnText, string appleId, Action<string> callback)
    {
        Console.WriteLine("[rate app] " + title + ": " + message + " [" + positiveBtnText + "|" + neutralBtnText + "|" + negativeBtnText + "] app " + appleId);
    }
}
