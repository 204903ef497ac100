/*
 * Parses a member list from StreamingAssets into three parallel lists of names, emails and member
 * numbers, all appended together so one index refers to one member. It then registers the members
 * with a web endpoint one at a time, and each registration coroutine starts the next only after
 * its own request returns, so requests go out in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class imprtmember : MonoBehaviour {	
	public string _memberfile;
	public List<string> _names = new List<string>();
	public List<string> _email = new List<string>();
	public List<string> _membernumber = new List<string>();
	public string ralleniaappeurl = "https://www.homeplanner.example/rrmapp_api/";
	string key = "YOUR_API_KEY";

	void Start(){

		StartCoroutine (ImportMember ());
	}

	IEnumerator ImportMember(){
		string read_path = Path.Combine (Application.streamingAssetsPath, _memberfile);
		// The prefix is added only when absent, so a path that already carries the scheme does not
		// get a second one.
		if (!read_path.Contains ("file://")) {
			read_path = "file://" + read_path;
		}
		Debug.Log (read_path);
		WWW data = new WWW (read_path);
		yield return data;
		if (string.IsNullOrEmpty (data.error)) {
			string[] members = data.text.Split ('\n');
			for (int m = 0; m < members.Length; m++) {
				// Tokens are split on single spaces, so for "A B C D" the member number is D, the
				// email is C and the name is "A B". Lines with fewer than two tokens, or whose
				// last token contains '@', are skipped.
				string[] member = members[m].Trim().Split (' ');
				//if last entry is not an email address
				if (member.Length >= 2 && !member [member.Length - 1].Contains ("@")) {
					Debug.Log (members [m]);
					_membernumber.Add (member [member.Length - 1]);
					_email.Add (member [member.Length - 2]);
					string fullname = string.Empty;
					for (int p = 0; p < member.Length - 2; p++) {
						fullname += member [p] + " ";
					}
					fullname = fullname.Trim ();
					_names.Add (fullname);
				}
			}
			if (_names.Count > 0) {
				StartCoroutine (registermember (0));
			}
		} else {
			Debug.Log (data.error);
		}
	}

	public IEnumerator registermember(int v){		
		WWWForm form = new WWWForm ();
		form.AddField ("key", key);
		form.AddField ("email", _email[v]);
		form.AddField ("name", _names[v]);
		form.AddField ("pass", key);
		form.AddField ("membernumber", _membernumber[v]);
		WWW www = new WWW (ralleniaappeurl + "registermember.php", form);
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log("ERROR "+_names [v]);
		}else{
			Debug.Log (www.text+":"+_names [v]);
		}
		www.Dispose ();
		www = null;
		// v is advanced first, so the log names the entry just finished at v - 1 and the check
		// tests the next index.
		v++;
		Debug.Log ("FIN REGISTER "+_names [v - 1]);
		if (v<_names.Count) {
			StartCoroutine (registermember (v));
		}
	}
}
