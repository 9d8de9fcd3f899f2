// The host: does Unity's part for the game. It builds a scene, runs its frames at 60 a second
// and reads commands from standard input, one a line (see README.md).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Host
{
	public static void Main(string[] args)
	{
		var data = Path.Combine(Path.GetTempPath(), "game-data");
		var scene = "GameScene";
		// Options are read left to right: --data takes the next word as the data folder, --offline
		// makes Play Games sign-in fail, and any other word names the scene, the last one winning.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") { data = args[++i]; }
			else if (args[i] == "--offline") { PlayGamesPlatform.Offline = true; }
			else { scene = args[i]; }
		}
		// Start returns with the scene already built and started, before the first command is
		// read.
		Start(scene, data);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Execute(line);
		}
	}

	//データフォルダと言語を決めてシーンを読み込む
	public static void Start(string scene, string data)
	{
		Directory.CreateDirectory(data);
		// PlayerPrefs and screenshots are written under this folder.
		Application.persistentDataPath = data;
		Application.identifier = "com.example.citysphere";
		var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
		// A LANG such as ja_JP.UTF-8 selects Japanese; any other value, or none, gives English.
		Application.systemLanguage = lang.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
		// The builders must be registered before LoadScene, which rejects a name missing here with
		// an error log.
		SceneManager.Scenes["GameScene"] = Scenes.BuildGameScene;
		SceneManager.Scenes["Title"] = Scenes.BuildTitle;
		SceneManager.LoadScene(scene);
		// LoadScene only marks the scene as pending; this Step builds it and sends Awake and
		// Start.
		Engine.Step();
	}

	public static void Execute(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return; }
		Console.WriteLine("> " + line.Trim());
		switch (words[0])
		{
			case "run":
				// Seconds become frames at 60 a second, rounded: run 1.5 gives 90 frames, and run
				// 0.005 gives 0.
				var frames = (int)Math.Round(float.Parse(words[1]) * 60);
				for (int i = 0; i < frames; i++) { Engine.Step(); }
				break;
			case "click":
				// Words after the method name are parsed as ints: click Select 2 calls Select(2)
				// on the first active behaviour, in hierarchy order, that has a public instance
				// method of that name.
				var args = words.Skip(2).Select(w => (object)int.Parse(w)).ToArray();
				var target = Engine.Active<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance) != null);
				if (target == null) { Console.WriteLine("[host] nothing active has " + words[1]); break; }
				target.GetType().GetMethod(words[1]).Invoke(target, args);
				break;
			case "axis":
				CrossPlatformInputManager.SetAxis("Horizontal", float.Parse(words[1]));
				CrossPlatformInputManager.SetAxis("Vertical", float.Parse(words[2]));
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("[host] commands: run SECONDS, click METHOD [N], axis H V, screen");
				break;
		}
	}

	//画面に出ているものを表示する
	static void PrintScreen()
	{
		var canvas = GameObject.Find("Canvas_UI");
		// The panel is the first active object below Canvas_UI in depth-first order, so an active
		// Title keeps Game and Result out of this report.
		var panel = canvas == null ? null : Engine.Walk(canvas).Skip(1).FirstOrDefault(go => go.activeInHierarchy);
		Console.WriteLine("panel: " + (panel?.name ?? "none"));
		if (panel != null)
		{
			foreach (var text in Engine.Walk(panel).Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Text>()).Where(t => t != null))
			{
				Console.WriteLine("  " + text.gameObject.name + " [" + text.fontSize + "]: " + text.text.Replace("\n", " / "));
			}
		}
		var ui = GameObject.Find("UIManager")?.GetComponent<UIManager>();
		if (ui != null) { Console.WriteLine("time bar: " + ui.TimeImage.fillAmount.ToString("F2")); }
		var player = GameObject.FindGameObjectWithTag("Player")?.GetComponent<Player>();
		if (player != null)
		{
			// Assumes that XpSlider exists whenever a tagged Player is active.
			Console.WriteLine("player: level " + player.Level + ", xp bar " + GameObject.Find("XpSlider").GetComponent<Slider>().value.ToString("F2")
				+ ", scale " + player.CurrentScale.ToString("F2") + ", position " + player.transform.position);
		}
		var obstacles = GameObject.FindGameObjectsWithTag("Obstacle");
		// The walker is the first obstacle that has a NavMeshAgent, which means a moving one.
		var walker = obstacles.FirstOrDefault(go => go.GetComponent<NavMeshAgent>() != null);
		if (walker != null) { Console.WriteLine("obstacles: " + obstacles.Length + " active, " + walker.name + " at " + walker.transform.position); }
	}
}
