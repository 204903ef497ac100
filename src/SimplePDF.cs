/*
 * Builds a multi-page order and enquiry PDF from the public text fields and the rows in
 * rr_manager.instance._spls._projectplanninglist, stamps logos on it and hands it to an email
 * call. PressButton removes the previous output, counts the rows and starts CreatePDF. CreatePDF
 * draws one page with every header section plus up to nine rows, waits a frame, and restarts
 * itself for the remaining rows. After the last page it writes a temporary file with sharpPDF.
 * copyPDFFile then reopens that file with iTextSharp, writes the final file with logos on every
 * page, sends it and deletes the temporary file.
 */
using UnityEngine;
using System.Collections;
using sharpPDF;
using sharpPDF.Enumerators;

public class SimplePDF : MonoBehaviour
{
	/// <summary>
	/// Store, partner and contact fields are set elsewhere and read as they are. CreatePDF calls
	/// ToUpper on most of them, so they must hold strings, possibly empty, before PressButton runs.
	/// </summary>
	public string _storemail;
	public string _partner;
	public string _store;
	public string _address1;
	public string _address2;
	public string _phone;
	public string _mainphone;
	public string _mainurl;
	/// <summary>
	/// Customer details printed in the customer section; myname and myemail also go into the email
	/// body.
	/// </summary>
	public string myname;
	public string myphone;
	public string myemail;
	public string mypostcode;
	public string projectname;
    public string projectspace;
    public string projectstyle;
    public string projectfinish;
    /// <summary>
    /// Pixel size of the partner logo. If either value is 0, no partner logo is loaded and the main
    /// logo moves to the left edge; otherwise copyPDFFile scales the partner logo from these.
    /// </summary>
    public int width;
    public int height;
	/// <summary>
	/// Row count captured in PressButton; CreatePDF stops paging when its row index reaches it.
	/// </summary>
	public int _numberProducts;

    /// <summary>
    /// Intermediate file that sharpPDF writes under persistentDataPath. iTextSharp reads it, and it
    /// is deleted once the email call has been made.
    /// </summary>
    internal string tempPdfName = "orderformtemp.pdf";

