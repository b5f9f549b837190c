/*
 * Full-screen dimming overlay used to highlight areas. Initialize hides it and creates an
 * off-screen mask renderer and a screen-sized fill sprite. MaskRects asks the renderer for a
 * texture built from the given rects and sets it on the image material as _MaskTex. It then calls
 * back one frame later. AnimateIn and AnimateOut fade the overlay's alpha over 0.2 seconds. Clear
 * frees the renderer and the generated sprite, so Initialize must run again before reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UIExtensions;
using Assets.Scripts.Framework.SceneAttach;

[RequireComponent(typeof(Image))]
public class UIMaskComponent : MonoBehaviour
{
    public GameObject maskRendererPrefab;
    public Color FillColor = Color.black;

    private Image _image;
    private UIMaskRenderer _maskRenderer;

    public void Initialize()
    {
        // Starts inactive and fully transparent, so the first AnimateIn fades it in from zero.
        gameObject.SetActive(false);

        // The renderer is reused across Initialize calls; Clear nulls it so the next Initialize
        // builds a new one.
        if (_maskRenderer == null)
        {
            this.CreateMaskRenderer();
        }

        _image = GetComponent<Image>();
        _image.SetAlpha(0f);

        CreateScreenFillImage();
    }

    public void Clear()
    {
        gameObject.SetActive(false);
        if (_maskRenderer != null)
        {
            DestroyImmediate(_maskRenderer.gameObject);
            _maskRenderer = null;
        }
        if (_image != null)
        {
            // Initialize makes the full-screen texture and sprite anew.
            Destroy(_image.sprite.texture);
            Destroy(_image.sprite);
            _image = null;
        }
    }

    public void AnimateIn(System.Action onComplete = null)
    {
		gameObject.SetActive(true);

		// Cancelling running tweens first keeps a fade-in and a fade-out from overlapping, so the
		// last call wins.
		LeanTween.cancel(gameObject);
        LeanTween.alpha(GetComponent<RectTransform>(), 1f, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(onComplete);
    }

    public void AnimateOut(System.Action onComplete = null)
    {
        LeanTween.cancel(gameObject);
        // Fading out does not deactivate the object; it stays active at alpha 0 until MaskRects or
        // Clear deactivates it.
        LeanTween.alpha(GetComponent<RectTransform>(), 0f, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(onComplete);
    }

    private void CreateMaskRenderer()
    {
        GameObject go = Instantiate(maskRendererPrefab);

        // hide it for giggles
        go.transform.position = new Vector3(2000f, 2000f);

        _maskRenderer = go.GetComponent<UIMaskRenderer>();

        go.SetActive(false);
    }

    private void CreateScreenFillImage()
    {
        // The texture matches the screen size at creation and is not rebuilt if the screen size
        // changes later.
        _image.sprite = Sprite.Create(new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false), 
            new Rect(0f, 0f, Screen.width, Screen.height), Vector2.one);
        _image.material.SetColor("_Color", FillColor);
        _image.SetMaterialDirty();
    }

    public void MaskRects(Rect[] rects, System.Action OnReady = null)
    {
        // The overlay stays hidden while the renderer works and shows again only through
        // AnimateIn, as the tutorial's OnMaskReady calls it.
        gameObject.SetActive(false);
        _maskRenderer.gameObject.SetActive(true);
        _maskRenderer.RenderTextureWithMasks(rects, (Texture texture) =>
        {
            OnRenderComplete(texture, OnReady);
        });
    }

    private void OnRenderComplete(Texture texture, System.Action onReady)
    {
        _image.material.SetTexture("_MaskTex", texture);
        _image.material.SetColor("_Color", FillColor);
        _image.SetMaterialDirty();

        // The yield in OnRenderEndFrame delays onReady by one frame after the material change.
        SceneAttachment.AttachCoroutine(OnRenderEndFrame(onReady));
    }

    private IEnumerator OnRenderEndFrame(System.Action onReady)
    {
        yield return null;
        if (onReady != null)
        {
            onReady();
        }
    }
}
