/*
 * Base for menus that grow out of another rectangle. Present snaps this rect to the size of
 * initiatingRect, hides the content and turns off the current EventSystem. It then asks the
 * subclass to animate from the closed size to the extended size, and content and input return only
 * in the completion callback. Close hides the content and plays the same animation backwards,
 * popping the menu when it ends. Subclasses supply the animation and both sizes.
 */
using System;
using MenuSystem;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ExpandingMenu : Menu
{
            public RectTransform content;
			public RectTransform initiatingRect;
            protected RectTransform _rectTransform;
            protected Vector2 _closedSize;
            protected Vector2 _extendedSize;
            protected float _duration = 0.1f;
			
            protected abstract void Animate(Vector2 initialSize, Vector2 finalSize, float duration, Action onComplete);
            protected abstract Vector2 GetExtendedSize();
            protected abstract Vector2 GetClosedSize();

            protected virtual void Awake()
            {
                _rectTransform = GetComponent<RectTransform>();
                // The extended size is fixed once here, while the closed size is recomputed in
                // each Present after the rect has been resized to the initiating rect.
                _extendedSize = GetExtendedSize();
            }

			protected void Close(){
				content.gameObject.SetActive (false);
       			Animate(_extendedSize,_closedSize, _duration, () =>
	    		{
	                content.gameObject.SetActive(false);
                    _menuManager.Pop();
	    		});
			}

            internal override void Present(Action onComplete)
            {
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initiatingRect.sizeDelta.x);
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initiatingRect.sizeDelta.y);
                _closedSize = GetClosedSize();

                content.gameObject.SetActive(false);

                var eventSystem = EventSystem.current;
                eventSystem.enabled = false;
                Animate(_closedSize, _extendedSize, _duration, () =>
                {
                    content.gameObject.SetActive(true);
                    eventSystem.enabled = true;
                    onComplete();
                });
            }
}
