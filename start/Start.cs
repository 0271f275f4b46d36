// The start: builds the boot scene (scene 0) on the stand-in engine and plays the user's part until level 1 loads.
// Usage: mono Start.exe [data folder, default ./data]; the content server must serve the files below (start/run.sh).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Start {
	// The content the boot scene lists: the level bundles and the four prefab bundles that the loader reads.
	static readonly string[] files = { "level3.obb", "level4.obb", "level5.obb", "level6.obb", "level7.obb", "level8.obb",
		"Player.obb", "Camera.obb", "GUI.obb", "Managers.obb" };
	const int fileSize = 4096;

	static void Main(string[] args) {
		Host.Reset(Path.GetFullPath(args.Length > 0 ? args[0] : "data"));
		PreLoad boot = BuildBootScene(files, files.Select(f => fileSize).ToArray());
		bool installed = false, started = false;
		for (int frame = 0; frame < 10000 && Application.loadedLevel != 1 && !Host.quitRequested; frame++) {
			if (!installed && !boot.installButton.IsHidden()) installed = Press(boot.installButton);
			if (!started && !boot.startButton.IsHidden()) started = Press(boot.startButton);
			Host.Frame();
			Thread.Sleep(1);
		}
		Console.WriteLine(Application.loadedLevel == 1 ? "Level 1 (" + Application.loadedLevelName + ") loaded." : "Stopped in the boot scene.");
	}

	static bool Press(UIButton button) {
		Console.WriteLine("> the user taps " + button.name + " (" + button.Text + ")");
		button.Tap();
		return true;
	}

	// The boot scene as it holds the downloader: the PreLoad object with its music source, texts, bars and buttons
	// (shown by the code when needed), the content list and one placeholder line per text slot.
	public static PreLoad BuildBootScene(string[] assets, int[] sizes) {
		GameObject go = new GameObject("PreLoad");
		go.active = false;
		go.AddComponent<AudioSource>();
		PreLoad boot = go.AddComponent<PreLoad>();
		boot.assetToDownload = assets;
		boot.assetSize = sizes;
		boot.topText = Text("Top Text", false);
		boot.bottomText = Text("Bottom Text", false);
		boot.partialText = Text("Partial Text", true);
		boot.totalText = Text("Total Text", true);
		boot.partialDownload = Text("Partial Download", true);
		boot.totalDownload = Text("Total Download", true);
		boot.progressBar = Control<UIProgressBar>("Progress Bar", null, null);
		boot.totalProgressBar = Control<UIProgressBar>("Total Progress Bar", null, null);
		boot.installButton = Control<UIButton>("Install Button", boot, "startFetchData");
		boot.pauseButton = Control<UIButton>("Pause Button", boot, "pauseDownload");
		boot.exitButton = Control<UIButton>("Exit Button", boot, "exitInstaller");
		boot.startButton = Control<UIButton>("Start Button", boot, "launchGame");
		boot.spanishText = Lines("es", 0, 17);
		boot.englishText = Lines("en", 0);
		boot.germanText = Lines("de", 0);
		go.active = true;
		return boot;
	}

	static SpriteText Text(string name, bool hidden) {
		SpriteText text = new GameObject(name).AddComponent<SpriteText>();
		text.Hide(hidden);
		return text;
	}

	static T Control<T>(string name, MonoBehaviour script, string method) where T : UIControl {
		T control = new GameObject(name).AddComponent<T>();
		control.scriptWithMethodToInvoke = script;
		control.methodToInvoke = method;
		control.Hide(true);
		return control;
	}

	// Slots 0-23; where the code puts the size in (%SIZE) the line holds the token.
	static string[] Lines(string language, params int[] sized) {
		return Enumerable.Range(0, 24).Select(i => language + " text " + i + (sized.Contains(i) ? " %SIZE MB" : "")).ToArray();
	}
}
