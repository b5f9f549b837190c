using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UIExtensions;

/// <summary>
/// Renders a copy of the main camera into a screen-sized texture, with mask squares placed under
/// the container before each render.
/// </summary>
public class UIMaskRenderer : MonoBehaviour {
	
	public Camera renderCamera;
	//We render into this render texture containing the background
	private RenderTexture _renderTexture;
	//Container of masks
	public RectTransform container;
    public GameObject maskSquarePrefab;

    private List<RectTransform> _masks = new List<RectTransform>();

	//Gets the rendered texture
	public RenderTexture GetRenderTexture(){
		return _renderTexture;
	}

	public void Start(){
		// Copying from the main camera first gives the same projection and settings; the depth and
		// position set after it override the copied values.
		renderCamera.CopyFrom (Camera.main);
		//Set the depth just one smaller then the main camera
        renderCamera.depth = Camera.main.depth - 1;
        renderCamera.transform.localPosition = new Vector3(0, 0, renderCamera.transform.localPosition.z);
        CreateRenderTexture ();
	}

    public void RenderTextureWithMasks(Rect[] rects, Action<Texture> onRenderComplete)
    {
        StartCoroutine(RenderTextureCoroutine(rects, onRenderComplete));
    }

    //Creates the render texture.
    private void CreateRenderTexture(){
		// Sized to the screen at the moment of creation, with a 24-bit depth buffer.
		_renderTexture = new RenderTexture (Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32); 
		renderCamera.targetTexture = _renderTexture;
	}

	//Resets the render texture..
	private void ClearRenderTexture(){
		renderCamera.targetTexture = null;
		// The camera lets go of the texture first, so it never points at the texture being
		// destroyed.
		DestroyImmediate (_renderTexture);
		_renderTexture = null;
	}

    private IEnumerator RenderTextureCoroutine(Rect[] rects, Action<Texture> onRenderComplete)
    {
        // Each yield lets one frame pass, so old masks are gone and new masks are laid out before
        // the camera renders.
        ClearMasks();

        yield return null;

        AddSquareMaskOn(rects);

        yield return null;

        onRenderComplete(Render());
    }

    private void ClearMasks()
    {
        for (int i = 0; i < _masks.Count; i++)
        {
            if (_masks[i] != null)
            {
                _masks[i].SetParent(null);
                DestroyImmediate(_masks[i].gameObject);
            }
        }

        if (_masks.Count > 0)
        {
            _masks.Clear();
        }
    }

	//Renders the RenderCamera to the _renderTexture
	private Texture Render(){

		//Recreate the render texture in case it has been lost
		if(_renderTexture == null){
			CreateRenderTexture();
		}

        renderCamera.Render ();

		return _renderTexture;
	}

    private void AddSquareMaskOn(Rect[] rects)
    {
        for (int i = 0; i < rects.Length; i++)
        {
            AddSquareMaskOn(rects[i]);
        }
    }

    private void AddSquareMaskOn(Rect rect)
    {
        var maskObj = Instantiate(maskSquarePrefab, Vector3.zero, Quaternion.identity);

        if (maskObj != null)
        {
            var maskRect = maskObj.GetComponent<RectTransform>();

            maskRect.SetParent(container);
			maskRect.localScale = Vector3.one;

            maskRect.SetSize(new Vector2(rect.width, rect.height));
            maskRect.transform.localPosition = Vector3.zero;
            // Rect x and y become the anchored position, so they are in the container's anchor
            // space, not screen pixels.
            maskRect.anchoredPosition = new Vector3(rect.x, rect.y);

            _masks.Add(maskRect);
        }
    }

	//Render Texture needs to be released
	public void OnDestroy(){
        ClearMasks();

		if (_renderTexture != null) {
			ClearRenderTexture ();
		}
	}

}
