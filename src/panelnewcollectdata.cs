/*
 * Drives the form for adding or editing one room measurement record of the current project: the
 * room, floor length and width, ceiling height, comments, estimated start and finish dates, and up
 * to ten photos with optional sketches. Setup must run before the form is used. It picks metric or
 * feet-and-inch inputs from the user's measurement setting, then either blanks the form or loads
 * record _currentData from the local database. The measurement handlers update _floorL, _floorW
 * and _ceilingH in display units, the photo methods edit the _photos list around the shared
 * _currentphoto index, and the date pickers store dates as yyyyMMdd integers. AddData validates
 * everything, converts measurements back by _measurementratio, uploads the photos and starts the
 * database add or edit coroutine; on an edit it also removes the photos queued in _imagesToDelete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

public class panelnewcollectdata : panel
{
		public InputField _floorLIF;
		public InputField _floorLIF_ft;
		public InputField _floorLIF_in;
		/// <summary>
		/// _floorL, _floorW and _ceilingH hold the values in display units, meaning stored values
		/// times _measurementratio; in the feet-and-inch layout each is a total in inches (feet
		/// times 12 plus inches).
		/// </summary>
		public float _floorL;
	
		public InputField _floorWIF;
		public InputField _floorWIF_ft;
		public InputField _floorWIF_in;
		public float _floorW;
	
		public InputField _ceilingHIF;
		public InputField _ceilingHIF_ft;
		public InputField _ceilingHIF_in;
		/// <summary>
		/// _unitsTXT labels are shown with the feet-and-inch inputs and _metricsTXT labels with the
		/// single-value inputs; Setup switches the two sets together.
		/// </summary>
		public GameObject[] _unitsTXT;
		public GameObject[] _metricsTXT;
		public float _ceilingH;
		public Dropdown _spacesDD;
		public InputField _commentsIF;
		public Text _startdateTXT;
		/// <summary>
		/// Dates are yyyyMMdd integers, with 0 meaning not set, so numeric comparison follows
		/// calendar order.
		/// </summary>
		public int _startdate;
		public Text _enddateTXT;
		public int _enddate;
		
		/// <summary>
		/// _currentData indexes rrm_projectdatas for the record being edited; _currentprojectdataid
		/// is its id, and 0 selects add mode in both Setup and AddData.
		/// </summary>
		public int _currentData;
		public int _currentprojectdataid;
		
		public List <photomanager> _photos = new List <photomanager> ();
		/// <summary>
		/// Original file names of photos deleted while editing; they are only removed from the
		/// device and the server by RemoveUnwantedPhotos after an edit is saved.
		/// </summary>
		public List <string> _imagesToDelete = new List <string>();
	
		public photomanager _pmPrefab;
		public Transform _photoTRN;
		/// <summary>
		/// Index into _photos of the slot currently shown; every photo method reads it and most of
		/// them move it.
		/// </summary>
		public int _currentphoto;
		public Text _photoTXT;
		public Text _buttonTXT;
	
		public DrawingCanvas _drawingCanvas;
	
		public Button _sketchButton;
		public Button _addBTN;

		public GameObject _spacesDDArrow;

		 bool _removePhotos = false;
		 int _tempcount = 0;

	/// <summary>
	/// Opens the drawing canvas over the current photo's texture and saves the drawing under that
	/// photo's sketch name, which AddPhoto sets to the image name with a png extension.
	/// </summary>
	public void Sketch()
	{
		rr_manager.instance.DebugLog("SKETCH "+_photos[_currentphoto]._imageSTR);
		StartCoroutine(_drawingCanvas._sketchUnderImage.Setup(_photos[_currentphoto]._ri.texture as Texture2D));
		_drawingCanvas.FILENAME = _photos[_currentphoto]._sketchSTR;
		_drawingCanvas.ShowHide(true);
	}

	/// <summary>
	/// Hides the current photo's sketch overlay image; no file is touched.
	/// </summary>
	public void TurnOffSketch()
	{
		_photos[_currentphoto]._si.gameObject.SetActive(false);
	}

	public void Setup ()
	{
		// The setting "in" selects the feet-and-inch field pairs; any other setting shows the
		// single metric fields.
		if(rr_manager.instance._measurementstring.Equals("in"))
		{
			_floorLIF.gameObject.SetActive(false);
			_floorWIF.gameObject.SetActive(false);
			_ceilingHIF.gameObject.SetActive(false);

			_floorLIF_ft.gameObject.SetActive(true);
			_floorWIF_ft.gameObject.SetActive(true);
			_ceilingHIF_ft.gameObject.SetActive(true);
	
			_floorLIF_in.gameObject.SetActive(true);
			_floorWIF_in.gameObject.SetActive(true);
			_ceilingHIF_in.gameObject.SetActive(true);

			for (int i =0; i<_unitsTXT.Length;i++)
			{
				_unitsTXT[i].SetActive(true);
			}

			for (int i =0; i<_metricsTXT.Length;i++)
			{
				_metricsTXT[i].SetActive(false);
			}
		}
		else
		{
			_floorLIF.gameObject.SetActive(true);
			_floorWIF.gameObject.SetActive(true);
			_ceilingHIF.gameObject.SetActive(true);

			_floorLIF_ft.gameObject.SetActive(false);
			_floorWIF_ft.gameObject.SetActive(false);
			_ceilingHIF_ft.gameObject.SetActive(false);
	
			_floorLIF_in.gameObject.SetActive(false);
			_floorWIF_in.gameObject.SetActive(false);
			_ceilingHIF_in.gameObject.SetActive(false);

			for (int i =0; i<_unitsTXT.Length;i++)
			{
				_unitsTXT[i].SetActive(false);
			}
			for (int i =0; i<_metricsTXT.Length;i++)
			{
				_metricsTXT[i].SetActive(true);
			}
		}

		// Reset the photo state left by the previous opening: every slot is destroyed and pending
		// deletions are dropped, so nothing from an earlier record carries into this one.
		_imagesToDelete.Clear();
		_spacesDD.ClearOptions();
		_spacesDD.AddOptions(rrm_guestlocal.instance.GetSpaces(true));
		for (int i = 0; i<_photos.Count;i++)
		{
			_photos[i].ClearImage();
			Destroy(_photos[i].gameObject);
		}
		_photos.Clear();

		_removePhotos = true;

		// An id of 0 opens a blank form for a new record; any other id loads record _currentData.
		if (_currentprojectdataid == 0)
		{
			// _photos is empty at this point, so this blank slot becomes photo 1 without
			// PressedPhoto being called.
			AddPhoto(string.Empty);
			_floorL = 0;
			_floorW = 0;
			_ceilingH = 0;
	
			_startdate = 0;
			_enddate = 0;
			
			_startdateTXT.text = "ESTIMATED START DATE";
			_enddateTXT.text = "ESTIMATED FINISH DATE";
			
			_floorLIF.text = string.Empty;
			_floorWIF.text = string.Empty;
			_ceilingHIF.text = string.Empty;

			// Feet and inches start at 0 0.00, so either field typed first parses with the other.
			_floorLIF_ft.text = "0";
			_floorWIF_ft.text = "0";
			_ceilingHIF_ft.text = "0";
	
			_floorLIF_in.text = "0.00";
			_floorWIF_in.text = "0.00";
			_ceilingHIF_in.text = "0.00";

			_commentsIF.text = string.Empty;

			_spacesDD.value = 0;
			_headingSTR = "ADD DATA";
			_buttonTXT.text = "ADD";
			_spacesDD.interactable=true;

			_spacesDDArrow.SetActive(true);
		}
		else
		{
			// The room of an existing record cannot be changed, so the dropdown is locked and its
			// arrow hidden.
			_spacesDD.interactable=false;
			_spacesDDArrow.SetActive(false);

			rr_manager.instance.DebugLog("NEED TO EDIT DATA FOR "+_currentprojectdataid+":ADD"+_currentData+":"+rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].roomid);

			_headingSTR = "EDIT DATA";
			_buttonTXT.text = "UPDATE";

			// Select the option whose text equals the record's room name; if no option matches,
			// the dropdown value is left unchanged.
			for (int i = 0; i<_spacesDD.options.Count;i++)
			{
				string room = rrm_guestlocal.instance.GetSpace(rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].roomid);
				if (_spacesDD.options[i].text.Equals(room))
				{
					_spacesDD.value = i;
					break;
				}
			}
		
			 // Stored values are scaled by _measurementratio into display units; AddData divides
			 // by the same ratio before saving.
			 _floorL = rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].length * rr_manager.instance._measurementratio;
			 _floorW =  rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].width *  rr_manager.instance._measurementratio;
			_ceilingH = rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].height * rr_manager.instance._measurementratio;
			
			_floorLIF.text = _floorL.ToString("f2");
			_floorWIF.text = _floorW.ToString("f2");
			_ceilingHIF.text = _ceilingH.ToString("f2");

			// Split the total into feet and inches: for 150.5, (int)150.5/12 gives 12 feet and
			// 150.5 % 12 gives 6.50 inches.
			_floorLIF_ft.text = ((int)_floorL/12).ToString();
			_floorWIF_ft.text = ((int)_floorW/12).ToString();
			_ceilingHIF_ft.text = ((int)_ceilingH/12).ToString();

			_floorLIF_in.text = (_floorL%12f).ToString("f2");
			_floorWIF_in.text = (_floorW%12f).ToString("f2");
			_ceilingHIF_in.text = (_ceilingH%12f).ToString("f2");

			_commentsIF.text = rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].comment;
			
			rr_manager.instance.DebugLog("IMages "+rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].image+":");
			// The record keeps its photo names joined by "::", as AddData builds them, so
			// "a.jpg::b.jpg" gives two slots; empty pieces are skipped, and a record with no
			// photos still gets one blank slot.
			string [] images = Regex.Split(rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].image, @"\:\:");
			for (int i = 0; i<images.Length;i++)
			{
                if (!string.IsNullOrEmpty(images[i]))
                {
                    AddPhoto(images[i]);

                }

			}
            if (_photos.Count == 0)
            {
                AddPhoto(string.Empty);

            }
			// AddPhoto leaves the last added slot current, so reset to the first slot, which
			// AddPhoto kept visible, then refresh the counter and the sketch button.
			_currentphoto = 0;
			ChangePhoto(0);

			_startdate = rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].startdate;
			_enddate = rrm_LocalDatabase.instance.rrm_projectdatas[_currentData].enddate;

			if (_startdate != 0)
			{
				// Rebuild day/month/year from the yyyyMMdd digits: zero-based characters 6-7 are
				// the day, 4-5 the month and 0-3 the year.
				_startdateTXT.text =_startdate.ToString().Substring(6,2)+@"/"+_startdate.ToString().Substring(4,2)+@"/"+_startdate.ToString().Substring(0,4);
			}
			else
			{
				_startdateTXT.text =string.Empty;
			}

			if (_enddate != 0)
			{
				_enddateTXT.text =_enddate.ToString().Substring(6,2)+@"/"+_enddate.ToString().Substring(4,2)+@"/"+_enddate.ToString().Substring(0,4);
			}
			else
			{
				_enddateTXT.text =string.Empty;
			}	
		}
			
		setPosition(true, true, false);
	}

	/// <summary>
	/// Moves the current slot by v and wraps around the ends. With three photos, +1 from index 2
	/// reaches 3 and wraps to 0, and -1 from index 0 wraps to 2. A v of 0 just shows the current
	/// slot again and refreshes the counter and the sketch button.
	/// </summary>
	public void ChangePhoto(int v)
	{
		// With a single photo there is nowhere to move, so only the sketch button is updated and
		// the counter text is left as it is.
		if (_photos.Count == 1 && v != 0)
		{
			if (string.IsNullOrEmpty(_photos[0]._imageSTR))
			{
				_sketchButton.interactable = false;
			}
			else
			{
				_sketchButton.interactable = true;
			}
			return;
		}
		else
		{
			if (v!=0)
			{
				_photos[_currentphoto].Hide();
				
						_currentphoto =_currentphoto + v;
						if (_currentphoto < 0)
						{
							_currentphoto = _photos.Count-1;
						}
						else if (_currentphoto == _photos.Count)
						{
							_currentphoto = 0;
						}
			}

			_photos[_currentphoto].Show();
			
			// Sketching needs an image, so the button is enabled only when the shown slot has one.
			if (string.IsNullOrEmpty(_photos[_currentphoto]._imageSTR))
			{
				_sketchButton.interactable = false;
			}
			else
			{
				_sketchButton.interactable = true;
			}
		}
		_photoTXT.text = (_currentphoto+1).ToString()+"/"+_photos.Count.ToString();
		rr_manager.instance.DebugLog("ChangePhoto:"+_photos[_currentphoto]._imageSTR+":"+_photos[_currentphoto]._origimageSTR+":"+_photos[_currentphoto].tempimage);
	}
	
	/// <summary>
	/// Appends a slot and makes it current, up to 10 slots. An empty img makes a blank slot for a
	/// new picture. A file name makes a slot for an existing image, and its sketch name is the same
	/// name with a png extension.
	/// </summary>
	public void AddPhoto(string img)
	{
		if (_photos.Count == 10)
		{
			rr_manager.instance.ShowPopup("Add Data Error","Only 10 photos are allowed");
			return;
		}
		
		// Hide the slot being left before the new slot takes over _currentphoto.
		if (_photos.Count > 0)
		{
			_photos[_currentphoto].Hide();
		}

		_currentphoto = _photos.Count;
		photomanager photo = Instantiate(_pmPrefab);
		photo.transform.SetParent(_photoTRN, false);
		photo.gameObject.SetActive(true);
		// Each slot takes the next temp number, so no two slots share an rrmtemp_N file, even
		// after a delete.
		photo.tempimage = @"rrmtemp_"+(_tempcount++).ToString();
		
		if (string.IsNullOrEmpty(img))
		{
			photo._origimageSTR = string.Empty;
			photo._imageSTR = string.Empty;
			photo._sketchSTR = string.Empty;

			_sketchButton.interactable = false;
			// Only a blank slot added after the first one calls PressedPhoto; the blank slot made
			// by Setup does not.
			if (_photos.Count != 0)
			{
				photo.PressedPhoto();
			}
		}
		else
		{
			rr_manager.instance.DebugLog("ADDING IMAGE "+img+":");

			photo._origimageSTR = img;
			photo._imageSTR = img;
			photo._sketchSTR = Path.ChangeExtension(img, "png");

			// A file already at this slot's temp name, such as rrmtemp_3.png under _userPath, is
			// deleted before the slot shows the stored image.
			string tempfilename = Path.Combine(rr_manager.instance._userPath,  photo.tempimage+@".png");
			if (File.Exists(tempfilename))
			{
				File.Delete(tempfilename);
			}

			// Loaded slots after the first stay inactive until ChangePhoto shows them, so only the
			// first loaded image is visible.
			if (_photos.Count != 0)
			{
				photo.gameObject.SetActive(false);
			}
		}
						
		_photos.Add(photo);
		// New slots go first among the children of _photoTRN, while _photos keeps the order in
		// which slots were added.
		photo.transform.SetAsFirstSibling();
		
		// The new slot is both the last and the current one, so the counter reads count/count, for
		// example 3/3.
		_photoTXT.text = _photos.Count.ToString()+"/"+_photos.Count.ToString();
	}

	/// <summary>
	/// Discards the current slot only when it holds no image, and never removes the last remaining
	/// slot. It then shows the previous slot, wrapping from the first slot to the last.
	/// </summary>
	public void RemoveAddedPhoto()
	{
		if (string.IsNullOrEmpty(_photos[_currentphoto]._imageSTR))
		{
			if (_photos.Count != 1)
			{
				Destroy(_photos[_currentphoto].gameObject);
				_photos.RemoveAt(_currentphoto);
			}
			
			_currentphoto --;
			if (_currentphoto<0)
			{
				_currentphoto = _photos.Count-1;
			}
			_photos[_currentphoto].Show();
			if (string.IsNullOrEmpty(_photos[_currentphoto]._imageSTR))
			{
				_sketchButton.interactable = false;
			}
			else
			{
				_sketchButton.interactable = true;
			}
			_photoTXT.text = (_currentphoto+1).ToString()+"/"+_photos.Count.ToString();
		}
	}
	
	/// <summary>
	/// Removes the current photo. An image that came from the saved record is queued in
	/// _imagesToDelete rather than deleted now, so its files stay until the edit is saved. The last
	/// remaining slot is only cleared, never destroyed.
	/// </summary>
	public void DeletePhoto()
	{
		if (!string.IsNullOrEmpty(_photos[_currentphoto]._origimageSTR))
		{
			_imagesToDelete.Add(_photos[_currentphoto]._origimageSTR);
		}
		
		_photos[_currentphoto].ClearImage();
		if (_photos.Count == 1)
		{
			rr_manager.instance.DebugLog("SETTING INTERACTABLE "+true);
		}
		else
		{
			Destroy(_photos[_currentphoto].gameObject);
			_photos.RemoveAt(_currentphoto);
		}
		// Step back to the previous slot; with one slot left, 0 goes to -1 and wraps back to 0.
		_currentphoto --;
		if (_currentphoto<0)
		{
			_currentphoto = _photos.Count-1;
		}
		_photos[_currentphoto].Show();
		
		if (string.IsNullOrEmpty(_photos[_currentphoto]._imageSTR))
		{
			_sketchButton.interactable = false;
		}
		else
		{
			_sketchButton.interactable = true;
		}
		_photoTXT.text = (_currentphoto+1).ToString()+"/"+_photos.Count.ToString();
	}

	/// <summary>
	/// Validates the form and saves it. The checks run in this order and stop at the first failure
	/// with a popup: both dates set or both blank, start not before the project start, end not
	/// after the project end, start not after end, a room chosen, and all three measurements
	/// non-zero.
	/// </summary>
	public void AddData ()
	{
		if (_startdate == 0 && _enddate != 0)
		{
			rr_manager.instance.ShowPopup("Date Error","Please enter OR leave blank both dates.");
			return;
		}
		if (_startdate != 0 && _enddate == 0)
		{
			rr_manager.instance.ShowPopup("Date Error","Please enter OR leave blank both dates.");
			return;
		}
		if (_startdate != 0 && _enddate != 0)
		{
			if (_startdate < rr_manager.instance.GetCurrentStartDate())
			{
				rr_manager.instance.ShowPopup("Date Error","Estimated start date cannot be before Project start");
				return;
			}
			if (_enddate > rr_manager.instance.GetCurrentEndDate())
			{
				rr_manager.instance.ShowPopup("Date Error","Estimated end date cannot be after Project end");
                return;
			}
			if (_startdate > _enddate)
			{
				rr_manager.instance.ShowPopup("Date Error","Estimated start date cannot be after the end date");
				return;
			}
		}
		// Dropdown index 0 counts as no room chosen.
		if (_spacesDD.value!=0)
		{
			if (_floorL != 0 && _floorW !=0 && _ceilingH !=0)
			{
				//convert back to meters
				_floorL = _floorL / rr_manager.instance._measurementratio;
				_floorW = _floorW / rr_manager.instance._measurementratio;
				_ceilingH = _ceilingH / rr_manager.instance._measurementratio;
	
				// Upload every slot and join their names with "::" in slot order, the separator
				// that Setup splits on when the record is edited. A blank first slot gives an
				// empty leading piece, which Setup skips.
				string imagelist = _photos[0]._imageSTR;
								rr_manager.instance.UploadImage(_photos[0]._imageSTR, _photos[0]._origimageSTR, _photos[0].tempimage, _photos[0]._sketchSTR);
				
				if (_photos.Count >1)
				{
					for (int i = 1; i<_photos.Count;i++)
					{
						imagelist+="::"+_photos[i]._imageSTR;
					
						rr_manager.instance.UploadImage(_photos[i]._imageSTR, _photos[i]._origimageSTR, _photos[i].tempimage, _photos[i]._sketchSTR);
					}
				}
				
				_removePhotos = false;
				
				// The room id is looked up from the selected option's caption text, not from the
				// dropdown index.
				int id = rrm_guestlocal.instance.GetSpaceID(_spacesDD.captionText.text);
				if (_currentprojectdataid == 0)
				{
					rr_manager.instance._firebseAuth.SetEvent("add_space",_spacesDD.captionText.text,rr_manager.instance._currentUserEmail);

					StartCoroutine (rrm_Database.instance.AddProjectData(rr_manager.instance._currentProjectID, id ,_floorL, _floorW, _ceilingH, _commentsIF.text, _startdate, _enddate, imagelist, _addBTN, true, 0, -1));
				}
				else
				{
					rr_manager.instance.DebugLog("UPDAING PROJECT DATA IMAGE STRING IS "+imagelist);
					
					StartCoroutine (rrm_Database.instance.EditProjectData(rr_manager.instance._currentProjectID, _currentprojectdataid, id, _floorL, _floorW, _ceilingH, _commentsIF.text, _startdate, _enddate, imagelist, _addBTN, true));
					
					// Deletions queued by DeletePhoto are carried out only on this edit path;
					// RemoveUnwantedPhotos also resets _currentData and _currentprojectdataid to
					// 0.
					RemoveUnwantedPhotos();
				}
			}
			else
			{
				rr_manager.instance.ShowPopup("Data Error","Please add all measurements.");
			}
		}
		else
		{
			rr_manager.instance.ShowPopup("Data Error","Please select a space/room.");
		}
	}

	/// <summary>
	/// For each queued name, deletes the local copy under _userPath and starts a server delete,
	/// then does the same for the sketch overlay named with a png extension. The overlay step is
	/// skipped when the name already ends in png, since both names would be the same file.
	/// Afterwards the queue is cleared and both record ids are reset to 0, so the next Setup opens
	/// in add mode.
	/// </summary>
	public void RemoveUnwantedPhotos ()
	{
		for (int i = 0; i<_imagesToDelete.Count;i++)
		{
			if (!string.IsNullOrEmpty(_imagesToDelete[i]))
			{
				string fileNameOnDevice = Path.Combine(rr_manager.instance._userPath,  _imagesToDelete[i]);				
				rr_manager.instance.DebugLog("RemoveUnwantedPhotos CHECKING IMAGE "+fileNameOnDevice);
				if (File.Exists(fileNameOnDevice))
				{
					File.Delete(fileNameOnDevice);
				}
				StartCoroutine(rrm_Database.instance.DeleteImage(_imagesToDelete[i]));
				string overlayname = Path.ChangeExtension(_imagesToDelete[i], "png");
				if (!_imagesToDelete[i].Equals(overlayname))
				{
					string overlaynameondevice = Path.Combine(rr_manager.instance._userPath,  overlayname);


					rr_manager.instance.DebugLog("RemoveUnwantedPhotos CHECKING OVERLAY "+overlaynameondevice);
					if (File.Exists(overlaynameondevice))
					{
						File.Delete(overlaynameondevice);
					}
					
					StartCoroutine(rrm_Database.instance.DeleteImage(overlayname));
				}
			}
		}
		_imagesToDelete.Clear();
		_currentData = 0;
		_currentprojectdataid = 0;
	}

	/// <summary>
	/// Single-field handlers: text that fails to parse leaves the previous value, so a half-typed
	/// or empty entry does not reset it.
	/// </summary>
	public void ChangeLFloor(InputField inf)
	{
		float temp;
		if (float.TryParse(inf.text, out temp))
		{
			_floorL =float.Parse(inf.text);
		}		
	}

	public void ChangeWFloor(InputField inf)
	{
		float temp;
		if (float.TryParse(inf.text, out temp))
		{
			_floorW =float.Parse(inf.text);
		}
	}

	public void ChangeHCeiling(InputField inf)
	{
		float temp;
		if (float.TryParse(inf.text, out temp))
		{
			_ceilingH =float.Parse(inf.text);
		}
	}

	/// <summary>
	/// Combines the feet and inch fields into a total in inches. Inches of 12 or more roll into one
	/// extra foot with 0 inches, so 5 ft and 13.5 in becomes 6 ft 0 in, a total of 72. If either
	/// field fails to parse, the old total is kept. Both fields are then rewritten from the total,
	/// so bad text is replaced by the last good value.
	/// </summary>
	public void ChangeLFloor_ft_in()
	{
		float inches;
		int feet;
		if (int.TryParse(_floorLIF_ft.text, out feet))
		{
			if (float.TryParse(_floorLIF_in.text, out inches))
			{
				if (inches >= 12)
				{
					inches = 0;
					feet++;
				}
				_floorL = (feet*12f)+(inches);
			}	
		}

		_floorLIF_ft.text =((int)_floorL/12).ToString();
		_floorLIF_in.text =(_floorL%12f).ToString("f2");
	}

	/// <summary>
	/// Same feet-and-inch handling as ChangeLFloor_ft_in, applied to floor width.
	/// </summary>
	public void ChangeWFloor_ft_in()
	{
		float inches;
		int feet;
		if (int.TryParse(_floorWIF_ft.text, out feet))
		{
			if (float.TryParse(_floorWIF_in.text, out inches))
			{
				if (inches >= 12)
				{
					inches = 0;
					feet++;
				}
				_floorW = (feet*12f)+(inches);
			}	
		}
		
		
		_floorWIF_ft.text =((int)_floorW/12).ToString();
		_floorWIF_in.text =(_floorW%12f).ToString("f2");
	}

	/// <summary>
	/// Same feet-and-inch handling as ChangeLFloor_ft_in, applied to ceiling height.
	/// </summary>
	public void ChangeHCeiling_ft_in()
	{
		float inches;
		int feet;
		if (int.TryParse(_ceilingHIF_ft.text, out feet))
		{
			if (float.TryParse(_ceilingHIF_in.text, out inches))
			{
				if (inches >= 12)
				{
					inches = 0;
					feet++;
				}
				_ceilingH = (feet*12f)+(inches);
			}	
		}
		_ceilingHIF_ft.text =((int)_ceilingH/12).ToString();
		_ceilingHIF_in.text =(_ceilingH%12f).ToString("f2");
	}
	
	/// <summary>
	/// Opens the measuring help video through Application.OpenURL.
	/// </summary>
	public void HowToMeasure ()
	{
		Application.OpenURL("https://www.youtube.com/watch?v=dYs6LW4QEG0");
	}

	public void InspectionTool()
	{

	}


	/// <summary>
	/// Opens the start date picker. With no date set, the picker opens without a preset; otherwise
	/// it is preset to the stored date, split from yyyyMMdd into year, month and day.
	/// </summary>
	public void OnStartDate(UnityEngine.Object button)
	{
		if (_startdate == 0 )
		{
			OnStartDateFirst(button);
		}
		else
		{
			OnStartDatePredefined(button, int.Parse(_startdate.ToString().Substring(0,4)), int.Parse(_startdate.ToString().Substring(4,2)), int.Parse(_startdate.ToString().Substring(6,2)));
		}
	}
	
	/// <summary>
	/// Picking a date stores it both as label text in the user's date format and as a yyyyMMdd
	/// integer; cancelling clears it to 0 and puts back the placeholder label.
	/// </summary>
	public void OnStartDateFirst(UnityEngine.Object button) {
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), (val) => {
			_startdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
			_startdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			_startdate = 0;
			_startdateTXT.text =  @"START DATE";
		});
	}
	
	/// <summary>
	/// Cancelling here keeps _startdate and restores the label as it was before the picker opened.
	/// </summary>
	public void OnStartDatePredefined(UnityEngine.Object button, int y, int m, int d) {
		string olddate = _startdateTXT.text;
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y,m,d), (val) => {
			_startdateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);	
			_startdate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			_startdateTXT.text = olddate;
		});
	}

	/// <summary>
	/// Finish-date counterparts of the start date methods, with the same yyyyMMdd storage and the
	/// same cancel handling.
	/// </summary>
	public void OnEndDate(UnityEngine.Object button)
	{
		if (_enddate == 0 )
		{
			OnEndDateFirst(button);
		}
		else
		{
			OnEndDatePredefined(button, int.Parse(_enddate.ToString().Substring(0,4)), int.Parse(_enddate.ToString().Substring(4,2)), int.Parse(_enddate.ToString().Substring(6,2)));
		}
	}
	
	public void OnEndDateFirst(UnityEngine.Object button) {
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), (val) => {
			_enddateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);
			_enddate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			_enddate = 0;
			_enddateTXT.text =  @"FINISH DATE";
		});
	}
	
	public void OnEndDatePredefined(UnityEngine.Object button, int y, int m, int d) {
		string olddate = _enddateTXT.text;
		NativePicker.Instance.ShowDatePicker(rr_manager.instance.GetScreenRect(button as GameObject), NativePicker.DateTimeForDate(y,m,d), (val) => {
			_enddateTXT.text = NativePicker.ConvertToDateTime(val).ToString(rr_manager.instance._dateformatstring);	
			_enddate = int.Parse(NativePicker.ConvertToDateTime(val).ToString("yyyyMMdd"));
		}, () => {
			_enddateTXT.text = olddate;
		});
	}




}
