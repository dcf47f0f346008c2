// The start: it does the engine's part and no more. It puts appSplashScene on a new GameObject as the first
// scene, builds the scene each name the game loads stands for, runs frames, takes commands on standard input
// and prints what is on screen.
//
//   mono Player.exe [--api http://127.0.0.1:PORT] [--data DIR]
// Commands: tap NAME|PATH · type NAME|PATH TEXT · open URL · touch X Y · drag X1 Y1 X2 Y2 · shake · wait N (frames) · wait Ns (seconds) · screen · quit
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Player
{
	const float FrameTime = 1f / 30f;
	// The battle camera's field of view: from the areas' distance (appStageSetting's zoom, 100) it shows the world's
	// metres about 17 high and 30 wide (a stage area's view), as the game's other battle cameras keep about that distance
	// (the cut-in 100 from its target, the result 130, the boss focus 200); the engine's default 60 showed 115 high.
	public const float BattleFieldOfView = 10f;

	// The scene classes by the names the game loads, and the scene objects each one expects beside it.
	static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
	{
		{ "splash", new[] { typeof(appSplashScene) } },
		{ "title", new[] { typeof(appTitleScene) } },
		{ "home", new[] { typeof(appHomeScene), typeof(appHomeCharaManager), typeof(appEffectController), typeof(appUiEffectController) } },
		{ "game", new[] { typeof(appGameScene), typeof(appStageManager), typeof(appCharaManager),
			typeof(appGimmickManager), typeof(appProjectileManager), typeof(appEffectController), typeof(appUiEffectController),
			typeof(appItemController), typeof(appTeamManager), typeof(appBattleEvent), typeof(appAttackController), typeof(appDropItemManager) } },
		{ "viewer", new[] { typeof(appViewerScene) } },
		{ "empty", new[] { typeof(appEmptyScene) } },
	};

	public static int Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--api") appNetwork.ChangeHostApi(args[i + 1]);
			else if (args[i] == "--data") EngineHost.dataPath = args[i + 1];
		}
		Start();
		string line;
		while ((line = Console.ReadLine()) != null && !EngineHost.quitRequested)
		{
			if (!Command(line.Trim())) break;
		}
		return 0;
	}

	// Sets the scene hook and loads the first scene.
	public static void Start()
	{
		EngineHost.loadLevel = LoadScene;
		LoadScene("splash");
	}

	// Builds the scene of that name: its scene class, the UI root with its anchors, a camera, and what the scene waits for.
	public static void LoadScene(string name)
	{
		Type[] types;
		if (!Scenes.TryGetValue(name, out types)) { Debug.LogError("no scene named " + name); return; }
		GameObject camera = new GameObject(name == "home" ? "HomeCamera" : "Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		if (name == "game") { camera.AddComponent<appCameraOperator>(); camera.GetComponent<Camera>().fieldOfView = BattleFieldOfView; }
		GameObject root = new GameObject("UI Root");
		root.tag = "UIROOT";
		root.AddComponent<UIRoot>();
		root.AddComponent<UIScreenSizeAdjust>();
		new GameObject("Anchor2D").transform.parent = root.transform;
		new GameObject("Anchor3D").transform.parent = root.transform;
		root.AddComponent<appUIRootContainer>();
		foreach (Type t in types.Skip(1))
		{
			GameObject o = new GameObject(t.Name);
			// The drop items' parameters beside their manager, and a blank model (a sprite) for each kind, as the game scene gives them.
			if (t == typeof(appDropItemManager)) o.AddComponent<appDropParamBehavior>();
			o.AddComponent(t);
			if (t == typeof(appDropItemManager)) ((appDropItemManager)o.GetComponent(t)).m_Prefabs = Enum.GetNames(typeof(appDropItemManager.ItemType)).Select(k => { GameObject m = new GameObject(k); m.AddComponent<UISprite>(); m.transform.parent = o.transform; return m; }).ToArray();
		}
		GameObject scene = new GameObject(name);
		if (name == "home")
		{
			// The home scene's stage: the units' turntable and its four places, the gacha set and the new unit's stand.
			foreach (string place in new[] { "F", "R", "B", "L" }) new GameObject(place).transform.parent = scene.transform;
			new GameObject("home_cha_roll").AddComponent<Animation>();
			GameObject gacha = new GameObject("gacha");
			new GameObject("shotCrystal").transform.parent = gacha.transform;
			new GameObject("cameraTarget").transform.parent = gacha.transform;
			new GameObject("largeCrystal");
			new GameObject("dummyForNewUnit");
			// The stands the unit screens' power-up and evolution directions put their models on (values the scene gives appHomeCharaManager).
			foreach (string pivot in new[] { "COMPOSITE_ROOT", "EVOLVE_ROOT" }) appHomeCharaManager.instance.valueList.SetField(pivot, new GameObject(pivot));
		}
		scene.AddComponent(types[0]);
		Console.WriteLine("scene: " + name);
	}

	// Runs frames in real time, as a device would: the game's worker threads (table decoding) need it.
	public static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.quitRequested; i++)
		{
			EngineHost.Frame(FrameTime);
			System.Threading.Thread.Sleep((int)(FrameTime * 1000));
		}
	}

	static bool Command(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
		case "quit":
			return false;
		case "wait":
			string n = words.Length > 1 ? words[1] : "1";
			Frames(n.EndsWith("s") ? (int)Math.Ceiling(float.Parse(n.TrimEnd('s')) / FrameTime) : int.Parse(n));
			break;
		case "tap":
			GameObject go = Find(words.Length > 1 ? line.Substring(4).Trim() : "");
			if (go == null) Console.WriteLine("nothing to tap: " + line.Substring(3).Trim());
			else UICamera.Tap(go);
			break;
		case "type":
			GameObject field = words.Length > 2 ? Find(words[1]) : null;
			UIInput input = field != null ? field.GetComponentInChildren<UIInput>() : null;
			if (input == null) Console.WriteLine("no input: " + (words.Length > 1 ? words[1] : ""));
			else input.value = words[2];
			break;
		case "slide":
			// A finger drags the slider's thumb to VALUE (0 to 1).
			UIProgressBar bar = words.Length > 2 && Find(words[1]) != null ? Find(words[1]).GetComponentInChildren<UIProgressBar>() : null;
			if (bar == null) Console.WriteLine("no slider: " + (words.Length > 1 ? words[1] : ""));
			else bar.value = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
			break;
		case "touch":
			// A finger put down at a screen point for a frame and lifted, as the battle's controls read it.
			Vector2 point = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
			EngineHost.SetTouch(0, TouchPhase.Began, point);
			Frames(1);
			EngineHost.SetTouch(0, TouchPhase.Ended, point);
			Frames(1);
			break;
		case "drag":
			// A finger put down at the first point, moved to the second over a few frames and lifted there.
			float[] xy = line.Substring(4).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
			Vector2 from = new Vector2(xy[0], xy[1]), to = new Vector2(xy[2], xy[3]);
			EngineHost.SetTouch(0, TouchPhase.Began, from);
			Frames(1);
			for (int step = 1; step <= 4; step++)
			{
				EngineHost.SetTouch(0, TouchPhase.Moved, Vector2.Lerp(from, to, step / 4f));
				Frames(1);
			}
			EngineHost.SetTouch(0, TouchPhase.Ended, to);
			Frames(1);
			break;
		case "shake":
			// The device jerked to one side and back over a few frames, then lying still again (acceleration in g).
			foreach (float x in new[] { 2.5f, -2.5f, 0f })
			{
				EngineHost.SetAcceleration(new Vector3(x, 0f, -1f));
				Frames(1);
			}
			break;
		case "open":
			// The device's browser opens the link (an inviter's invitation_url); the game's later redirect page answers with it.
			Application.openedLink = words.Length > 1 ? words[1] : null;
			break;
		case "screen":
			Console.Write(Screen());
			break;
		default:
			Console.WriteLine("commands: tap NAME|PATH, type NAME|PATH TEXT, open URL, slide NAME|PATH VALUE, touch X Y, drag X1 Y1 X2 Y2, shake, wait N|Ns, screen, quit");
			break;
		}
		return true;
	}

	// An active object by its path from a root ("UI Root/Anchor2D/Panel/Button") or by its name alone.
	public static GameObject Find(string nameOrPath)
	{
		IEnumerable<GameObject> active = EngineHost.SceneObjects().Where(g => g.activeInHierarchy);
		return active.FirstOrDefault(g => Path(g) == nameOrPath || Path(g).EndsWith("/" + nameOrPath))
			?? active.FirstOrDefault(g => g.name == nameOrPath);
	}

	// Not scaled to nothing (a closing tween shrinks a panel to zero and leaves it active).
	static bool Shown(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.localScale.x == 0f || t.localScale.y == 0f) return false;
		return true;
	}

	static string Path(GameObject go)
	{
		return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
	}

	// What is on screen: the scene, its open layers and views, and the active widgets with their labels and sprites (a filled sprite with its fill).
	public static string Screen()
	{
		var text = new System.Text.StringBuilder();
		sysScene scene = sysSceneManager.instance != null ? sysSceneManager.instance.current : null;
		text.AppendLine("scene: " + (scene != null ? scene.GetType().Name : "-"));
		sysViewLayer layer = scene != null && scene.viewController != null ? scene.viewController.GetCurrentLayer() : null;
		if (layer != null)
			text.AppendLine("layer: " + layer.GetId() + " [" + string.Join(", ", layer.views.Where(v => v != null).Select(v => v.GetId() + ":" + v.GetType().Name)) + "]");
		foreach (UIWidget w in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).Where(Shown).SelectMany(g => g.GetComponents<UIWidget>()).Where(w => w.enabled))
		{
			UILabel label = w as UILabel;
			UISprite sprite = w as UISprite;
			text.AppendLine("  " + Path(w.gameObject) + " (" + w.GetType().Name + ")"
				+ (label != null ? " \"" + label.text + "\"" : "") + (sprite != null ? " sprite=" + sprite.spriteName : "")
				+ (sprite != null && sprite.type == UIBasicSprite.Type.Filled ? " fill=" + sprite.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : ""));
		}
		// The world the camera shows: the models (an Animation each) at their x with the clips they play, the projectiles in flight at their x, and the effects by name.
		foreach (Animation a in EngineHost.SceneObjects().Where(g => g.activeInHierarchy && !Path(g).StartsWith("UI Root")).SelectMany(g => g.GetComponents<Animation>()))
			text.AppendLine("  [model] " + Path(a.gameObject) + " x=" + a.transform.position.x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)
				+ " " + string.Join(",", a.Cast<AnimationState>().Where(st => a.IsPlaying(st.name)).Select(st => st.name)));
		foreach (appProjectile p in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<appProjectile>()).Where(p => !p.IsDead()))
			text.AppendLine("  [projectile] " + p.name + " x=" + p.GetPos().x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
		foreach (var e in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<sysEffect>()).GroupBy(e => e.name))
			text.AppendLine("  [effect] " + e.Key + " (" + e.Count() + ")");
		foreach (UIButton b in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).Where(Shown).SelectMany(g => g.GetComponents<UIButton>()))
			text.AppendLine("  [button] " + Path(b.gameObject));
		foreach (UIToggle t in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<UIToggle>()))
			text.AppendLine("  [toggle] " + Path(t.gameObject) + (t.value ? " on" : " off"));
		foreach (UIProgressBar p in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<UIProgressBar>()))
			text.AppendLine("  [slider] " + Path(p.gameObject) + " " + p.value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return text.ToString();
	}
}
