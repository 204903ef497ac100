/*
 * Keeps a downloaded product database in step with the server for the current activation code. On
 * regaining focus it seeds the PlayerPrefs key "db_"+code if missing, then asks the server for an
 * update stamp. When there is no code yet and the local user is not "-1", it instead polls every
 * frame until a code appears. A stamp that differs from the stored one triggers a download that
 * overwrites the local file, reopens the dynamic database and stores the new stamp. Each request
 * turns on _blocker and pairs SyncSetup(1) with SyncSetup(-1).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class checkCloudDatabases : MonoBehaviour {

	public static checkCloudDatabases instance;
	public GameObject _blocker;

	void Awake(){
		instance = this;
	}

	void OnApplicationFocus(bool hasFocus){
		if (hasFocus) {
			// Stops a poller left from an earlier focus event. Stopping by name only affects
			// coroutines started by name, which is why the poller is started with a string.
			StopCoroutine("WaitForCode");
			rr_manager.instance._firebseAuth.CheckProviderTopicsYear();
			if(!string.IsNullOrEmpty(rr_manager.instance._currentActivationCode)){
				if(!PlayerPrefs.HasKey("db_"+rr_manager.instance._currentActivationCode)){
					// Seeds a placeholder so the stamp comparison always has a stored value. Any
					// server stamp other than this text triggers a download.
					PlayerPrefs.SetString("db_"+rr_manager.instance._currentActivationCode,"DOWNLOAD ME");
					PlayerPrefs.Save();
				}
				StartCoroutine(GetDBUpdatedTime());
			}else{
				string guest = rrm_LocalDatabase.instance.GetLocalUser();
				if(!guest.Equals("-1")){
					StartCoroutine("WaitForCode");
				}
			}

		}

	}

	public IEnumerator WaitForCode(){
		rr_manager.instance.DebugLog("WaitForCode");
		// Polls once per frame with no time limit.
		while(string.IsNullOrEmpty(rr_manager.instance._currentActivationCode)){
			rr_manager.instance.DebugLog(".......waiting");
			yield return null;
		}

		if(!PlayerPrefs.HasKey("db_"+rr_manager.instance._currentActivationCode)){
			rr_manager.instance.DebugLog("SETTING DB_");
			PlayerPrefs.SetString("db_"+rr_manager.instance._currentActivationCode,"DOWNLOAD ME");
			PlayerPrefs.Save();
		}
		StartCoroutine(GetDBUpdatedTime());
	}

	public IEnumerator GetDBUpdatedTime(){
		rrm_Database.instance.SyncSetup (1);
		_blocker.SetActive(true);
		WWWForm form = new WWWForm();
		form.AddField("key",rr_manager.instance.GetKey());
		form.AddField("code",rr_manager.instance._currentActivationCode);
		var url = rr_manager.instance.Get_LanranoAppurl()+"getdatabaseupdates.php";
		WWW www = new WWW (url, form);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){
			if(!string.IsNullOrEmpty(www.text.Trim())){
				string tempTime = www.text.Trim();
				string time = PlayerPrefs.GetString("db_"+rr_manager.instance._currentActivationCode);
				
				// Any difference triggers a download, not only a newer stamp.
				if(!tempTime.Equals(time)){
					// The download runs as its own coroutine with its own SyncSetup pair. On this
					// branch _blocker is not cleared here but stays on until the download ends.
					StartCoroutine(DownloadDB (tempTime));
				}else{
					_blocker.SetActive(false);
				}
			}else{
				_blocker.SetActive(false);
			}
		}else{
			_blocker.SetActive(false);
		}
		www.Dispose();
		www = null;
		rrm_Database.instance.SyncSetup (-1);
	}

	IEnumerator DownloadDB(string date){
		_blocker.SetActive(true);
		rrm_Database.instance.SyncSetup (1);

		WWWForm form = new WWWForm ();
		form.AddField("key",rr_manager.instance.GetKey());
		form.AddField ("database", rr_manager.instance._currentActivationCode);
		var url = rr_manager.instance.Get_LanranoAppurl()+"downloadproductdatabase.php";
		WWW www = new WWW (url, form);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){
			if(!string.IsNullOrEmpty(www.text.Trim())){
				rr_manager.instance.DebugLog("DOWNLOAD DB "+www.bytes.Length+":"+rr_manager.instance._currentActivationCode+":");
				string filename = "ellatix_guest_db.bytes";
				string path = System.IO.Path.Combine(Application.persistentDataPath, filename);
				// Always writes to the same file name, whatever the activation code.
				System.IO.File.WriteAllBytes(path,www.bytes);
				// The database is closed before ChangeDatabase so the rewritten file is the one
				// that gets opened.
				rrm_guestlocal.instance.dynamicDB.Close();
				rrm_guestlocal.instance.dynamicDB.ChangeDatabase();
				yield return new WaitForEndOfFrame();
				rr_manager.instance.DebugLog("SETTING DB_");
				// The stamp is saved only after the file is written, so a failed download is tried
				// again on the next focus.
				PlayerPrefs.SetString("db_"+rr_manager.instance._currentActivationCode, date);
				PlayerPrefs.Save();
			}
		}
		www.Dispose();
		www = null;
		rrm_Database.instance.SyncSetup (-1);
		_blocker.SetActive(false);
	}
}
