/*
 * Global loading indicator controlled through static Show and Hide. Awake stores the instance and
 * hides it, so an instance must have run Awake before either call; the most recently awakened
 * instance is the one shown.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
    private static LoadingCircle _instance;
    public static bool isVisible { get; private set; }

    void Awake()
    {
        _instance = this;

        gameObject.SetActive(false);
    }

    public static void Show()
    {
        _instance.gameObject.SetActive(true);
        isVisible = true;
    }

    public static void Hide()
    {
        _instance.gameObject.SetActive(false);
        isVisible = false;
    }
}
