/*
 * Fetches the provider list from the server as JSON, keeps it in _partners and answers lookups on
 * it, with the first row treated as the current provider. SwapPartner posts the user's new
 * activation code; on success it clears the cached provider prefs and runs GetPartners.
 * GetPartners parses the reply, caches code and logo in PlayerPrefs, shows popups chosen by its
 * flags and, on success, starts checkCloudDatabases.instance.WaitForCode. LoadImage serves a logo
 * from a cache under persistentDataPath, or downloads and caches it through GetImage. AddImage
 * then puts the bytes into a contentCell, using the _showLogo flag that LoadImage set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class partners : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can use it only after this component has woken; if several
    /// exist, the last one to wake is kept.
    /// </summary>
    public static partners instance;
    public Text _providerTXT;
    /// <summary>
    /// Replaced whole by each parse in GetPartners. The provider getters read row 0, so they need
    /// at least one row.
    /// </summary>
    public partner _partners;
	/// <summary>
	/// Written by LoadImage and read later by AddImage. Overlapping LoadImage calls share one
	/// value, and the last one set wins.
	/// </summary>
	bool _showLogo;
    [System.Serializable]
    public struct partner {
        public partnerRows[] partnerrow;
        [System.Serializable]
        public struct partnerRows {
            public int partnerid;
            public string name;
            public int is_supplier;
            public string logo;
            public string code;
            public string campaignloop;
            public string url;
            public string phone;
            public string footerphone;
            public string storename;
            public string storephone;
            public string storeemail;
            public string address1;
            public string address2;
            public string suburb;
            public string state;
            public string postcode;
            /// <summary>
            /// openday, opentime and openextra hold several lines joined by '~', which the
            /// GetProvider* methods turn into newlines.
            /// </summary>
            public string openday;
            public string opentime;
            public string openextra;
            public string email;
            public string budgetname;
            public string budgetlink;
            public float latitude;
            public float longitude;
        }
    }

    void Awake () {
        instance = this;
    }
    /// <summary>
    /// Joins the '~'-separated parts of row 0's openextra with newlines, e.g. "Sat 9-1~Sun closed"
    /// becomes two lines. A value with no '~' comes back unchanged, and an empty one gives an empty
    /// string.
    /// </summary>
    public string GetProviderExtras(){
        string allExtras = _partners.partnerrow[0].openextra;
        string[] lines = allExtras.Split('~');
        allExtras = lines[0];
        if(lines.Length > 1){
            for(int i=1;i<lines.Length;i++){
                allExtras += "\n" + lines[i];
            }
        }
        return allExtras;
    }
    /// <summary>
    /// Same '~'-to-newline joining as GetProviderExtras, applied to opentime.
    /// </summary>
    public string GetProviderHours(){
        string allHours = _partners.partnerrow[0].opentime;

        string[] lines = allHours.Split('~');
        allHours = lines[0];
        if(lines.Length > 1){
            for(int i=1;i<lines.Length;i++){
                allHours += "\n" + lines[i];
            }
        }
        return allHours;
    }
    /// <summary>
    /// Same joining, applied to openday.
    /// </summary>
    public string GetProviderDays(){
        string allDays = _partners.partnerrow[0].openday;
        string[] lines = allDays.Split('~');
        allDays = lines[0];
        if(lines.Length > 1){
            for(int i=1;i<lines.Length;i++){
                allDays += "\n" + lines[i];
            }
        }
        return allDays;
    }

    /// <summary>
    /// Example with the defaults: address1 "1 Main St", empty address2, suburb "Town", state "ST",
    /// postcode "1234" gives "1 Main St\nTown\nST\t1234". Only address2 is skipped when empty;
    /// suburb, state and postcode are always added with their separators.
    /// </summary>
    public string GetProviderAddress(string sep="\n",string tab="\t")
    {
        string address = _partners.partnerrow[0].address1;
        if (!string.IsNullOrEmpty(_partners.partnerrow[0].address2))
        {
            address += sep + _partners.partnerrow[0].address2;
        }
        address += sep + _partners.partnerrow[0].suburb;
        address += sep + _partners.partnerrow[0].state + tab + _partners.partnerrow[0].postcode;
        return address;
    }

    /// <summary>
    /// Linear scan by partnerid. With duplicate ids the first row wins; an unknown id gives an
    /// empty string. GetPartnerFolder and GetPartnerLogo scan the same way.
    /// </summary>
    public string GetPartnerName(int id)
    {
        for(int i = 0; i < _partners.partnerrow.Length; i++)
        {
            if (id == _partners.partnerrow[i].partnerid)
            {
                return _partners.partnerrow[i].name;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns the row's code field for the id.
    /// </summary>
    public string GetPartnerFolder(int id)
    {
        for (int i = 0; i < _partners.partnerrow.Length; i++)
        {
            if (id == _partners.partnerrow[i].partnerid)
            {
                return _partners.partnerrow[i].code;
            }
        }
        return string.Empty;
    }

    public string GetPartnerLogo(int id)
    {
        for (int i = 0; i < _partners.partnerrow.Length; i++)
        {
            if (id == _partners.partnerrow[i].partnerid)
            {
                return _partners.partnerrow[i].logo;
            }
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Matches on name without regard to case, by lowering both sides, so "shop" finds a row named
    /// "Shop". The first match wins, and no match gives an empty string.
    /// </summary>
    public string GetPartnerURL(string n)
    {
        for (int i = 0; i < _partners.partnerrow.Length; i++)
        {
            if (n.ToLower().Equals(_partners.partnerrow[i].name.ToLower()))
            {
                return _partners.partnerrow[i].url;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Same case-insensitive name match as GetPartnerURL, returning phone.
    /// </summary>
    public string GetPartnerPhone(string n)
    {
        for (int i = 0; i < _partners.partnerrow.Length; i++)
        {
            if (n.ToLower().Equals(_partners.partnerrow[i].name.ToLower()))
            {
                return _partners.partnerrow[i].phone;
            }
        }
        return string.Empty;
    }


    /// <summary>
    /// loadOffers is true, so a good reload runs _myof.Setup and a failed one shows the error
    /// popup.
    /// </summary>
    public void RefreshParnter()
	{
        StartCoroutine(GetPartners(true));
	}

	public void SwapPartner(){
		StartCoroutine(UpdateUserCode());
	}
	/// <summary>
	/// The caller must already have put the new code in _currentActivationCode and the previous one
	/// in _oldActivationCode, because both failure branches restore the old code.
	/// </summary>
	private IEnumerator UpdateUserCode()
	{
		WWWForm form = new WWWForm();
		form.AddField("key",rr_manager.instance.GetKey());
		form.AddField("code",rr_manager.instance._currentActivationCode);
		form.AddField("userid",rr_manager.instance._currentUserID);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_user_code.php", form);
        // Has no early exit, so the SyncSetup(-1) at the end is reached on every path.
        rrm_Database.instance.SyncSetup(1);
        yield return www;
        
		if (!string.IsNullOrEmpty(www.error))
		{
			rr_manager.instance.DebugLog(www.error);
			rr_manager.instance._currentActivationCode = rr_manager.instance._oldActivationCode;
            rr_manager.instance.DatabaseError();   
		}
		else
		{
			rr_manager.instance.DebugLog("UpdateUserCode" +(www.text.Trim()) + ":");
			// Any body that is not blank counts as success; a blank one counts as failure.
			if (string.IsNullOrEmpty(www.text.Trim()))
			{
				rr_manager.instance._currentActivationCode = rr_manager.instance._oldActivationCode;
                rr_manager.instance.ConnectionError();
            }
			else
			{
                // Removes the cached code, logo and the "db_" entry of the old code, so no values
                // from the previous provider survive. It then reloads with showSwapped set, which
                // shows the result popup.
                rrm_LocalDatabase.instance.UpdateLocalUserCode ();
				PlayerPrefs.DeleteKey ("code");
				PlayerPrefs.DeleteKey ("logo");
                PlayerPrefs.DeleteKey("db_" + rr_manager.instance._oldActivationCode);
				PlayerPrefs.Save();
				StartCoroutine(GetPartners(false,true));
			}
		}
		www.Dispose();
		www = null;
        rrm_Database.instance.SyncSetup(-1);
    }
	

    /// <summary>
    /// The three flags act on their own, after the request. error becomes true on a transport error
    /// or on any exception while parsing or updating.
    /// </summary>
    public IEnumerator GetPartners(bool loadOffers = false, bool showSwapped = false, bool showfront = false)
    {
        rr_manager.instance.DebugLog("GetPartners"+rr_manager.instance.GetKey());
        WWWForm form = new WWWForm();
        form.AddField("key",rr_manager.instance.GetKey());
        form.AddField("code",rr_manager.instance._currentActivationCode);

        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getpartners.php", form);
        rrm_Database.instance.SyncSetup(1);
        yield return www;
		bool error = false;
        if (!string.IsNullOrEmpty(www.error))
        {
			error = true;
        }
		else
		{
            try
			{
                // _partners is overwritten before the lines below run. If they throw, for example
                // because the array is empty and [0] fails, the new data stays in place and the
                // catch marks an error.
                _partners = JsonUtility.FromJson<partner>(www.text); 
				// Caches only when both code and logo are non-empty; otherwise the earlier cached
				// pair stays.
				if (!string.IsNullOrEmpty(_partners.partnerrow[0].code) && !string.IsNullOrEmpty(_partners.partnerrow[0].logo))
				{
					PlayerPrefs.SetString("code",_partners.partnerrow[0].code);
					PlayerPrefs.SetString("logo",_partners.partnerrow[0].logo);
					PlayerPrefs.Save();
				}
                _providerTXT.text = _partners.partnerrow[0].name.ToUpper();
            }
            catch(Exception)
			{
				error = true;
			}
        }
		www.Dispose ();
		www = null;
        rrm_Database.instance.SyncSetup(-1);
        rr_manager.instance.DebugLog("--------_FIINNNNNNNNNNN"+rr_manager.instance.GetKey());
        // loadOffers and showSwapped are checked separately, so setting both can show two popups.
        if(loadOffers)
		{
			if(!error){
				rr_manager.instance._myof.Setup();
			}
			else{
				rr_manager.instance.ShowPopup("Provider Data Error","Opps it appears our database is sleeping at the moment, and we are unable to retrieve the Provider's data. Please try again.");
			}
		}
		if (showSwapped)
		{
			if (!error)
			{
                rr_manager.instance.ShowPopup("Provider Changed", "You have successfully changed your provider.");
			}
			else
			{
                rr_manager.instance.ShowPopup("Provider Data Error","Opps it appears our database is sleeping at the moment, and we are unable to retrieve the Provider's data. Please try again.");
			}
		}
        // Runs whether or not the fetch failed.
        if(showfront)
        {
            rr_manager.instance.DebugLog("GetPartnersGetPartnersGetPartnersGetPartnersGetPartnersGetPartnersGetPartnersGetPartners showfront");
            rr_manager.instance._welcb.LoadImage();
        }
        rr_manager.instance.DebugLog("WAITING FOR ACTIVATION CODE NOW");

        // WaitForCode starts only after a fetch without error.
        if(!error)
            StartCoroutine(checkCloudDatabases.instance.WaitForCode());
    }

   /// <summary>
   /// An empty imageSTR does nothing, and _showLogo stays as it was. Files are cached at
   /// persistentDataPath/folder/imageSTR; rootfolder only changes the folder sent to the server.
   /// </summary>
   public void LoadImage(string folder, string imageSTR, contentCell logoCC, string rootfolder, bool showlogo = true)
	{
        if (!string.IsNullOrEmpty(imageSTR))
        {
			_showLogo = showlogo;
            string folderpath = Path.Combine(Application.persistentDataPath, folder);
            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }
            string imagepath = Path.Combine(folderpath, imageSTR);
            if (!File.Exists(imagepath))
            {
                StartCoroutine(GetImage(folder, imageSTR, logoCC, rootfolder));
            }
            else
            {
                StartCoroutine(GetImageFromLocal(imagepath, logoCC));
            }
        }
	}

	/// <summary>
	/// Server folder is folder, or rootfolder combined with folder. With forceload and no _image,
	/// the file is still saved, and only its size is copied to _pdfCreator.
	/// </summary>
	public IEnumerator GetImage(string folder, string imagename,contentCell logoCC, string rootfolder, bool forceload = false)
	{
        // Returns before SyncSetup(1), so the SyncSetup(-1) at the end is not needed on this path.
        if(logoCC._image == null && !forceload)
        {
            yield return null;
            yield break;
        }
        rrm_Database.instance.SyncSetup(1);
		WWWForm form = new WWWForm();
        form.AddField("key", rr_manager.instance.GetKey());
        if (string.IsNullOrEmpty(rootfolder))
        {
            form.AddField("folder", folder);
        }
        else
        {
            form.AddField("folder", Path.Combine(rootfolder,folder));
        }
		form.AddField("image",imagename);
		form.AddField("type","jpg");
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getaboutimage.php", form);
        yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			string folderpath = Path.Combine(Application.persistentDataPath,folder);
			if (!Directory.Exists(folderpath))
			{
				Directory.CreateDirectory(folderpath);
			}
			string imagepath = Path.Combine(folderpath,imagename); 
 
			// Only a non-blank reply is written to the cache, so a later LoadImage finds the file
			// and reads it locally.
			if (!string.IsNullOrEmpty(www.text.Trim()))
			{
				File.WriteAllBytes(imagepath, www.bytes);
				yield return null; 
                if (logoCC._image != null)
                {
                    AddImage(www.bytes,logoCC);
                }
                else
				{
					rr_manager.instance._spls._pdfCreator.width = www.texture.width;
					rr_manager.instance._spls._pdfCreator.height = www.texture.height;
				}
            }
		}
		www.Dispose ();
		www = null;
        rrm_Database.instance.SyncSetup(-1);
    }

	/// <summary>
	/// Reads the cached file at once, waits one frame, then applies it. A cell with no _image is
	/// skipped.
	/// </summary>
	private IEnumerator GetImageFromLocal(string path, contentCell logoCC){

        if (logoCC._image == null)
		{
			yield return null;
			yield break;
		}
		byte[] bytes = File.ReadAllBytes(path);
		yield return null; 
        AddImage(bytes, logoCC);
    }

    /// <summary>
    /// Builds a new texture on each call. Texture2D.LoadImage resizes the 1x1 texture to the
    /// decoded image, so 400x200 bytes give an aspect ratio of 2.0.
    /// </summary>
    private void AddImage(byte[] bytes, contentCell logoCC)
    {
		rr_manager.instance.DebugLog("PARTNERS AddImage " + _showLogo);
        if (logoCC._image == null)
        {
            return;
        }
        Texture2D t = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        t.LoadImage(bytes);
        logoCC._image.texture = t;
        if (logoCC._arf != null)
        {
            logoCC._arf.aspectRatio = (float)t.width / t.height;
        }
		// Visibility of a main logo is left unchanged here; other cells follow _showLogo.
		if (!logoCC._mainLogo)
		{
			if (_showLogo){
				logoCC.Show(true);
			}
			else
			{
				logoCC.Show(false);
			}
		}
    }
}
