/*
 * Scene entry point. Awake sets up game and menu configuration and creates a PauseFixer unless one
 * exists. Update passes Escape to the menu while no loading circle shows. OnDestroy tears the menu
 * down.
 */
using UnityEngine;
using MenuSystem;

public class Main : MonoBehaviour
{
	// prefabs
    public GameObject parseInitializerPrefab;
    public GameObject saveManagerPrefab;
    public MenuManager menuManager;

    private void Awake()
    {
        Assets.Scripts.Game.Config.Initialize();
        MergedConfig.InitializeMenu();

        if (!PauseFixer.isInitialized)
        {
            GameObject go = new GameObject("Pause Fixer");
            go.AddComponent<PauseFixer>();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !LoadingCircle.isVisible)
        {
            menuManager.HandleBackButton();    
        }
    }

    void OnDestroy() 
    {
        MergedConfig.DestroyMenu();
    }
}
