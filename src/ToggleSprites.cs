using UnityEngine;

/// <summary>
/// The two icons of an on/off button.
/// </summary>
[System.Serializable]
public class ToggleSprites
{
    public Sprite onSprite;
    public Sprite offSprite;
}
