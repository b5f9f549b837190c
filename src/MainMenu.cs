/*
 * Root screen that shows the high score and coin balance, kept current through listeners
 * registered in Start and removed in OnDestroy. Play loads the scene at build index 1
 * asynchronously, store and settings are pushed onto the menu stack, and back quits the
 * application.
 */
using MenuSystem;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts.Framework.Services;

public class MainMenu : Menu {

	public Button playButton;
	public Button storeButton;
	public Button fbButton;
	public Button rateButton;
	public Button settingsButton;

	public RectTransform fbOpenPanel;

    public Text highScoreText;
    public Text coinText;
    public Text coinTitleText;

    void Start(){
		// Limits input to a single touch from here on, in every later scene as well.
		Input.multiTouchEnabled = false;
        
        highScoreText.text = ServiceLocator.GetHighScore().GetHighScore().ToString();
        coinText.text = ServiceLocator.GetFinance().GetBalance().ToString();

        ServiceLocator.GetHighScore().AddListener(OnScoreUpdate);
        
        ServiceLocator.GetFinance().AddBalanceUpdateListener(OnBalanceUpdate);
		
        UpdateCoinColor();
    }

    void OnDestroy(){
        ServiceLocator.GetHighScore().RemoveListener(OnScoreUpdate);

        ServiceLocator.GetFinance().RemoveBalanceUpdateListener(OnBalanceUpdate);
    }

    public void OnPlay(){
        SceneManager.LoadSceneAsync(1);
    }

    public void OnStore(){
        // Store opens only when the active menu is not an expanding menu, so a second one cannot
        // be pushed over one that is open or still animating.
        if(!(_menuManager.activeMenu is ExpandingMenu)) _menuManager.PresentMenu(MenuType.Store);
    }

    public void OnSettings(){
        if(!(_menuManager.activeMenu is ExpandingMenu)) _menuManager.PresentMenu(MenuType.Settings);
    }

    internal override void Present(Action onComplete)
    {
        onComplete();
    }

    internal override bool HandleBackButton()
    {
        Application.Quit();
        return true;
    }

    void OnBalanceUpdate(int coins){
        coinText.text = coins.ToString();
    }

    void OnScoreUpdate(long score){
        highScoreText.text = score.ToString();
    }

    void HandleOnStoreUpdate (object sender, EventArgs e)
    {
        UpdateCoinColor();
    }

    void UpdateCoinColor(){
    }
}
