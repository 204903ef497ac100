/*
 * Manages one photo slot with an optional sketch overlay shown in _si. A picked image from camera
 * or gallery is moved into the user's folder under the tempimage name and shown, resized, in _ri.
 * Saved photos load from persistentDataPath/<user id>: CheckImage reads a local file through
 * LoadLocalProjectImage, or downloads it with CheckFileOnNet, which writes the file and calls
 * CheckImage again. The fields _origimageSTR, _imageSTR and _sketchSTR name the files.
 * GetImageData returns new JPG bytes only when _imageSTR differs from _origimageSTR.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.IO;
using VacuumShaders.TextureExtensions;

public class photomanager : MonoBehaviour {
	public GameObject _ni;
	public RawImage _ri;
    public RawImage _si;
    public AspectRatioFitter _arl;
    public AspectRatioFitter _asi;
    /// <summary>
    /// Measured in Start after the first frame ends. SetPhoto measures it again before each resize.
    /// </summary>
    public float _photopanelheight;
    /// <summary>
    /// Base name with no extension; ".jpg" or ".png" is added where it is used.
    /// </summary>
    public string tempimage = "ellatix_temp_0";
    public string _origimageSTR;
    public string _imageSTR;
    public string _sketchSTR;
    public Button _btn;

    /// <summary>
    /// Waits for the end of the frame so that the RectTransform has its laid-out size.
    /// </summary>
    IEnumerator Start () {
		yield return new WaitForEndOfFrame();
		RectTransform r = GetComponent<RectTransform>();
		_photopanelheight = r.rect.size.y;
	}


    /// <summary>
    /// Destroys the textures instead of only dropping them. It resets the aspect ratio to 1, swaps
    /// _ri for _ni, clears all three names, then asks Unity and the GC to free memory.
    /// </summary>
    public void ClearImage()
    {
        Destroy(_ri.texture);
        _ri.texture = null;
        if (_si)
        {
            Destroy(_si.texture);
            _si.texture = null;
        }
        _arl.aspectRatio = 1.0f;
        _ri.gameObject.SetActive(false);
        if (_ni != null)
        {
            _ni.SetActive(true);
        }
        _origimageSTR = string.Empty;
        _imageSTR = string.Empty;
        _sketchSTR = string.Empty;
        Resources.UnloadUnusedAssets();
        GC.Collect();

    }

    /// <summary>
    /// Order of choice: the saved original, then the temporary jpg when a picked photo has set
    /// _imageSTR, and otherwise nothing.
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
        if (!string.IsNullOrEmpty(_origimageSTR))
		{
			CheckImage(_origimageSTR);
		}
		else if (!string.IsNullOrEmpty(_imageSTR)) 
		{
			CheckImage(tempimage + ".jpg");
		}
		else
		{
			rr_manager.instance.DebugLog("NOT ADDING IMAGE FOR SOME REASON " + _imageSTR + ":" + (_ri.texture == null) + ":");
		}
    }

    /// <summary>
    /// Same teardown as ClearImage, but the file names are kept so that Show can reload the image.
    /// </summary>
    public void Hide()
    {
        Destroy(_ri.texture);
        _ri.texture = null;
        if (_si)
        {
            Destroy(_si.texture);
            _si.texture = null;
        }
        _arl.aspectRatio = 1.0f;
        _ri.gameObject.SetActive(false);
        if(_ni != null)
        {
            _ni.SetActive(true);
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies the panel height to rr_manager before the popup. Cancel removes an added photo only
    /// while _ncdt is active.
    /// </summary>
    public void PressedPhoto(){
		rr_manager.instance._photopanelheight = _photopanelheight;
        var myPopup = new MNPopup("Add Photo", string.Empty);
        myPopup.AddAction("Camera", () => {FromCamera();});
        myPopup.AddAction("Library", () => {FromLibrary();});
        myPopup.AddAction("Cancel", () => {
			if (rr_manager.instance._ncdt.active)
			{
				rr_manager.instance._ncdt.RemoveAddedPhoto();
			}
            rr_manager.instance.DebugLog("PRESSED CANCEL ON IMAGE");
        });
		myPopup.AddDismissListener(()=>{
            });
        myPopup.Show();
    }
    /// <summary>
    /// Subscribes before asking. OnImage removes itself on a non-null result, so each request keeps
    /// at most one handler.
    /// </summary>
    void FromLibrary()
    {
		rr_manager.instance.DebugLog("FromCamera");
		SA.Common.Pattern.Singleton<UM_Camera>.Instance.OnImagePicked += OnImage;
        SA.Common.Pattern.Singleton<UM_Camera>.Instance.GetImageFromGallery();
    }
    void FromCamera()
    {
		rr_manager.instance.DebugLog("FromLibrary");
		SA.Common.Pattern.Singleton<UM_Camera>.Instance.OnImagePicked += OnImage;
        SA.Common.Pattern.Singleton<UM_Camera>.Instance.GetImageFromCamera();
    }

    /// <summary>
    /// Also sets _imageSTR, so once a photo is picked it differs from _origimageSTR and
    /// GetImageData returns bytes.
    /// </summary>
    public string GetSaveImageName(string type=".jpg")
    {
        _imageSTR = "image_" + rr_manager.instance.getStringFromDatetime(System.DateTime.Now) + type;
        rr_manager.instance.DebugLog("GetSaveImageName " + _imageSTR + ":" + _origimageSTR + ":"+tempimage+":");
        return _imageSTR;
    }

	/// <summary>
	/// A name with no extension gets ".jpg", e.g. "abc" becomes "abc.jpg". An empty name clears the
	/// slot.
	/// </summary>
	public void CheckImage(string img)
	{
		if(!string.IsNullOrEmpty(img))
		{
			if(string.IsNullOrEmpty(Path.GetExtension(img)))
			{
				img += ".jpg";
			}
			rr_manager.instance.DebugLog("CheckImage " + img);
			string path = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID.ToString());
			string userfile = Path.Combine(path, img);
			if(File.Exists(userfile))
			{
				rr_manager.instance.DebugLog("I have image " + userfile);
				StartCoroutine (LoadLocalProjectImage(path, img));
			}
			else
			{
				rr_manager.instance.DebugLog("NEED TO LOAD FROM SERVER");
				StartCoroutine(CheckFileOnNet(img,userfile,path));
			}
		}
		else
		{
			ClearImage();
			rr_manager.instance.DebugLog("NO IMAGE TO ADD");
		}

	}
    /// <summary>
    /// A reply containing "fail", in any case, counts as missing; for a png request it sets
    /// _sketchSTR to the temporary png name. On success the bytes are written to userfile, and
    /// CheckImage is called with the name changed to jpg, so a downloaded sketch reloads its
    /// matching photo, which then finds the sketch on disk.
    /// </summary>
    private IEnumerator CheckFileOnNet(string imagename, string userfile, string userpath, string type = "jpg")
    {
        rr_manager.instance.DebugLog("CheckFileOnNet "+ imagename + ":" + rr_manager.instance._currentUserID+":");

        rrm_Database.instance.SyncSetup(1);
        WWWForm form = new WWWForm();
        if (string.IsNullOrEmpty(Path.GetExtension(imagename)))
        {
            imagename += "." + type;
        }
        form.AddField("key", rr_manager.instance.GetKey());
        form.AddField("folder",rr_manager.instance._currentUserID);
        form.AddField("image", imagename);
        form.AddField("type", type);
        WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getimage.php", form);
        yield return www;
        // On a transport error it only logs and writes no file.
        if (!string.IsNullOrEmpty(www.error))
        {
             rr_manager.instance.DebugLog("CheckFileOnNet " + www.error);
        }
        else
        {
            if (www.text.Trim().ToLower().Contains("fail"))
            {
                rr_manager.instance.DebugLog("CheckFileOnNet " + www.text);
                if (type.Contains("png"))
                {
                    _sketchSTR = tempimage + ".png";
                }
            }
            else
            {
                if (!Directory.Exists(userpath))
                {
                    Directory.CreateDirectory(userpath);
                }
                rr_manager.instance.DebugLog("===============================================WriteAllBytes " + userfile);
                File.WriteAllBytes(userfile, www.bytes);

                CheckImage(Path.ChangeExtension(imagename, "jpg"));
            }
        }
        www.Dispose();
        www = null;
        rrm_Database.instance.SyncSetup(-1);
    }

    /// <summary>
    /// Needs _imageSTR to be set: if it is empty, the slot is cleared even when img was given.
    /// </summary>
    public IEnumerator LoadLocalProjectImage(string url, string img = "")
	{
		if (string.IsNullOrEmpty(img))
		{
			img = _imageSTR;
		}
		if (string.IsNullOrEmpty(_imageSTR))
		{
			rr_manager.instance.DebugLog("NO IMAGE");
			ClearImage();
			yield return null;
			yield break;
		}
		
		rrm_Database.instance.SyncSetup(1);
		string urlImage = Path.Combine(url, img);
		if (string.IsNullOrEmpty(Path.GetExtension(urlImage)))
		{
			urlImage += ".jpg";
		}
		rr_manager.instance.DebugLog("LOADING IMAGE " + urlImage + ":" + Path.GetExtension(urlImage) + ":");
		WWW www = new WWW("file://" + urlImage);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Texture2D tex = www.texture;
			// Ratio of the loaded photo, e.g. 1600x1200 gives 1.333; it is used below to scale the
			// sketch.
			float ratio = (float)tex.width / tex.height;
			SetPhoto(tex);
			if (_si != null)
			{
				string urlImageSketch = Path.Combine(url, _sketchSTR);
				if (File.Exists(urlImageSketch))
				{
					byte[] sketchBytes = File.ReadAllBytes(urlImageSketch);
					Texture2D sketch = new Texture2D(1, 1,TextureFormat.RGBA32, false);
					sketch.LoadImage(sketchBytes);
					// A portrait sketch is scaled by the photo ratio and turned -90 degrees,
					// unless the ratio is exactly 1. A landscape or square sketch gets its scale
					// and rotation reset.
					if (sketch.width < sketch.height)
					{
						_si.transform.localScale = new Vector3(ratio, ratio, 1);
						if (ratio != 1f){
							_si.transform.eulerAngles = new Vector3(0,0,-90);
						}
					}
					else
					{
						_si.transform.localScale = new Vector3(1, 1, 1);
						_si.transform.eulerAngles = new Vector3(0, 0, 0);
					}
					if (_asi)
					{
						_asi.aspectRatio = (float)sketch.width / sketch.height;
					}
					_si.gameObject.SetActive(true);
					_si.texture = sketch;
				}
				else if(!string.IsNullOrEmpty(_sketchSTR))
				{
					string path = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID.ToString());
					StartCoroutine(CheckFileOnNet(_sketchSTR,urlImageSketch,path,"png"));
				}
			}
		}
		www.Dispose();
		www = null;
        rrm_Database.instance.SyncSetup(-1);
    }
	/// <summary>
	/// Returns null when no new photo was picked (the names are equal) or when there is no texture;
	/// otherwise JPG at quality 70.
	/// </summary>
	public byte[] GetImageData()
	{
		if(_origimageSTR.Equals(_imageSTR)){
			return null;
		}
		if(_ri.texture != null)
		{
			return (_ri.texture as Texture2D).EncodeToJPG(70);
		}

		return null;
	}

	/// <summary>
	/// Scales the image so its longer side equals the panel height, e.g. a 600 panel and a 1200x800
	/// image give a ratio of 0.5 and a size of 600x400. The aspect ratio is taken before the
	/// resize.
	/// </summary>
	private void SetPhoto(Texture2D img, bool isSketch = false)
	{
        _ri.gameObject.SetActive(true);
		_arl.aspectRatio = (float)img.width / img.height;
		float biggest = img.height;
		if (img.width > img.height)
		{
			biggest = img.width; 
		}
		RectTransform r = GetComponent<RectTransform>();
		_photopanelheight = r.rect.size.y;
		
		float ratio = _photopanelheight / biggest;
		int newWidth = (int)(img.width * ratio);
		int newHeight = (int)(img.height * ratio);


		TextureResizePro.ResizePro (img, newWidth, newHeight, false);

		if(isSketch && _si != null){
			_si.gameObject.SetActive(true);
			_si.texture = img;
		}else{
			_ri.texture = img; 
		}
		if(_ni != null)
		{
			_ni.SetActive(false);
		}
	}

	/// <summary>
	/// On success the picked file is moved to &lt;user id&gt;/tempimage.jpg, shown, the sketch
	/// button is enabled, and a new save name is made.
	/// </summary>
	void OnImage(UM_ImagePickResult result) {
		if(result == null)
		{
			rr_manager.instance.DebugLog("NO IMAGE PICKED");
			return;
		}else{
			if (result.IsSucceeded) {
                string path = Path.Combine(Application.persistentDataPath, rr_manager.instance._currentUserID.ToString());
                string pickedPath = Path.Combine(Application.persistentDataPath, "ellatix_tempimage.jpg");
                if (File.Exists(pickedPath))
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string tempPath = Path.Combine(path, tempimage + ".jpg");
                    // File.Move throws when the destination exists, so the earlier temporary file
                    // is deleted first.
                    if (File.Exists(tempPath))
					{
                        File.Delete(tempPath);
					}
                    File.Move(pickedPath, tempPath);
					rr_manager.instance.DebugLog("FINISHED MOVING IMAGE TO " + tempimage + ".jpg");
                }

                SetPhoto(result.image);
                if (rr_manager.instance._ncdt.active)
                {
                    rr_manager.instance._ncdt._sketchButton.interactable = true;
                }
				GetSaveImageName();


            } else {
				rr_manager.instance.DebugLog("NEED TO HANDLEIMAGE NOT BEING PICKED " + _ri.texture);
			}
		}
		// Unsubscribes so that the next request does not call OnImage twice.
		SA.Common.Pattern.Singleton<UM_Camera>.Instance.OnImagePicked -= OnImage;
	}




}
