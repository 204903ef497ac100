/*
 * Shows one partner advertisement. Setup fills the partner label, stores the ids and folder, makes
 * the object visible, and starts GetCampaign. GetCampaign fetches the campaign as JSON. The first
 * row supplies the heading and a logo loaded through partners. An empty result hides the offer.
 * ClickAd reports the click to the server and then opens the first row's URL. Each request is
 * wrapped in SyncSetup(1) and SyncSetup(-1) on the database object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class offer : MonoBehaviour
{

	public campaign _campaign;
	public Text _partnerTXT;
	public Text _campaignTXT;
	
	public int _partnerID;
	public int _campaignID;
	
	public string _folder;
	
	public contentCell _image;
	
	////////////////////////////////////////////////////////
	[System.Serializable]
	
	public struct campaign
	{
		/// <summary>
		/// JsonUtility fills this from a JSON object whose "campaignrow" array holds the rows. The
		/// field names must match the keys exactly.
		/// </summary>
		public campaignRows[] campaignrow;
		
		[System.Serializable]	
		public struct campaignRows
		{
			public int campaignid;
            public int partnerid;
            public string campaignname;
            public string logo;
            public string url;
		}
	};
	////////////////////////////////////////////////////////
	
	////////////////////////////////////////////////////////
    void Awake()
    {
        // The campaign label stays hidden, and the campaign name is written into the partner label
        // instead.
        _campaignTXT.gameObject.SetActive(false);
    }

	public void Setup(string n, string f, int p, int c)
	{

		_partnerTXT.text = n.ToUpper();

		_partnerID = p;
		_campaignID = c;
		_folder = f;

		gameObject.SetActive(true);

		StartCoroutine(GetCampaign());
	}

	public IEnumerator GetCampaign()
	{
		WWWForm form = new WWWForm();
		form.AddField("key", rr_manager.instance.GetKey());
		
		form.AddField("campaignid", _campaignID);
		form.AddField("partnerid", _partnerID);
		
		WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "getcampaign.php",form);
		// Paired with the SyncSetup(-1) at the end. Both run on the error path as well as the
		// success path.
		rrm_Database.instance.SyncSetup(1);

		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			rr_manager.instance.DatabaseError();
            rr_manager.instance.DebugLog(www.error);
		}
		else
		{
			try
			{
				_campaign = JsonUtility.FromJson<campaign>(www.text);
				
				// Only the first row is used. With zero rows the offer removes itself from view.
				if(_campaign.campaignrow.Length>0)
				{

					_partnerTXT.text = _campaign.campaignrow[0].campaignname.ToUpper();

					partners.instance.LoadImage(_folder, _campaign.campaignrow[0].logo, _image, string.Empty, true);


				}
				else
				{
					gameObject.SetActive(false);
				}
				
			}
			catch(System.Exception)
			{
				rr_manager.instance.DatabaseError();
			}
		}
		
		www.Dispose();
		www = null;
		
		rrm_Database.instance.SyncSetup(-1);
	}

	public IEnumerator UpdateClick()
	{
		WWWForm form = new WWWForm();
		form.AddField("key", rr_manager.instance.GetKey());
		
		form.AddField("campaignid", _campaignID);
		form.AddField("partnerid", _partnerID);
		
		WWW www = new WWW(rr_manager.instance.Get_LanranoAppurl() + "update_ad_click.php",form);
		rrm_Database.instance.SyncSetup(1);

		yield return www;
		
		rr_manager.instance.DebugLog(www.text);
		
		www.Dispose();
		www = null;
		
		rrm_Database.instance.SyncSetup(-1);

		// The URL opens after the request finishes, whatever the server answered.
		Application.OpenURL(_campaign.campaignrow[0].url);
	}

	public void ClickAd()
	{
		// A click is recorded only when the campaign has at least one row.
		if(_campaign.campaignrow.Length>0)
		{
			StartCoroutine(UpdateClick());
		}
	}
	////////////////////////////////////////////////////////


} // end of class
