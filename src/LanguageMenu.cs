/*
 * Popup that lists every available language as a button built from a prefab; choosing one switches
 * the localization language and closes the popup. Game time is frozen while it is fully shown.
 */
using System.Collections;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class LanguageMenu : Popup {

    public GameObject languageButtonPrefab;
    public ScrollRect scrollRect;
    public RectTransform content;

    void Start(){
        var languages = ServiceLocator.GetLocalization().availableLanguages;

        foreach(var lang in languages){
            var go = GameObject.Instantiate(languageButtonPrefab);

            // SetParent keeps the world transform, which can change the local scale, so the scale
            // is reset to one afterwards.
            go.transform.SetParent(content);
			go.transform.localScale = Vector3.one;

            var languageButton = go.GetComponent<LanguageButton>();
            languageButton.language = lang;

            var button = go.GetComponent<Button>();

            Language localLang = lang;

            button.onClick.AddListener(()=>{
                OnClickLanguage(localLang);
            });
        }

        // After two frames the list scrolls to normalized (1,1), its top end. Yielding null counts
        // rendered frames, so this still runs while timeScale is 0.
        StartCoroutine(PerformAfterFrame(2, ()=>{
            scrollRect.normalizedPosition = Vector2.one;
        }));
    }

	public void OnClose(){
		_menuManager.Pop ();
	}

    public void OnClickLanguage(Language language)
    {
        ServiceLocator.GetLocalization().ChangeLanguage(language);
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

    IEnumerator PerformAfterFrame(int count, System.Action work){
        for(int i = 0; i < count; i++){
            yield return null;
        }
        work();
    }
}
