/*
 * Animates a hint finger sprite through an endless coroutine started in Awake. PlayTap and
 * PlayDrag pick one of two exclusive modes and save the current position as home, and the loop
 * reads these flags on each pass. Tap mode pulses the scale twice and shows a "Tap!" floating
 * text. Drag mode tweens the finger to the target, then snaps it home. Hide pauses both modes,
 * because the loop only animates while the renderer is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Finger : MonoBehaviour {
    private bool _playTap;
    private bool _playDrag;

    private Vector3 _initialPosition;
    private Vector3 _to;
    private SpriteRenderer _spriteRenderer;
    public GameObject rootCanvas;

    void Awake() {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Home is where the finger stands until a play call saves another.
        _initialPosition = transform.position;
        StartCoroutine(AnimationLoop());
    }

    public void PlayTap() {
        _playTap = true;
        _playDrag = false;
        _initialPosition = transform.position;
    }

    public void PlayDrag(Vector2 to) {
        _playDrag = true;
        _playTap = false;
        // The Vector2 target becomes a Vector3 with a z of 0.
        _to = to;
        _initialPosition = transform.position;
    }

    public void Show() {
        if (_spriteRenderer != null) {
            _spriteRenderer.enabled = true;
        }
    }

    public void Hide() {
        if (_spriteRenderer != null) {
            _spriteRenderer.enabled = false;
        }
    }

    private IEnumerator AnimationLoop() {
        while (true) {
            if (_playTap && _spriteRenderer.enabled == true) {
                for (int i = 0; i < 2; i++) {
                    // Zoom-in effect
                    transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    yield return new WaitForSeconds(0.4f);
                    // A mode change during a wait ends the pulses early and keeps the last scale.
                    if (!_playTap) {
                        break;
                    }
                    FloatingTextManager.CreateFloatingText("Tap!", gameObject.transform.position + new Vector3(0f, 3f, 0f), 80, null, null, null, rootCanvas, 1f, TextAnchor.MiddleCenter);
                    // Zoom-out effect
                    transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    yield return new WaitForSeconds(0.4f);
                    if (!_playTap) {
                        break;
                    }
                }
            }

            if (_playDrag && _spriteRenderer.enabled == true) {
                transform.localScale = new Vector3(1f, 1f, 1f);
                yield return new WaitForSeconds(0.5f);
                if (!_playDrag) {
                    // Skipping the final yield is fine because a wait has already passed.
                    continue;
                }

                // Finger drags the starting block!
                LeanTween.move(gameObject, _to, 0.5f);
                
                // Stay on drag state for a while then restore the original state
                yield return new WaitForSeconds(0.8f);
                // Timeline: a 0.5 s tween plus a 0.3 s rest at the target, then an instant snap
                // home.
                transform.position = _initialPosition;
                if (!_playDrag) {
                    continue;
                }
            } else {
                // Outside drag mode the finger is pinned home every frame.
                transform.position = _initialPosition;
            }
            // Without this yield, an idle pass would loop forever within one frame.
            yield return null;
        }
    }
}
