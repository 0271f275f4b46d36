// Stand-in for the CheckDriveSpace plug-in: the free space of the drive that holds a folder.
using System;
using System.IO;

public static class CheckDriveSpace {
	// The drive is the mount with the longest mount point that contains the path.
	public static long getAvailableSpaceInBytes(string path) {
		string full = Path.GetFullPath(path);
		DriveInfo best = null;
		foreach (DriveInfo drive in DriveInfo.GetDrives()) {
			string mount = drive.Name.TrimEnd('/', '\\');
			bool holds = full == mount || full.StartsWith(mount + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			if (holds && (best == null || drive.Name.Length > best.Name.Length)) best = drive;
		}
		return best.AvailableFreeSpace;
	}
}
