/*
 * Builds the game's whole object tree under one "Scene" root: platform components, the four panels
 * and their buttons, the mini-game managers, lives, map, level targets and the win and pre-play
 * banners. It returns a handle whose public fields let a driver reach each piece. Load runs in a
 * fixed order: Make creates each object, components are added and their fields set, an optional
 * callback sees the still-sleeping scene, and only then does activation wake everything. Buttons
 * are recorded by name in Buttons so a caller can click them by name.
 */
using System;
using System.Collections.Generic;
using TALNETRO;
using TALNETRO.MiniGame;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// The engine's part only: what the game's scene file would hold. It makes the objects with their
/// components and serialized fields while the root is inactive, then activates the root, as a scene
/// load does. No game logic lives here.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Parent of every object Load makes except the map level template, which is left at the top
	/// level.
	/// </summary>
	public GameObject Root;
	public MainScene Scene;
	public JuicyManager Juicy;
	public GameManager Mini;
	public LevelManager Level;
	public LevelsMap Map;
	public MapCharacter Character;
	public TargetUI[] Targets;
	public PrePlay PrePlay;
	public TextMeshProUGUI BannerText, BannerLimit, LivesCount, LivesTimer;
	public PreComplete PreComplete;
	public LevelComplete LevelComplete;
	public TotalScore TotalScore;
	public Text GameOverTitle;
	public GameObject[] GameOverStars;
	public GameObject PerfectStars;
	public Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
	public static readonly string[] TargetDescriptions = { "Get {0} Stars!", "Collect the red jellies!", "Collect the blue jellies!", "Collect the green jellies!", "Collect the yellow jellies!", "Collect the purple jellies!" };

	/// <summary>
	/// With startUp false the platform's start-up (login, version, bundle) is left out: the scene
	/// then has no MainScene, and the panel buttons call a bare one.
	/// </summary>
	public static GameScene Load(bool startUp = true, Action<GameScene> beforeAwake = null)
	{
		// A second Load makes a new, separate tree; nothing here removes an earlier one.
		var s = new GameScene();
		s.Root = new GameObject("Scene");
		s.Root.SetActive(false);
		Transform root = s.Root.transform;
		// This one atlas is shared by all three TargetUIs and by PrePlay.
		var atlas = new SpriteAtlas();

		// The platform.
		var platform = Make("Platform", root);
		platform.AddComponent<MiniGameProperties>();
		platform.AddComponent<ResolutionManager>();
		platform.AddComponent<QualityManager>();
		platform.AddComponent<PlatformPanelManager>();
		platform.AddComponent<NetworkCommunication>();
		platform.AddComponent<TimeManager>();
		platform.AddComponent<TalnetroGameConnector>();
		Host.Set(platform.AddComponent<TalnetroAdsManager>(), "_talnetroAdIds", new[] { "3", "7" });
		// startUp becomes this object's active flag. When it is false, the MainScene component
		// sits on an inactive object and is not woken with the root, yet the buttons below still
		// bind to its methods.
		var scene = Make("MainScene", root, startUp).AddComponent<MainScene>();
		s.Scene = scene;
		Make("Foreground", root).AddComponent<ForegroundManager>();

		var panels = Make("Panels", root);
		var panelList = new List<Panel>();
		// Each panel gets its own child under Panels with its Panel.type set. It is appended to
		// panelList in creation order, and that list is later handed to PanelManager and hidden
		// after activation.
		Transform AddPanel(PANEL type)
		{
			var go = Make(type.ToString(), panels.transform);
			go.AddComponent<Panel>().type = type;
			panelList.Add(go.GetComponent<Panel>());
			return go.transform;
		}
		// The tutorial's Play and the selection panel's Start both call the same CallStartGame.
		s.AddButton("Play", AddPanel(PANEL.FIRST_TUTORIAL), scene.CallStartGame);
		s.AddButton("Start", AddPanel(PANEL.GAME_SELECTION), scene.CallStartGame);
		Transform pause = AddPanel(PANEL.PAUSE);
		s.AddButton("Resume", pause, scene.ResumeGame);
		s.AddButton("Quit", pause, scene.CallQuitGame);
		Transform gameOver = AddPanel(PANEL.GAMEOVER);
		s.AddButton("Retry", gameOver, scene.CallRetryLevel);
		s.AddButton("Next", gameOver, scene.CallNextLevel);
		s.AddButton("Levels", gameOver, scene.CallLevelScreen);
		// The title, the three stars and PerfectStars are the same objects later handed to
		// GameManager and read by Program's Print.
		s.GameOverTitle = Make("Title", gameOver).AddComponent<Text>();
		s.GameOverStars = new[] { Make("Star1", gameOver), Make("Star2", gameOver), Make("Star3", gameOver) };
		s.PerfectStars = Make("PerfectStars", gameOver);
		s.PerfectStars.AddComponent<PerfectGameOverStars>();
		var total = Make("TotalScore", gameOver);
		s.TotalScore = total.AddComponent<TotalScore>();
		s.TotalScore.scoreText = Make("Score", total.transform).AddComponent<Text>();
		s.TotalScore.totalTicket = Make("Tickets", total.transform).AddComponent<Text>();
		s.TotalScore.influenceText = Make("Influence", total.transform).AddComponent<Text>();
		s.TotalScore.boosterImage = Make("Booster", total.transform).AddComponent<Image>();
		s.TotalScore.inactiveBooster = Make("Inactive", total.transform);
		// Only the active-booster object starts hidden, so the inactive one shows by default.
		s.TotalScore.activeBooster = Make("Active", total.transform, false);
		// These booster sprites carry only a name, one per character or booster kind.
		s.TotalScore.boosterFrendal = new Sprite { name = "Frendal" };
		s.TotalScore.boosterFlora = new Sprite { name = "Flora" };
		s.TotalScore.boosterBoady = new Sprite { name = "Boady" };
		s.TotalScore.boosterGeorge = new Sprite { name = "George" };
		s.TotalScore.boosterAyce = new Sprite { name = "Ayce" };
		s.TotalScore.boosterSuper = new Sprite { name = "SUPER" };
		s.TotalScore.boosterMega = new Sprite { name = "MEGA" };
		s.TotalScore.boosterEpic = new Sprite { name = "EPIC" };
		// Set only after all four panels exist, so PanelManager receives the complete list.
		Host.Set(panels.AddComponent<PanelManager>(), "_panels", panelList);
		// Pause sits directly under the root, not inside a panel, so hiding the panels does not
		// hide it.
		s.AddButton("Pause", root, scene.PauseGame);

		// The mini-game.
		var manager = Make("JuicyManager", root);
		// GameManager and JuicyManager share one object, and talnetroManager below points
		// JuicyManager at it; LevelManager ends a level through that reference.
		s.Mini = manager.AddComponent<GameManager>();
		Host.Set(s.Mini, "_gameOverTitle", s.GameOverTitle);
		Host.Set(s.Mini, "_gameOverStars", s.GameOverStars);
		s.Juicy = manager.AddComponent<JuicyManager>();
		s.Juicy.talnetroManager = s.Mini;
		// Sprites("stars_", 0, 4) gives stars_0 to stars_3, one for each count from 0 to 3.
		// perfectStars holds the single perfect_4, which MapLevel picks for a count of 4 (4 − 4 =
		// index 0).
		s.Juicy.normalStars = Sprites("stars_", 0, 4);
		s.Juicy.perfectStars = Sprites("perfect_", 4, 1);
		Host.Set(s.Juicy, "fade", Make("Fade", manager.transform).AddComponent<SpriteRenderer>());

		var lives = Make("Lives", root);
		lives.AddComponent<LifeManager>();
		var lifeUI = lives.AddComponent<LifeUI>();
		// The chained assignment stores the same component in LifeUI and in the handle, so the
		// driver reads exactly what LifeUI writes.
		lifeUI.count = s.LivesCount = Make("Count", lives.transform).AddComponent<TextMeshProUGUI>();
		lifeUI.timer = s.LivesTimer = Make("Timer", lives.transform).AddComponent<TextMeshProUGUI>();

		var map = Make("Map", root);
		s.Juicy.Map = map;
		// The template has no parent and starts inactive, so activating the root never reaches it;
		// LevelsMap copies it when the map holds no levels.
		var template = Make("LevelTemplate", null, false);
		var mapLevel = template.AddComponent<MapLevel>();
		Host.Set(mapLevel, "stars", Make("Stars", template.transform).AddComponent<SpriteRenderer>());
		Host.Set(mapLevel, "lockIcon", Make("Lock", template.transform));
		// The character is a child of Levels, so it moves with the map when LevelsMap scrolls that
		// object.
		var levels = Make("Levels", map.transform);
		s.Map = levels.AddComponent<LevelsMap>();
		Host.Set(s.Map, "levelTemplate", mapLevel);
		var character = Make("Character", levels.transform);
		s.Character = character.AddComponent<MapCharacter>();
		Host.Set(s.Character, "sprite", character.AddComponent<SpriteRenderer>());
		Host.Set(s.Character, "characters", Sprites("character_", 0, 5));

		var level = Make("LevelManager", root);
		s.Level = level.AddComponent<LevelManager>();
		s.Level.movesText = Make("Moves", level.transform).AddComponent<TextMeshProUGUI>();
		var game = Make("Game", root);
		s.Juicy.Game = game;
		// Three fixed slots; LevelManager hides any that a level's target list does not fill.
		s.Targets = new TargetUI[3];
		for (int i = 0; i < s.Targets.Length; i++)
		{
			var t = Make("Target" + i, game.transform);
			s.Targets[i] = t.AddComponent<TargetUI>();
			Host.Set(s.Targets[i], "atlas", atlas);
			Host.Set(s.Targets[i], "icon", Make("Icon", t.transform).AddComponent<Image>());
			Host.Set(s.Targets[i], "checkmark", Make("Check", t.transform).AddComponent<Image>());
			Host.Set(s.Targets[i], "progress", Make("Progress", t.transform).AddComponent<TextMeshProUGUI>());
		}

		Host.Set(s.Level, "targetUIs", s.Targets);

		var prePlay = Make("PrePlay", root);
		s.PrePlay = prePlay.AddComponent<PrePlay>();
		s.PrePlay.atlas = atlas;
		// Three icons, one for each target slot.
		Host.Set(s.PrePlay, "icons", new[] { Make("Icon0", prePlay.transform).AddComponent<Image>(), Make("Icon1", prePlay.transform).AddComponent<Image>(), Make("Icon2", prePlay.transform).AddComponent<Image>() });
		Host.Set(s.PrePlay, "canvasGroup", prePlay.AddComponent<CanvasGroup>());
		// The assignment inside the call also keeps the description and limit texts in the handle
		// for printing.
		Host.Set(s.PrePlay, "description", s.BannerText = Make("Description", prePlay.transform).AddComponent<TextMeshProUGUI>());
		Host.Set(s.PrePlay, "limit", s.BannerLimit = Make("Limit", prePlay.transform).AddComponent<TextMeshProUGUI>());
		Host.Set(s.PrePlay, "targetDescriptions", TargetDescriptions);
		Host.Set(s.PrePlay, "cloud", Make("Cloud", prePlay.transform).transform);
		Host.Set(s.PrePlay, "banner", Make("Banner", prePlay.transform).transform);

		var preComplete = Make("PreComplete", root);
		s.PreComplete = preComplete.AddComponent<PreComplete>();
		Host.Set(s.PreComplete, "goodJob", Make("GoodJob", preComplete.transform));
		Host.Set(s.PreComplete, "awesome", Make("Awesome", preComplete.transform));
		Host.Set(s.PreComplete, "banner", Make("Banner", preComplete.transform).transform);
		Host.Set(s.PreComplete, "text", Make("Text", preComplete.transform).transform);
		var levelComplete = Make("LevelComplete", root);
		s.LevelComplete = levelComplete.AddComponent<LevelComplete>();
		Host.Set(s.LevelComplete, "sprite", levelComplete.AddComponent<Image>());

		// The callback runs while the root is still inactive, so any change it makes is in place
		// before a single Awake or Singleton registration.
		if (beforeAwake != null)
			beforeAwake(s);
		// Activation wakes every component on an active object below the root, in the way a scene
		// load would.
		s.Root.SetActive(true);
		// Everything wakes with the scene; the panels, the game and the banner then start hidden.
		foreach (Panel panel in panelList)
			panel.gameObject.SetActive(false);
		// Hidden only after activation, so the game and banner components have already run Awake
		// and registered before they disappear.
		game.SetActive(false);
		prePlay.SetActive(false);
		return s;
	}

	/// <summary>
	/// Every object gets a RectTransform. A null parent leaves it at the top level, and SetParent
	/// with false keeps its local values rather than its world position.
	/// </summary>
	public static GameObject Make(string name, Transform parent, bool active = true)
	{
		// Passing the type makes the RectTransform the object's transform.
		var go = new GameObject(name, typeof(RectTransform));
		go.SetActive(active);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Buttons[name] is overwritten, so a second button with the same name replaces the first entry
	/// while both still exist in the tree.
	/// </summary>
	private void AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		var button = Make(name, parent).AddComponent<Button>();
		button.onClick.AddListener(onClick);
		Buttons[name] = button;
	}

	/// <summary>
	/// Names run on from first; e.g. ("character_", 0, 5) gives character_0 to character_4, and a
	/// count of 0 gives an empty array.
	/// </summary>
	private static Sprite[] Sprites(string prefix, int first, int count)
	{
		var sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = new Sprite { name = prefix + (first + i) };
		return sprites;
	}
}
