/*
 * Backs up the local database file to a server folder named after the current time, lists those
 * folders in a fixed set of slot cells, and restores or deletes a chosen one. A backup checks
 * images one at a time through chained coroutines, uploads those the server lacks, waits for a
 * shared counter on rrm_Database to reach zero, then posts the database and the image names. A
 * restore downloads the database, overwrites the local file, reopens it, then asks the server to
 * restore the folder before reloading projects. Each server request made here is bracketed by
 * SyncSetup(1) and SyncSetup(-1).
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class panelbackuprestore : panel
{
    /// <summary>
    /// Slot cells are filled in the order of the server's folder list, and a cell whose _free is
    /// set holds no backup.
    /// </summary>
    public backupCell[] _bcells;
    public GameObject _blocker;


    private int numberimages;

    /// <summary>
    /// Asks the server to remove folder f. On success it resets and refetches the slot list through
    /// SetupData before showing the popup, and _blocker is hidden on both outcomes.
    /// </summary>
    public IEnumerator DeleteBackup(string f)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("userid", rr_manager.instance._currentUserID);
        form.AddField("folder", f);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "removebackup.php", form);

        rrm_Database.instance.SyncSetup(1);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);
            rr_manager.instance.DatabaseError();
        }
        else
        {
            SetupData();
            rr_manager.instance.ShowPopup(string.Empty, "Backup deleted");
        }
        www.Dispose();
        www = null;

        rrm_Database.instance.SyncSetup(-1);
        _blocker.SetActive(false);
    }

    public IEnumerator BackupUser(string f, List<string> images)
    {
        byte[] dbBytes = null;
        string dbpath = Path.Combine(Application.persistentDataPath, "realrenoapp_local.bytes");

        // Falls back to the database bundled in streaming assets when no local copy has been
        // written yet, so a first backup still has a file to send.
        if (!File.Exists(dbpath))
        {
            rr_manager.instance.DebugLog("GETTING DATABASE FROM STEAMING ASSETS");
            dbpath = Path.Combine(Application.streamingAssetsPath, "realrenoapp_local.bytes");
        }

        if (!dbpath.Contains("file://"))
            dbpath = "file://" + dbpath;
        WWW getData = new WWW(dbpath);

        yield return getData;
        if (!string.IsNullOrEmpty(getData.error))
        {
            rr_manager.instance.DebugLog(getData.error);
            getData.Dispose();
            rr_manager.instance.DatabaseError();
            _blocker.SetActive(false);
            yield break;
        }
        dbBytes = getData.bytes;
        getData.Dispose();
        WWWForm form = new WWWForm();
        // Only the database travels as file data. Images are sent by name as repeated images[]
        // fields, because their bytes were uploaded separately before this coroutine runs.
        form.AddBinaryData("file", dbBytes, "realrenoapp_local.bytes", "raw/bytes");
        form.AddField("userid", rr_manager.instance._currentUserID);
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("folder", f);

        for (int t = 0; t < images.Count; t++)
        {
            rr_manager.instance.DebugLog("ADDING IMAGE " + images[t]);

            form.AddField("images[]", images[t]);
        }



        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "backupuser.php", form);

        rrm_Database.instance.SyncSetup(1);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);
            rr_manager.instance.DatabaseError();
        }
        else
        {
            // An empty reply counts as a failure even when there is no transport error.
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.DatabaseError();
            }
            else
            {
                SetupData();
                rr_manager.instance.ShowPopup(string.Empty, "Backup success");
            }
        }
        www.Dispose();
        www = null;

        rrm_Database.instance.SyncSetup(-1);
        _blocker.SetActive(false);
    }

    public IEnumerator GetBackupLists()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("userid", rr_manager.instance._currentUserID);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getbackupfolders.php", form);

        rrm_Database.instance.SyncSetup(1);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rr_manager.instance.DebugLog(www.error);
            rr_manager.instance.DatabaseError();
        }
        else
        {
            rr_manager.instance.DebugLog(www.text);
            // The reply is split on spaces, and the last path segment of each entry is taken as a
            // folder name. Only 12-character names fill a slot, which matches the length Backup
            // gives new folders. Cells are indexed by the entry's position, so a skipped entry
            // leaves its cell free.
            string[] results = www.text.Split(' ');
            for (int t = 0; t < results.Length; t++)
            {
                string folder = Path.GetFileName(results[t]);
                rr_manager.instance.DebugLog(folder);

                if (folder.Length == 12)
                {
                    _bcells[t]._free = false;
                    _bcells[t]._folder = folder;
                    // The folder name is parsed back into a time and shown as a long date over a
                    // short time.
                    _bcells[t]._cellTXT.text = rr_manager.instance.getDatetimeFromString(folder).ToLongDateString() + "\n" + rr_manager.instance.getDatetimeFromString(folder).ToShortTimeString();
                }
            }

        }
        www.Dispose();
        www = null;

        rrm_Database.instance.SyncSetup(-1);
    }

    /// <summary>
    /// Every slot is reset to free before the asynchronous fetch fills the occupied ones, so a
    /// failed fetch leaves every slot shown as available.
    /// </summary>
    public void SetupData()
    {
        for (int t = 0; t < _bcells.Length; t++)
        {
            _bcells[t]._free = true;
            _bcells[t]._folder = string.Empty;
            _bcells[t]._cellTXT.text = "AVAILABLE";
        }

        StartCoroutine(GetBackupLists());
    }

    public void Setup()
    {
        SetupData();
        _blocker.SetActive(false);
        setPosition(true, true, false);
    }

    public void Backup()
    {
        bool hasFreeSlot = false;
        for (int t = 0; t < _bcells.Length; t++)
        {
            if (_bcells[t]._free)
            {
                hasFreeSlot = true;
                break;
            }
        }

        // All slots are taken, so the user must delete a backup before a new one can be made.
        if (!hasFreeSlot)
        {
            rr_manager.instance.ShowPopup("Backup Error", "There are no available slots.\nYou will need to DELETE a backup first.");
            return;
        }

        // The folder name is the first 12 characters of the current time string, the same length
        // GetBackupLists requires before it shows a slot.
        string f = rr_manager.instance.getStringFromDatetime(DateTime.Now).Substring(0, 12);
        rr_manager.instance.DebugLog(f);
        _blocker.SetActive(true);

        List<string> images = rrm_LocalDatabase.instance.GetImageNames();

        // With no images there is nothing to check, so the database is posted at once.
        if (images.Count == 0)
        {
            StartCoroutine(BackupUser(f, images));
        }
        else
        {
            numberimages = images.Count;
            // The counter starts at zero, and each image the server lacks adds one.
            // WaitForImagesToUpload only proceeds once the counter is back at zero.
            rrm_Database.instance.numbertoupload = 0;
            StartCoroutine(CheckImageUploaded(f, images, 0));
        }
    }

    /// <summary>
    /// Checks images[v], then starts a new copy of itself for v + 1, so the images are handled
    /// strictly one after another. After the last one it hands over to WaitForImagesToUpload.
    /// Backup never calls it with an empty list.
    /// </summary>
    IEnumerator CheckImageUploaded(string foldername, List<string> images, int v)
    {
        string userpath = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID);
        //check if image exists in folder
        string imagepath = Path.Combine(userpath, images[v]);
        rr_manager.instance.DebugLog("CheckImageUploaded:" + images[v]);

        rrm_Database.instance.SyncSetup(1);

        // Images missing from the user's local folder are skipped without a request, and the yield
        // keeps each step one frame apart.
        if (File.Exists(imagepath))
        {
            WWWForm form = new WWWForm();
            form.AddField("key", rr_manager.instance.GetKey());
            form.AddField("folder", rr_manager.instance._currentUserID);
            form.AddField("image", images[v]);

            WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "checkimageuploaded.php", form);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                rr_manager.instance.DebugLog("CheckImageUploaded:" + www.text);
                // An empty reply means the server lacks the image. The counter is raised before
                // the upload starts so the waiter cannot see zero too early.
                if (string.IsNullOrEmpty(www.text.Trim()))
                {
                    rrm_Database.instance.numbertoupload += 1;
                    StartCoroutine(UploadImage(images[v]));
                }
            }
            else
            {
                // A failed check stops the backup with the error, so no backup lacking this image
                // is reported as a success.
                rr_manager.instance.DebugLog("CheckImageUploaded:" + www.error);
                www.Dispose();
                rr_manager.instance.DatabaseError();
                _blocker.SetActive(false);
                rrm_Database.instance.SyncSetup(-1);
                yield break;
            }
            www.Dispose();
            www = null;
        }
        else
            yield return null;


        // With three images, v runs 0, 1, 2. After index 2 is checked, v becomes 3, which is no
        // longer below the count, so the wait starts.
        v += 1;

        rr_manager.instance.DebugLog("CheckImageUploaded:" + v + ":" + images.Count);

        if (v < images.Count)
        {
            StartCoroutine(CheckImageUploaded(foldername, images, v));
        }
        else
        {
            StartCoroutine(WaitForImagesToUpload(foldername, images));
        }

        // This runs after the next step has been started, so the next step's own SyncSetup(1) is
        // already counted.
        rrm_Database.instance.SyncSetup(-1);
    }

    IEnumerator UploadImage(string image)
    {
        byte[] imageBytes = null;
        string userpath = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID);
        string imagepath = Path.Combine(userpath, image);
        WWW getData = new WWW("file://" + imagepath);

        yield return getData;
        imageBytes = getData.bytes;
        getData.Dispose();
        rr_manager.instance.DebugLog("UploadImage:" + image);
        StartCoroutine(rrm_Database.instance.UploadImagetoServer(image, imageBytes));
    }

    IEnumerator WaitForImagesToUpload(string foldername, List<string> images)
    {
        // Polls once per frame until every upload counted by CheckImageUploaded has finished.
        while (rrm_Database.instance.numbertoupload > 0)
        {
            yield return null;
        }
        StartCoroutine(BackupUser(foldername, images));
    }

    /// <summary>
    /// An empty slot is rejected before any prompt. Confirming starts the download.
    /// </summary>
    public void Restore(backupCell bc)
    {
        if (bc._free)
        {
            rr_manager.instance.ShowPopup("Restore Error", "This slot is empty");
            return;
        }

        MNPopup pop = new MNPopup("Restore from backup", "Are you Sure?");

        pop.AddAction("YES", () =>
        {
            rr_manager.instance.DebugLog("RESTORE BACKUP " + bc._folder);
            StartCoroutine(DownloadDB(bc._folder));
        });
        pop.AddAction("NO", () =>
        {
            rr_manager.instance.ShowPopup(string.Empty, "Restore Cancelled.");
        });

        pop.AddDismissListener(() =>
        {

        });

        pop.Show();
    }

    public void RestoreData()
    {

        rrm_LocalDatabase.instance.RestoreProject();
    }

    IEnumerator RestoreUser(string f)
    {
        rrm_Database.instance.SyncSetup(1);
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("userid", rr_manager.instance._currentUserID);
        form.AddField("folder", f);
        form.AddField("password", rr_manager.instance.GetKey());

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "restoreuser.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // An empty reply is a failure. Otherwise RestoreData reloads the projects from the
            // newly written database.
            if (string.IsNullOrEmpty(www.text.Trim()))
            {

                rr_manager.instance.DebugLog("RestoreUser " + www.text);
                rr_manager.instance.ShowPopup("Restore Error", "Please try again.");
            }
            else
            {
                rr_manager.instance.DebugLog("LETS UPLOAD DATA AGAIN");

               RestoreData();
            }
        }
        else
        {
            rr_manager.instance.DebugLog("RestoreUser " + www.error);
            rr_manager.instance.ShowPopup("Restore Error", "Please try again.");

        }
        www.Dispose();
        www = null;
        rrm_Database.instance.SyncSetup(-1);
    }

    /// <summary>
    /// Order matters here: the downloaded bytes overwrite the local database file first, then the
    /// open database is closed and switched over. Only after a frame does the server-side restore
    /// run.
    /// </summary>
    IEnumerator DownloadDB(string f)
    {
        rrm_Database.instance.SyncSetup(1);
        WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("userid", rr_manager.instance._currentUserID);
        form.AddField("folder", f);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "downloadbackup.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // An empty body means no backup data came back, so the local file is left untouched.
            if (string.IsNullOrEmpty(www.text.Trim()))
            {
                rr_manager.instance.ShowPopup("Restore Error", "Please try again.");
            }
            else
            {
                rr_manager.instance.DebugLog("DOWNLOAD DB " + www.bytes.Length);

                string path = Path.Combine(Application.persistentDataPath, "realrenoapp_local.bytes");
                File.WriteAllBytes(path, www.bytes);
                rrm_LocalDatabase.instance.dynamicDB.Close();
                rrm_LocalDatabase.instance.dynamicDB.ChangeDatabase();
                yield return new WaitForEndOfFrame();
                StartCoroutine(RestoreUser(f));
            }
        }
        else
        {
            rr_manager.instance.ShowPopup("Restore Error", "Please try again.");
        }
        www.Dispose();
        www = null;

        rrm_Database.instance.SyncSetup(-1);

    }

    /// <summary>
    /// An empty slot is rejected before any prompt. Confirming starts DeleteBackup for the slot's
    /// folder.
    /// </summary>
    public void Clear(backupCell bc)
    {
        if (bc._free)
        {
            rr_manager.instance.ShowPopup("Delete Error", "This slot is empty.");
            return;
        }

        MNPopup pop = new MNPopup("Delete Backup", "Are you Sure?");

        pop.AddAction("YES", () =>
        {
            rr_manager.instance.DebugLog("DELETING BACKUP " + bc._folder);
            StartCoroutine(DeleteBackup(bc._folder));
        });
        pop.AddAction("NO", () =>
        {

        });

        pop.AddDismissListener(() =>
        {

        });

        pop.Show();
    }
}
