/*
 * A menu that turns the given InputManager off while it shows and back on as it goes, and slides
 * its inner panel into place when presented.
 */
using UnityEngine;
using MenuSystem;
using System;

public class Popup : Menu {
    public InputSystem.InputManager inputManager;

    public RectTransform innerPanel;

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();

        if (inputManager != null)
        {
            inputManager.isEnabled = false;
        }
    }

    internal override void OnMenuWillDisappear()
    {
        base.OnMenuWillDisappear();

        if (inputManager != null)
        {
            inputManager.isEnabled = true;
        }
    }

    internal override void Present(Action onComplete)
    {
        float finalPosition = innerPanel.anchoredPosition.y;
        // The panel starts at -3 times its resting y. Resting at 100, it starts at -300; resting
        // at 0, it starts at 0 and doesn't move.
        float windowHeight = -finalPosition * 3;

        innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, windowHeight);
        LeanTween.value(gameObject, value => {
            innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, value);
        }, windowHeight, finalPosition, 0.3f)
        .setEase(LeanTweenType.easeInCubic)
        .setOnComplete(
            () => { 
                // Snaps to the exact rest position before calling onComplete, which must not be
                // null.
                innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, finalPosition);
                onComplete(); 
            }
        );
    }
}
