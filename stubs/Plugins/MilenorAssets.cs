// Stand-in for the publisher SDK's remote assets (MilenorAssets), written for this project. The
// "server" is the folder that the environment variable GAME_ASSETS_DIR names: Load copies the asked
// files from it into a cache folder (AssetCache under the folder that GAME_DATA_DIR names, else the
// working folder) and, on a later frame as a download would, hands over each file's name with its
// cached path. A missing folder or file is an error, and then nothing is handed over.
using System;
using System.Collections.Generic;
using System.IO;

public class MilenorAssets
{
	public enum ErrorCode
	{
		NotFound
	}

	public delegate void LoadSuccessHandler(Dictionary<string, string> cachedFiles);
	public delegate void LoadErrorHandler(string[] files, ErrorCode error);
	// The copy is done in one step, so no progress is reported.
	public delegate void LoadProgressHandler(int downloaded, int loading, int totalToDownload, int nowDownloaded);

	public static void Load(string[] files, LoadSuccessHandler success, LoadErrorHandler error, LoadProgressHandler progress)
	{
		LaterFrame.Run(() =>
		{
			string source = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
			List<string> missing = new List<string>();
			foreach (string file in files)
			{
				if (string.IsNullOrEmpty(source) || !File.Exists(Path.Combine(source, file)))
				{
					missing.Add(file);
				}
			}
			if (missing.Count > 0)
			{
				error(missing.ToArray(), ErrorCode.NotFound);
				return;
			}
			string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			string cache = Path.Combine(string.IsNullOrEmpty(dataDir) ? Directory.GetCurrentDirectory() : dataDir, "AssetCache");
			Directory.CreateDirectory(cache);
			Dictionary<string, string> cached = new Dictionary<string, string>();
			foreach (string file in files)
			{
				string path = Path.Combine(cache, file);
				File.Copy(Path.Combine(source, file), path, true);
				cached[file] = path;
			}
			success(cached);
		});
	}
}
