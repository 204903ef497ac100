/*
 * Sets the static instance to the last one awakened and declares row structs shaped for JSON with
 * a "data" array of suppliers or element products.
 */
using System;
using UnityEngine;

public class guestDatabase : MonoBehaviour {

	private supplierRow _supplierRows;
	public static guestDatabase instance;
	public GameObject blocker;
	
	void Awake() {
		instance = this;
	}
	
	
	void Start(){
		Debug.Log("STARTED");
	}
	
	void OnApplicationPause(bool pause){
		if(!pause){
		}
	}
	/// <summary>
	/// Serializable so JsonUtility can fill the nested rows by field name.
	/// </summary>
	[Serializable]
	public struct supplierRow{
		[Serializable]
		public struct supplierRows{
			public int supplierid;
			public string supplier;
			public string lastupdate;
		}	
		public supplierRows[] data;
	}

	[Serializable]
	public struct elementProductRow{
		[Serializable]
		public struct elementProductRows{
			public int elementproductid;
			public int elementid;
			public int productid;
			public int colour;
			public int finish;
		}	
		public elementProductRows[] data;
	}
}
