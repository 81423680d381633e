/*
 * Runs the game's screen flow as one scene component: almost every public handler is a UI entry
 * point that plays a sound, calls ClearMenu to hide every panel and restore default button states,
 * then turns on the panels of the target screen and hands board work to GameManager.
 * PopulateBoardList rebuilds the paged board picker and records the ordered board names, which
 * MenuPuzzlePlayLoad uses to work out the next board. Online defence slots are filled from the
 * profile's saved board names and preview PNG files, then a POST coroutine overwrites their
 * counters with server stats and grants rewards. Interstitial ads are gated by a flag that a
 * delayed Invoke re-arms 300 seconds after Awake and after each shown ad.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Core;
using EasyMobile;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using TextMeshProUGUI = TMPro.TextMeshProUGUI;

public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can only reach the menu after this object has woken; if
    /// several instances wake, the last one replaces the earlier reference.
    /// </summary>
    public static GameMenu Instance;

    /// <summary>
    /// ClearMenu deactivates every panel in this declaration, so a screen handler only has to
    /// activate the panels its own screen needs, and must do so after calling ClearMenu.
    /// </summary>
    public GameObject MainMenu, PuzzleMenu, PuzzleMenuPlay, PuzzleMenuCreate, PuzzleMenuOnline,
        PuzzleOnlineSelectPopup,
        UIMapMaker, UIMapMakerControl, UIPuzzleTestControl, UIPuzzlePlayControl,
        UIPuzzlePlayingControl, UIPuzzleOnlinePlayControl, UIPuzzleOnlinePlayingControl, UIPuzzleOnlineEnd,
        UIPuzzlePlayItems, UIPuzzleEnd, UIOnlineLoadOverlay;
    public Button UIPuzzleEndNextButton;
    public GameObject UIInAppPurchases, UIUpgrades, UIManual, UISettings;
    public Button ButtonSaveMap, ButtonPlayMap, ButtonOnlineEndRestart, ButtonAttack;
    public Toggle ButtonSpeedUp, ButtonSpeedUpPuzzlePlay;
    /// <summary>
    /// Holds the board chosen in the picker, taken from the clicked button's GameObject name. Main
    /// and puzzle menu entry reset it to null, and the load handlers do nothing while it is null.
    /// </summary>
    public string selectedBoardName;
    /// <summary>
    /// PuzzleList and ListName are single objects that get reparented under the play, create or
    /// online panel, so one picker serves all three screens.
    /// </summary>
    public GameObject UIBoardPage, UIBoardButton, ListName, ListNamePuzzleCreate, ListNamePuzzlePlay,
        ListNamePuzzleOnline, PuzzleList,
        PanelListPuzzleCreate, PanelListPuzzlePlay, PanelListPuzzleOnline;

    /// <summary>
    /// LoadPreviewImagesIntoOnlineSlots walks this whole array, and RequestDefendSlotStats indexes
    /// it by unlocked slot, so the profile's OnlineBoardNames needs an entry for every index used.
    /// </summary>
    public DefendSlot[] PuzzleOnlineSlots = new DefendSlot[3];
    public TextMeshProUGUI PuzzlePlayArrowNorth, PuzzlePlayArrowEast, PuzzlePlayArrowSouth, PuzzlePlayArrowWest;
    public GameObject WinEffect, LoseEffect, VictoryScreen, WinText, LoseText;
    public Sprite PuzzleListIcon, PuzzleListIconComplete, PuzleOnlineLocked, PuzzleOnlineUnlocked;
    public DefendSlot AttackSlot;

    public RenderTexture SelectedBoardRenderTexture;
    public TextMeshProUGUI PurchaseNotify, HopsCount, TextFoxUsed, TextSpikeUsed;

    public GameObject UIPage_CreateButton, UIPage_NewButton, 
        PanelTutorialMainMenu, PanelTutorialStartMenu, PanelTutorialCreate, PanelTutorialCreatePlay, PanelTutorialPlay, PanelTutorialOnline;
    
    /// <summary>
    /// Set by MenuPuzzlePlayLoad to the entry after the selected board in boardNames, or null when
    /// the selected board is last; MenuPuzzlePlayLoadNext treats null or empty as having no next
    /// board.
    /// </summary>
    public string nextBoardName = string.Empty;
    /// <summary>
    /// Starts false, so no interstitial can show until the first 300-second cooldown has passed.
    /// </summary>
    private bool _playAd;
    /// <summary>
    /// Slot index remembered between MenuPuzzleOnlineSelectSlot and
    /// MenuPuzzleOnlineSelectSlotConfirm.
    /// </summary>
    public int OnlineSlot;

    private void Awake()
    {
        Instance = this;
        // Invoke finds CooldownAd by its string name, so renaming that method breaks the ad
        // cooldown without any compile error.
        Invoke("CooldownAd", 300);
    }

    private void Start()
    {
        // EnterMainMenu starts with ClearMenu, so the scene opens from the same reset state as
        // every later screen change.
        EnterMainMenu();
        AudioManager.Instance.PlaySFX(SFX.Goal);
    }

    /// <summary>
    /// Hides all six tutorial panels with a soft click; each Never handler calls it after clearing
    /// its profile flag.
    /// </summary>
    public void ClearTutorials()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        
        PanelTutorialMainMenu.SetActive(false);
        PanelTutorialStartMenu.SetActive(false);
        PanelTutorialCreate.SetActive(false);
        PanelTutorialCreatePlay.SetActive(false);
        PanelTutorialPlay.SetActive(false);
        PanelTutorialOnline.SetActive(false);
    }

    private void ShowTutorialMainMenu()
    {
        // A flag value of exactly 1 shows the panel; the Never handlers store 0, and any value
        // other than 1 keeps the panel hidden. The other Show methods follow the same rule.
        if (GameManager.Profile.ShowTutorialMainMenu == 1)
        {
            PanelTutorialMainMenu.SetActive(true);
        }
    }

    private void ShowTutorialStartMenu()
    {
        if (GameManager.Profile.ShowTutorialStartMenu == 1)
        {
            PanelTutorialStartMenu.SetActive(true);
        }
    }

    public void ShowTutorialCreate()
    {
        if (GameManager.Profile.ShowTutorialCreate == 1)
        {
            PanelTutorialCreate.SetActive(true);
        }
    }

    public void ShowTutorialCreatePlay()
    {
        if (GameManager.Profile.ShowTutorialCreatePlay == 1)
        {
            PanelTutorialCreatePlay.SetActive(true);
        }
    }

    public void ShowTutorialPlay()
    {
        if (GameManager.Profile.ShowTutorialPlay == 1)
        {
            PanelTutorialPlay.SetActive(true);
        }
    }

    private void ShowTutorialOnline()
    {
        if (GameManager.Profile.ShowTutorialOnline == 1)
        {
            PanelTutorialOnline.SetActive(true);
        }
    }

    public void NeverTutorialMainMenu()
    {
        // Storing 0 makes ShowTutorialMainMenu stop matching 1, so this tutorial no longer appears
        // when its menu is entered.
        GameManager.Profile.SetShowTutorialMainMenu(0);
        ClearTutorials();
    }
    
    public void NeverTutorialStartMenu()
    {
        GameManager.Profile.SetShowTutorialStartMenu(0);
        ClearTutorials();
    }
    
    public void NeverTutorialCreate()
    {
        GameManager.Profile.SetShowTutorialCreate(0);
        ClearTutorials();
    }
    
    public void NeverTutorialCreatePlay()
    {
        GameManager.Profile.SetShowTutorialCreatePlay(0);
        ClearTutorials();
    }
    
    public void NeverTutorialPlay()
    {
        GameManager.Profile.SetShowTutorialPlay(0);
        ClearTutorials();
    }
    
    public void NeverTutorialOnline()
    {
        GameManager.Profile.SetShowTutorialOnline(0);
        ClearTutorials();
    }

    /// <summary>
    /// Common reset for every screen change: hides all tutorial, screen and popup panels, restores
    /// default button states, closes the shop, manual and settings, clears the win and lose
    /// overlays and zeroes the arrow counters. It then shows the banner ad and tries an
    /// interstitial, so screens that should not show a banner call HideBannerAd afterwards.
    /// </summary>
    public void ClearMenu()
    {
        PanelTutorialMainMenu.SetActive(false);
        PanelTutorialStartMenu.SetActive(false);
        PanelTutorialCreate.SetActive(false);
        PanelTutorialCreatePlay.SetActive(false);
        PanelTutorialPlay.SetActive(false);
        PanelTutorialOnline.SetActive(false);

        PuzzleMenu.SetActive(false);
        MainMenu.SetActive(false);
        PuzzleMenuCreate.SetActive(false);
        PuzzleMenuPlay.SetActive(false);
        PuzzleMenuOnline.SetActive(false);
        UIMapMaker.SetActive(false);
        UIPuzzleTestControl.SetActive(false);
        UIMapMakerControl.SetActive(false);
        UIPuzzlePlayControl.SetActive(false);
        UIPuzzlePlayingControl.SetActive(false);
        UIPuzzlePlayItems.SetActive(false);
        UIPuzzleEnd.SetActive(false);
        UIPuzzleOnlinePlayControl.SetActive(false);
        UIPuzzleOnlinePlayingControl.SetActive(false);
        UIPuzzleOnlineEnd.SetActive(false);
        PuzzleOnlineSelectPopup.SetActive(false);
        UIOnlineLoadOverlay.SetActive(false);

        // Default states: saving is off, playing and attacking are on, both speed toggles are
        // usable but unchecked, and the online restart button is off.
        ButtonSaveMap.interactable = false;
        ButtonPlayMap.interactable = true;
        ButtonSpeedUp.interactable = true;
        ButtonSpeedUpPuzzlePlay.interactable = true;
        // Setting isOn to a new value fires the toggle's onValueChanged event, so any listener on
        // these toggles runs during the reset.
        ButtonSpeedUp.isOn = false;
        ButtonSpeedUpPuzzlePlay.isOn = false;
        ButtonOnlineEndRestart.interactable = false;
        ButtonAttack.interactable = true;

        UIInAppPurchasesHide();
        UIUpgradesHide();
        UIManual.SetActive(false);
        UISettings.SetActive(false);

        VictoryScreen.SetActive(false);
        WinEffect.SetActive(false);
        WinText.SetActive(false);
        LoseEffect.SetActive(false);
        LoseText.SetActive(false);

        Instance.PuzzlePlayArrowNorth.text = "0";
        Instance.PuzzlePlayArrowEast.text = "0";
        Instance.PuzzlePlayArrowSouth.text = "0";
        Instance.PuzzlePlayArrowWest.text = "0";

        Instance.PuzzlePlayArrowNorth.text = "0";
        Instance.PuzzlePlayArrowEast.text = "0";
        Instance.PuzzlePlayArrowSouth.text = "0";
        Instance.PuzzlePlayArrowWest.text = "0";

        // Unity's object-to-bool conversion is false for a missing or destroyed ObjectPool, so the
        // preview camera is only touched when a pool exists.
        if (ObjectPool.Instance)
        {
            ObjectPool.Instance.PreviewCamera.enabled = false;
        }
        // This is probably never necessary, it's more of a failsafe
        MenuBoardClearTitle();
        // Runs on every screen change; EnterMainMenu, the map maker entries and CancelTestPuzzle
        // hide the banner again straight after ClearMenu.
        Advertising.ShowBannerAd(BannerAdPosition.BottomRight, BannerAdSize.Banner);
        // Each screen change is a chance to show an interstitial, but PlayInterstitialAd only
        // shows one once the cooldown flag is set and an ad is loaded.
        PlayInterstitialAd();
    }

    public void ToggleBackground()
    {
        ObjectPool.Instance.ToggleBackground();
    }

    public void UISelectInAppPurchase()
    {
        UIInAppPurchasesShow();
        AudioManager.Instance.PlaySFX(SFX.Select);
    }

    public void UISelectUpgrades()
    {
        UIUpgradesShow();
        AudioManager.Instance.PlaySFX(SFX.Select);
    }

    public void UISelectHideInAppPurchase()
    {
        UIInAppPurchasesHide();
        AudioManager.Instance.PlaySFX(SFX.Back);
    }

    public void UISelectHideUpgrades()
    {
        UIUpgradesHide();
        AudioManager.Instance.PlaySFX(SFX.Back);
    }

    /// <summary>
    /// Each of the two shop panels hides the other before it opens, so at most one of them is
    /// visible at a time.
    /// </summary>
    public void UIInAppPurchasesShow()
    {
        UIUpgradesHide();
        UIInAppPurchases.SetActive(true);
    }

    public void UIInAppPurchasesHide()
    {
        UIInAppPurchases.SetActive(false);
    }

    public void UIUpgradesShow()
    {
        UIInAppPurchasesHide();
        UIUpgrades.SetActive(true);
    }

    public void UIUpgradesHide()
    {
        UIUpgrades.SetActive(false);
    }

    public void UIManualShow()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        UIManual.SetActive(true);
    }

    public void UIManualHide()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        UIManual.SetActive(false);
    }

    public void UISettingsShow()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        UISettings.SetActive(true);
    }

    public void UISettingsHide()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        UISettings.SetActive(false);
    }

    /// <summary>
    /// VictoryScreen is shared by both outcomes; ClearMenu turns it and both effect sets off again,
    /// so a win cannot leave lose visuals behind, or the reverse.
    /// </summary>
    public void WinScreen()
    {
        AudioManager.Instance.PlaySFX(SFX.JingleWin);
        VictoryScreen.SetActive(true);
        WinEffect.SetActive(true);
        WinText.SetActive(true);
        AudioManager.Instance.PlayBGM(BGM.Win);
    }

    public void LoseScreen()
    {
        AudioManager.Instance.PlaySFX(SFX.JingleMiss);
        VictoryScreen.SetActive(true);
        LoseEffect.SetActive(true);
        LoseText.SetActive(true);
        AudioManager.Instance.PlayBGM(BGM.Miss);
    }

    #region PuzzleMenu

    /// <summary>
    /// Ends any selection and online mode before showing the puzzle menu, so the next board list
    /// starts with nothing highlighted.
    /// </summary>
    public void PuzzleMenuShow()
    {
        ClearMenu();
        selectedBoardName = null;
        PuzzleMenu.SetActive(true);
        GameManager.Online = false;
        AudioManager.Instance.PlayBGM(BGM.Menu);
        ShowTutorialMainMenu();
    }

    public void MenuPuzzleCreateBackToPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        ObjectPool.Instance.EnqueueAll();
        PuzzleMenuShow();
    }

    public void MenuSelectPuzzleMenu()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        PuzzleMenuShow();
    }

    public void AskToRate()
    {
        // A rating prompt is requested only when the review plugin reports that one may be shown;
        // otherwise the call does nothing.
        if (StoreReview.CanRequestRating()) {
            StoreReview.RequestRating();
        } 
    }
    
    public void MenuSelectQuitGame()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        // Application.Quit has no effect in the Unity editor, so this only closes a built player.
        Application.Quit();
    }
    #endregion

    #region MainMenu

    /// <summary>
    /// ClearMenu shows a banner, which is hidden again here so the main menu stays free of banners.
    /// </summary>
    public void EnterMainMenu()
    {
        ClearMenu();
        GameManager.Online = false;
        selectedBoardName = null;
        MainMenu.SetActive(true);
        Advertising.HideBannerAd();
        Instance.ShowTutorialStartMenu();
        AudioManager.Instance.PlayBGM(BGM.Menu);
    }

    public void MenuBackToMainMenu()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        EnterMainMenu();
    }

    /// <summary>
    /// CancelPlayingPuzzle already restores the pre-play panels and starts the Place music; this
    /// wrapper adds its own Back sound and sets the same music again.
    /// </summary>
    public void ReturnToPlayingPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        CancelPlayingPuzzle();
        AudioManager.Instance.PlayBGM(BGM.Place);
    }

    /// <summary>
    /// Invoked by name 300 seconds after Awake and after each shown interstitial.
    /// </summary>
    public void CooldownAd()
    {
        _playAd = true;
    }
    
    /// <summary>
    /// Both the cooldown flag and a loaded ad are required. The flag is cleared and the cooldown
    /// restarted before the ad is shown, so screen changes in the next 300 seconds cannot show
    /// another. If no ad is ready, the flag stays set and the next ClearMenu tries again.
    /// </summary>
    public void PlayInterstitialAd()
    {
        if (_playAd)
        {
            if (Advertising.IsInterstitialAdReady())
            {
                _playAd = false;
                Invoke("CooldownAd", 300);
                Advertising.ShowInterstitialAd();
            }
        }
    }

    public void ReturnToOnlinePlayingPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        CancelOnlinePuzzle();
        AudioManager.Instance.PlayBGM(BGM.Place);
    }
    /// <summary>
    /// Returns to the online pre-play layout (items bar and online play controls) and lets
    /// GameManager go back to its placement state; it sets no music, which is left to the caller.
    /// </summary>
    public void CancelOnlinePuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        ClearMenu();
        UIPuzzlePlayItems.SetActive(true);
        UIPuzzleOnlinePlayControl.SetActive(true);
        GameManager.PlayPuzzle();
    }

    public void ReturnToMenuPuzzleSelectPlay()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        MenuPuzzlePlay();
    }
    public void ReturnToMenuPuzzleSelectOnline()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        MenuPuzzleSelectOnline();
        AudioManager.Instance.PlayBGM(BGM.Menu);
    }
    /// <summary>
    /// ClearMenu turns the preview camera off, so it is turned back on here for the board preview.
    /// The list is reparented before it is rebuilt, and the title is read only after
    /// PopulateBoardList so it shows a new page.
    /// </summary>
    public void MenuPuzzlePlay()
    {
        ClearMenu();
        GameManager.Online = false;
        ObjectPool.Instance.PreviewCamera.enabled = true;
        ObjectPool.Instance.EnqueueAll();
        ObjectPool.Instance.BoardGround.SetActive(false);
        // Setting the list parent
        PuzzleList.transform.SetParent(PanelListPuzzlePlay.transform);
        ListName.transform.SetParent(ListNamePuzzlePlay.transform);
        // Passing true lists the built-in boards first, then the custom ones.
        PopulateBoardList(PuzzleList.GetComponent<ScrollRect>().content.gameObject, true);
        PuzzleMenuPlay.SetActive(true);
        PuzzleList.SetActive(true);
        MenuBoardSelectTitle();
        AudioManager.Instance.PlayBGM(BGM.Menu);
    }

    public void MenuPuzzleSelectPlay()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        MenuPuzzlePlay();
    }

    public void ReturnToMenuPuzzleSelectCreate()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        MenuPuzzleCreate();
    }
    public void MenuPuzzleCreate()
    {
        ClearMenu();
        GameManager.Online = false;
        ObjectPool.Instance.PreviewCamera.enabled = true;
        ObjectPool.Instance.EnqueueAll();
        ObjectPool.Instance.BoardGround.SetActive(false);
        // Setting the list parent
        PuzzleList.transform.SetParent(PanelListPuzzleCreate.transform);
        ListName.transform.SetParent(ListNamePuzzleCreate.transform);
        // Passing false lists only custom boards; with none, the create screen shows the new-board
        // page.
        PopulateBoardList(PuzzleList.GetComponent<ScrollRect>().content.gameObject, false);
        PuzzleMenuCreate.SetActive(true);
        PuzzleList.SetActive(true);
        MenuBoardSelectTitle();
        AudioManager.Instance.PlayBGM(BGM.Menu);
    }

    public void MenuPuzzleSelectCreate()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        MenuPuzzleCreate();
    }

    public void MenuPuzzleSelectOnline()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        // Online is set before the list is reparented and before any later PopulateBoardList,
        // which checks it to choose the page shown when there are no custom boards.
        GameManager.Online = true;
        ClearMenu();
        PuzzleOnlineSelectPopup.SetActive(true);
        ObjectPool.Instance.PreviewCamera.enabled = true;
        ObjectPool.Instance.EnqueueAll();
        ObjectPool.Instance.BoardGround.SetActive(false);
        PuzzleList.transform.SetParent(PanelListPuzzleOnline.transform);
        ListName.transform.SetParent(ListNamePuzzleOnline.transform);
        PuzzleMenuOnline.SetActive(true);
        // Fills the three slots from local data and starts the server stats request that later
        // updates their counters.
        LoadPreviewImagesIntoOnlineSlots();
        // The attack slot shows the profile's stored attack wins and fails directly, with no
        // server request.
        AttackSlot.Defended.text = GameManager.Profile.AttackWins.ToString();
        AttackSlot.Miss.text = GameManager.Profile.AttackFails.ToString();
        PuzzleOnlineSelectPopup.SetActive(false);
        AudioManager.Instance.PlayBGM(BGM.Menu);
        ShowTutorialOnline();
    }

    public void MenuPuzzleOnlineFindBoard()
    {
        // Costs nothing here; a Hop is only removed when the loaded board is played in
        // OnlinePlayPuzzle. With no Hops left, the purchase panel opens instead of starting a
        // request.
        if (GameManager.Profile.Hops > 0)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            StartCoroutine(GetDefendingBoard());
            // The attack button stays disabled and the overlay stays up until GetDefendingBoard
            // either fails, which restores them, or loads a board, which runs ClearMenu.
            ButtonAttack.interactable = false;
            UIOnlineLoadOverlay.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySFX(SFX.Back);
            UIInAppPurchasesShow();
        }
    }

    /// <summary>
    /// Sends a GET for a board to attack, passing the profile's author name and the session token.
    /// On a network or HTTP error it only restores the attack button and overlay; on success the
    /// response body goes to OnlineLoadBoard.
    /// </summary>
    private IEnumerator GetDefendingBoard()
    {
        var www = UnityWebRequest.Get(GameManager.API_URL + "/boards/attack?author=" + GameManager.Profile.AuthorName);
        www.SetRequestHeader("Authorization", "Bearer " + GameManager.AuthToken);
        www.SetRequestHeader("Content-Type", "application/json");
        www.chunkedTransfer = false;
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            ButtonAttack.interactable = true;
            UIOnlineLoadOverlay.SetActive(false);
        }
        else
        {
            StartCoroutine(OnlineLoadBoard(www.downloadHandler.text));
        }
        // The response text has already been passed to OnlineLoadBoard as a string, so the request
        // can be disposed while that coroutine is still waiting.
        www.Dispose();
    }

    private IEnumerator OnlineLoadBoard(string jsonString)
    {
        // WaitForSeconds counts scaled time; the loading overlay stays visible for these 3
        // seconds, until ClearMenu hides it.
        yield return new WaitForSeconds(3f);

        ClearMenu();
        UIPuzzleOnlinePlayControl.SetActive(true);
        UIPuzzlePlayItems.SetActive(true);
        GameManager.LoadOnlinePuzzle(jsonString);
        AudioManager.Instance.PlayBGM(BGM.Place);
    }

    /// <summary>
    /// Starts an online attack run: one Hop is removed each time, the play button stays disabled
    /// until the next ClearMenu, and the online playing controls replace the pre-play ones. With no
    /// Hops left it opens the purchase panel instead.
    /// </summary>
    public void OnlinePlayPuzzle()
    {
        if (GameManager.Profile.Hops > 0)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            ClearMenu();
            UIPuzzleOnlinePlayingControl.SetActive(true);
            UIPuzzlePlayItems.SetActive(true);
            ButtonPlayMap.interactable = false;
            GameManager.PlayPlayPuzzle();
            GameManager.Profile.RemoveHopsOne();
            StartRecording();
            AudioManager.Instance.PlayBGM(BGM.Place);
        }
        else
        {
            AudioManager.Instance.PlaySFX(SFX.Back);
            UIInAppPurchasesShow();
        }
    }

    // Show the online select UI for the map in the selected slot
    public void MenuPuzzleOnlineSelectSlot(int slot)
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        OnlineSlot = slot;
        // Preselects the board already stored for this slot, so PopulateBoardList highlights it,
        // loads its view and opens the picker on its page.
        selectedBoardName = GameManager.Profile.OnlineBoardNames[slot];
        // Only custom boards are offered for slots; because Online is set, an empty list shows the
        // create-button page.
        PopulateBoardList(PuzzleList.GetComponent<ScrollRect>().content.gameObject, false);
        PuzzleOnlineSelectPopup.SetActive(true);
        PuzzleList.SetActive(true);
        MenuBoardSelectTitle();
    }
    
    // Save the selected map to the chosen online slot
    public void MenuPuzzleOnlineSelectSlotConfirm()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        // An empty selection saves nothing and only closes the popup.
        if (!string.IsNullOrEmpty(selectedBoardName))
        {
            PuzzleOnlineSelectPopup.SetActive(true);
            GameManager.Profile.OnlineBoardNames[OnlineSlot] = selectedBoardName;
            GameManager.Profile.Save();
            // The profile slot, the saved profile and the defend save are updated first; the
            // preview image is written afterwards under the board's name.
            BoardSave.SaveBoardDefend(selectedBoardName);
            var image = Application.persistentDataPath + "/" + selectedBoardName + ".png";
            // ReadPixels copies from whatever RenderTexture is active, so the board preview
            // texture is made active for the copy and the previous one is restored afterwards.
            var oldRt = RenderTexture.active;
            var tex = new Texture2D(SelectedBoardRenderTexture.width, SelectedBoardRenderTexture.height);
            RenderTexture.active = SelectedBoardRenderTexture;
            tex.ReadPixels(new Rect(0, 0, SelectedBoardRenderTexture.width, SelectedBoardRenderTexture.height) , 0, 0);
            tex.Apply();
            // The PNG goes to persistentDataPath as the board name plus ".png", which is the exact
            // path LoadPreviewImagesIntoOnlineSlots reads back.
            File.WriteAllBytes(image, tex.EncodeToPNG());
            // The temporary Texture2D is destroyed right after encoding, so each confirm does not
            // keep another texture in memory.
            Destroy(tex);
            RenderTexture.active = oldRt;
            
            LoadPreviewImagesIntoOnlineSlots();
        }
        PuzzleOnlineSelectPopup.SetActive(false);
    }

    public void UIPuzzleOnlineSelectPopupHide()
    {
        PuzzleOnlineSelectPopup.SetActive(false);
    }

    /// <summary>
    /// POSTs the defend-slot JSON and, on success, matches every returned stat to each unlocked
    /// slot by board name. For example, a stat with Wins 2 and Fails 5 whose Name equals slot 0's
    /// board sets that slot's Miss to 2 and Defended to 5, then calls DefendReward and the
    /// achievement check with 5. Errors are ignored, so the counters keep the "0" set by
    /// LoadPreviewImagesIntoOnlineSlots.
    /// </summary>
    public IEnumerator RequestDefendSlotStats(string jsonString)
    {
        var request = new UnityWebRequest(GameManager.API_URL + "/boards/defend",  "POST");
        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Bearer " + GameManager.AuthToken);
        request.SetRequestHeader("Content-Type", "application/json");
        request.chunkedTransfer = false;
        yield return request.Send();
        if (request.isNetworkError || request.isHttpError)
        {
        }
        else
        {
            // Wrap the array to get around the unity json library lacking the ability to enumerate
            string wrappedJsonString = @"{""Items"":" + request.downloadHandler.text + "}";
            DefendSlotStats[] parsedStats = JsonHelper.FromJson<DefendSlotStats>(wrappedJsonString);
            for (int i = 0; i < GameManager.Profile.UnlockedOnlineSlots; i++)
            {
                // Every stat is compared with every unlocked slot; if two stats share a board
                // name, both are applied, so the texts show the last one and rewards are granted
                // for each.
                foreach (var slotStat in parsedStats)
                {
                    if (slotStat.Name.Equals(GameManager.Profile.OnlineBoardNames[i]))
                    {
                        PuzzleOnlineSlots[i].Miss.text = slotStat.Wins.ToString();
                        PuzzleOnlineSlots[i].Defended.text = slotStat.Fails.ToString();
                        
                        //Rewards
                        GameManager.Profile.DefendReward(slotStat.Name, slotStat.Fails);
                        Achievement.Unlock_Defend_Achievements(slotStat.Fails);
                    }
                }
            }
        }
        request.Dispose();
    }

    // Preview image must be loaded on PlayerPref load and save of custom boards, otherwise mapmaker scene will try to create an empty png image
    public void LoadPreviewImagesIntoOnlineSlots()
    {
        // GetLength(0) is the slot count, three here. With UnlockedOnlineSlots at 2, slots 0 and 1
        // get stats panels and clickable icons while slot 2 shows the add button and the locked
        // sprite.
        for (int i = 0; i < PuzzleOnlineSlots.GetLength(0); i++)
        {
            if (i < GameManager.Profile.UnlockedOnlineSlots)
            {
                PuzzleOnlineSlots[i].AddSlot.gameObject.SetActive(false);
                PuzzleOnlineSlots[i].StatsPanel.SetActive(true);
                PuzzleOnlineSlots[i].SlotIcon.interactable = true;
                // Counters are reset to "0" before the server stats arrive, so stale numbers from
                // a previous visit are not shown.
                PuzzleOnlineSlots[i].Miss.text = "0";
                PuzzleOnlineSlots[i].Defended.text = "0";
                // An unlocked slot with no stored board shows the empty unlocked sprite and loads
                // no image.
                if (string.IsNullOrEmpty(GameManager.Profile.OnlineBoardNames[i]))
                {
                    PuzzleOnlineSlots[i].SlotIcon.image.sprite = PuzzleOnlineUnlocked;
                    continue;
                }

                var image = Application.persistentDataPath + "/" + GameManager.Profile.OnlineBoardNames[i] + ".png";
                PuzzleOnlineSlots[i].SlotIcon.image.sprite = IMG2Sprite.LoadNewSprite(image, 100f, SpriteMeshType.Tight);
            }
            else
            {
                PuzzleOnlineSlots[i].AddSlot.gameObject.SetActive(true);
                PuzzleOnlineSlots[i].StatsPanel.SetActive(false);
                PuzzleOnlineSlots[i].SlotIcon.image.sprite = PuzleOnlineLocked;
                PuzzleOnlineSlots[i].SlotIcon.interactable = false;
            }
        }
        
        // Started on every call, including right after a slot is confirmed, so the counters always
        // follow the latest local slot set.
        StartCoroutine(RequestDefendSlotStats(BoardSave.GetDefendSlotStatsJsonString()));
    }


    public void MenuBoardSelectTitle()
    {
        // Page objects are named by PopulateBoardList with a group id or "CUSTOM", so the
        // pagination label shows the current page's name, or "Empty" when the container has no
        // pages.
        if (PuzzleList.GetComponent<HorizontalScrollSnap>()._screensContainer.childCount > 0)
        {
            PuzzleList.GetComponent<HorizontalScrollSnap>().Pagination.GetComponent<TextMeshProUGUI>().text =
                PuzzleList.GetComponent<HorizontalScrollSnap>().CurrentPageObject().name;
        }
        else
        {
            PuzzleList.GetComponent<HorizontalScrollSnap>().Pagination.GetComponent<TextMeshProUGUI>().text = "Empty";
        }
    }
    
    public void MenuBoardClearTitle()
    {
        PuzzleList.GetComponent<HorizontalScrollSnap>().Pagination.GetComponent<TextMeshProUGUI>().text = "Empty";
    }

    /// <summary>
    /// Names of every board button in page order, built-in before custom, rebuilt on each
    /// PopulateBoardList; MenuPuzzlePlayLoad uses each name's index to find the next board.
    /// </summary>
    public List<string> boardNames;

    /// <summary>
    /// Rebuilds the picker pages under parent. Each board file name must contain an underscore,
    /// because the text after the first underscore (up to the next one) is taken as its group id; a
    /// name like x_A_1 belongs to group A.
    /// </summary>
    public void PopulateBoardList(GameObject parent, bool play)
    {
        boardNames = new List<string>();
        string boardID = string.Empty;
        string boardIDLast = string.Empty;
        // pageCount starts at -1 so the first page created gets index 0; screensContainerSelection
        // keeps the page index of the preselected board and defaults to the first page.
        int pageCount = -1;
        int screensContainerSelection = 0;
        // remove the old list
        foreach (Transform child in parent.transform)
        {
            // Destroy only takes effect at the end of the frame, so the loop can iterate the
            // transform while queuing the old pages for removal.
            Destroy(child.gameObject);
        }

        // Detaching removes the old pages from the hierarchy at once, so the new pages and the
        // scroll snap's child count do not include objects still waiting to be destroyed.
        parent.transform.DetachChildren();


        GameObject page = null;
        if (play)
        {
            var defaultBoardsNames = BoardSave.GetDefaultBoards(GameManager.GameMode);
            if (defaultBoardsNames.Length > 0)
            {
                // Starting both ids from the first board makes them equal on the first pass, where
                // count % 16 == 0 alone creates the first page, so page is never null when the
                // first button is added.
                boardID = defaultBoardsNames[0].Split('_')[1];
                boardIDLast = defaultBoardsNames[0].Split('_')[1];
                int count = 0;
                for (int i = 0; i < defaultBoardsNames.Length; i++)
                {
                    boardID = defaultBoardsNames[i].Split('_')[1];
                    // A new page starts every 16 boards of a group or when the group id changes.
                    // Numbering restarts at 1 only on a group change, so a group of 20 shows 1-16
                    // on one page and 17-20 on the next.
                    if (count % 16 == 0 || !boardIDLast.Equals(boardID)) // PAGE CHANGE
                    {
                        if (!boardIDLast.Equals(boardID))
                        {
                            count = 0;
                        }

                        page = Instantiate(UIBoardPage, parent.transform);
                        pageCount++;
                        page.name = boardID;
                    }

                    boardIDLast = boardID;
                    var btn = Instantiate(UIBoardButton, page.transform);
                    // The button name is the file name without extension; it is the key for
                    // completion, selection and boardNames.
                    btn.name = Path.GetFileNameWithoutExtension(defaultBoardsNames[i]);
                    boardNames.Add(btn.name);
                    // Labels count within a group: after a group change count is reset to 0, so
                    // the first board of each group is labelled 1.
                    btn.GetComponentInChildren<TextMeshProUGUI>().text = (count + 1).ToString();

                    // A PlayerPrefs int stored under the board's name marks completion; any value
                    // above 0 shows the completed icon.
                    int completed = PlayerPrefs.GetInt(btn.name, 0);
                    if (completed > 0)
                    {
                        btn.GetComponent<Button>().image.sprite = PuzzleListIconComplete;
                    }
                    else
                    {
                        btn.GetComponent<Button>().image.sprite = PuzzleListIcon;
                    }

                    // The lambda does not capture the board name; MenuPuzzleCreateSelectBoard
                    // reads it from the EventSystem's current selection, which the press on this
                    // button has just set.
                    btn.GetComponent<Button>().onClick.AddListener(() => MenuPuzzleCreateSelectBoard(false));
                    // Restores the previous selection during a rebuild: loads that board's view,
                    // remembers its page for StartingScreen and marks the button as selected.
                    if (selectedBoardName != null && btn.name.Equals(selectedBoardName))
                    {
                        MenuPuzzleCreateLastSelectBoard(false);
                        screensContainerSelection = pageCount;
                        btn.GetComponent<Button>().Select();
                        btn.GetComponent<Button>().OnSelect(null);
                    }

                    count++;
                }
            }
        }

        // Custom boards are listed on every screen, after the built-in ones in play mode. A new
        // page begins every 16 boards regardless of group, each page is named after the group of
        // its first board, and labels run on across pages, so 20 custom boards fill a page
        // labelled 1–16 and a page labelled 17–20.
        var customBoardNames = BoardSave.GetCustomBoards(GameManager.GameMode);
        if (customBoardNames.Length > 0)
        {
            boardID = customBoardNames[0].Split('_')[1];
            boardIDLast = customBoardNames[0].Split('_')[1];
            for (int i = 0; i < customBoardNames.Length; i++)
            {
                if (i % 16 == 0) // PAGE CHANGE
                {
                    // i is 0 on the first pass, so a page always exists before the first custom
                    // button is added.
                    page = Instantiate(UIBoardPage, parent.transform);
                    pageCount++;
                    boardID = customBoardNames[i].Split('_')[1];
                    page.name = boardID;
                }

                var btn = Instantiate(UIBoardButton, page.transform);
                btn.name = Path.GetFileNameWithoutExtension(customBoardNames[i]);
                boardNames.Add(btn.name);
                btn.GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString();

                int completed = PlayerPrefs.GetInt(btn.name, 0);
                if (completed > 0)
                {
                    btn.GetComponent<Button>().image.sprite = PuzzleListIconComplete;
                }
                else
                {
                    btn.GetComponent<Button>().image.sprite = PuzzleListIcon;
                }

                btn.GetComponent<Button>().onClick.AddListener(() => MenuPuzzleCreateSelectBoard(true));
                if (selectedBoardName != null && btn.name.Equals(selectedBoardName))
                {
                    MenuPuzzleCreateLastSelectBoard(true);
                    screensContainerSelection = pageCount;
                    btn.GetComponent<Button>().Select();
                    btn.GetComponent<Button>().OnSelect(null);
                }
            }
        }
        else if (play || GameManager.Online)
        {
            page = Instantiate(UIPage_CreateButton, parent.transform);
            page.name = "CUSTOM";
        }
        else
        {
            page = Instantiate(UIPage_NewButton, parent.transform);
            page.name = "CUSTOM";
        }
        // The scroll snap opens on the page of the preselected board; with a 20-board built-in
        // group and board 20 selected, that is page index 1.
        PuzzleList.GetComponent<HorizontalScrollSnap>().StartingScreen = screensContainerSelection;
    }

    #endregion

    /// <summary>
    /// Opens the map maker on a new board: background 0 is set before GameManager builds the board,
    /// and the banner shown by ClearMenu is hidden again.
    /// </summary>
    public void MenuPuzzleCreateNew()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        ClearMenu();
        UIMapMaker.SetActive(true);
        UIMapMakerControl.SetActive(true);
        ObjectPool.Instance.SetBackground(0);
        GameManager.CreatePuzzle();
        AudioManager.Instance.PlayBGM(BGM.Create);
        Advertising.HideBannerAd();
    }

    public void MenuPuzzleCreateSelectBoard(bool custom)
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        // The board name comes from the EventSystem's selected object, so this handler only works
        // when it is called from one of the picker's board buttons.
        selectedBoardName = EventSystem.current.currentSelectedGameObject.name;
        GameManager.LoadViewPuzzle(custom, selectedBoardName);
    }

    /// <summary>
    /// Silent version used by PopulateBoardList to show the preview of a board that was already
    /// selected.
    /// </summary>
    public void MenuPuzzleCreateLastSelectBoard(bool custom)
    {
        GameManager.LoadViewPuzzle(custom, selectedBoardName);
    }

    /// <summary>
    /// Opens the selected board in the map maker; with nothing selected the press is ignored
    /// without a sound.
    /// </summary>
    public void MenuPuzzleCreateLoad()
    {
        if (selectedBoardName != null)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            ClearMenu();
            UIMapMaker.SetActive(true);
            UIMapMakerControl.SetActive(true);
            GameManager.LoadEditPuzzle(selectedBoardName);
            AudioManager.Instance.PlayBGM(BGM.Create);
            Advertising.HideBannerAd();
        }
    }

    public void MenuPuzzlePlayLoadNext()
    {
        // When the current board was last in boardNames, nextBoardName is null and the
        // failed-purchase sound is played instead.
        if (!string.IsNullOrEmpty(nextBoardName))
        {
            selectedBoardName = nextBoardName;
            MenuPuzzlePlayLoad();
        }
        else
        {
            AudioManager.Instance.PlaySFX(SFX.FailedPurchase);
        }
    }

    public void MenuPuzzlePlayLoad()
    {
        if (selectedBoardName != null)
        {
            // For boardNames [a, b, c], selecting b gives next c and selecting c gives null. In
            // play mode the entry after the last built-in board is the first custom board. A name
            // missing from the list gives IndexOf -1, so next becomes the first entry.
            int buttonNum = boardNames.IndexOf(selectedBoardName);
            if (buttonNum == boardNames.Count - 1)
            {
                nextBoardName = null;
            }
            else
            {
                nextBoardName = boardNames[buttonNum + 1];
            }

            AudioManager.Instance.PlaySFX(SFX.Select);
            ClearMenu();
            UIPuzzlePlayControl.SetActive(true);
            UIPuzzlePlayItems.SetActive(true);
            GameManager.LoadPlayPuzzle(selectedBoardName);
            AudioManager.Instance.PlayBGM(BGM.Place);
        }
    }

    /// <summary>
    /// Loads the selected board into the normal play layout without working out a next board.
    /// </summary>
    public void MenuPuzzleOnlineSelectPuzzle()
    {
        if (selectedBoardName != null)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            ClearMenu();
            UIPuzzlePlayControl.SetActive(true);
            UIPuzzlePlayItems.SetActive(true);
            GameManager.LoadPlayPuzzle(selectedBoardName);
            AudioManager.Instance.PlayBGM(BGM.Place);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Brushes set the board's paint item, always using the North-facing variant of the item; Empty
    /// erases.
    /// </summary>
    public void BrushHole()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Brush = Item.HoleNorth;
    }

    public void BrushSpawner()
    {
        GameManager.Board.Brush = Item.SpawnerNorth;
    }

    public void BrushRubber()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Brush = Item.Empty;
    }
    
    public void BrushGoal()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Brush = Item.GoalNorth;
    }
    
    public void BrushHop()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Brush = Item.HopNorth;
    }
    
    public void BrushFox()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Brush = Item.FoxNorth;
    }
    
    /// <summary>
    /// Three cases: below the profile's unlocked size the board grows; at the unlocked size but not
    /// the global maximum, the upgrades panel opens; at the maximum nothing happens.
    /// </summary>
    public void GrowBoard()
    {
        if (GameManager.Board.Size < GameManager.Profile.UnlockedSize)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            GameManager.Board.Grow();
        }
        else if (GameManager.Board.Size != PlayerProfile.MaxUnlockedSize)
        {
            AudioManager.Instance.PlaySFX(SFX.Back);
            UIUpgradesShow();
        }
    }

    /// <summary>
    /// Any size limit for shrinking is left to Board.Shrink.
    /// </summary>
    public void ShrinkBoard()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        GameManager.Board.Shrink();
    }

    /// <summary>
    /// Offline play costs one Hop per run, removed after the run starts; the play button stays
    /// disabled until the next ClearMenu re-enables it. With no Hops left, the purchase panel opens
    /// instead.
    /// </summary>
    public void PlayPlayPuzzle()
    {
        if (GameManager.Profile.Hops > 0)
        {
            AudioManager.Instance.PlaySFX(SFX.Select);
            ClearMenu();
            UIPuzzlePlayingControl.SetActive(true);
            UIPuzzlePlayItems.SetActive(true);
            ButtonPlayMap.interactable = false;
            GameManager.PlayPlayPuzzle();
            GameManager.Profile.RemoveHopsOne();
            StartRecording();
            AudioManager.Instance.PlayBGM(BGM.Play);
        }
        else
        {
            AudioManager.Instance.PlaySFX(SFX.Back);
            UIInAppPurchasesShow();
        }
    }

    public void ToggleSpeed()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        GameManager.ToggleSpeed();
    }

    /// <summary>
    /// Enters test mode from the editor without a Hop cost; CancelTestPuzzle returns to the editor.
    /// </summary>
    public void TestPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        ClearMenu();
        UIPuzzleTestControl.SetActive(true);
        GameManager.TestPuzzle();
        AudioManager.Instance.PlayBGM(BGM.Place);
    }
    
    /// <summary>
    /// Does not call ClearMenu, so the test controls stay on screen while the play button is
    /// disabled for the run.
    /// </summary>
    public void PlayTestPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        ButtonPlayMap.interactable = false;
        GameManager.PlayTestPuzzle();
        AudioManager.Instance.PlayBGM(BGM.Play);
    }

    public void SaveBoard()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        GameManager.SaveBoard();
        // The save button stays disabled after saving; ClearMenu also leaves it disabled.
        ButtonSaveMap.interactable = false;
    }
    public void CancelTestPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        ClearMenu();
        UIMapMaker.SetActive(true);
        UIMapMakerControl.SetActive(true);
        GameManager.EditPuzzle();
        AudioManager.Instance.PlayBGM(BGM.Create);
        Advertising.HideBannerAd();
    }

    /// <summary>
    /// Returns to the pre-play layout (items bar and play controls) and puts GameManager back in
    /// its placement state.
    /// </summary>
    public void CancelPlayingPuzzle()
    {
        AudioManager.Instance.PlaySFX(SFX.Back);
        ClearMenu();
        UIPuzzlePlayItems.SetActive(true);
        UIPuzzlePlayControl.SetActive(true);
        GameManager.PlayPuzzle();
        AudioManager.Instance.PlayBGM(BGM.Place);
    }

    public void ShowAchievements()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        // When the game services plugin is not initialised, the first press only starts
        // initialisation and the achievements UI opens on a later press; ShowLeaderboard works the
        // same way.
        if (GameServices.IsInitialized())
        {
            GameServices.ShowAchievementsUI();
        }
        else
        {
            GameServices.Init();
        }
    }

    public void ShowLeaderboard()
    {
        AudioManager.Instance.PlaySFX(SFX.Select);
        if (GameServices.IsInitialized())
        {
            GameServices.ShowLeaderboardUI("leaderboard_games_won");
        }
        else
        {
            GameServices.Init();
        }
    }

    public void ToggleView()
    {
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.ToggleView();
    }

    /// <summary>
    /// Copies the four arrow counts from GameManager.ItemsAvailable into their labels. Each label's
    /// parent holds the button, which is disabled when its count is 0 or below and enabled
    /// otherwise.
    /// </summary>
    public void UpdatePuzzlePlayArrowText()
    {
        Instance.PuzzlePlayArrowNorth.text = GameManager.ItemsAvailable[Item.ArrowNorth].ToString();
        Instance.PuzzlePlayArrowEast.text = GameManager.ItemsAvailable[Item.ArrowEast].ToString();
        Instance.PuzzlePlayArrowSouth.text = GameManager.ItemsAvailable[Item.ArrowSouth].ToString();
        Instance.PuzzlePlayArrowWest.text = GameManager.ItemsAvailable[Item.ArrowWest].ToString();
        if (GameManager.ItemsAvailable[Item.ArrowNorth] <= 0)
        {
            Instance.PuzzlePlayArrowNorth.transform.parent.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            Instance.PuzzlePlayArrowNorth.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }

        if (GameManager.ItemsAvailable[Item.ArrowEast] <= 0)
        {
            Instance.PuzzlePlayArrowEast.transform.parent.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            Instance.PuzzlePlayArrowEast.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }

        if (GameManager.ItemsAvailable[Item.ArrowSouth] <= 0)
        {
            Instance.PuzzlePlayArrowSouth.transform.parent.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            Instance.PuzzlePlayArrowSouth.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }

        if (GameManager.ItemsAvailable[Item.ArrowWest] <= 0)
        {
            Instance.PuzzlePlayArrowWest.transform.parent.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            Instance.PuzzlePlayArrowWest.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }
    }

    public Recorder recorder;
    AnimatedClip myClip;

    public void StartRecording()
    {
    }

    public void StopRecording()
    {
    }

    private void ExportMyGif()
    {
    }

    private void OnGifExportProgress(AnimatedClip clip, float progress)
    {
    }

    private void OnGifExportCompleted(AnimatedClip clip, string path)
    {
    }

    /// <summary>
    /// Shows "+n" or "-n", e.g. NotifyHops(5, true) shows "-5". Any running fade on the label is
    /// cancelled so a new notice restarts at full alpha, then it fades from 1 to 0 over 3 seconds
    /// with easeInQuart, which keeps it readable before it drops. The fade ignores time scale, so
    /// it also runs while the game is paused.
    /// </summary>
    public void NotifyHops(int hops, bool negative)
    {
        if (negative)
        {
            PurchaseNotify.text = "-" + hops;
        }
        else
        {
            PurchaseNotify.text = "+" + hops;
        }

        LeanTween.cancel(PurchaseNotify.gameObject);
        LeanTween.value(PurchaseNotify.gameObject, SetNotifyAlpha, 1, 0, 3)
            .setEase(LeanTweenType.easeInQuart).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Callback for the LeanTween value tween; it receives each alpha from 1 down to 0.
    /// </summary>
    public void SetNotifyAlpha(float alpha)
    {
        PurchaseNotify.alpha = alpha;
    }

    /// <summary>
    /// Shows placed foxes against the profile limit, e.g. "2/3". With init true only the text
    /// changes and no fade starts, so the label keeps whatever alpha it already has.
    /// </summary>
    public void NotifyFoxPlaced(bool init)
    {
        TextFoxUsed.text = GameManager.Board.FoxPlacedCount + "/" + GameManager.Profile.UnlockedFox;
        if (!init)
        {
            LeanTween.cancel(TextFoxUsed.gameObject);
            LeanTween.value(TextFoxUsed.gameObject, SetFoxNotifyAlpha, 1, 0, 3)
                .setEase(LeanTweenType.easeInQuart).setIgnoreTimeScale(true);
        }
    }

    public void SetFoxNotifyAlpha(float alpha)
    {
        TextFoxUsed.alpha = alpha;
    }

    /// <summary>
    /// Same pattern as NotifyFoxPlaced, for spikes placed against the profile's unlocked spike
    /// count.
    /// </summary>
    public void NotifySpikePlaced(bool init)
    {
        TextSpikeUsed.text = GameManager.Board.SpikePlacedCount + "/" + GameManager.Profile.UnlockedSpikes;
        if (!init)
        {
            LeanTween.cancel(TextSpikeUsed.gameObject);
            LeanTween.value(TextSpikeUsed.gameObject, SetSpikeNotifyAlpha, 1, 0, 3)
                .setEase(LeanTweenType.easeInQuart).setIgnoreTimeScale(true);
        }
    }

    public void SetSpikeNotifyAlpha(float alpha)
    {
        TextSpikeUsed.alpha = alpha;
    }
}
