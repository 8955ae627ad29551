// The host's scene: what Unity's scene file and prefabs would hold, built in code with blank
// placeholder sprites and silent clips, wired as the scripts read it (tags, public fields, Resources).
using System;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the planet scene from code in one static pass: Build sets the global services, registers
/// the Resources assets, then makes the camera, the tagged helper objects, the canvas, the planet
/// and the scenario UI; the builders at the bottom give each object its name, tag, local position
/// and components.
/// </summary>
public static class PlanetScene
{
	/// <summary>Planet y on the title screen; startButton slides it to -19.3.</summary>
	public const float titlePlanetY = -26f;
	/// <summary>Camera y: with the 16:9 size aspect2 sets (4.82), the planet's top (-7.9..-6.5) and the sky show.</summary>
	public const float cameraY = -3.5f;

	/// <summary>A fresh scene over the state kept in stateFolder; Awake runs once everything is wired.</summary>
	public static GameObject Build(string stateFolder)
	{
		// Set before anything else, so code that reads or writes saved state while the scene loads
		// resolves its paths under stateFolder.
		Application.persistentDataPath = stateFolder;
		PlayerLoop.Reset();
		NCMBServer.Clear();
		// Gives the server's Voice class one record (number 0, id 0) before any script can query
		// it.
		NCMBServer.Seed("Voice", ("number", 0), ("voice", "とおく@の\u3000こえ"), ("id", 0));
		// Every object and asset below is made between BeginLoading and EndLoading, so the
		// Resources paths registered next already exist when the scripts wake and load them.
		PlayerLoop.BeginLoading();
		registerAssets();

		// obj places the camera at (0, cameraY, 0); the next line moves it to z -10 so it sits in
		// front of everything obj makes, which always gets z 0.
		GameObject cameraObject = obj("Main Camera", null, 0, cameraY, "MainCamera");
		cameraObject.transform.localPosition = new Vector3(0, cameraY, -10);
		add<Camera>(cameraObject);
		add<aspect2>(cameraObject);

		// The sky sprite at y 8 is kept so planetObject can hand it to planetScript.back.
		GameObject back = sprite("back", null, 0, 8).gameObject;
		GameObject stage = sprite("Stage", null, 0, 0).gameObject;
		// sprite() takes no tag, so the tag is set afterwards.
		stage.tag = "Stage";
		// These tagged objects carry no art: Target, adfurikun and purchaser only hold the
		// component added to each, and Respawn marks the page position -19.3 that titlePlanetY's
		// note names.
		add<AudioSource>(obj("Target", null, 0, 0, "Target"));
		add<AdfurikunMovieRewardUtility>(obj("adfurikun", null, 0, 0, "adfurikun"));
		add<Purchaser>(obj("purchaser", null, 0, 0, "purchaser"));
		obj("Respawn", null, 0, -19.3f, "Respawn");

		// The click circle sits in a frame that stays at the planet's page position and does not turn.
		GameObject clickArea = obj("clickArea", null, 0, -19.3f);
		// clickArea has no rotation or scale, so the circle's world position is (0, -19.3 + 30) =
		// (0, 10.7); the trigger gives it radius 0.4.
		GameObject clickCircle = obj("clickCircle", clickArea.transform, 0, 30);
		trigger(clickCircle, 0.4f);
		add<clickCircleScript>(clickCircle);

		// The canvas comes first because the planet's UI fields are parented under it, and
		// scenarioSetup comes last because it fills the scenarioScript that canvasObject added.
		GameObject canvas = canvasObject();
		GameObject planet = planetObject(back, canvas);
		scenarioSetup(canvas.GetComponent<scenarioScript>(), canvas);

		PlayerLoop.EndLoading();
		return planet;
	}

