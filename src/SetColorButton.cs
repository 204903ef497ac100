/*
 * A UI button that sends its colour and highlight slot to a DrawingCanvas; with starton set it
 * applies itself in Start, giving the canvas its first colour.
 */
using UnityEngine;

public class SetColorButton : MonoBehaviour
{
    public Color color;
    public int id;
    public DrawingCanvas drawingCanvas;
    public bool starton;

    private void Start()
    {
        if (starton) OnClick();
    }
    public void OnClick()
    {
        if (drawingCanvas == null)
        {
            Debug.LogError("No DrawingCanvas assigned to button", gameObject);
            return;
		}
		drawingCanvas.SetColor(color,id);
	}
}
