using System;
using UnityEngine;

/// <summary>
/// Makes an image of a GameObject for sharing. There is no renderer here, so the image holds only
/// the background colour.
/// </summary>
public static class GameObjectRenderer
{
    /// <summary>
    /// Hands onRendered a width by height texture filled with backgroundColor, then destroys the
    /// overlay. offset and scale place the target in the picture, which has nothing to draw here.
    /// </summary>
    public static void RenderGameObject(GameObject target, int width, int height, Action<Texture2D> onRendered,
        Vector3 offset, Vector3 scale, Color backgroundColor, GameObject overlay = null)
    {
        var texture = new Texture2D(width, height);
        var pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = backgroundColor;
        }
        texture.SetPixels(pixels);
        texture.Apply();

        onRendered(texture);

        if (overlay != null)
        {
            UnityEngine.Object.Destroy(overlay);
        }
    }
}