	static GameObject planetObject(GameObject back, GameObject canvas)
	{
		GameObject planet = obj("planet", null, 0, titlePlanetY, "planet");
		sprite("planetSurface", planet.transform, 0, 0).transform.localScale = new Vector3(22, 22, 1);
		// Radius 11 is half the surface sprite's scale of 22; the planet itself has scale 1, so
		// the world radius stays 11.
		trigger(planet, 11f);
		GameObject robotGroup = obj("robotGroup", planet.transform, 0, 0, "robotGroup");
		// robotGroup turns -90 degrees about z, the opposite of me's +90 below.
		robotGroup.transform.localRotation = Quaternion.Euler(0, 0, -90);

		GameObject me = obj("me", planet.transform, 0, 0);
		// meBody sits 11.5 up in me's frame; once me turns +90 degrees that is (-11.5, 0) from the
		// planet's centre, 0.5 outside the radius-11 trigger.
		GameObject meBody = sprite("meBody", me.transform, 0, 11.5f).gameObject;
		sprite("legL", meBody.transform, -0.1f, -0.2f);
		sprite("legR", meBody.transform, 0.1f, -0.2f);
		me.transform.localRotation = Quaternion.Euler(0, 0, 90);
		add<meScript>(me);

		// The fields are assigned after AddComponent; they are in place for Awake because Build
		// holds Awake back until EndLoading.
		planetScript p = add<planetScript>(planet);
		Transform ui = canvas.transform;
		p.back = back;
		// Positions under the canvas are in canvas units (1280 by 720): planetUi at -2000 starts
		// well below the visible area, and moneyLabel at 1040 starts above it.
		p.planetUi = obj("planetUi", ui, 0, -2000);
		Transform pu = p.planetUi.transform;
		p.moneySource = obj("moneySource", pu, 0, 0);
		p.moneyLabel = text("moneyLabel", ui, 0, 1040);
		p.mainText = new[] { text("mainText0", ui, 0, -200), text("mainText1", ui, 0, -200) };
		p.bgmPlayer = audio("bgmPlayer", null);
		p.bgm = new[] { clip("bgm0"), clip("bgm1"), clip("bgm2") };
		// Seven parts, antennaParts0..6, stack at local y 12 to 18 on the planet.
		p.antennaParts = Enumerable.Range(0, 7).Select(i => sprite("antennaParts" + i, planet.transform, 0, 12 + i).gameObject).ToArray();
		p.waitTimeLabel = text("waitTimeLabel", pu, 0, 700);
		// Four labels spaced 200 apart, at x -300, -100, 100 and 300.
		p.antennaMeterLabal = Enumerable.Range(0, 4).Select(i => text("antennaMeterLabal" + i, pu, -300 + 200 * i, 600)).ToArray();
		p.antennaMeterFill = Enumerable.Range(0, 4).Select(i => obj("antennaMeterFill" + i, pu, 0, -351)).ToArray();
		p.receptionVoiceGroup = obj("receptionVoiceGroup", ui, 0, -1200);
		p.sendVoiceGroup = obj("sendVoiceGroup", ui, 0, -1200);
		p.voiceButton = voiceButtonPrefab();
		p.radioWaveIcon = obj("radioWaveIcon", pu, 0, 400);
		p.rewardIcon = obj("rewardIcon", pu, 0, 400);
		p.wave = new[] { sprite("wave0", planet.transform, 0, 12).gameObject, sprite("wave1", planet.transform, 0, 12).gameObject };
		p.wavePlayer = audio("wavePlayer", null);
		p.seArray = new[] { clip("se0"), clip("se1") };
		p.getSePlayers = Enumerable.Range(0, 6).Select(i => audio("getSePlayers" + i, null)).ToArray();
		// The send antenna, its light and the sent-list buttons stay hidden until the send antenna is unlocked.
		SpriteRenderer sendAntenna = sprite("sendAntenna", planet.transform, 0, -12);
		sendAntenna.color = new Color(1, 1, 1, 0);
		// The light is a child of the antenna but keeps its own colour, so it is hidden
		// separately.
		sprite("sendAntennaLight", sendAntenna.transform, 0, 0).color = new Color(1, 1, 1, 0);
		p.sendAntenna = sendAntenna.gameObject;
		p.writingGroupPrefab = writingGroupPrefab();
		// panel adds a CanvasGroup, which is what lets these two buttons start at alpha 0.
		p.sendVoiceButton = panel("sendVoiceButton", pu, 0, 300);
		p.sendVoiceButton.GetComponent<CanvasGroup>().alpha = 0;
		p.sendVoiceBackButton = panel("sendVoiceBackButton", ui, 0, 500);
		p.sendVoiceBackButton.GetComponent<CanvasGroup>().alpha = 0;
		// Three price texts at x -200, 0 and 200; only the third gets a preset text, the first two
		// start empty.
		p.itemPriceText = Enumerable.Range(0, 3).Select(i => text("itemPriceText" + i, pu, -200 + 200 * i, 200)).ToArray();
		p.itemPriceText[2].text = "￥240";
		// The item button objects line up over the price texts, 50 units higher.
		p.itemButtonObject = Enumerable.Range(0, 3).Select(i => obj("itemButtonObject" + i, pu, -200 + 200 * i, 250)).ToArray();
		p.noise = audio("noise", null);
		audio("noiseSe", p.noise.transform);
		p.noiseClip = new[] { clip("noise0"), clip("noise1"), clip("noise2") };
		p.partsPrefab = dropPartsPrefab("parts");
		p.cameraButton = obj("cameraButton", pu, 300, 300);
		// Range(1, 7) gives tiers 1..7, so robots[0] is tier 1 and robots[6] is tier 7.
		p.robots = Enumerable.Range(1, 7).Select(robotPrefab).ToArray();
		GameObject error = text("error", ui, -780, 250).gameObject;
		error.tag = "error";
		return planet;
	}

