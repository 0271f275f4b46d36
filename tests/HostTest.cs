using System;
using System.IO;
using UnityEngine;

// Each test starts on a fresh world of the stand-in engine with its own empty persistentDataPath.
public abstract class HostTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected HostTest() { Host.Reset(dataPath); World.ResetStatics(); }

	public void Dispose()
	{
		Host.Reset(null);
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
