// Stands in for the Unity engine's UI: Graphic, Image, Text, Button, ScrollRect, the EventSystem and
// UnityEvent. Nothing is laid out or drawn; the start reads texts and presses buttons through onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI elements that draw: a colour and a material.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        private Material _material;

        public Color color { get; set; } = Color.white;
        public Material material { get => _material ?? (_material = new Material()); set => _material = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public void SetMaterialDirty() { }
    }

    /// <summary>
    /// Shows a sprite, possibly partly filled.
    /// </summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;

        // Sizes the rect to the sprite's size.
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    /// <summary>
    /// Shows a string.
    /// </summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    /// <summary>
    /// A button; the start presses it by invoking onClick when it is interactable.
    /// </summary>
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// The event a click raises.
        /// </summary>
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// A scrolling view; only its scroll position is kept.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Routes UI input; while disabled, the start ignores button presses.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void Awake()
        {
            current = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(current, this)) current = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// A list of listeners called in the order they were added.
    /// </summary>
    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }

        // A copy for an instantiated object: listeners on objects inside the copied hierarchy are
        // moved to their copies.
        internal UnityEvent CopyFor(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var listener in _listeners)
            {
                var target = listener.Target as Object;
                copy._listeners.Add(ReferenceEquals(target, null) ? listener
                    : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(target), listener.Method));
            }
            return copy;
        }
    }
}
