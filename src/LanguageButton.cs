/*
 * Labels a button with the name of the language assigned to it, read once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour {

    [HideInInspector]
    public Language language;
    public Text nameText;

	void Start () {
        nameText.text = language.GetName();
	}
}
