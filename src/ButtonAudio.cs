/*
 * Plays a sound effect whenever the Button on the same GameObject is clicked: SILENT plays
 * nothing, DEFAULT plays CLICK, and any other effect plays itself.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Framework.Services;

public class ButtonAudio : MonoBehaviour
{
	public AudioService.Dictionary.Effect effect;

    void Awake()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
		if (effect == AudioService.Dictionary.Effect.SILENT)
			return;
			
		if (effect == AudioService.Dictionary.Effect.DEFAULT)
			ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.CLICK);
		else	
			ServiceLocator.GetAudio().PlayEffect(effect);
    }
}
