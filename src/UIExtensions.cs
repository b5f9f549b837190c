using UnityEngine;
using UnityEngine.UI;

namespace UIExtensions
{
    /// <summary>
    /// Shortcuts for UI images and rects.
    /// </summary>
    public static class UIExtensionMethods
    {
        /// <summary>
        /// Sets the alpha of the image's colour, keeping its red, green and blue.
        /// </summary>
        public static void SetAlpha(this Image image, float alpha)
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }

        /// <summary>
        /// Sets the rect's width and height, keeping its anchors.
        /// </summary>
        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
