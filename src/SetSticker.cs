/*
 * A UI button that puts a DrawingCanvas in sticker mode with its texture, which the next press on
 * the canvas stamps.
 */
using UnityEngine;

public class SetSticker : MonoBehaviour
{
    public Texture2D texture;
    public DrawingCanvas drawingCanvas;
	
	public void OnClick()
	{
		if(drawingCanvas == null)
		{
			Debug.LogError("No DrawingCanvas assigned to button", gameObject);
			return;
		}
		drawingCanvas.ToggleSticker(texture);
	}
}
