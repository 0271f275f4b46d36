/*
 * Drives the boot download screen from end to end against a real content server process.
 * ContentServerFixture starts that server once for the test class on a fresh temporary folder.
 * Serve places files under its "10" folder, and Requests reads back the server's logged answers;
 * the log is never cleared, so each test uses file names of its own. Each test seeds files under
 * dataPath and the prefs, then builds the scene with Start.BuildBootScene and taps its buttons. It
 * runs frames with RunUntil while the download goes on, then checks texts, file contents, prefs
 * and the logged requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// The content server (ContentServer.exe, built next to the tests) on a temporary folder, once for the class: port 80 is shared.
public class ContentServerFixture : IDisposable
{
	/// <summary>
	/// A fresh folder name for each fixture, so files left by another run are never served; Dispose
	/// deletes it with everything in it.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Filled on the process's output thread and read by Requests on the test thread, so both sides
	/// lock it.
	/// </summary>
	readonly List<string> log = new List<string>();
	readonly Process server;

	public ContentServerFixture()
	{
		// The line is appended only if the name is missing, so repeated runs add no duplicates; it
		// points the content server's host names at this machine and needs write access to the
		// hosts file.
		if (!File.ReadAllText("/etc/hosts").Contains("genbuild.gamedata.example"))
			File.AppendAllText("/etc/hosts", "\n127.0.0.1 gamedata.example genbuild.gamedata.example\n");
		// Files are served from the "10" subfolder, the same version the tests store in the prefs;
		// Serve and Requests both use that path.
		Directory.CreateDirectory(Path.Combine(folder, "10"));
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContentServer.exe");
		// Standard output is redirected so that each line the server prints reaches the handler
		// below.
		server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + folder + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
		var listening = new ManualResetEvent(false);
		// Any output line, the first included, sets the event; the null Data that ends the stream
		// is logged as an empty line.
		server.OutputDataReceived += (s, e) => { lock (log) log.Add(e.Data ?? ""); listening.Set(); };
		server.BeginOutputReadLine();
		// Waits at most 10 s and goes on whether or not the server has printed anything, so a
		// server that failed to start shows up later as missing requests rather than here.
		listening.WaitOne(10000);
	}

	/// <summary>
	/// Overwrites any earlier copy, so a later Serve changes what the next request receives, which
	/// the cut-off test relies on.
	/// </summary>
	public void Serve(string file, byte[] content) => File.WriteAllBytes(Path.Combine(folder, "10", file), content);

	// The server's answers to requests for these files: "GET /10/<file> <status>".
	public string[] Requests(params string[] files)
	{
		// Output arrives asynchronously, so the pause gives the last answers time to reach the log
		// before it is read.
		Thread.Sleep(100);
		// Matches include every earlier request for these names in this class; the space after the
		// name keeps "a.obb" from also matching "a.obb.part". Example: "GET /10/resume.obb 206
		// Partial Content" matches "resume.obb".
		lock (log) return log.Where(l => files.Any(f => l.StartsWith("GET /10/" + f + " "))).ToArray();
	}

	public void Dispose()
	{
		// The process is killed and awaited before the folder is deleted, so it no longer holds
		// any file there open.
		server.Kill();
		server.WaitForExit();
		Directory.Delete(folder, true);
	}
}

/// <summary>
/// IClassFixture gives every test in the class the same server instance, created before the first
/// test and disposed after the last.
/// </summary>
public class BootTests : HostTest, IClassFixture<ContentServerFixture>
{
	readonly ContentServerFixture server;

	public BootTests(ContentServerFixture server) { this.server = server; }

	// Frames until done (the download runs against the real server), 10 s at most.
	static void RunUntil(Func<bool> done)
	{
		// done is checked before each frame, so no frame runs once it holds. The 1 ms sleep lets
		// the background download make progress between frames. After 10 s the loop simply stops,
		// and the asserts that follow report the failure.
		for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(1)) Host.Frame();
	}

	/// <summary>
	/// Where the tests expect the boot code to keep each downloaded file, under the HostTest's
	/// dataPath.
	/// </summary>
	string Local(string file) => Path.Combine(dataPath, file);

	/// <summary>
	/// Files filled with a nonzero value let a test tell bytes kept on disk from the zero bytes the
	/// server hands out.
	/// </summary>
	static byte[] Bytes(int size, byte value) => Enumerable.Repeat(value, size).ToArray();

	/// <summary>
	/// Marks each given file as version 10 and the content as `version`, then flushes so the scene
	/// built next reads them; SetPrefs(9, files) thus means content one version behind.
	/// </summary>
	static void SetPrefs(int version, params string[] files)
	{
		foreach (var f in files) PlayerPrefs.SetInt(f, 10);
		PlayerPrefs.SetInt("VERSION", version);
		PlayerPrefs.Flush();
	}

	[Fact]
	public void FirstRunDownloadsEveryFileThenStartLoadsTheMenuAndTheNextRunGoesStraightThere()
	{
		string[] files = { "first-a.obb", "first-b.obb" };
		int[] sizes = { 1000000, 400000 };
		for (int i = 0; i < 2; i++) server.Serve(files[i], new byte[sizes[i]]);
		var boot = Start.BuildBootScene(files, sizes);
		// Nothing is on disk yet, so the full 1,000,000 + 400,000 = 1,400,000 bytes are announced,
		// shown as "1 MB".
		Assert.Equal("en text 0 1 MB", boot.topText.Text);
		Assert.False(boot.installButton.IsHidden());
		boot.installButton.Tap();
		// Install runs the download; the test waits for the Start button, which appears once every
		// file is in.
		RunUntil(() => !boot.startButton.IsHidden());
		Assert.Equal("en text 7", boot.bottomText.Text);
		Assert.Equal("1400000 / 1400000", boot.totalText.Text);
		Assert.Equal(1f, boot.totalProgressBar.Value);
		for (int i = 0; i < 2; i++) Assert.Equal(sizes[i], new FileInfo(Local(files[i])).Length);
		// Each file's key and VERSION hold 10 only after the downloads complete.
		Assert.Equal(new[] { 10, 10, 10 }, new[] { files[0], files[1], "VERSION" }.Select(PlayerPrefs.GetInt));
		// One full 200 answer per file: neither file was asked for twice or in parts.
		Assert.Equal(new[] { "GET /10/first-a.obb 200 OK", "GET /10/first-b.obb 200 OK" }, server.Requests(files));
		boot.startButton.Tap();
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);

		// A new run on the same data folder. The scene goes to level 1 within one frame, and the
		// request count stays at the 2 from the first run, so nothing was fetched again.
		Host.Reset(dataPath);
		Start.BuildBootScene(files, sizes);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(2, server.Requests(files).Length);
	}

	[Fact]
	public void ADownloadCutOffPartWayResumesWithARangeRequest()
	{
		server.Serve("resume.obb", new byte[300000]);
		// A third of the file, 100,000 bytes of 1, is already on disk. VERSION is 10 but the file
		// has no key, as after an interrupted download.
		File.WriteAllBytes(Local("resume.obb"), Bytes(100000, 1));
		SetPrefs(10);	// cut off: its key is written only when it completes
		var boot = Start.BuildBootScene(new[] { "resume.obb" }, new[] { 300000 });
		// The bar starts at the part already on disk: 100,000 / 300,000 = 1/3, checked to three
		// decimals.
		Assert.Equal(1f / 3, boot.progressBar.Value, 3);
		boot.installButton.Tap();
		RunUntil(() => !boot.startButton.IsHidden());
		var file = File.ReadAllBytes(Local("resume.obb"));
		Assert.Equal(300000, file.Length);
		Assert.Equal("300000 / 300000", boot.totalText.Text);
		// Byte 99,999 is still the 1 from disk and byte 100,000 is the server's 0, so the new
		// bytes were appended after the old ones rather than written as a fresh copy.
		Assert.Equal(new byte[] { 1, 0 }, new[] { file[99999], file[100000] });
		Assert.Equal(new[] { "GET /10/resume.obb 206 Partial Content" }, server.Requests("resume.obb"));
	}

	[Fact]
	public void AnOlderContentVersionFetchesTheFilesWhoseVersionChangedInVersionTxt()
	{
		string[] files = { "upd-a.obb", "upd-b.obb", "upd-c.obb", "upd-d.obb" };
		int[] sizes = { 1000, 2000, 3000, 4000 };
		for (int i = 0; i < 4; i++) {
			server.Serve(files[i], new byte[sizes[i]]);
			File.WriteAllBytes(Local(files[i]), Bytes(sizes[i], 1));
		}
		// Each entry gives a name, its size and a version, separated by '#'. a and d are at 11,
		// while b and c stay at 10, the version their prefs hold.
		server.Serve("VERSION.txt", System.Text.Encoding.ASCII.GetBytes("upd-a.obb:1000:11#upd-b.obb:2000:10#upd-c.obb:3000:10#upd-d.obb:4000:11"));
		SetPrefs(9, files);
		var boot = Start.BuildBootScene(files, sizes);
		// With VERSION at 9 the boot fetches VERSION.txt first and then shows Install.
		RunUntil(() => !boot.installButton.IsHidden());
		// Only a and d are to be fetched, 1,000 + 4,000 = 5,000 bytes, shown as 0 MB.
		Assert.Equal("en text 14 (0 MB)", boot.topText.Text);
		boot.installButton.Tap();
		RunUntil(() => !boot.startButton.IsHidden());
		// First bytes 0, 1, 1, 0: a and d were replaced by the server's zeros, and b and c kept
		// their 1s from disk.
		Assert.Equal(new byte[] { 0, 1, 1, 0 }, files.Select(f => File.ReadAllBytes(Local(f))[0]));
		Assert.Equal("5000 / 5000", boot.totalText.Text);
		Assert.Equal(10, PlayerPrefs.GetInt("VERSION"));
		// Only VERSION.txt and the two changed files were requested.
		Assert.Equal(new[] { "GET /10/VERSION.txt 200 OK", "GET /10/upd-a.obb 200 OK", "GET /10/upd-d.obb 200 OK" },
			server.Requests(files.Concat(new[] { "VERSION.txt" }).ToArray()));
		boot.startButton.Tap();
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void AnUpdateFetchesListedFilesThatAreGoneFromDiskOrHaveNoVersionEntry()
	{
		string[] files = { "kept.obb", "new.obb", "gone.obb" };
		foreach (var f in files) server.Serve(f, new byte[2000]);
		File.WriteAllBytes(Local("kept.obb"), new byte[2000]);
		server.Serve("VERSION.txt", System.Text.Encoding.ASCII.GetBytes("kept.obb:2000:10#new.obb:2000:10#gone.obb:2000:10"));
		// kept and gone have keys and new has none; gone has a key but no file on disk.
		SetPrefs(9, "kept.obb", "gone.obb");
		var boot = Start.BuildBootScene(files, new[] { 2000, 2000, 2000 });
		// Stops either at Install or on a jump to level 1, so the next check catches a boot that
		// wrongly judged everything present.
		RunUntil(() => !boot.installButton.IsHidden() || Application.loadedLevel == 1);
		Assert.Equal(0, Application.loadedLevel);
		boot.installButton.Tap();
		RunUntil(() => !boot.startButton.IsHidden());
		// new and gone were fetched, 2 × 2,000 bytes; kept was left alone.
		Assert.Equal("4000 / 4000", boot.totalText.Text);
		Assert.Equal(new[] { "GET /10/new.obb 200 OK", "GET /10/gone.obb 200 OK" }, server.Requests(files));
	}

	[Fact]
	public void ADownloadTheServerCutsOffShowsAnErrorAndInstallResumesIt()
	{
		// 20,000,000 bytes, large enough that the download is still running when the next Serve
		// empties the file.
		var content = Bytes(20000000, 2);
		server.Serve("cut.obb", content);
		var boot = Start.BuildBootScene(new[] { "cut.obb" }, new[] { content.Length });
		boot.installButton.Tap();
		server.Serve("cut.obb", new byte[0]);	// the server's copy ends early: it closes the connection
		// The cut-off download brings the Install button back.
		RunUntil(() => !boot.installButton.IsHidden());
		// The error text the boot shows for the broken download.
		Assert.Equal("en text 20", boot.topText.Text);
		server.Serve("cut.obb", content);
		// With the full copy served again, a second Install finishes the file with a range request
		// from where it stopped, so the log shows one 200 and then one 206.
		boot.installButton.Tap();
		RunUntil(() => !boot.startButton.IsHidden());
		Assert.True(File.ReadAllBytes(Local("cut.obb")).SequenceEqual(content));
		Assert.Equal(new[] { "GET /10/cut.obb 200 OK", "GET /10/cut.obb 206 Partial Content" }, server.Requests("cut.obb"));
	}

	[Fact]
	public void AFileTheServerLacksShowsItsErrorTextInTheSystemLanguage()
	{
		// Catalan is set before the scene is built, and the texts come from the "es" set, as the
		// asserts show.
		Host.language = SystemLanguage.Catalan;
		var boot = Start.BuildBootScene(new[] { "absent.obb" }, new[] { 1000 });
		Assert.Equal("es text 0 0 MB", boot.topText.Text);
		boot.installButton.Tap();
		// Checked right after the tap with no frame run, against a 404 answer from the server.
		Assert.Equal("es text 18", boot.topText.Text);
		// A failed download leaves no file behind.
		Assert.False(File.Exists(Local("absent.obb")));
		Assert.Equal(new[] { "GET /10/absent.obb 404 Not Found" }, server.Requests("absent.obb"));
	}

	[Fact]
	public void TheBootWithoutDownloaderLoadsTheMenuAtOnce()
	{
		// Only preloadInitialScene on an object named Boot, with no downloader: one frame loads
		// level 1, mainmenu.
		new GameObject("Boot").AddComponent<preloadInitialScene>();
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}
}
