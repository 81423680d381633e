/*
 * Holds the player's progress, unlocks, audio and tutorial flags, and keeps each one in
 * PlayerPrefs under a key named after its field. Load pulls every value back with a starting
 * default and refreshes the hops counter in the game menu. Most setters write the field and
 * persist it at once, so Save only covers the online slot count and board names. Hop and upgrade
 * changes also refresh the menu, show a notification and pass the new total to Achievement, which
 * needs GameMenu.Instance and AudioManager.Instance to exist when they run.
 */
using TMPro;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
  public class PlayerProfile
  {
    /// <summary>
    /// Three entries, one per online slot, saved under keys OnlineBoardName1 to OnlineBoardName3.
    /// An entry stays null until a name is stored.
    /// </summary>
    public string[] OnlineBoardNames;
    public string AuthorName;
    public int Hops;
    public int AttackWins;
    public int AttackFails;
    public int UnlockedFox;
    public int UnlockedSize;
    public int UnlockedSpikes;
    public int UnlockedOnlineSlots;
    public int BGM;
    public int SFX;
    public int ShowTutorialMainMenu;
    public int ShowTutorialStartMenu;
    public int ShowTutorialCreate;
    public int ShowTutorialCreatePlay;
    public int ShowTutorialPlay;
    public int ShowTutorialOnline;

    public static int MaxUnlockedFox = 8;
    public static int MaxUnlockedSize = 8;
    /// <summary>
    /// Integer arithmetic: 8 * (8 / 2) = 32 spikes at most.
    /// </summary>
    public static int MaxUnlockedSpikes = MaxUnlockedSize * (MaxUnlockedSize / 2);
    public static int MaxUnlockedOnlineSlots = 3;
    public static int MinUnlockedFox = 1;
    public static int MinUnlockedSize = 4;
    public static int MinUnlockedSpikes = 3;
    public static int MinUnlockedOnlineSlots = 1;



    /// <summary>
    /// Other counters stay 0 until Load supplies the stored values or their defaults.
    /// </summary>
    public PlayerProfile() {
      OnlineBoardNames = new string[3];
      AuthorName = "anonymous";
      UnlockedOnlineSlots = 1;
    }

    public void SetShowTutorialMainMenu(int show) {
      ShowTutorialMainMenu = show;
      PlayerPrefs.SetInt("ShowTutorialMainMenu", ShowTutorialMainMenu);
    }

    public void SetShowTutorialStartMenu(int show) {
      ShowTutorialStartMenu = show;
      PlayerPrefs.SetInt("ShowTutorialStartMenu", ShowTutorialStartMenu);
    }

    public void SetShowTutorialCreate(int show) {
      ShowTutorialCreate = show;
      PlayerPrefs.SetInt("ShowTutorialCreate", ShowTutorialCreate);
    }
    public void SetShowTutorialCreatePlay(int show) {
      ShowTutorialCreatePlay = show;
      PlayerPrefs.SetInt("ShowTutorialCreatePlay", ShowTutorialCreatePlay);
    }

    public void SetShowTutorialPlay(int show) {
      ShowTutorialPlay = show;
      PlayerPrefs.SetInt("ShowTutorialPlay", ShowTutorialPlay);
    }
    public void SetShowTutorialOnline(int show) {
      ShowTutorialOnline = show;
      PlayerPrefs.SetInt("ShowTutorialOnline", ShowTutorialOnline);
    }

    /// <summary>
    /// Stores 1 or 0 instead of a bool because PlayerPrefs only keeps ints, floats and strings.
    /// Both audio groups are then reapplied.
    /// </summary>
    public void SetBGM(bool on) {
      if (on) {
        BGM = 1;
        PlayerPrefs.SetInt("BGM", BGM);
      }
      else {
        BGM = 0;
        PlayerPrefs.SetInt("BGM", BGM);
      }
      UpdateMixers();
    }

    /// <summary>
    /// Reads both flags, so either audio setter brings both mixer groups up to date. 0 dB is full
    /// volume and -80 dB is effectively silent. Load does not call this.
    /// </summary>
    public void UpdateMixers() {
      if (SFX == 1) {
        AudioManager.Instance.mixer.SetFloat("VolumeSFX", 0f);
      }
      else {
        AudioManager.Instance.mixer.SetFloat("VolumeSFX", -80f);
      }

      if (BGM == 1) {
        AudioManager.Instance.mixer.SetFloat("VolumeBGM", 0f);
      }
      else {
        AudioManager.Instance.mixer.SetFloat("VolumeBGM", -80f);
      }
    }

    public void SetSFX(bool on) {
      if (on) {
        SFX = 1;
        PlayerPrefs.SetInt("SFX", SFX);
      }
      else {
        SFX = 0;
        PlayerPrefs.SetInt("SFX", SFX);
      }
      UpdateMixers();
    }

    /// <summary>
    /// When the fox level is already at its cap of 8, it stays at 8, but the achievement call and
    /// the save still run with that value.
    /// </summary>
    public void UpgradeFox() {
      UnlockedFox += 1;
      if (UnlockedFox > MaxUnlockedFox) UnlockedFox = MaxUnlockedFox;
      Achievement.Unlock_FoxUpgradeAchievements(UnlockedFox);
      PlayerPrefs.SetInt("UnlockedFox", UnlockedFox);
    }

    public void UpgradeOnlineSlots() {
      UnlockedOnlineSlots += 1;
      if (UnlockedOnlineSlots > MaxUnlockedOnlineSlots) UnlockedOnlineSlots = MaxUnlockedOnlineSlots;
      Achievement.Unlock_OnlineSlotsUpgradeAchievements(UnlockedOnlineSlots);
      PlayerPrefs.SetInt("UnlockedOnlineSlots", UnlockedOnlineSlots);
    }

    public void UpgradeSize() {
      UnlockedSize += 1;
      if (UnlockedSize > MaxUnlockedSize) UnlockedSize = MaxUnlockedSize;
      Achievement.Unlock_SizeUpgradeAchievements(UnlockedSize);
      PlayerPrefs.SetInt("UnlockedSize", UnlockedSize);
    }
    public void UpgradeSpikes() {
      UnlockedSpikes += 1;
      // The cap is the derived 32. For example, 32 + 1 is clamped back to 32.
      if (UnlockedSpikes > MaxUnlockedSpikes) UnlockedSpikes = MaxUnlockedSpikes;
      Achievement.Unlock_SpikesUpgradeAchievements(UnlockedSpikes);
      PlayerPrefs.SetInt("UnlockedSpikes", UnlockedSpikes);
    }

    public void UIHopsUpdate() {
      GameMenu.Instance.HopsCount.text = Hops.ToString();
    }

    public void AddHopsOne() {
      AddHops(1);
    }

    public void AddHops(int hops) {
      Hops += hops;
      PlayerPrefs.SetInt("Hops", Hops);
      UIHopsUpdate();
      // Alpha is 0, so the colour starts hidden. Green marks a gain, as opposed to the pink used
      // in RemoveHops.
      GameMenu.Instance.PurchaseNotify.color = new Color(0.5416938f, 1f, 0f, 0f);
      GameMenu.Instance.NotifyHops(hops, false);
      Achievement.Unlock_Hop_Achievements(Hops);
    }
    public void RemoveHopsOne() {
      RemoveHops(1);
    }
    public void RemoveHops(int hops) {
      Hops -= hops;
      // The balance never goes below zero. The notification still shows the requested amount: with
      // 2 hops, RemoveHops(5) leaves 0 but notifies 5.
      if (Hops < 0) Hops = 0;
      PlayerPrefs.SetInt("Hops", Hops);
      UIHopsUpdate();
      GameMenu.Instance.PurchaseNotify.color = new Color(1f, 0f, 0.6f, 0f);
      GameMenu.Instance.NotifyHops(hops, true);
      Achievement.Unlock_Hop_Achievements(Hops);
    }
    public void Load() {
      UnlockedOnlineSlots = PlayerPrefs.GetInt("UnlockedOnlineSlots", MinUnlockedOnlineSlots);
      UnlockedFox = PlayerPrefs.GetInt("UnlockedFox", MinUnlockedFox);
      UnlockedSize = PlayerPrefs.GetInt("UnlockedSize", MinUnlockedSize);
      UnlockedSpikes = PlayerPrefs.GetInt("UnlockedSpikes", MinUnlockedSpikes);

      OnlineBoardNames[0] = PlayerPrefs.GetString("OnlineBoardName1", null);
      OnlineBoardNames[1] = PlayerPrefs.GetString("OnlineBoardName2", null);
      OnlineBoardNames[2] = PlayerPrefs.GetString("OnlineBoardName3", null);
      // A new player starts with 25 hops. Audio and every tutorial default to on (1).
      Hops = PlayerPrefs.GetInt("Hops", 25);
      AttackWins = PlayerPrefs.GetInt("AttackWins", 0);
      AttackFails = PlayerPrefs.GetInt("AttackFails", 0);
      SFX = PlayerPrefs.GetInt("SFX", 1);
      BGM = PlayerPrefs.GetInt("BGM", 1);
      ShowTutorialMainMenu = PlayerPrefs.GetInt("ShowTutorialMainMenu", 1);
      ShowTutorialCreate = PlayerPrefs.GetInt("ShowTutorialCreate", 1);
      ShowTutorialCreatePlay = PlayerPrefs.GetInt("ShowTutorialCreatePlay", 1);
      ShowTutorialPlay = PlayerPrefs.GetInt("ShowTutorialPlay", 1);
      ShowTutorialOnline = PlayerPrefs.GetInt("ShowTutorialOnline", 1);
      ShowTutorialStartMenu = PlayerPrefs.GetInt("ShowTutorialStartMenu", 1);
      UIHopsUpdate();
    }
    public void AttackWin() {
      AttackWins += 1;
      GameServices.ReportScore(AttackWins, "leaderboard_games_won", null);
      // Reads the count through GameManager.Profile, which ObjectPool.Awake sets to this profile,
      // rather than through this instance.
      Achievement.Unlock_Attack_Achievements(GameManager.Profile.AttackWins);
      // Also persists Hops and updates the menu, through AddHops.
      AddHopsOne();
      PlayerPrefs.SetInt("AttackWins", AttackWins);
    }

    public void AttackFail() {
      AttackFails += 1;
      PlayerPrefs.SetInt("AttackFails", AttackFails);
    }

    public void DefendReward(string boardName, int defends) {
      // The defend count last rewarded is stored for each board name.
      int defendCounter = PlayerPrefs.GetInt("Defends_" + boardName, 0);
      // The reward needs a gain of at least 6. With a stored 2, a value of 8 grants 3 hops, while
      // 7 grants nothing. The counter moves to the new value either way, so smaller gains do not
      // add up.
      if (defends - defendCounter > 5) {
        AddHops(3);
      }
      PlayerPrefs.SetInt("Defends_" + boardName, defends);
    }

    public void Save() {
      PlayerPrefs.SetInt("UnlockedOnlineSlots", UnlockedOnlineSlots);
      // Null names are skipped, so an existing saved name is left as it is, not cleared.
      if (OnlineBoardNames[0] != null)
        PlayerPrefs.SetString("OnlineBoardName1", OnlineBoardNames[0]);
      if (OnlineBoardNames[1] != null)
        PlayerPrefs.SetString("OnlineBoardName2", OnlineBoardNames[1]);
      if (OnlineBoardNames[2] != null)
        PlayerPrefs.SetString("OnlineBoardName3", OnlineBoardNames[2]);
    }
  }
}
