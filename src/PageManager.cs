/*
 * Tracks which menu page is showing and uses it to decide banner visibility and what the back key
 * does. MenuController registers itself and reports each change through SetPage. The banner state
 * is polled on a timer rather than set when the page changes.
 */
using UnityEngine;
using TheNextFlow.UnityPlugins;

public class PageManager : MonoBehaviour {

    Page activePage;
    MenuController menuController;
    private void Awake()
    {
        // The first check runs 2 seconds after Awake. Each check then reschedules itself, so the
        // loop lasts for the object's lifetime.
        Invoke("CheckPageForAdvertisement", 2f);
    }

    void CheckPageForAdvertisement() //Call this function for every 1 sec
    {
        // The banner is shown only on the main and category pages and hidden on every other page.
        if (activePage == Page.MainScreen || activePage == Page.CategorySelectionScreen)
            ReklamScript.BannerGoster();
        else
            ReklamScript.BannerGizle();
        Invoke("CheckPageForAdvertisement", 1f);
    }

    public void SetMenuController(MenuController menuController)
    {
        this.menuController = menuController;
    }

    public void SetPage(Page page)
    {
        this.activePage = page;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(activePage != Page.MainScreen)
            {
                // Leaving a game with Escape shows an interstitial before returning to the main
                // menu.
                if(activePage == Page.GameScreen)
                    ReklamScript.InsterstitialGoster();
                menuController.MainMenu();
            }
            else
            {
                // Only the last callback is set, and it runs Application.Quit; the other is null.
                MobileNativePopups.OpenAlertDialog("Quit", "Do you really want to quit?", "NO", "YES", null, delegate
                {
                    Application.Quit();

                });
            }
        }
    }
}