	static GameObject canvasObject()
	{
		GameObject canvas = obj("Canvas", null, 0, cameraY, "Canvas");
		// At scale 0.0134 the 1280 by 720 canvas spans 17.152 by 9.648 world units; half the
		// height, 4.824, matches the camera size 4.82 in cameraY's note, and the canvas is centred
		// on the camera's y.
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
		canvas.transform.localScale = new Vector3(0.0134f, 0.0134f, 1);
		add<Canvas>(canvas);
		add<scenarioScript>(canvas);
		return canvas;
	}

	static void scenarioSetup(scenarioScript s, GameObject canvas)
	{
		Transform ui = canvas.transform;
		s.canvas = canvas.GetComponent<Canvas>();
		s.canvasRect = canvas.GetComponent<RectTransform>();
		s.textSpeed = 0.05f;
		s.textSeClip = Enumerable.Range(0, 4).Select(i => clip("textSeClip" + i)).ToArray();
		s.sePlayerArray = Enumerable.Range(0, 3).Select(i => audio("sePlayerArray" + i, null)).ToArray();
		s.bgmPlayer = audio("scenarioBgmPlayer", null);
		s.sePlayer = audio("sePlayer", null);
		s.cvPlayer = audio("cvPlayer", null);
		// Back and InstantBack are children of BackRectTransform, so moving that rect moves both
		// backgrounds.
		s.BackRectTransform = panel("BackRectTransform", ui).GetComponent<RectTransform>();
		s.Back = panel("Back", s.BackRectTransform.transform);
		s.back = add<Image>(s.Back);
		s.InstantBack = panel("InstantBack", s.BackRectTransform.transform);
		s.instantBack = add<Image>(s.InstantBack);
		s.Tachie1 = panel("Tachie1", ui); s.tachie1 = add<Image>(s.Tachie1);
		s.Tachie2 = panel("Tachie2", ui); s.tachie2 = add<Image>(s.Tachie2);
		s.Tachie3 = panel("Tachie3", ui); s.tachie3 = add<Image>(s.Tachie3);
		// TachieArray holds the same three objects as Tachie1..3, in that order.
		s.TachieArray = new[] { s.Tachie1, s.Tachie2, s.Tachie3 };
		s.imageField = panel("imageField", ui).GetComponent<RectTransform>();
		s.imageFieldBack = panel("imageFieldBack", s.BackRectTransform.transform).GetComponent<RectTransform>();
		s.frontGroup = panel("frontGroup", ui);
		s.TextFrame = panel("TextFrame", s.frontGroup.transform);
		s.NameFrame = panel("NameFrame", s.frontGroup.transform);
		s.nameFrame = add<Image>(s.NameFrame);
		s.nameText = text("nameText", s.NameFrame.transform, 0, 0);
		s.MainButton = panel("MainButton", ui);
		s.RainS = weatherPrefab("rainS");
		s.RainM = weatherPrefab("rainM");
		s.RainL = weatherPrefab("rainL");
		s.Snow = weatherPrefab("snow");
		s.LetterBox = Prefab.Build(() => panel("ConditionLetterBox", null));
		s.Mask = Prefab.Build(() => panel("Mask", null));
		// Option, backlog, Config, saveLoad and the two confirm panels all start at y 2000, above
		// the 720-high canvas.
		s.Option = panel("Option", ui, 0, 2000);
		s.optionButton = panel("optionButton", ui, 560, 300);
		s.BacklogButton = panel("BacklogButton", ui, 460, 300);
		s.backlog = panel("backlog", ui, 0, 2000);
		s.backlogPanel = add<Image>(panel("backlogPanel", s.backlog.transform));
		s.backlogText = text("backlogText", s.backlogPanel.transform, 0, 0);
		s.Config = panel("Config", ui, 0, 2000);
		s.textSpeedSlider = slider("textSpeedSlider", s.Config.transform);
		s.bgmVolumeSlider = slider("bgmVolumeSlider", s.Config.transform);
		s.seVolumeSlider = slider("seVolumeSlider", s.Config.transform);
		s.cvVolumeSlider = slider("cvVolumeSlider", s.Config.transform);
		s.saveLoad = panel("saveLoad", ui, 0, 2000);
		// Twelve slots named saloText1..12; slots[i] goes to saloText(i + 1).
		Text[] slots = Enumerable.Range(1, 12).Select(i => text("saloText" + i, s.saveLoad.transform, 0, 0)).ToArray();
		s.saloText1 = slots[0]; s.saloText2 = slots[1]; s.saloText3 = slots[2]; s.saloText4 = slots[3];
		s.saloText5 = slots[4]; s.saloText6 = slots[5]; s.saloText7 = slots[6]; s.saloText8 = slots[7];
		s.saloText9 = slots[8]; s.saloText10 = slots[9]; s.saloText11 = slots[10]; s.saloText12 = slots[11];
		s.saloKakunin = panel("saloKakunin", ui, 0, 2000);
		s.titleKakunin = panel("titleKakunin", ui, 0, 2000);
		// At 1080 the black transit panel starts above the canvas.
		s.transitBlack = panel("transitBlack", ui, 0, 1080);
		s.transitBlackImage = add<Image>(s.transitBlack);
		s.SkipDuration = 0.1f;
		// The choice panel of the novel format (nothing here fills it); its buttons pick choice 1..4.
		s.select = panel("select", ui, 0, 2000);
		Button[] choices = Enumerable.Range(1, 4).Select(i => button("selectButton" + i, s.select.transform)).ToArray();
		// i + 1 is evaluated when the listener is added, so each button keeps its own number
		// instead of the loop's last value.
		for (int i = 0; i < 4; i++) choices[i].onClick.AddPersistentListener(s, "selectButton", i + 1);
		s.selectButton1 = choices[0]; s.selectButton2 = choices[1]; s.selectButton3 = choices[2]; s.selectButton4 = choices[3];
		Text[] labels = choices.Select((b, i) => text("selectText" + (i + 1), b.transform, 0, 0)).ToArray();
		s.selectText1 = labels[0]; s.selectText2 = labels[1]; s.selectText3 = labels[2]; s.selectText4 = labels[3];
	}

