/*
 * Gives every Button under the assigned canvases, inactive ones included, a ButtonAudio component
 * in Awake. Buttons that already have one are skipped, so none gets two click handlers.
 */
using UnityEngine;
using UnityEngine.UI;


using Assets.Scripts.Framework.Services;

public class AudioManager : MonoBehaviour
{

    public Canvas[] canvases;

    void Awake()
    {
        foreach (var canvas in canvases)
        {
            var buttonsInCanvas = canvas.GetComponentsInChildren<Button>(true);
            foreach (var button in buttonsInCanvas)
            {
                if(button.GetComponent<ButtonAudio>() == null)
                {
                    button.gameObject.AddComponent<ButtonAudio>();
                }
            }
        }
    }

}
