using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short messages that rise from a point and fade out.
/// </summary>
public static class FloatingTextManager
{
    /// <summary>
    /// Puts a Text under toast (else the scene's Canvas) at position, moves it up by raiseDistance
    /// while it fades over duration seconds (1 by default), then destroys it and calls onComplete.
    /// </summary>
    public static void CreateFloatingText(string text, Vector3 position, int fontSize = 40,
        Color? textColor = null, float? duration = null, System.Action onComplete = null,
        GameObject toast = null, float raiseDistance = 50f, TextAnchor textAnchor = TextAnchor.MiddleCenter)
    {
        var go = new GameObject("FloatingText");
        Transform parent = toast != null ? toast.transform : null;
        if (parent == null)
        {
            var canvas = Object.FindObjectOfType<Canvas>();
            parent = canvas != null ? canvas.transform : null;
        }
        go.transform.SetParent(parent);
        go.transform.position = position;

        var label = go.AddComponent<Text>();
        label.text = text;
        label.fontSize = fontSize;
        label.alignment = textAnchor;
        Color color = textColor ?? Color.white;
        label.color = color;

        LeanTween.value(go, value =>
        {
            go.transform.position = position + Vector3.up * (raiseDistance * value);
            label.color = new Color(color.r, color.g, color.b, color.a * (1f - value));
        }, 0f, 1f, duration ?? 1f)
        .setOnComplete(() =>
        {
            Object.Destroy(go);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}