	static void registerAssets()
	{
		// Seven paths, dig_item/dig_item1..7, each registered three times with sprites named
		// dig_itemN_0..2.
		for (int i = 1; i <= 7; i++)
			for (int j = 0; j < 3; j++) Resources.Register("dig_item/dig_item" + i, blank("dig_item" + i + "_" + j));
		// Same builder as planetScript.partsPrefab, under a different root name.
		Resources.Register("Prefabs/enemy/dropParts", dropPartsPrefab("dropParts"));
		for (int i = 0; i < 3; i++)
		{
			// name is declared inside the loop body so each lambda captures its own cloud0..2;
			// capturing i instead would give every later-run lambda the final value 3.
			string name = "cloud" + i;
			Resources.Register("Prefabs/cloud/" + name, Prefab.Build(() =>
			{
				GameObject c = new GameObject(name);
				// Each cloud is a root with cloudKeepMove and one sprite at local y 13.
				add<cloudKeepMove>(c);
				sprite("cloudSprite", c.transform, 0, 13);
				return c;
			}));
		}
		Resources.Register("Prefabs/sikaku", Prefab.Build(() => sprite("sikaku", null, 0, 0).gameObject));
		foreach (string name in new[] { "tutorialCircle", "tutorialFrame", "receptionTutorial", "sendTutorial" })
			Resources.Register("Prefabs/" + name, Prefab.Build(() => { GameObject g = panel(name, null); add<Image>(g); return g; }));
		Resources.Register("Prefabs/quit", Prefab.Build(() =>
		{
			GameObject q = panel("quit", null);
			// Both buttons are wired by method name to this quit component.
			quit script = add<quit>(q);
			button("quitButton", q.transform).onClick.AddPersistentListener(script, "quitButton");
			button("cancelButton", q.transform).onClick.AddPersistentListener(script, "cancelButton");
			return q;
		}));
		Resources.Register("Prefabs/permissionAlert", Prefab.Build(() =>
		{
			GameObject a = panel("permissionAlert", null);
			a.tag = "permission";
			// The close button is wired by name to Destroy, with the alert object itself as the
			// target.
			button("closeButton", a.transform).onClick.AddPersistentListener(a, "Destroy");
			return a;
		}));
		Resources.Register("UI/0", blank("0"));
		Resources.Register("Back/0/0", new Texture2D(4, 4));
	}