    /// <summary>
    /// Folder and file name of the partner logo, combined under persistentDataPath in copyPDFFile.
    /// </summary>
    public string currentfolder = string.Empty;
    public string currentlogo = string.Empty;
    // Use this for initialization
    void Start ()
	{
        // The stamping step reads the logo from persistentDataPath, so it is copied there from
        // streaming assets once; later runs find it and skip the copy.
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "rrm_logo_72.jpg");
        string toFilePath = System.IO.Path.Combine(Application.persistentDataPath, "rrm_logo_72.jpg");
        if (!System.IO.File.Exists(toFilePath))
        {
            StartCoroutine(rr_manager.instance.CopyFile(filePath, toFilePath, false));
        }
    }

	public void PressButton ()
	{

        // The old output is deleted first because copyPDFFile opens this path with
        // FileMode.OpenOrCreate, which does not truncate. A shorter new PDF would otherwise leave
        // bytes of the old one at its end.
        string path = System.IO.Path.Combine(Application.persistentDataPath, "Order_Enquiry.pdf");

        if (System.IO.File.Exists(path)){

			System.IO.File.Delete (path);

		}

		// One document object is shared by every recursive CreatePDF call, and each call adds its
		// own page.
		var myDoc = new pdfDocument ("Real Renovation", "Order Form", false);


		// The count is fixed here, so rows added to the list afterwards are not printed.
		_numberProducts = rr_manager.instance._spls._projectplanninglist.Count;

		// Starts at row 0; CreatePDF carries itself on for later pages.
		StartCoroutine (CreatePDF (myDoc, 0));
	}

	/// <summary>
	/// Draws one complete page: the store block, title, customer, project and order sections and
	/// footer are repeated on every page, followed by at most nine product rows starting at
	/// currentProduct. With 20 rows, calls run with currentProduct 0, 9 and 18, giving pages of 9,
	/// 9 and 2 rows. With 0 rows, a single page without rows is still produced and saved.
	/// </summary>
	public IEnumerator CreatePDF(pdfDocument myDoc, int currentProduct)
	{
	
		pdfPage myPage = myDoc.addPage();

		myPage.addText ("STORE:", 16, 740, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));

		// Without a store name the partner name fills the store slot, and no address or phone
		// lines are drawn.
		if (string.IsNullOrEmpty(_store)) {

			myPage.addText (_partner.ToUpper (), 56 , 740, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		} else {

			myPage.addText (_store.ToUpper (), 56 , 740, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

			myPage.addText ("ADDRESS:", 16, 726, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
			myPage.addText (_address1.ToUpper (), 70 , 726, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));
			myPage.addText (_address2.ToUpper (), 70 , 714, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

			myPage.addText ("PHONE:", 16, 702, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
			myPage.addText (_phone.ToUpper (), 56 , 702, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		
		}

		// Title table with one centred column 595 units wide; addTable below places it at x 0.
		pdfTable myTable = new pdfTable ();

		myTable.borderSize = 0;
		myTable.borderColor = new pdfColor (predefinedColor.Black);
		myTable.tableHeader.addColumn (new pdfTableColumn ("ORDER / ENQUIRY FORM", predefinedAlignment.Center, 595));
		myTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaOblique, 16, new pdfColor (predefinedColor.Navy), new pdfColor (predefinedColor.Black));

		pdfTable customerTable = new pdfTable ();

		customerTable.borderSize = 0;
		customerTable.borderColor = new pdfColor (predefinedColor.Navy);
		customerTable.tableHeader.addColumn (new pdfTableColumn ("CUSTOMER DETAILS", predefinedAlignment.Left, 563));
		customerTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 13, new pdfColor (predefinedColor.Black), new pdfColor (predefinedColor.Navy));

		// The two empty rows only give the section a body. Its labels and values are not table
		// cells but separate addText calls further down.
		pdfTableRow myRow1 = customerTable.createRow ();

		pdfTableRow myRow2 = customerTable.createRow ();

		customerTable.addRow (myRow1);
		customerTable.addRow (myRow2);

		pdfTable projectTable = new pdfTable ();

		projectTable.borderSize = 0;
		projectTable.borderColor = new pdfColor (predefinedColor.Navy);
		projectTable.tableHeader.addColumn (new pdfTableColumn ("PROJECT DETAILS", predefinedAlignment.Left, 563));
		projectTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 13, new pdfColor (predefinedColor.Black), new pdfColor (predefinedColor.Navy));

		pdfTableRow myRow1p = projectTable.createRow ();

		pdfTableRow myRow2p = projectTable.createRow ();

		projectTable.addRow (myRow1p);
		projectTable.addRow (myRow2p);

		pdfTable orderTable = new pdfTable ();

		orderTable.borderSize = 0;
		orderTable.borderColor = new pdfColor (predefinedColor.Navy);
		orderTable.tableHeader.addColumn (new pdfTableColumn ("ORDER DETAILS", predefinedAlignment.Left, 563));
		orderTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 13, new pdfColor (predefinedColor.Black), new pdfColor (predefinedColor.Navy));

		pdfTableRow myRow1o = orderTable.createRow ();

		orderTable.addRow (myRow1o);

		myPage.drawRectangle (16, 480, 579, 80, new pdfColor (predefinedColor.Navy), new pdfColor (predefinedColor.Black), 0);

		pdfTable footerTable = new pdfTable ();

		// The footer shows the URL, the phone, or both joined with " | ". When the URL is empty
		// the phone is used even if it is empty too, which gives a blank footer.
		string footerTXT = string.Empty;

		if (string.IsNullOrEmpty (_mainurl)) {
			footerTXT = _mainphone;
		} else if (string.IsNullOrEmpty (_mainphone)) {
			footerTXT = _mainurl;
		} else {
			footerTXT = _mainurl + " | " + _mainphone;
		}

		footerTable.tableHeader.addColumn(new pdfTableColumn(footerTXT, predefinedAlignment.Center, 563));
		footerTable.tableHeaderStyle = new pdfTableRowStyle(predefinedFont.csHelveticaBold, 12, new pdfColor(predefinedColor.Black), new pdfColor(predefinedColor.Navy));

		// Vertical placement: title at y 690, then sections at 660, 590 and 520, and the footer at
		// 40. Product rows below start at 470.
		myPage.addTable(myTable, 0, 690);
		myPage.addTable(customerTable, 16, 660);
		myPage.addTable(projectTable, 16, 590);
		myPage.addTable(orderTable, 16, 520);
		myPage.addTable(footerTable, 16, 40);

		// Customer and project values are drawn as free text at fixed positions, each starting
		// just after its label; for example NAME is at x 26 and its value at 62.
		myPage.addText ("NAME:", 26, 622, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (myname.ToUpper (), 62, 622, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));
		myPage.addText ("EMAIL:", 26, 602, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (myemail.ToUpper (), 62, 602, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		myPage.addText ("PHONE:", 353, 622, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (myphone.ToUpper (), 396, 622, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));
		myPage.addText ("POSTCODE:", 447, 602, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (mypostcode.ToUpper (), 510, 602, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		myPage.addText ("PROJECT NAME:", 26, 552, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (projectname.ToUpper (), 111, 552, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		myPage.addText ("SPACE:", 26, 532, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Navy));
		myPage.addText (projectspace.ToUpper (), 65, 532, predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue));

		// Outside the "Local Supplier" case the third column is supplier/SKU; for the local
		// supplier it is total cost.
		if (!_partner.Equals ("Local Supplier")) {

			myPage.addText ("PRODUCT NAME", 26, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));

			myPage.addText ("QTY", 370, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));
		
			myPage.addText ("SUPPLIER/SKU", 440, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));

			rr_manager.instance.DebugLog ("NOT Local Suppplier NUMBER OF PRODUCTS IS " + rr_manager.instance._spls._projectplanninglist.Count);

			// Rows step down 40 units from 470, so nine rows use y 470 down to 150 and stay above
			// the footer at 40. Columns sit side by side: name 340 wide at x 22, quantity 40 wide
			// at 362 (22 + 340), and the third column 165 wide at 402 (362 + 40).
			int rowY = 470;
			for (int f = 0; f < 9 && currentProduct < _numberProducts; f++) {

				pdfTable nameTable = new pdfTable ();

				nameTable.borderSize = 0;
				nameTable.borderColor = new pdfColor (predefinedColor.Black);
				// Each cell is a one-column table whose header holds the text, so the cell style
				// comes from tableHeaderStyle. The _dateTXT text is printed under PRODUCT NAME.
				nameTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._dateTXT.text.ToUpper (), predefinedAlignment.Left, 340));
				nameTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (nameTable, 22, rowY);

				pdfTable quantityTable = new pdfTable ();

				quantityTable.borderSize = 0;
				quantityTable.borderColor = new pdfColor (predefinedColor.Black);
				// The _timeTXT text goes under QTY.
				quantityTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._timeTXT.text.ToUpper (), predefinedAlignment.Center, 40));
				quantityTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (quantityTable, 362, rowY);


				pdfTable thirdTable = new pdfTable ();

				thirdTable.borderSize = 0;
				thirdTable.borderColor = new pdfColor (predefinedColor.Black);
				// The _typeTXT text fills the SUPPLIER/SKU column.
				thirdTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._typeTXT.text.ToUpper (), predefinedAlignment.Center, 165));
				thirdTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (thirdTable, 402, rowY);

				rowY -= 40;
				currentProduct++;

				// Ends the page once the last row is placed. currentProduct is then equal to
				// _numberProducts, so the check after the loop finishes the document.
				if (currentProduct >= _numberProducts) {

					break;

				}

			}

		} else {
			
			// Same layout as the branch above; only the third column's source and heading differ.
			myPage.addText ("PRODUCT NAME", 26, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));

			myPage.addText ("QTY", 370, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));
			myPage.addText ("TOTAL COST", 450, 482, predefinedFont.csHelveticaOblique, 10, new pdfColor (predefinedColor.Navy));

			rr_manager.instance.DebugLog ("NUMBER OF PRODUCTS IS " + rr_manager.instance._spls._projectplanninglist.Count);

			int rowY = 470;
			for (int f = 0; f < 9 && currentProduct < _numberProducts; f++) {

				pdfTable nameTable = new pdfTable ();

				nameTable.borderSize = 0;
				nameTable.borderColor = new pdfColor (predefinedColor.Black);
				nameTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._dateTXT.text.ToUpper (), predefinedAlignment.Left, 340));
				nameTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (nameTable, 22, rowY);

				pdfTable quantityTable = new pdfTable ();

				quantityTable.borderSize = 0;
				quantityTable.borderColor = new pdfColor (predefinedColor.Black);
				quantityTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._timeTXT.text.ToUpper (), predefinedAlignment.Center, 40));
				quantityTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (quantityTable, 362, rowY);

				pdfTable thirdTable = new pdfTable ();

				thirdTable.borderSize = 0;
				thirdTable.borderColor = new pdfColor (predefinedColor.Black);
				// The _amountTXT text fills the TOTAL COST column.
				thirdTable.tableHeader.addColumn (new pdfTableColumn (rr_manager.instance._spls._projectplanninglist [currentProduct]._amountTXT.text.ToUpper (), predefinedAlignment.Center, 165));
				thirdTable.tableHeaderStyle = new pdfTableRowStyle (predefinedFont.csHelveticaBold, 10, new pdfColor (predefinedColor.Blue), new pdfColor (predefinedColor.Black));
				myPage.addTable (thirdTable, 402, rowY);

				rowY -= 40;
				currentProduct++;

				if (currentProduct >= _numberProducts) {

					break;

				}

			}
		}

		// Yields one frame before either the next page or the file write, so a long list is built
		// one page per frame.
		yield return null;

		if (currentProduct < _numberProducts) {

			// A new coroutine carries on from the first unprinted row, and this one ends here.
			StartCoroutine (CreatePDF (myDoc, currentProduct));

		} else {



            string tempPath = System.IO.Path.Combine(Application.persistentDataPath, tempPdfName);

            
			// Writes all pages at once; the final file is only produced by the stamping step.
			myDoc.createPDF (tempPath);

			yield return new WaitForEndOfFrame ();

			if (myTable != null) {

				myTable = null;
			}


            // The main logo is read from persistentDataPath, where Start copies it.
            copyPDFFile (Application.persistentDataPath ,"rrm_logo_72.jpg", tempPath);

        }

	}

    /// <summary>
    /// Turns the sharpPDF output in inputFile into the final Order_Enquiry.pdf with logos, then
    /// sends it by email and removes the temporary file. logoFolder and logoName locate the main
    /// logo.
    /// </summary>
    private void copyPDFFile(string logoFolder, string logoName, string inputFile)
    {

		string path = System.IO.Path.Combine(Application.persistentDataPath ,"Order_Enquiry.pdf");

		iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(inputFile);

        // The stamper writes the reader's pages to the final path, overlaid with whatever is added
        // through GetOverContent.
        iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(reader, new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate));

        // Closed even when a logo cannot be read, so the files are not left open.
        try {

        string logoPath = System.IO.Path.Combine(logoFolder, logoName);


        iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance(logoPath);

        iTextSharp.text.Image partnerLogo = null;

        // The partner logo is loaded once here and reused on every page.
        if (width != 0 && height != 0) {

            string partnerLogoPath = System.IO.Path.Combine(Application.persistentDataPath, System.IO.Path.Combine(currentfolder, currentlogo));

            partnerLogo = iTextSharp.text.Image.GetInstance(partnerLogoPath);
        }


        for (int i = 1; i <= reader.NumberOfPages; i++) {

            // The main logo sits 230 units in from the right edge and 90 below the top, so at 204
            // wide it ends 26 units from the right. With no partner logo it moves to x 16 instead.
            float X = reader.GetPageSize(i).Width - 230;

            if (width == 0 || height == 0) {
            
				X = 16;

				rr_manager.instance.DebugLog ("MOVstring.IsNullOrEmpty (_storemailING IMAGE TO LEFT======================");
	            
            }

            float Y = reader.GetPageSize(i).Height - 90;

			logo.SetAbsolutePosition(X, Y);
			// Scaled to a fixed 204 by 73, whatever its pixel size.
			logo.ScaleAbsolute(204, 73);

			stamper.GetOverContent(i).AddImage(logo);

            rr_manager.instance.DebugLog("CHECKING=============="+ width + "========"+ height);

            if (width != 0 && height != 0) {

                // Scales the partner logo to 73 high, the main logo's height, keeping its aspect.
                // A 400 by 200 logo gives ratio 0.365 and a 146 by 73 image at x 16, level with
                // the main logo.
                float ratio = 73f / height;

                // do partner logo

                rr_manager.instance.DebugLog("ADDING PARNTER IMAGE======================");

                X = 16;

                Y = reader.GetPageSize(i).Height - 90;

                partnerLogo.SetAbsolutePosition(X, Y);
                partnerLogo.ScaleAbsolute(width * ratio, height * ratio);

                stamper.GetOverContent(i).AddImage(partnerLogo);


            }
        }

        } finally {

        // Closing the stamper writes the final file. The reader is closed after it because the
        // stamper still reads its pages while closing.
        stamper.Close();

        reader.Close();

        }

        Debug.Log("FINISH " + inputFile);

        //send email
        string body = string.Empty;

        // With no store email, the customer mails the list to themselves. Otherwise the enquiry is
        // addressed to _storemail with the customer's address passed too, and the body signs off
        // with the customer's name and email.
        if (string.IsNullOrEmpty(_storemail))
        {
            //generic

            body = "<html><body>Hi "+  myname + "<br/><br/>Here is your shopping list of supplies you have selected for your " + projectspace + " to order/pick up from your local or bespoke supplier.<br/><br/>Enjoy your new products - Real Renovation</body></html>";

            NativeToolkit.SendEmail("Order Enquiry from Real Renovation Application", body, path, myemail, string.Empty, string.Empty, "pdf");

        }
        else
        {
            //partner

            body = "<html><body>Hi " + _partner + "<br/><br/>I am interested in using the products in the attached order enquiry in my renovation, can you please let me know if they are available and what the next steps are to getting a fixed price on these items please?<br/><br/>Look forward to hearing from you soon.<br/><br/>Regrds<br/><br/>" + myname + "<br/>" + myemail + "</body></html>";

            NativeToolkit.SendEmail ("Order Enquiry from Real Renovation Application", body, path, _storemail, myemail, string.Empty, "pdf");

        }

        // Only the temporary file is removed. Order_Enquiry.pdf stays as the attachment and is
        // deleted on the next PressButton.
        if (System.IO.File.Exists (System.IO.Path.Combine(Application.persistentDataPath, tempPdfName))) {

			System.IO.File.Delete (System.IO.Path.Combine (Application.persistentDataPath, tempPdfName));

		}

    }

}
