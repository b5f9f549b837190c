/*
 * Wraps a spawned animation prefab and caches every child SpriteRenderer, inactive ones included,
 * so colour and visibility changes apply to all of them. Playback starts through the Animator's
 * "Merge" trigger.
 */
using UnityEngine;


public class MergeAnimation : MonoBehaviour
{
    #region Variables

    SpriteRenderer[] _allSpriteRenderers;

    #endregion

    #region MonoBehaviour Methods

    void Awake()
    {
        _allSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
    }

    #endregion

    #region Public Methods

    public void SetColor(Color color)
    {
        foreach (var spriteRenderer in _allSpriteRenderers)
        {
            spriteRenderer.color = color;
        }
    }

    public void SetVisible(bool isVisible)
    {
        foreach (var spriteRenderer in _allSpriteRenderers)
        {
            spriteRenderer.enabled = isVisible;
        }
    }

    public void Play()
    {
        GetComponent<Animator>().SetTrigger("Merge");
    }

    /// <summary>
    /// Hides the sprites and sets didFinish, which nothing here resets.
    /// </summary>
    public void OnAnimationEnd()
    {
        SetVisible(false);
        didFinish = true;
    }

    #endregion

    #region Public Properties

    public bool didFinish { get; private set; }

    #endregion

}
