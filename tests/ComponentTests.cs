/*
 * Checks single game components, most of them built by hand outside the full scene: the booster
 * display, the ad overlay, colouring by key, sliding bars, device padding and resizing, frame
 * animations, self-disabling particles and input, and the pool, database and ticket field. Objects
 * are often made inactive, given private field values through Host.Set and then activated, so
 * their startup code sees those values. Time moves only through Host.Frame and Host.RunSeconds, so
 * every expected number is tied to those steps. Each test ends with NoScriptErrors, which fails it
 * on any exception the host recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DB;
using TALNETRO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
	/// <summary>
	/// An empty Data subclass, there only so Database&lt;Item&gt; has a concrete type; its keys are
	/// set through Host.Set in the pool test.
	/// </summary>
	class Item : Data { }

	/// <summary>
	/// Set by AddBars and Bar and read by Bars; both bars get _button as their activate button, so
	/// one click moves them together.
	/// </summary>
	DeemphasizedUI _top, _bottom;
	Button _button;

	/// <summary>
	/// Passing active false lets a test add components and set fields before SetActive(true) starts
	/// them.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		return GameScene.Make(name, parent, active);
	}

	/// <summary>
	/// Twenty-five single blue matches use up level 1's 25 moves without touching its red target,
	/// so the level is lost; the extra second lets the game over appear.
	/// </summary>
	void LoseLevel1()
	{
		Play(1);
		for (int i = 0; i < 25; i++)
			S.Level.Match(Target.BLUE, 1);
		Host.RunSeconds(1f);
	}

	[Fact]
	public void GameOverShowsCharacterOrActiveBooster()
	{
		PlayerProfile.currentCharacter = CHARACTER.Flora;
		Load();
		var t = S.TotalScore;
		LoseLevel1();
		Assert.Equal(("Flora", "1x", true, false), (t.boosterImage.sprite.name, t.influenceText.text, t.inactiveBooster.activeSelf, t.activeBooster.activeSelf));

		// A MEGA booster of 3 is expected to show as 3x; the Levels click leaves the first game
		// over before level 1 is lost again.
		BoosterManager.Instance.ActivateBooster(BoosterType.MEGA, 3);
		Host.Click(S.Buttons["Levels"]);
		LoseLevel1();
		Assert.Equal(("MEGA", "3x", false, true), (t.boosterImage.sprite.name, t.influenceText.text, t.inactiveBooster.activeSelf, t.activeBooster.activeSelf));
		NoScriptErrors();
	}

	[Fact]
	public void BoosterImageWithoutLabelDrivesParticleTimerAndAnimator()
	{
		var b = Make("Booster").AddComponent<BoosterImageUpdate>();
		b.boosterImage = b.gameObject.AddComponent<Image>();
		var p = Make("Particle", b.transform).AddComponent<ParticleSystem>();
		var anim = b.gameObject.AddComponent<Animator>();
		var time = b.gameObject.AddComponent<Text>();
		object[] args = { p, anim, time };
		// UpdateBooster is private, so it is reached by reflection; every call passes the same
		// particle, animator and time text.
		var update = typeof(BoosterImageUpdate).GetMethod("UpdateBooster", BindingFlags.NonPublic | BindingFlags.Instance);
		p.Play();
		update.Invoke(b, args);
		// With no booster active the timer reads 0:00, the animator is Closed, and both the
		// particle object and the image's object, here the Booster object itself, are off.
		Assert.Equal(("0:00", "Closed", false, false), (time.text, anim.PlayedState, p.gameObject.activeSelf, b.boosterImage.gameObject.activeSelf));
		// Once boosterFrendal is set, the image takes it even though no booster is active.
		b.boosterFrendal = new Sprite();
		update.Invoke(b, args);
		Assert.Same(b.boosterFrendal, b.boosterImage.sprite);

		var colours = new Dictionary<BoosterType, Color> { [BoosterType.SUPER] = Color.green, [BoosterType.MEGA] = new Color(0f, 0.29411766f, 1f), [BoosterType.EPIC] = Color.red };
		foreach (var c in colours)
		{
			var sprite = new Sprite();
			// Builds the field name from the enum name: SUPER gives boosterSuper, MEGA
			// boosterMega, EPIC boosterEpic.
			typeof(BoosterImageUpdate).GetField("booster" + c.Key.ToString()[0] + c.Key.ToString().Substring(1).ToLower()).SetValue(b, sprite);
			BoosterManager.Instance.ActivateBooster(c.Key, 2);
			update.Invoke(b, args);
			Assert.Equal((sprite, c.Value, "Open"), (b.boosterImage.sprite, p.main.startColor.color, anim.PlayedState));
		}
		BoosterManager.Instance.ActivateBooster(BoosterType.NULL, 2);
		update.Invoke(b, args);
		Assert.Equal("Closed", anim.PlayedState);
		NoScriptErrors();
	}

	[Fact]
	public void AdForegroundShowsItsOverlayAgainAfterInitOrHide()
	{
		var go = Make("AdForeground");
		var image = go.AddComponent<Image>();
		var ad = go.AddComponent<TalnetroAdForeground>();
		ad.Init();
		ad.Show();
		// Show after Init turns on the object and the image with the overlay at 0.8 alpha; a Show
		// after Hide has to turn both on again.
		Assert.Equal((true, true, 0.8f), (go.activeSelf, image.enabled, image.color.a));
		ad.Hide();
		Assert.Equal((false, false), (go.activeSelf, image.enabled));
		ad.Show();
		Assert.Equal((true, true), (go.activeSelf, image.enabled));
		NoScriptErrors();
	}

	[Fact]
	public void ColourUIColoursNamedChildrenAndLogsWhatIsMissing()
	{
		var strip = ForegroundManager.Instance.stripPanel.transform;
		Assert.Equal((Color)new Color32(40, 16, 90, 255), strip.Find("Background").GetComponent<Image>().color);
		Assert.Equal((Color)new Color32(255, 214, 0, 255), strip.Find("TicketCount").GetComponent<Text>().color);

		// Made inactive so its Background child, which holds a Text rather than an Image, exists
		// before ColourUI starts; TicketCount is missing and Plain has no colour entry, and each
		// case logs its own message.
		var other = Make("StripPanel", null, false);
		Make("Background", other.transform).AddComponent<Text>();
		other.AddComponent<ColourUI>();
		Make("Plain").AddComponent<ColourUI>();
		other.SetActive(true);
		Assert.Contains("ColourUI::ColourObject - Background does not have a image component", Host.Logs);
		Assert.Contains("ColourUI::ColourObject - Could not find TicketCount as a child of StripPanel", Host.Logs);
		Assert.Contains("ColourUI::Awake - No JSON to colour Plain was found.", Host.Logs);
		NoScriptErrors();
	}

	[Fact]
	public void CustomUIColoursByKeyOnlyWhenTheMiniGameAsks()
	{
		var props = Make("Properties", null, false).AddComponent<MiniGameProperties>();
		Host.Set(props, "_colourCustomUI", true);
		props.gameObject.SetActive(true);
		// Makes an inactive object with a T and a CustomUI, sets the key and UI type, then
		// activates it so the colour is applied at startup.
		T Custom<T>(string key, CustomUITypes type) where T : Component
		{
			var go = Make(key, null, false);
			var c = go.AddComponent<T>();
			var ui = go.AddComponent<CustomUI>();
			Host.Set(ui, "_customUIKey", key);
			Host.Set(ui, "_uiType", type);
			go.SetActive(true);
			return c;
		}
		Assert.Equal((Color)new Color32(255, 140, 0, 255), Custom<Image>("PrimaryButton", CustomUITypes.IMAGE).color);
		Assert.Equal((Color)new Color32(255, 214, 0, 255), Custom<Text>("TicketText", CustomUITypes.TEXT).color);
		// An unknown key leaves the Image at its default white.
		Assert.Equal(Color.white, Custom<Image>("Unknown", CustomUITypes.IMAGE).color);
		// A Text asked to be coloured as an image logs the missing image component instead of
		// throwing.
		Custom<Text>("SecondaryButton", CustomUITypes.IMAGE);
		Assert.Contains("ColourUI::ColourObject - SecondaryButton does not have a image component", Host.Logs);

		// With custom colouring off, neither startup nor a later SetData with a known key changes
		// the colour.
		Host.Set(props, "_colourCustomUI", false);
		var image = Custom<Image>("PrimaryButton", CustomUITypes.IMAGE);
		image.GetComponent<CustomUI>().SetData("SecondaryButton", CustomUITypes.IMAGE);
		Assert.Equal(Color.white, image.color);
		NoScriptErrors();
	}

	void AddBars(GameScene s, bool on)
	{
		Host.Set(s.Root.GetComponentInChildren<MiniGameProperties>(true), "_deemphasizedUI", on);
		_button = Make("ShowBars", s.Root.transform).AddComponent<Button>();
		_top = Bar(s, 800, "_slideDownButton");
		_bottom = Bar(s, -800, "_slideUpButton");
	}

	DeemphasizedUI Bar(GameScene s, float y, string swipe)
	{
		var ui = Make("Bar", s.Root.transform).AddComponent<DeemphasizedUI>();
		// d is +1 for the top bar and -1 for the bottom one; the test expects each bar to hide 300
		// units beyond its open y, at 1100 and -1100.
		float d = Math.Sign(y);
		Host.Set(ui, "_openPos", new Vector3(0, y, 0));
		Host.Set(ui, "_slideInDirection", new Vector3(0, -d, 0));
		Host.Set(ui, "_distanceToHide", new Vector3(0, -300 * d, 0));
		Host.Set(ui, "_activateButton", _button);
		Host.Set(ui, swipe, true);
		return ui;
	}

	(float, float) Bars()
	{
		return (_top.transform.localPosition.y, _bottom.transform.localPosition.y);
	}

	void Swipe(float from, float to)
	{
		// A vertical swipe at x 540, followed by the same 2.1 s the test waits after a click for
		// the bars to finish sliding.
		Host.Swipe(new Vector2(540, from), new Vector2(540, to));
		Host.RunSeconds(2.1f);
	}

	[Fact]
	public void DeemphasizedUISlidesInOnButtonOrSwipeAndClosesAfterOpenTime()
	{
		var open = (800f, -800f);
		var hidden = (1100f, -1100f);
		DeemphasizedUI lone = null;
		// Runs before the scene starts: adds the paired bars and a third top bar whose activate
		// button is cleared.
		Load(beforeAwake: s =>
		{
			AddBars(s, true);
			lone = Bar(s, 800, "_slideDownButton");
			Host.Set(lone, "_activateButton", null);
		});
		Assert.Equal((hidden, true, 1100f), (Bars(), _button.gameObject.activeSelf, lone.transform.localPosition.y));
		Host.Click(_button);
		Host.RunSeconds(2.1f);
		Assert.Equal((open, true), (Bars(), _button.gameObject.activeSelf));
		// Timed from the click, the bars are open at 2.1 s, still open at 4.9 s, moving again by
		// 5.2 s and hidden by 7.2 s.
		Host.RunSeconds(2.8f);
		Assert.Equal(open, Bars());
		Host.RunSeconds(0.3f);
		Assert.NotEqual(open, Bars());
		Host.RunSeconds(2f);
		Assert.Equal(hidden, Bars());

		// None of these opens the bars: down from y 1000, up from 1800, down from 100.
		Swipe(1000, 600);
		Swipe(1800, 1900);
		Swipe(100, 0);
		Assert.Equal(hidden, Bars());
		// Down from 1800 opens both bars, down from 100 closes them, up from 100 opens them and up
		// from 1800 closes them.
		Swipe(1800, 1500);
		Assert.Equal(open, Bars());
		Swipe(100, 0);
		Assert.Equal(hidden, Bars());
		Swipe(100, 400);
		Assert.Equal(open, Bars());
		Swipe(1800, 1900);
		Assert.Equal(hidden, Bars());

		Host.Click(S.Buttons["Start"]);
		Host.Frame();
		Assert.False(_button.gameObject.activeSelf);
		// While paused a swipe opens the bars; 5.4 s later they are hidden and the button shows
		// again, and a click on it hides the button at once.
		Host.Click(S.Buttons["Pause"]);
		Swipe(1800, 1500);
		Host.RunSeconds(5.4f);
		Assert.Equal((hidden, true), (Bars(), _button.gameObject.activeSelf));
		Host.Click(_button);
		Assert.False(_button.gameObject.activeSelf);
		NoScriptErrors();

		// In a fresh scene with _deemphasizedUI off, the button stays hidden and the bar loses its
		// DeemphasizedUI component.
		Host.Reset();
		Load(beforeAwake: s => AddBars(s, false));
		Assert.False(_button.gameObject.activeSelf);
		Assert.Null(_top.GetComponent<DeemphasizedUI>());
		NoScriptErrors();
	}

	[Fact]
	public void DevicePanelPadsForBlackBarsAndResizeItemScalesOnLongScreens()
	{
		Host.SetScreen(1080, 2340);
		Make("Resolution").AddComponent<ResolutionManager>();
		var canvas = Make("GameCanvas", null, false);
		var scaler = canvas.AddComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(1080, 1920);
		scaler.matchWidthOrHeight = 0.5f;
		var panel = Make("Panel", canvas.transform);
		var image = panel.AddComponent<Image>();
		var device = panel.AddComponent<TalnetroDevicePanel>();
		Host.Set(device, "setCanvasScaleMatch", true);
		Host.Set(device, "_showUIAfterPadding", true);
		int changes = 0;
		Action handler = () => changes++;
		// The handler is subscribed twice, yet the test expects the count to rise by one per
		// change.
		device.onPanelChangesEvent += handler;
		device.onPanelChangesEvent += handler;
		canvas.SetActive(true);
		// On activation the panel image is transparent and ignores raycasts, and the panel is
		// scaled to zero until padding is done.
		Assert.Equal((new Color(0, 0, 0, 0), false, Vector3.zero), (image.color, image.raycastTarget, panel.transform.localScale));

		// Three frames set the match to 0 and register the canvas as ready, but no padding happens
		// until the fourth frame.
		Host.Frame(3);
		Assert.Equal((0f, 0), (scaler.matchWidthOrHeight, changes));
		Assert.Contains("GameCanvas", ForegroundManager.Instance.ReadyCanvases);
		Host.Frame();
		var rect = (RectTransform)panel.transform;
		// With match 0 the canvas is 1080 wide at scale 1 and 2340 high; 210 of padding at top and
		// bottom leaves 2340 − 420 = 1920, the reference height. At 2400 the padding is (2400 −
		// 1920) / 2 = 240.
		Assert.Equal((210f, -210f, Vector3.one, 1), (rect.offsetMin.y, rect.offsetMax.y, panel.transform.localScale, changes));
		Host.SetScreen(1080, 2400);
		Host.Frame();
		Assert.Equal((240f, -240f, 2), (rect.offsetMin.y, rect.offsetMax.y, changes));

		var second = Make("Second", canvas.transform).AddComponent<TalnetroDevicePanel>();
		// A panel added later takes the current 240 padding as soon as PreparePanel runs.
		second.PreparePanel();
		Assert.Equal((240f, true), (((RectTransform)second.transform).offsetMin.y, second.PanelSet));

		var camera = Make("ParticleCamera").AddComponent<Canvas>();
		Host.Set(ForegroundManager.Instance, "_particleCameraCanvas", camera);
		// Each row gives the particle camera canvas size, the screen height and the expected x
		// scale, compared to 4 decimals; a 1920 screen, equal to the reference, gives 1.
		foreach (var (w, h, screen, scale) in new[] { (1440, 2560, 2340, 0.85f), (1440, 2265, 2340, 0.85f), (1200, 2400, 2340, 0.8f), (1200, 2400, 1920, 1f) })
		{
			Host.SetScreen(1080, screen);
			((RectTransform)camera.transform).sizeDelta = new Vector2(w, h);
			var item = Make("Item", null, false);
			Host.Set(item.AddComponent<TalnetroResizeUIItem>(), "useParticleCam", true);
			item.SetActive(true);
			Assert.Equal(scale, item.transform.localScale.x, 4);
		}
		NoScriptErrors();
	}

	[Fact]
	public void AdBackdropShowsWhileTheVideoPlays()
	{
		Load();
		var ad = ForegroundManager.Instance.adForeground;
		var image = ad.GetComponent<Image>();
		Assert.False(ad.gameObject.activeSelf);
		S.Mini.ShowInGameVideoAd();
		// Showing the in-game video ad turns on a black backdrop at 0.8 alpha; 1.5 s later the
		// object and the image are both off.
		Assert.Equal((true, true, new Color(0, 0, 0, 0.8f)), (ad.gameObject.activeSelf, image.enabled, image.color));
		Host.RunSeconds(1.5f);
		Assert.False(ad.gameObject.activeSelf || image.enabled);
		NoScriptErrors();
	}

	/// <summary>
	/// Steps the frames and appends each shown name only when the string does not already end with
	/// it, so repeats collapse: 0, 0, 1, 1, 2 gives "012". Nulls are skipped.
	/// </summary>
	static string Frames(Func<string> shown, int frames)
	{
		string seen = "";
		for (int i = 0; i < frames; i++)
		{
			Host.Frame();
			string s = shown();
			if (s != null && !seen.EndsWith(s))
				seen += s;
		}
		return seen;
	}

	[Fact]
	public void AnimationsStepTheirFrames()
	{
		string Shown(Component c) => c.GetComponent<Image>().sprite.name;
		var sprites = new[] { new Sprite { name = "0" }, new Sprite { name = "1" }, new Sprite { name = "2" } };
		int done = 0;
		AnimatedImageUI Anim(bool loop, bool backward)
		{
			var a = Make("Anim", null, false).AddComponent<AnimatedImageUI>();
			(a.sprites, a.FramePerSec, a.IsLoop, a.IsBackward) = (sprites, 10, loop, backward);
			a.onDonePlaying += () => done++;
			a.gameObject.SetActive(true);
			return a;
		}
		var loop = Anim(true, false);
		// Looping steps 0, 1, 2 and back to 0; backward looping steps 2, 1, 0.
		Assert.Equal("0120120", Frames(() => Shown(loop), 100));
		var back = Anim(true, true);
		Assert.Equal("2102102", Frames(() => Shown(back), 100));
		// SetSpriteFrame(3), one past the last sprite, is expected to show sprite 0.
		loop.SetSpriteFrame(3);
		Assert.Equal("0", Shown(loop));
		loop.SetSpriteFrame(1);
		Assert.Equal("1", Shown(loop));
		var once = Anim(false, true);
		// A non-looping animation plays through once and raises onDonePlaying once, so done is 1
		// after the backward run and 2 after the forward one.
		Assert.Equal(("210", 1), (Frames(() => Shown(once), 200), done));
		var forward = Anim(false, false);
		Assert.Equal(("012", 2), (Frames(() => Shown(forward), 200), done));

		var sprite = Make("Sprite", null, false).AddComponent<AnimatedSprite>();
		(sprite.sprites, sprite.framePerSec, sprite.isLoop) = (sprites, 10, false);
		sprite.gameObject.SetActive(true);
		// The non-looping AnimatedSprite is expected to show only 1 and then 2 on its renderer.
		Assert.Equal("12", Frames(() => sprite.GetComponent<SpriteRenderer>().sprite?.name, 100));

		var bg = Make("BG").AddComponent<BGAnimate>();
		float x0 = -304f, x;
		bool wrapped = false;
		Assert.Equal("-304", Frames(() => "" + bg.transform.localPosition.x, 30));
		// After the first 30 frames each frame adds 0.5 to x, and wrapped ends true only if the
		// last drop runs from 300 back to -304; the 604-unit trip takes 1208 frames, so 1300
		// frames cover a wrap.
		for (int i = 0; i < 1300; i++, x0 = x)
		{
			Host.Frame();
			x = bg.transform.localPosition.x;
			if (x < x0)
				wrapped = (x0, x) == (300f, -304f);
			else
				Assert.Equal(x0 + 0.5f, x);
		}
		Assert.True(wrapped);
		NoScriptErrors();
	}

	[Fact]
	public void ParticlesAndInputModuleSwitchThemselvesOff()
	{
		var fx = Make("FX", null, false);
		var effect = fx.AddComponent<AutoActiveParticle>();
		var last = Make("Sparks", fx.transform).AddComponent<ParticleSystem>();
		fx.SetActive(true);
		Host.Frame();
		Assert.False(fx.activeSelf);
		// With time scale 2, the last particle system is expected to run at 0.5 simulation speed
		// once ToggleParticle turns the object back on.
		Time.timeScale = 2f;
		effect.ToggleParticle(true);
		Host.Frame(10);
		Assert.Equal((true, 0.5f), (fx.activeSelf, last.main.simulationSpeed));
		// Stopping the child system alone keeps the object on; stopping the object's own system
		// switches it off.
		last.Stop();
		Host.Frame();
		Assert.True(fx.activeSelf);
		fx.GetComponent<ParticleSystem>().Stop();
		Host.Frame();
		Assert.False(fx.activeSelf);

		// EventSystemUncheck disables the input module it is given as soon as its object starts.
		var es = Make("EventSystem", null, false);
		var input = es.AddComponent<StandaloneInputModule>();
		es.AddComponent<EventSystemUncheck>().standaloneInput = input;
		es.SetActive(true);
		Assert.False(input.enabled);
		NoScriptErrors();
	}

	[Fact]
	public void PoolDatabaseAndTicketFieldKeepTheirRules()
	{
		var parent = Make("Jellies").transform;
		var pool = new Pool<PooledBehaviour>(Make("Jelly", null, false).AddComponent<PooledBehaviour>(), 2, parent);
		Assert.Equal(new[] { "Jelly0", "Jelly1" }, pool.All.Select(p => p.name));
		var a = pool.Spawn(parent);
		var b = pool.Spawn(parent);
		// Spawning past the limit of two returns null and logs a warning.
		Assert.Null(pool.Spawn(parent));
		Assert.Contains("Warning: Pool::Spawn could not spawn a Jelly. Limit reached.", Host.Logs);
		pool.Despawn(a);
		// Despawning moves the copy to the end of All, and the next spawn takes it again.
		Assert.Equal(new[] { b, a }, pool.All);
		Assert.Same(a, pool.Spawn(parent));
		pool.DespawnAll();
		Assert.Empty(pool.Active);
		Assert.DoesNotContain(pool.All, p => p.gameObject.activeSelf);
		// SetSize(3) adds a copy named Jelly2 and allows spawning again.
		pool.SetSize(3);
		Assert.Equal(("Jelly2", 3, true), (pool.All[2].name, pool.All.Count, pool.canSpawn));

		var db = Make("Items", null, false).AddComponent<Database<Item>>();
		var items = new List<Item> { new Item(), new Item(), new Item() };
		for (int i = 0; i < 3; i++)
			Host.Set(items[i], "key", "k" + i);
		Host.Set(db, "entries", items);
		db.gameObject.SetActive(true);
		Assert.Equal((items[1], items[2], (Item)null, 3), (Database<Item>.Instance.Get("k1"), db.Get(2), db.Get("none"), db.Count));
		// Thirty random picks are expected to hit all three entries; with even odds the chance of
		// missing one is about 3 × (2/3)^30, near 0.00002.
		Assert.Equal(3, Enumerable.Range(0, 30).Select(i => db.GetRandom()).Distinct().Count());

		var field = Make("Tickets").AddComponent<AutoUpdateTextField>();
		// Each row is a count, a show flag, the expected text and the expected width: show false
		// hides only a zero count, and other counts are shown with commas.
		foreach (var (count, show, text, width) in new[] { (1000L, true, "1,000", 340f), (0L, false, "", 140f), (0L, true, "0", 140f), (1250000L, false, "1,250,000", 540f) })
		{
			field.UpdateAverageTicket(count, show);
			Assert.Equal((text, width), (field.textField.text, field.rectTransform.sizeDelta.x));
		}
		NoScriptErrors();
	}
}
