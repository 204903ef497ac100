/*
 * Holds one product row; each text field is trimmed and loses one double quote at each end, and a
 * null or empty field becomes an empty string.
 */
using System;
using UnityEngine;
[System.Serializable]

public class productdata {
	public string _supplier;
	public string _product;
	public string _code;
	public float _price;
	public string _image;
    
	public productdata(string s, string p, string c, float pr, string img) {
		_supplier = StripProduct(s);
        _product = StripProduct(p);
		_code = StripProduct(c);
        _price = pr;
		_image = StripProduct(img);
	}   

	/// <summary>
	/// _image is not set here and stays null.
	/// </summary>
	public productdata(string s, string p, string c, float pr) {
		_supplier = StripProduct(s);
        _product = StripProduct(p);
		_code = StripProduct(c);
        _price = pr;
	}       

	/// <summary>
	/// Example: ` "Widget" ` becomes `Widget`. Only one quote is cut from each end, so `""x""`
	/// becomes `"x"`.
	/// </summary>
	private string StripProduct(string v)
	{
		if (string.IsNullOrEmpty(v))
		{
			return string.Empty;
		}
		v = v.Trim();
		// Blanks alone, or a quote alone, leave nothing to cut.
		if (v.Length > 0 && v[0].ToString().Equals("\""))
		{
			v = v.Substring(1, v.Length - 1);
		}
		if (v.Length > 0 && v[(v.Length - 1)].ToString().Equals("\""))
		{
			v = v.Substring(0, v.Length - 1);
		}
		v = v.Trim();
		return v;
	}
}
