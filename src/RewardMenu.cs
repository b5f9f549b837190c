/*
 * A popup that freezes game time (timeScale 0) once shown and sets it back to 1 when gone; OnClose
 * pops it.
 */
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;

public class RewardMenu : Popup {

    public Text infoText;
    public Text priceText;

    public void OnClose()
    {
        _menuManager.Pop();
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        Time.timeScale = 0f;
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();
        Time.timeScale = 1f;
    }
}
