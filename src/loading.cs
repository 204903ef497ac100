/*
 * Runs the startup loading screen. Awake hides its canvas group. Start shows a stored partner logo
 * when one applies, fades the screen in over about one second, keeps the object alive, and loads
 * scene 1. The static End coroutine fades it back out later and destroys it, so Awake must have
 * set the static cg first. Logo images are cached under persistentDataPath/folder/name. LoadImage
 * reads the cached file if it exists and downloads it otherwise, and both paths end in AddImage.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class loading : MonoBehaviour
{
	
	public static CanvasGroup cg;
	public RawImage _image;
	public AspectRatioFitter _arf;
	public GameObject _smtorGO;
	
	public static loading instance;
	/// <summary>
	/// Sent as the "key" field of every image request made by GetImage.
	/// </summary>
	private string key = "YOUR_API_KEY";
	public string apiurl = "https://www.projectapi.example/app_api/";
	
	void Awake ()
	{
		instance = this;
		cg = GetComponentInChildren<CanvasGroup>();
		cg.alpha = 0f;
		
	} // end of Awake()

	/// <summary>
	/// Returns true only for the seven codes listed. Any other string, including an empty one,
	/// returns false.
	/// </summary>
	private bool IsDefaultProvider(string c)
	{
		if(c.Equals("ellatixau"))
		{
			return true;
		}
		if(c.Equals("ellatixca"))
		{
			return true;
		}
		if(c.Equals("ellatixeu"))
		{
			return true;
		}
		if(c.Equals("ellatixnz"))
		{
			return true;
		}
		if(c.Equals("ellatixrw"))
		{
			return true;
		}
		if(c.Equals("ellatixuk"))
		{
			return true;
		}
		if(c.Equals("ellatixus"))
		{
			return true;
		}
		return false;
	}
	
	IEnumerator Start ()
	{
		string code = PlayerPrefs.GetString("code");
		string logo = PlayerPrefs.GetString("logo");
		
		// A custom logo replaces the default object only when a code and a logo are both stored
		// and the code is not one of the default providers.
		if(!IsDefaultProvider(code) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(logo))
		{
			_smtorGO.SetActive(false);
			_image.gameObject.SetActive(true);
			LoadImage(code,logo);
		}
		Debug.Log(code + ":" + logo);
		
		// t grows by each frame's deltaTime, so the fade-in takes about one second whatever the
		// frame rate. The alpha is then pinned to exactly 1.
		float t = 0.0f;
		while (t <= 1.0f) 
		{
			cg.alpha = t;
			t += Time.deltaTime;
			yield return null;
		}
		cg.alpha = 1;
		
		// Keeps the loading screen across the scene change so End can fade it out afterwards.
		DontDestroyOnLoad(this);
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		
	} // end of Start
	
	public static IEnumerator End()
	{
		cg.alpha = 1;
		
		float t = 0.0f;
		while (t <= 1.0f) 
		{
			cg.alpha = 1f - t;
			t += Time.deltaTime;
			yield return null;
		}
		cg.alpha = 0f;

		// Help is shown only when the welcome object and the login panel both exist and the login
		// panel is inactive.
		if(rr_manager.instance._welcb)
		{
			if(rr_manager.instance._login)
			{
				if(!rr_manager.instance._login.active)
				{
					rr_manager.instance._welcb.ShowHelp();
				}
			}
		}
		
		// Destroys the canvas group's parent, which removes the whole loading screen. The static
		// cg is left pointing at a destroyed object.
		DestroyImmediate(cg.transform.parent.gameObject);
		
	} // end of End
	
	/// <summary>
	/// Does nothing when imageSTR is empty. rootfolder only changes the folder sent to the server,
	/// never the local cache path.
	/// </summary>
	public void LoadImage(string folder, string imageSTR, string rootfolder = "")
	{
		if(!string.IsNullOrEmpty(imageSTR))
		{
			string folderpath = Path.Combine(Application.persistentDataPath,folder);
			
			if(!Directory.Exists(folderpath))
			{
				Directory.CreateDirectory(folderpath);
			}
			
			string getfilepath = Path.Combine(folderpath,imageSTR);
			if(!File.Exists(getfilepath))
			{
				StartCoroutine(GetImage(folder, imageSTR, rootfolder));
			}
			else
			{
				StartCoroutine(GetImageFromLocal(getfilepath));
			}
		}
		
	} // end of LoadImage()
	
	public IEnumerator GetImage(string folder, string imagename, string rootfolder = "")
	{
		WWWForm form = new WWWForm();
		form.AddField("key", key);
		// With a rootfolder the server folder becomes the two combined. For example, "logos" and
		// "abc" give "logos/abc" on forward-slash platforms.
		if(string.IsNullOrEmpty(rootfolder))
		{
			form.AddField("folder", folder);
		}
		else
		{
			string combinefolder = Path.Combine(rootfolder,folder);
			form.AddField("folder", combinefolder);
		}
		
		form.AddField("image", imagename);
		form.AddField("type","jpg");
		
		WWW www = new WWW(apiurl + "getaboutimage.php", form);
		
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			
			string folderpath = Path.Combine(Application.persistentDataPath,folder);
			
			if(!Directory.Exists(folderpath))
			{
				Directory.CreateDirectory(folderpath);
			}
			
			string path = Path.Combine(folderpath,imagename);
			// A blank response body is neither cached nor shown.
			if(!string.IsNullOrEmpty(www.text.Trim()))
			{
				
				File.WriteAllBytes(path, www.bytes);
				
				// Waits one frame between writing the file and building the texture.
				yield return null;
				
				if(_image!=null)
				{
					AddImage(www.bytes);
				}
			}
			
		}
		
		www.Dispose();
		www = null;
		
	} // end of GetImage()
	
	private IEnumerator GetImageFromLocal(string path)
	{
		if(_image == null)
		{
			yield return null;
		}
		else
		{
			byte[] pngBytes = File.ReadAllBytes(path);
			
			yield return null;
			
			AddImage(pngBytes);
		}
		
	} // end of GetImageFromLocal()
	
	private void AddImage(byte[] bytes)
	{
		if(_image == null)
		{
			return;
		}
		
		// Starts as a 1x1 texture. LoadImage replaces it with the decoded image's real size.
		Texture2D tex = new Texture2D(1,1, TextureFormat.ARGB32, false);
		tex.LoadImage(bytes);
		_image.texture = tex;
		if(_arf!=null)
		{
			// Width over height, so a 1024x512 logo gives an aspect ratio of 2.
			_arf.aspectRatio =  (float) tex.width / tex.height;
		}
		
	} // end of AddImage()

} // end of class
