/*
 * Popup that shows a message with either a single okay button or a cancel and tick pair.
 * ShowActionButtons adds the caller's callback to the tick button, and OnMenuDidDisappear removes
 * all of its listeners so callbacks do not pile up across uses. Game time is frozen after the
 * popup finishes appearing and set back to 1 once it has disappeared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GenericPopup : Popup {

    public Text infoText;
    public Button okayButton;
    public Button cancelButton;
    public Button tickButton;

	public void OnClose(){
		_menuManager.Pop ();
	}

    public void ShowSingleButton()
    {
        okayButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        tickButton.gameObject.SetActive(false);
    }

    public void ShowActionButtons(UnityEngine.Events.UnityAction callback)
    {
        okayButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        tickButton.gameObject.SetActive(true);
        tickButton.onClick.AddListener(callback);
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();

        Time.timeScale = 0f;
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();

        tickButton.onClick.RemoveAllListeners();

        Time.timeScale = 1f;
    }
}
