/*
 * Fills a provider list entry: stores its code, name, suburb and postcode, shows the name and a
 * two-line address, then activates the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class providerCell : MonoBehaviour {

    public Text nameTXT;
    public Text postcodeTXT;
    public string code;

    public string _name;
    public string _suburb;
    public string _postcode;

    public void SetupProviderCell(string c, string n, string a1, string a2, string sb, string st, string p)
    {
            code = c;
            nameTXT.text = n;
            // Example: "1 Main St", "", "Town", "ST", "1234" gives "1 Main St \nTown ST 1234".
            postcodeTXT.text = a1 +" "+ a2 +"\n"+ sb +" "+ st +" "+ p;
            _suburb = sb;
            _name = n;
            _postcode = p;
            this.gameObject.SetActive(true);
    }
   
}
