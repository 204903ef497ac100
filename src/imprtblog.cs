/*
 * Reads one '~'-separated text file from StreamingAssets, the entry at index 9 of _blogFile, and
 * posts each of its '|'-separated rows as a form to a web endpoint. Each row that qualifies gets
 * its own upload coroutine, and all of them start at once without waiting on one another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class imprtblog : MonoBehaviour {	
	public int columns;
	public string[] _blogFile;
	public string appdetailsurl = "https://www.homeplanner.example/appdetails_api/";

	void Start(){
		StartCoroutine (ImportBlog (9));
	}

	IEnumerator ImportBlog(int v){
		string read_path = Path.Combine (Application.streamingAssetsPath, _blogFile [v]);
		Debug.Log ("ImportBlog "+read_path);
		WWW data = new WWW ("file://" + read_path);
		yield return data;
		if (string.IsNullOrEmpty (data.error)) {
			string[] rows = data.text.Split ('~');
			// Row 0 is skipped, so the text before the first '~' is never sent.
			for (int i = 1; i < rows.Length; i++) {
				string[] element = rows [i].Split ('|');
				if (element.Length >= columns) {
					// Fields 0 to 6 are trimmed and sent in order as partner id, title, link,
					// blurb, tag, category and image.
					StartCoroutine (InsertBlogCategoryInfo (element [0].Trim(), element[1].Trim(), element[2].Trim(), element[3].Trim(), element[4].Trim(), element[5].Trim(), element[6].Trim(), v));
				}
			}

		}
		// This is logged as soon as the upload coroutines are started, not when they finish.
		Debug.Log ("FIN "+_blogFile [v]);

	}

	public IEnumerator InsertBlogCategoryInfo(string id, string t, string l, string b, string tg, string c, string i, int v){
		WWWForm form = new WWWForm ();
		form.AddField ("partnerid", id);
		form.AddField ("title", t);
		form.AddField ("link", l);
		form.AddField ("blurb", b);
		form.AddField ("tag", tg);
		form.AddField ("category", c);
		form.AddField ("image", i);
		WWW www = new WWW (appdetailsurl + "insertblogcategory.php", form);
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log(_blogFile [v]+ " : "+ www.error);
		}
		www.Dispose ();
		www = null;

	}


}