	static GameObject voiceButtonPrefab()
	{
		return Prefab.Build(() =>
		{
			GameObject b = panel("voiceButton", null);
			// Tagged voice; its label sits 300 above the button.
			b.tag = "voice";
			add<Image>(b);
			add<Button>(b);
			text("voiceText", b.transform, 0, 300);
			return b;
		});
	}

	static GameObject writingGroupPrefab()
	{
		return Prefab.Build(() =>
		{
			GameObject group = panel("writingGroup", null);
			// The keyboard and the write space sit 1600 and 2700 above the group; they and the key
			// sound each carry a tag: keybord, writeSpace and keybordSe.
			GameObject keys = panel("keybord", group.transform, 0, 1600);
			keys.tag = "keybord";
			GameObject space = panel("writeSpaceGroup", group.transform, 0, 2700);
			Text writeSpace = text("writeSpace", space.transform, 0, 0);
			writeSpace.gameObject.tag = "writeSpace";
			// pageLabel sits inside a page panel 300 to the right of the write space.
			text("pageLabel", panel("page", writeSpace.transform, 300, 0).transform, 0, 0);
			audio("keybordSe", group.transform).gameObject.tag = "keybordSe";
			// keybordScript sits on the keys object, not the group, so it is handed both the group
			// and the write space group.
			keybordScript k = add<keybordScript>(keys);
			k.writingGroup = group;
			k.writeSpaceGroup = space;
			return group;
		});
	}

	static GameObject dropPartsPrefab(string name)
	{
		return Prefab.Build(() =>
		{
			// The root has no sprite; only the child part at local y 12 has a trigger, of radius
			// 0.3.
			GameObject root = new GameObject(name);
			add<dropPartsScript>(root);
			GameObject part = sprite("part", root.transform, 0, 12).gameObject;
			trigger(part, 0.3f);
			return root;
		});
	}

	static GameObject weatherPrefab(string name)
	{
		// A bare object with an Image, without the RectTransform and CanvasGroup that panel would
		// add.
		return Prefab.Build(() => { GameObject w = new GameObject(name); add<Image>(w); return w; });
	}

	static GameObject lifeMeterPrefab()
	{
		return Prefab.Build(() =>
		{
			GameObject m = panel("lifeMeter", null);
			// The meter starts full at 1; its fill image is two levels down, under Fill Area.
			add<Slider>(m).value = 1;
			GameObject area = panel("Fill Area", m.transform);
			add<Image>(panel("Fill", area.transform));
			return m;
		});
	}

	/// <summary>
	/// Indexed by tier minus one: tier 1 gets 2, tiers 2 and 3 get 3, tier 7 gets 10.
	/// </summary>
	static readonly float[] rimitRanges = { 2f, 3f, 3f, 4f, 5f, 5f, 10f };

