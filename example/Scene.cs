/*
 * Builds the scene's objects in code and fills the serialized fields of GameMenu, AudioManager and
 * ObjectPool. Build empties the world and sets the server settings. Make then creates the three
 * managers on inactive objects, wires them through MakeMenu, MakeAudio and MakePool, and only then
 * activates them, so their start-up code finds every field set. Prefab templates live under one
 * inactive Prefabs object. The Child, Panel, MakeButton and MakeSlot helpers give each object the
 * parent and components that Program's Screen and pointer commands read later.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds in code every object the game's scene holds, wires it into GameMenu, ObjectPool and
/// AudioManager as the editor would, then wakes GameMenu, AudioManager and ObjectPool in that order.
/// </summary>
public class Scene
{
    public GameMenu Menu;
    public ObjectPool Pool;
    public AudioManager Audio;
    /// <summary>
    /// Parent of every panel, button and text that is given no other parent.
    /// </summary>
    private GameObject canvas;
    /// <summary>
    /// Inactive container that keeps the pooled templates inactive in the hierarchy.
    /// </summary>
    private GameObject prefabs;

    /// <summary>
    /// Empties the world first; GameManager.API_URL comes from PUZZLE_API_URL, else this machine, and
    /// the login password from PUZZLE_API_PASSWORD, else the built-in one.
    /// </summary>
    public static Scene Build()
    {
        // Objects from an earlier scene go first, so each Build starts from an empty world.
        EngineLoop.Reset();
        string apiUrl = Environment.GetEnvironmentVariable("PUZZLE_API_URL");
        // An empty PUZZLE_API_URL counts as unset. The password uses ?? instead, so an empty
        // PUZZLE_API_PASSWORD is kept as an empty password.
        GameManager.API_URL = string.IsNullOrEmpty(apiUrl) ? "http://127.0.0.1:5080" : apiUrl;
        GameManager.API_Password = Environment.GetEnvironmentVariable("PUZZLE_API_PASSWORD") ?? "PLACEHOLDER_PASSWORD";
        var scene = new Scene();
        scene.Make();
        return scene;
    }

    private void Make()
    {
        // Created first, so EventSystem.current exists when Program builds pointer events.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        canvas = new GameObject("Canvas");

        // Each manager is added while its object is off, so its start-up code waits until the
        // wiring below is done.
        GameObject menuObject = Sleeping("GameMenu");
        Menu = menuObject.AddComponent<GameMenu>();
        GameObject audioObject = Sleeping("AudioManager");
        Audio = audioObject.AddComponent<AudioManager>();
        GameObject poolObject = Sleeping("ObjectPool");
        Pool = poolObject.AddComponent<ObjectPool>();

        MakeMenu();
        MakeAudio();
        MakePool();

        // Activation happens in a fixed order: GameMenu, then AudioManager, then ObjectPool.
        menuObject.SetActive(true);
        audioObject.SetActive(true);
        poolObject.SetActive(true);
    }

    private void MakeMenu()
    {
        GameMenu m = Menu;
        // Panel puts each one under the canvas and switches it off; game code turns panels on.
        m.MainMenu = Panel("MainMenu");
        m.PuzzleMenu = Panel("PuzzleMenu");
        m.PuzzleMenuPlay = Panel("PuzzleMenuPlay");
        m.PuzzleMenuCreate = Panel("PuzzleMenuCreate");
        m.PuzzleMenuOnline = Panel("PuzzleMenuOnline");
        // Nested in the online menu, so this popup is active in the hierarchy only while that menu
        // is active too.
        m.PuzzleOnlineSelectPopup = Panel("PuzzleOnlineSelectPopup", m.PuzzleMenuOnline);
        m.UIMapMaker = Panel("UIMapMaker");
        m.UIMapMakerControl = Panel("UIMapMakerControl");
        m.UIPuzzleTestControl = Panel("UIPuzzleTestControl");
        m.UIPuzzlePlayControl = Panel("UIPuzzlePlayControl");
        m.UIPuzzlePlayingControl = Panel("UIPuzzlePlayingControl");
        m.UIPuzzleOnlinePlayControl = Panel("UIPuzzleOnlinePlayControl");
        m.UIPuzzleOnlinePlayingControl = Panel("UIPuzzleOnlinePlayingControl");
        m.UIPuzzleOnlineEnd = Panel("UIPuzzleOnlineEnd");
        m.UIPuzzlePlayItems = Panel("UIPuzzlePlayItems");
        m.UIPuzzleEnd = Panel("UIPuzzleEnd");
        m.UIOnlineLoadOverlay = Panel("UIOnlineLoadOverlay");
        m.UIInAppPurchases = Panel("UIInAppPurchases");
        m.UIUpgrades = Panel("UIUpgrades");
        m.UIManual = Panel("UIManual");
        m.UISettings = Panel("UISettings");
        m.VictoryScreen = Panel("VictoryScreen");
        m.WinEffect = Panel("WinEffect");
        m.LoseEffect = Panel("LoseEffect");
        m.WinText = Panel("WinText");
        m.LoseText = Panel("LoseText");
        m.PanelTutorialMainMenu = Panel("PanelTutorialMainMenu");
        m.PanelTutorialStartMenu = Panel("PanelTutorialStartMenu");
        m.PanelTutorialCreate = Panel("PanelTutorialCreate");
        m.PanelTutorialCreatePlay = Panel("PanelTutorialCreatePlay");
        m.PanelTutorialPlay = Panel("PanelTutorialPlay");
        m.PanelTutorialOnline = Panel("PanelTutorialOnline");

        m.UIPuzzleEndNextButton = MakeButton("UIPuzzleEndNextButton", m.UIPuzzleEnd);
        m.ButtonSaveMap = MakeButton("ButtonSaveMap", m.UIPuzzleTestControl);
        // Placed on the canvas rather than on a panel, so its activity does not depend on which
        // panel is on.
        m.ButtonPlayMap = MakeButton("ButtonPlayMap", canvas);
        m.ButtonPlayMap.gameObject.AddComponent<ButtonFloat>();
        m.ButtonOnlineEndRestart = MakeButton("ButtonOnlineEndRestart", m.UIPuzzleOnlineEnd);
        m.ButtonAttack = MakeButton("ButtonAttack", m.PuzzleMenuOnline);
        // These are Toggles, so Screen can report their checked state.
        m.ButtonSpeedUp = Child("ButtonSpeedUp", m.UIPuzzleTestControl).AddComponent<Toggle>();
        m.ButtonSpeedUpPuzzlePlay = Child("ButtonSpeedUpPuzzlePlay", m.UIPuzzlePlayingControl).AddComponent<Toggle>();

        m.PanelListPuzzlePlay = Child("PanelListPuzzlePlay", m.PuzzleMenuPlay);
        m.PanelListPuzzleCreate = Child("PanelListPuzzleCreate", m.PuzzleMenuCreate);
        m.PanelListPuzzleOnline = Child("PanelListPuzzleOnline", m.PuzzleOnlineSelectPopup);
        m.ListNamePuzzlePlay = Child("ListNamePuzzlePlay", m.PuzzleMenuPlay);
        m.ListNamePuzzleCreate = Child("ListNamePuzzleCreate", m.PuzzleMenuCreate);
        m.ListNamePuzzleOnline = Child("ListNamePuzzleOnline", m.PuzzleOnlineSelectPopup);
        // The list title sits under the play list's name holder. Screen prints its text, and
        // HorizontalScrollSnap uses it as pagination.
        m.ListName = Child("ListName", m.ListNamePuzzlePlay);
        m.ListName.AddComponent<TextMeshProUGUI>();
        m.PuzzleList = Child("PuzzleList", m.PanelListPuzzlePlay);
        // Program's Board and Screen walk the pages and board buttons under this Content object.
        m.PuzzleList.AddComponent<ScrollRect>().content = Child("Content", m.PuzzleList).transform;
        m.PuzzleList.AddComponent<HorizontalScrollSnap>().Pagination = m.ListName;

        // Templates under the inactive Prefabs object; Screen leaves these fields out of its panel
        // list.
        m.UIBoardPage = Child("UIBoardPage", prefabs);
        m.UIPage_CreateButton = Child("UIPage_CreateButton", prefabs);
        m.UIPage_NewButton = Child("UIPage_NewButton", prefabs);
        m.UIBoardButton = MakeButton("UIBoardButton", prefabs).gameObject;

        // Each arrow count text sits inside its own arrow button on the items panel.
        m.PuzzlePlayArrowNorth = Text("PuzzlePlayArrowNorth", MakeButton("ButtonArrowNorth", m.UIPuzzlePlayItems).gameObject);
        m.PuzzlePlayArrowEast = Text("PuzzlePlayArrowEast", MakeButton("ButtonArrowEast", m.UIPuzzlePlayItems).gameObject);
        m.PuzzlePlayArrowSouth = Text("PuzzlePlayArrowSouth", MakeButton("ButtonArrowSouth", m.UIPuzzlePlayItems).gameObject);
        m.PuzzlePlayArrowWest = Text("PuzzlePlayArrowWest", MakeButton("ButtonArrowWest", m.UIPuzzlePlayItems).gameObject);
        m.PurchaseNotify = Text("PurchaseNotify", canvas);
        m.HopsCount = Text("HopsCount", canvas);
        m.TextFoxUsed = Text("TextFoxUsed", m.UIMapMaker);
        m.TextSpikeUsed = Text("TextSpikeUsed", m.UIMapMaker);

        // Three slots, DefendSlot1 to DefendSlot3. Screen pairs slot i with the profile's online
        // board name at index i.
        m.PuzzleOnlineSlots = new DefendSlot[3];
        for (int i = 0; i < m.PuzzleOnlineSlots.Length; i++)
        {
            m.PuzzleOnlineSlots[i] = MakeSlot("DefendSlot" + (i + 1), m.PuzzleMenuOnline);
        }
        m.AttackSlot = MakeSlot("AttackSlot", m.PuzzleMenuOnline);

        // These sprites carry only names. Screen tells a solved board by comparing against the
        // PuzzleListIconComplete object itself.
        m.PuzzleListIcon = new Sprite { name = "PuzzleListIcon" };
        m.PuzzleListIconComplete = new Sprite { name = "PuzzleListIconComplete" };
        m.PuzleOnlineLocked = new Sprite { name = "PuzzleOnlineLocked" };
        m.PuzzleOnlineUnlocked = new Sprite { name = "PuzzleOnlineUnlocked" };
        m.SelectedBoardRenderTexture = new RenderTexture(64, 64, 24);
    }

    private void MakeAudio()
    {
        // Four music sources and one effects source are children of the manager; Screen names the
        // first music source that is playing.
        Audio.BGM_Play = Child("BGM_Play", Audio.gameObject).AddComponent<AudioSource>();
        Audio.BGM_Create = Child("BGM_Create", Audio.gameObject).AddComponent<AudioSource>();
        Audio.BGM_Place = Child("BGM_Place", Audio.gameObject).AddComponent<AudioSource>();
        Audio.BGM_Menu = Child("BGM_Menu", Audio.gameObject).AddComponent<AudioSource>();
        Audio.SFX_Player = Child("SFX_Player", Audio.gameObject).AddComponent<AudioSource>();
        Audio.SFX_Select = new AudioClip("Select");
        Audio.SFX_SelectSoft = new AudioClip("SelectSoft");
        Audio.SFX_Back = new AudioClip("Back");
        Audio.SFX_JingleMiss = new AudioClip("JingleMiss");
        Audio.SFX_JingleWin = new AudioClip("JingleWin");
        Audio.SFX_SuccessfulPurchase = new AudioClip("SuccessfulPurchase");
        Audio.SFX_FailedPurchase = new AudioClip("FailedPurchase");
        Audio.SFX_Whoosh = new AudioClip("Whoosh");
        Audio.SFX_Place = new AudioClip("Place");
        Audio.SFX_Pop = new AudioClip("Pop");
        Audio.SFX_Goal = new AudioClip("Goal");
        Audio.mixer = new AudioMixer();
    }

    private void MakePool()
    {
        GameObject main = new GameObject("MainCamera");
        // The MainCamera tag is what Unity's Camera.main looks for.
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        Pool.PreviewCamera = new GameObject("PreviewCamera").AddComponent<Camera>();
        Pool.vcam = new GameObject("VirtualCamera").AddComponent<CinemachineVirtualCamera>();
        // vcam's 20 beats vcam2's 10, so Screen reports the view as top until the priorities
        // change.
        Pool.vcam.Priority = 20;
        GameObject orbit = new GameObject("VirtualCameraOrbit");
        Pool.vcam2 = orbit.AddComponent<CinemachineVirtualCamera>();
        Pool.vcam2.Priority = 10;
        orbit.AddComponent<CinemachineOrbitalTransposer>();
        Pool.Disabled = new Material("Disabled");
        Pool.Enabled = new Material("Enabled");
        Pool.BoardBgGrass = new Material("Grass");
        Pool.BoardBgBeach = new Material("Beach");
        Pool.BoardBgSnow = new Material("Snow");
        Pool.BoardBgCandy = new Material("Candy");
        Pool.BoardGround = new GameObject("BoardGround");
        // Screen names the ground by the first shared material of this Renderer.
        Pool.BoardGround.AddComponent<Renderer>();

        GameObject board = Child("Board", prefabs);
        Board boardScript = board.AddComponent<Board>();
        // The board template gets its CameraAnchor, Floor and Point children before it is pooled.
        boardScript.CameraAnchor = Child("CameraAnchor", board);
        boardScript.Floor = Child("Floor", board);
        boardScript.Point = Child("Point", board);

        GameObject block = Child("Block", prefabs);
        block.AddComponent<BoardArrowScript>().Renderer = block.AddComponent<SpriteRenderer>();
        GameObject blockBuild = Child("BlockBuild", prefabs);
        BoardItemPlacement placement = blockBuild.AddComponent<BoardItemPlacement>();
        placement.Renderer = blockBuild.AddComponent<SpriteRenderer>();
        placement.PlacedItem = Child("PlacedItem", blockBuild);
        GameObject wallBuild = Child("WallBuild", prefabs);
        wallBuild.AddComponent<Renderer>();
        wallBuild.AddComponent<BoardWallPlacement>();
        GameObject goal = Child("Goal", prefabs);
        goal.AddComponent<BoardGoal>().fire = Child("Fire", goal).AddComponent<ParticleSystem>();

        // Each pool's tag is its template's object name. Sizes are one board, 64 of each tile,
        // wall and block piece, 8 hops, foxes, spikes and goals, and 4 spawners.
        Pool.pools = new List<ObjectPool.Pool>
        {
            MakePool(board, 1),
            MakePool(Child("Tile", prefabs), 64),
            MakePool(Child("Thin", prefabs), 64),
            MakePool(Child("Wall", prefabs), 64),
            MakePool(Child("WallPreview", prefabs), 64),
            MakePool(block, 64),
            MakePool(blockBuild, 64),
            MakePool(wallBuild, 64),
            MakePool(Component<Hop>("Hop"), 8),
            MakePool(Component<Fox>("Fox"), 8),
            MakePool(Component<Spawner>("Spawner"), 4),
            MakePool(Component<BoardHole>("Spike"), 8),
            MakePool(goal, 8)
        };
    }

    /// <summary>
    /// Makes a template under Prefabs that carries one component of type T.
    /// </summary>
    private GameObject Component<T>(string name) where T : Component
    {
        GameObject prefab = Child(name, prefabs);
        prefab.AddComponent<T>();
        return prefab;
    }

    private static ObjectPool.Pool MakePool(GameObject prefab, int size)
    {
        return new ObjectPool.Pool { tag = prefab.name, prefab = prefab, size = size };
    }

    /// <summary>
    /// Made inactive so that components added to the object wait for its activation.
    /// </summary>
    private static GameObject Sleeping(string name)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    private GameObject Panel(string name, GameObject parent = null)
    {
        // Without a parent, the panel goes under the canvas.
        GameObject panel = Child(name, parent ?? canvas);
        panel.SetActive(false);
        return panel;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent)
    {
        return Child(name, parent).AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// A button with its image and a child text.
    /// </summary>
    private static Button MakeButton(string name, GameObject parent)
    {
        GameObject gameObject = Child(name, parent);
        // Every button gets an Image and a child text named Text; Screen's list view prints that
        // text as the button's label.
        gameObject.AddComponent<Image>();
        Text("Text", gameObject);
        return gameObject.AddComponent<Button>();
    }

    private static DefendSlot MakeSlot(string name, GameObject parent)
    {
        DefendSlot slot = Child(name, parent).AddComponent<DefendSlot>();
        slot.Defended = Text("Defended", slot.gameObject);
        slot.Miss = Text("Miss", slot.gameObject);
        slot.AddSlot = MakeButton("AddSlot", slot.gameObject);
        slot.SlotIcon = MakeButton("SlotIcon", slot.gameObject);
        // Screen shows the slot as locked while this panel is off.
        slot.StatsPanel = Child("StatsPanel", slot.gameObject);
        return slot;
    }
}
