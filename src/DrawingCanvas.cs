/*
 * Lets the user sketch on a RawImage by sending pointer events into a TextureDrawingAux, and saves
 * or clears the sketch for rr_manager's current photo. Start sizes the drawing texture after the
 * first frame's layout. A press draws a dot or stamps a sticker at once, while a drag stores a
 * segment that Update draws. Tool and colour methods set the shared mode, size and colour and tint
 * the matching highlight in _selected. ShowHide reloads the PNG named by FILENAME on opening, and
 * on closing wipes the texture and forgets the name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class DrawingCanvas : MonoBehaviour
{
    /// <summary>
    /// Name of the sketch PNG inside rr_manager.instance._userPath; empty means the sketch has no
    /// file yet, so SaveToFile derives one.
    /// </summary>
    public string FILENAME;
    public RawImage imageCanvas;
    public TextureDrawingAux textureDrawingAux;
    public sketchFitIMage _sketchUnderImage;
    public GameObject showhide;

    /// <summary>
    /// Highlight images: slots 0 to 5 go with colour buttons, 6 to 8 with pencil sizes 5, 10 and
    /// 20, and 9 with the eraser, so the array needs at least ten entries.
    /// </summary>
    public UnityEngine.UI.Image[] _selected;
    /// <summary>
    /// Entry 0 tints the chosen slot, entry 1 every other slot in the same group.
    /// </summary>
    public Color[] _selectedCLR; 
    public Color eraseColor = Color.white;

    public void ShowHide(bool v)
    {
        showhide.SetActive(v);
        if (v == false)
        {
            FILENAME=string.Empty;
            textureDrawingAux.Clear(eraseColor);
            rr_manager.instance._ncdt.ChangePhoto(0); 
        }
        else
        {
            rr_manager.instance.DebugLog("SAVED FILE IS " + FILENAME); 
            // Starts with the size 5 pencil, as at the first opening, and highlights it.
            TogglePencilWithSize(5); 

        // Only a sketch saved earlier is reloaded; otherwise the canvas stays as the last Clear
        // left it.
        if (File.Exists(rr_manager.instance._userPath+"/"+FILENAME))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(rr_manager.instance._userPath+"/"+FILENAME);
            Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            tex.LoadImage(bytes);
            rr_manager.instance.DebugLog("DrawingCanvas OVERLAY DIMENSIONS:" + tex.width + ":" + tex.height); 
            // Centres the loaded image with integer halves: an 800-wide canvas and a 600-wide
            // image give x = 400 - 300 = 100.
            textureDrawingAux.DrawTexture(textureDrawingAux.Width / 2 - tex.width / 2, textureDrawingAux.Height / 2 - tex.height / 2, tex);
            Destroy(tex);

        }


        }


    }
 
    public void SelectColorSelected(int v)
    {
        // The first six slots are colour buttons; a v outside 0 to 5 leaves all of them
        // unhighlighted.
        for (int x=0;x<6;x++)
        {
            if(x == v )
            {
                _selected[x].color=_selectedCLR[0]; 
            }
            else _selected[x].color = _selectedCLR[1];
        }
    }

    public void SelectPencilSelected(int v)
    {
        // Starts at 6 so the colour highlights are untouched; v is an absolute index into
        // _selected.
        for (int x = 6; x < _selected.Length; x++)
        {
            if (x == v)
            {
                _selected[x].color = _selectedCLR[0];
            }
            else _selected[x].color = _selectedCLR[1];
        }
    }
    public enum Mode
    {
        Pencil,
        Eraser,
        Sticker,
    }

    private Mode mode;

    private Vector2 pencilFrom;
    private Vector2 pencilTo;
    private bool drawPencil;

    private int drawingSize = 5;
    private Color drawingColor = Color.black;
    private Texture2D stickerTexture;

    private void Start()
    {
        StartCoroutine(SetupStart()); 
    }
    public IEnumerator SetupStart()
    {
        // Waiting for the end of the frame lets layout give the RectTransform its final size
        // before it is read.
        yield return new WaitForEndOfFrame();
        // Rect size is cut to whole pixels; an assigned texture's own size replaces it, so the
        // sketch matches that image pixel for pixel.
        int width = (int)imageCanvas.rectTransform.rect.width;
        int height = (int)imageCanvas.rectTransform.rect.height;
        if (imageCanvas.texture != null)
        {
            width = imageCanvas.texture.width;
            height = imageCanvas.texture.height;
        }
        textureDrawingAux = new TextureDrawingAux(width, height, 1);
        textureDrawingAux.Clear(eraseColor);
        if (imageCanvas.texture != null)
        {
            textureDrawingAux.texture = imageCanvas.texture as Texture2D;
        }
        imageCanvas.texture = textureDrawingAux.Texture;

}
    void Update () {
		//Draw to the pencil
		if(drawPencil)
		{
			Color color = mode == Mode.Eraser ? eraseColor : drawingColor;
			// The flag is cleared before drawing, so each stored segment is drawn once; more drags
			// in the same frame overwrite pencilFrom and pencilTo first.
			drawPencil = false;

			textureDrawingAux.DrawPencil(pencilFrom, pencilTo, drawingSize, color, mode == Mode.Eraser);
		}        
	}
    public void TogglePencilWithSize(int size)
    {
        mode = Mode.Pencil;
        drawingSize = size;
        // Sizes other than 5, 10 and 20 change the brush but leave the previous highlight in
        // place.
        if (size == 5) SelectPencilSelected(6);
        if (size == 10) SelectPencilSelected(7);
        if (size == 20) SelectPencilSelected(8);
    }

	public void ToggleSticker(Texture2D sticker)
	{
		mode = Mode.Sticker;
		stickerTexture = sticker;
	}
	
	public void ToggleEraserWithSize(int size)
	{
		mode = Mode.Eraser;
		drawingSize = size;
        SelectPencilSelected(9);
    }
	
	public void SetColor(Color color,int id)
	{
		drawingColor = color;
        SelectColorSelected(id);
    }

	//Clear All Button OnClick Event
	public void ClearCanvas()
	{
        rr_manager.instance.DebugLog("ClearCanvas " +FILENAME + ":");
        // A file already on disk is queued in _imagesToDelete rather than removed here.
        if (File.Exists(Path.Combine(rr_manager.instance._userPath, FILENAME)))
        {
            rr_manager.instance._ncdt._imagesToDelete.Add(FILENAME); 
        }
        textureDrawingAux.Clear(eraseColor);
        rr_manager.instance._ncdt._photos[rr_manager.instance._ncdt._currentphoto]._sketchSTR = string.Empty;
        rr_manager.instance._ncdt.TurnOffSketch();
        // Hiding also empties FILENAME, so a later save derives a new name.
        ShowHide(false);
    }
	
	//Download Button OnClick Event
	public void SaveToFile()
	{
        rr_manager.instance.DebugLog("SAVING " + FILENAME); 
        if (!string.IsNullOrEmpty(FILENAME))
        {
            textureDrawingAux.SaveToFile(FILENAME);
        }
        else
        {
            // A first save names the file after the current photo's tempimage, so "abc" becomes
            // "abc.png", and records it in _sketchSTR.
            FILENAME = rr_manager.instance._ncdt._photos[rr_manager.instance._ncdt._currentphoto].tempimage + ".png";
            rr_manager.instance._ncdt._photos[rr_manager.instance._ncdt._currentphoto]._sketchSTR = FILENAME;
            textureDrawingAux.SaveToFile(FILENAME);

        }
        ShowHide(false);
    }
	
	//Setup events
	public void OnPointerDown(BaseEventData eventData)
	{
		PointerEventData pointerData = eventData as PointerEventData;
		Vector2 localPos;
		// The call fails only when the point cannot be projected onto the rect's plane; a touch
		// outside the rectangle still maps to coordinates below 0 or past Width and Height.
		if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(imageCanvas.rectTransform, pointerData.position, pointerData.pressEventCamera, out localPos))
		{
			return;
		}
		Vector2 offsetLocalPos;
		// Shifts from pivot-relative to bottom-left origin. With width 800 and pivot 0.5, local x
		// -400 becomes 0; then rect units are scaled to the drawing texture's pixels.
		offsetLocalPos.x = (localPos.x + imageCanvas.rectTransform.pivot.x * imageCanvas.rectTransform.rect.width) * textureDrawingAux.Width / imageCanvas.rectTransform.rect.width;
		offsetLocalPos.y = (localPos.y + imageCanvas.rectTransform.pivot.y * imageCanvas.rectTransform.rect.height) * textureDrawingAux.Height / imageCanvas.rectTransform.rect.height;

        Debug.Log(imageCanvas.rectTransform.pivot.x + ":" + imageCanvas.rectTransform.pivot.y); 
        Debug.Log(imageCanvas.rectTransform.rect.width + ":" + imageCanvas.rectTransform.rect.height);
        Debug.Log(offsetLocalPos.x + ":" + offsetLocalPos.y);
		Color color = mode == Mode.Eraser ? eraseColor : drawingColor;

		//Draw to the canvas; a sticker is laid centred where touched
		if(mode == Mode.Sticker)
		{
			textureDrawingAux.DrawTexture(Mathf.RoundToInt(offsetLocalPos.x) - stickerTexture.width / 2, Mathf.RoundToInt(offsetLocalPos.y) - stickerTexture.height / 2, stickerTexture);
			return;
		}
		textureDrawingAux.DrawCircleFill(Mathf.RoundToInt(offsetLocalPos.x), Mathf.RoundToInt(offsetLocalPos.y), drawingSize, color, mode == Mode.Eraser);
	}
	
	public void OnPointerDrag(BaseEventData eventData)
	{
		// A sticker is stamped once per press, so drags do nothing in this mode.
		if(mode == Mode.Sticker)
		{
			return;
		}
		
		PointerEventData pointerData = eventData as PointerEventData;
		Vector2 localPos;
		if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(imageCanvas.rectTransform, pointerData.position, pointerData.pressEventCamera, out localPos))
		{
			return;
		}
		Vector2 localPosPrev;
		// The previous position is rebuilt from the drag delta so the segment joins this event to
		// the last one.
		if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(imageCanvas.rectTransform, pointerData.position - pointerData.delta, pointerData.pressEventCamera, out localPosPrev))
		{
			return;
		}
		
		// Same mapping as OnPointerDown: a 512-wide rect with pivot 0.5 over a 1024-wide texture
		// turns local x 0 into (0 + 256) * 1024 / 512 = 512.
		pencilFrom.x = (localPosPrev.x + imageCanvas.rectTransform.pivot.x * imageCanvas.rectTransform.rect.width) * textureDrawingAux.Width / imageCanvas.rectTransform.rect.width;
		pencilFrom.y = (localPosPrev.y + imageCanvas.rectTransform.pivot.y * imageCanvas.rectTransform.rect.height) * textureDrawingAux.Height / imageCanvas.rectTransform.rect.height;

        pencilTo.x = (localPos.x + imageCanvas.rectTransform.pivot.x * imageCanvas.rectTransform.rect.width) * textureDrawingAux.Width / imageCanvas.rectTransform.rect.width;
        pencilTo.y = (localPos.y + imageCanvas.rectTransform.pivot.y * imageCanvas.rectTransform.rect.height) * textureDrawingAux.Height / imageCanvas.rectTransform.rect.height;

        drawPencil = true;
	}
}