	/// <summary>Robot tier n: the root turns about the planet's centre, its body stands on the surface.</summary>
	static GameObject robotPrefab(int n)
	{
		// Made once per tier outside the lambda, so everything the lambda builds for this tier
		// points at the same missile and meter prefabs; only tiers 3, 5 and 6 get a missile.
		GameObject missile = n == 3 || n == 5 || n == 6 ? missilePrefab() : null;
		GameObject meter = lifeMeterPrefab();
		return Prefab.Build(() =>
		{
			GameObject root = new GameObject("robot" + n);
			root.tag = "robot" + n;
			GameObject body;
			// Tier 6's body hangs under a source child 12.5 up; the other tiers put the body
			// straight on the root at 12 + 0.2n, from 12.2 for tier 1 to 13.4 for tier 7.
			if (n == 6)
			{
				GameObject source = new GameObject("source");
				source.transform.SetParent(root.transform);
				source.transform.localPosition = new Vector3(0, 12.5f, 0);
				body = sprite("robot", source.transform, 0, 0).gameObject;
			}
			else body = sprite(n == 4 ? "robot_4" : "robot_" + n, root.transform, 0, 12f + 0.2f * n).gameObject;
			body.tag = "robot";
			// Scale 0.1 shrinks the trigger too: Collider2D multiplies the radius by the larger
			// lossy scale, so radius 4 acts as 0.4 in world units.
			body.transform.localScale = new Vector3(0.1f, 0.1f, 1);
			trigger(body, 4f);
			// The head offset (2, 3) is in the body's scaled space, so 0.2 and 0.3 world units.
			if (n == 2) sprite("hed", body.transform, 2, 3);
			if (n == 4)
			{
				GameObject beam = sprite("beam", body.transform, 0, 0).gameObject;
				// At body scale 0.1 the beam's trigger is centred 2.5 units along the body's x,
				// with a world radius of 2.
				trigger(beam, 20f).offset = new Vector2(25, 0);
				add<robot4Beam>(beam);
			}
			if (n == 5) sprite("hed", sprite("neck", body.transform, 0, 3).transform, 0, 2);
			if (n == 7)
			{
				sprite("robot_7_hed1", body.transform, -5, 10);
				sprite("robot_7_hed2", body.transform, 5, 10);
				// Tier 7 also gets a trigger on the unscaled root, radius 3, centred 13 up.
				trigger(root, 3f).offset = new Vector2(0, 13);
			}
			// The component type is looked up by name, robot1 to robot7 in Assembly-CSharp, and
			// used through its enemyClass base.
			enemyClass e = (enemyClass)root.AddComponent(Type.GetType("robot" + n + ", Assembly-CSharp"));
			e.lifeMeterPrefab = meter;
			e.cloud = blank("cloud");
			e.rimitRange = rimitRanges[n - 1];
			// missile is found by name on the tier's runtime type, not on enemyClass.
			if (missile != null) e.GetType().GetField("missile").SetValue(e, missile);
			return root;
		});
	}

	static GameObject missilePrefab()
	{
		// The smoke prefab is made once and shared by every missile the lambda builds.
		GameObject smoke = Prefab.Build(() => sprite("smoke", null, 0, 0).gameObject);
		return Prefab.Build(() =>
		{
			GameObject m = sprite("missile", null, 0, 0).gameObject;
			trigger(m, 1.5f);
			missileScript s = add<missileScript>(m);
			s.smoke = blank("smoke");
			s.smokeObject = smoke;
			return m;
		});
	}

	// --- small builders ---

	static T add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

	/// <summary>
	/// SetParent with false keeps the local values and localPosition is set after parenting, so x
	/// and y are in the parent's space; z is always 0.
	/// </summary>
	static GameObject obj(string name, Transform parent, float x, float y, string tag = null)
	{
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static GameObject panel(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject g = obj(name, parent, x, y);
		// Every panel, and so every text and button, gets a RectTransform and a CanvasGroup.
		g.AddComponent<RectTransform>();
		add<CanvasGroup>(g);
		return g;
	}

	static SpriteRenderer sprite(string name, Transform parent, float x, float y)
	{
		SpriteRenderer r = add<SpriteRenderer>(obj(name, parent, x, y));
		r.sprite = blank(name);
		return r;
	}

	static Text text(string name, Transform parent, float x, float y)
	{
		return add<Text>(panel(name, parent, x, y));
	}

	static Button button(string name, Transform parent)
	{
		GameObject g = panel(name, parent);
		add<Image>(g);
		return add<Button>(g);
	}

	static Slider slider(string name, Transform parent) { return add<Slider>(panel(name, parent)); }

	static AudioSource audio(string name, Transform parent) { return add<AudioSource>(obj(name, parent, 0, 0)); }

	static CircleCollider2D trigger(GameObject g, float radius)
	{
		// Returns the collider so callers can set its offset.
		CircleCollider2D c = add<CircleCollider2D>(g);
		c.radius = radius;
		c.isTrigger = true;
		return c;
	}

	/// <summary>Blank placeholder art.</summary>
	public static Sprite blank(string name)
	{
		// Each call makes its own 4 by 4 texture, with the pivot at the centre.
		Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	/// <summary>A silent clip.</summary>
	public static AudioClip clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }
}
