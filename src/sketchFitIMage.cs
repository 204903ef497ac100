/*
 * Shows a texture in a RawImage and sizes the first layout element from the container's laid-out
 * rect. A landscape texture is turned 90 degrees and fitted to height h: 800 by 400 with h 300
 * gives 300 by 150 before rotation. Portrait textures fit h, and square ones fit w.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class sketchFitIMage : MonoBehaviour
{
	public RectTransform _rectt;
	public LayoutElement[] _lyo;
	public RawImage _image;
	public float w, h, ratio;

	public IEnumerator Setup(Texture2D tex = null)
	{

		_image.texture = tex;

		// Waits for the end of the frame so the rect reports its laid-out size.
		yield return new WaitForEndOfFrame ();

		w = _rectt.rect.width;
		h = _rectt.rect.height;

		if (_image.texture != null) {


			if (_image.texture.width > _image.texture.height) {

				_image.transform.localEulerAngles = new Vector3 (0, 0, 90);
				ratio = (float)_image.texture.height / _image.texture.width;

				_lyo [0].preferredWidth = h;
				_lyo [0].preferredHeight = h * ratio;

			} else {

				_image.transform.localEulerAngles = new Vector3 (0, 0, 0);
				ratio = (float)_image.texture.width / _image.texture.height;
			
				if (_image.texture.width == _image.texture.height) {
				
					_lyo [0].preferredHeight = w;
					_lyo [0].preferredWidth = w ;
				} else {
				
					_lyo [0].preferredHeight = h;
					_lyo [0].preferredWidth = h * ratio;
				}
			}

		}

	}
}
