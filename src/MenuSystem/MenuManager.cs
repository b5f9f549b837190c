/*
 * Stack-based menu controller. Awake gathers every Menu beneath it, including inactive ones,
 * initialises them and indexes them by type, and Start presents the root menu. Presented menus are
 * chained through presentingMenu and presentedMenu, activeMenu is the top of the chain, and Pop
 * steps back one link. Presenting waits a frame, then runs the will-disappear and will-appear
 * hooks, the new menu's Present animation, and then the did hooks; popping runs the hooks without
 * any animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuSystem
{
    public class MenuManager : MonoBehaviour, IMenuManager
    {
        [SerializeField]
        private Menu _rootMenu;
        private Dictionary<MenuType, Menu> _menus = new Dictionary<MenuType, Menu>();

        public Menu rootMenu { get { return _rootMenu; } private set { _rootMenu = value; } }
        public Menu activeMenu { get; private set; }
        public bool isPresenting { get; private set; }

        public void Pop()
        {
            // The root has no presenting menu, so popping it does nothing.
            if (activeMenu.presentingMenu == null) return;
            var requestedMenu = activeMenu.presentingMenu;
            requestedMenu.presentedMenu = null;
            activeMenu.presentingMenu = null;

            var requestingMenu = activeMenu;
            activeMenu = requestedMenu;
            ToggleMenus(requestingMenu, requestedMenu, true);
        }

        public void PopToRoot()
        {

        }

        public Menu PresentMenu(MenuType type)
        {
            // A type with no registered menu makes the dictionary indexer throw before the null
            // check below is reached.
            var requestedMenu = _menus[type];
            var presentingMenu = activeMenu;

            if (requestedMenu == null) return null;
            // Presenting the menu already on top is ignored and returns null.
            if (requestedMenu == activeMenu) return null;

            if (presentingMenu != null)
            {
                presentingMenu.presentedMenu = requestedMenu;
            }

            // The links and activeMenu change immediately, while the transition is deferred one
            // frame; isPresenting covers that gap until Present completes.
            requestedMenu.presentingMenu = activeMenu;
            activeMenu = requestedMenu;

            isPresenting = true;

            StartCoroutine(PerformAfterFrame(1, ()=>{
                Action completion = ()=>{ 
                    isPresenting = false; 
                };

                ToggleMenus(presentingMenu, requestedMenu, false, completion);
            }));

            return requestedMenu;
        }

        public bool HandleBackButton()
        {
            // Back is ignored during a presentation; otherwise the active menu decides what back
            // means.
            if(isPresenting) return false;
            
            return activeMenu.HandleBackButton();
        }

        private void Awake()
        {
            IList<Menu> menus = GetAllMenus();
            foreach (var menu in menus)
            {
                menu.Init(this);
                // Two menus with the same type make Dictionary.Add throw.
                _menus.Add(menu.type, menu);
            }
        }

        private void Start()
        {
            PresentMenu(rootMenu.type);
        }

        private IList<Menu> GetAllMenus()
        {
            return GetComponentsInChildren<Menu>(true);
        }

        private void ToggleMenus(Menu presentingMenu, Menu requestedMenu, bool isPop, Action completion = null)
        {
            if (presentingMenu != null)
            {
                presentingMenu.OnMenuWillDisappear();
            }
            
            requestedMenu.OnMenuWillAppear();

            Action presentAction = () =>
            {
                if (presentingMenu != null)
                {
                    presentingMenu.OnMenuDidDisappear();
                }

                requestedMenu.OnMenuDidAppear();
            };

            if(isPop)
            {
                presentAction();
            }
            else
            {
                requestedMenu.Present(()=>{
                    presentAction();
                    
                    if (completion != null)
                        completion();
                });
            }
        }

        private IEnumerator PerformAfterFrame(int count, Action work){
            for(int i = 0; i < count; i++){
                yield return null;
            }
            work();
        }
    }

}
