/*
 * Panel whose text slides upward by two local units each frame, restarting from zero every time
 * the menu system presents it; its close button pops it off the menu stack.
 */
using System;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
public class AboutUsPanel : Menu
{
    public GameObject TextContainer;
    public GameObject SlidingText;
    public Button CloseButton;

    private float PosY;
    internal override void Present(Action onComplete)
    {
        PosY = 0;
        onComplete();
    }

    private void Start()
    {
        CloseButton.onClick.AddListener(OnClose);
    }

    private void OnClose()
    {
        _menuManager.Pop();
    }

    void Update()
    {
        // The step is per frame, so the scroll speed follows the frame rate.
        PosY = PosY + 2;
        SlidingText.transform.localPosition = new Vector3(0f, PosY, 0f);
    }
}
