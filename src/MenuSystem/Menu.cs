/*
 * Base class for every screen the MenuManager stacks. Each menu has a serialized type, used as its
 * lookup key, and an overlay flag, plus links to the menus below and above it. The manager calls
 * its lifecycle hooks in will/did pairs around the subclass's Present animation, and isAnimating
 * is true between the will and did calls.
 */
using System;
using UnityEngine;

namespace MenuSystem
{
    public abstract class Menu : MonoBehaviour
    {
        [SerializeField] private MenuType _type;
        [SerializeField] private bool _isOverlay;

        internal abstract void Present(Action onComplete);

        public MenuType type { get { return _type; } }
        public bool isOverlay { get { return _isOverlay; } }

        public bool isAnimating { get; private set; }
        public Menu presentingMenu { get; internal set; }
        public Menu presentedMenu { get; internal set; }
		protected IMenuManager _menuManager { get; private set; }
		
        internal virtual void Init(IMenuManager menuManager)
        {
            _menuManager = menuManager;
        }

        internal virtual void OnMenuWillAppear()
        {
            isAnimating = true;
            gameObject.SetActive(true);
        }

        internal virtual void OnMenuWillDisappear()
        {
            isAnimating = true;
            // A menu stays visible under an overlay presented over it; otherwise it is hidden as
            // soon as it starts to disappear.
            if (presentedMenu != null && presentedMenu.isOverlay) return;
            
            gameObject.SetActive(false);
        }

        internal virtual void OnMenuDidAppear()
        {
            isAnimating = false;
        }

        internal virtual void OnMenuDidDisappear()
        {
            isAnimating = false;
        }

        internal virtual bool HandleBackButton()
        {
            // The default back action pops this menu unless it is mid-transition or is the root
            // menu.
            if (!isAnimating && _menuManager.rootMenu != this)
            {
                _menuManager.Pop();
                return true;
            }

            return false;
        }
    }
}
