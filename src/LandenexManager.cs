/*
 * Keeps the menus found as direct children, plus a stack of shown menus whose top is the current
 * one. showMenu looks up a name case-insensitively, hides the current menu when the new one hides
 * others, moves a re-shown menu to the top, records which menu opened it, and forces it down
 * before popping it up. The static self, set in Awake, backs the static helpers, which return
 * false or only log until it exists. Message boxes reuse the single menu named
 * landenex_messagebox, filled in before it is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandenexManager : MonoBehaviour {
    /// <summary>
    /// Awake appends the direct children to whatever this list already holds.
    /// </summary>
    public List<LandenexMenu> menuList;
    /// <summary>
    /// Show order: the last element is the current menu. Because showMenu removes a menu before
    /// re-adding it, that path keeps each menu on the stack at most once.
    /// </summary>
    public List<LandenexMenu> menuStack = new List<LandenexMenu>();

    // Singleton
    public static LandenexManager self;

    /// <summary>
    /// True when any listed menu asks to hide the HUD, whether or not it is currently shown; null
    /// entries are skipped.
    /// </summary>
    public static bool hideHUD {
        get {

            if (self == null) {
                return false;
            }

            for (int i = 0; i < self.menuList.Count; i++) {
                if (self.menuList[i] != null && self.menuList[i].hideHUD) {
                    return true;
                }
            }

            return false;
        }
    }


    public LandenexMenu currentMenu {
        get {
            if (menuStack != null && menuStack.Count > 0) {
                return menuStack[menuStack.Count - 1];
            } else {
                return null;
            }
        }
    }

    // Init single instance
    void Awake() {
        self = this;

        // Iterating a Transform yields only its direct children, so menus nested deeper are not
        // listed and getMenu cannot find them.
        foreach (Transform thisTransform in transform) {
            LandenexMenu landenexMenu = thisTransform.GetComponent<LandenexMenu>();

            if (landenexMenu != null) {
                menuList.Add(landenexMenu);
            }
        }
    }

    void Update() {
    }

    public void messageBoxOK(string inTitle, string inBody, Landenex_MessageBox.okFunction inOKFunction, string oktext, string optionalOK = "empty") {
        // The box is filled in before showMenu so its title, body and callbacks are in place when
        // it pops up.
        Landenex_MessageBox landenexMessageBox = getMenu("landenex_messagebox") as Landenex_MessageBox;
        landenexMessageBox.prepareOKBox(inTitle, inBody, inOKFunction, oktext, optionalOK);
        showMenu("landenex_messagebox");
    }

    public void messageBoxYesNo(string inTitle, string inBody, Landenex_MessageBox.okFunction inNoFunction, string noText,
                                    Landenex_MessageBox.okFunction inYesFunction, string yesText, string optionalNo = "empty", string optionalYes = "empty") {
        Landenex_MessageBox landenexMessageBox = getMenu("landenex_messagebox") as Landenex_MessageBox;
        landenexMessageBox.prepareYesNoBox(inTitle, inBody, inNoFunction, noText, inYesFunction, yesText, optionalNo, optionalYes);
        showMenu("landenex_messagebox");
    }

    public static void show(string menuName) {
        if (self != null) {
            self.showMenu(menuName);
        } else {
            Debug.Log("LandenexManager not loaded yet...");
        }
    }

    /// <summary>
    /// True only while some stacked non-overlay menu is popping up or fully up; overlays do not
    /// count.
    /// </summary>
    public static bool activeMenus {
        get {
            if (self == null) {
                return false;
            }
            foreach (LandenexMenu menu in self.menuStack) {
                if (menu.state == LandenexMenu.stateType.popping_up || menu.state == LandenexMenu.stateType.state_up) {
                    if (!menu.isOverlay) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public string getCurrentMenuName() {
        if (currentMenu != null) {
            return currentMenu.name.ToLower();
        } else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Compares lowercased names, so "Landenex_Intro" matches "landenex_intro". With several
    /// matches it logs each extra one and returns the last in list order; with no match it returns
    /// null.
    /// </summary>
    public LandenexMenu getMenu(string menuName) {
        LandenexMenu returnMenu = null;

        foreach (LandenexMenu menu in menuList) {
            if (menu != null) {
                if (menu.name.ToLower() == menuName.ToLower()) {
                    if (returnMenu != null) {
                        Debug.Log("getMenu multiple matches: " + menu.name);
                    }
                    returnMenu = menu;
                }
            } else {
                Debug.Log("there's a null menu in your menu list thingie");
            }
        }

        if (returnMenu == null) {
            Debug.Log("No such menu: " + menuName);
        }

        return returnMenu;
    }

    public bool gotLastMenu {
        get {
            if (currentMenu == null || currentMenu.lastOpenedBy == null) {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Goes back to the name recorded in lastOpenedBy and passes the back-button flag so that menu
    /// keeps its own opener. Without a current menu it falls back to landenex_intro.
    /// </summary>
    public void showLastMenu() {
        // this menu was opened by another one, so go back there
        if (currentMenu != null && currentMenu.lastOpenedBy != string.Empty) {
            showMenu(currentMenu.lastOpenedBy, true);
        } else {
            Debug.LogError("overriding to intro menu");
            show("landenex_intro");
        }
    }

    /// <summary>
    /// The current menu's name is captured before anything changes, so the new menu can record
    /// where it came from; a non-empty overridePrevious replaces it. Example: with "map" on top,
    /// showMenu("options") stores "map" in the options menu's lastOpenedBy.
    /// </summary>
    public void showMenu(string menuName, bool isReturningFromBackButton = false, string overridePrevious = "") {
        string previousMenu = string.Empty;
        if (currentMenu != null) {
            // this is basically in place in case a menu closes on its own, so you can still return to it.
            previousMenu = currentMenu.name;
        }

        if (overridePrevious != string.Empty) {
            previousMenu = overridePrevious;
        }

        LandenexMenu new_menu = getMenu(menuName);

        if (new_menu != null) {
            showMenu(new_menu, isReturningFromBackButton, previousMenu);
        } else {
            Debug.Log("No such menu: " + menuName);
        }
    }

    void showMenu(LandenexMenu inMenu, bool isReturningFromBackButton = false, string inPreviousMenu = "") {

        if (inMenu != null) {
            // The old top is hidden only when switching to a different menu that hides others;
            // otherwise it stays stacked underneath.
            if (currentMenu != inMenu && inMenu.hideOthers) {
                hideMenu(currentMenu);
            }

            // Re-showing a stacked menu first removes it, so it ends up on top once instead of
            // twice.
            if (menuStack.Contains(inMenu)) {
                hideMenu(inMenu);
            }

            menuStack.Add(inMenu);

            // A back-button return keeps the older lastOpenedBy. Repeated back presses therefore
            // walk further back instead of bouncing between the same two menus.
            if (!isReturningFromBackButton && inPreviousMenu != null) {
                inMenu.lastOpenedBy = inPreviousMenu;
            }

            inMenu.set_popped_by_manager();

            // An object that is still active goes through a forced pop-down before popping up
            // again.
            if (inMenu.gameObject.activeSelf) {
                Debug.Log("toggling menu off... " + inMenu);
                inMenu.popDown(true);
            }

            inMenu.popUp();

        }
        else {
            Debug.Log("showMenu() - null menu");
        }

    }

    public static void hideEverythign() {
        clearEverything();
    }

    public static void hideAllMenus() {
        clearEverything();
    }

    /// <summary>
    /// Hides every listed menu, which also removes any of them from the stack.
    /// </summary>
    public static void clearEverything() {
        if (self != null) {
            foreach (LandenexMenu menu in self.menuList) {
                self.hideMenu(menu);
            }
        }
    }

    /// <summary>
    /// Removal is guarded by Contains, but popDown(true) runs even for menus not on the stack, so
    /// this also forces unstacked menus closed.
    /// </summary>
    public void hideMenu(LandenexMenu inMenu) {
        if (inMenu != null) {
            if (menuStack.Contains(inMenu)) {
                menuStack.Remove(inMenu);
            }

            inMenu.popDown(true);
        }
    }

    public static void menu_did_close(LandenexMenu inMenu) {
        
    }
}
