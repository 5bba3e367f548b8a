/*
 * Resolves a save folder once and reads, writes and deletes files by name inside it. On Windows NT
 * it uses the Saved Games known folder on version 6.0 or later, or My Games under Documents, with
 * productName appended. Elsewhere, or when neither lookup gives a path, Unity's persistentDataPath
 * is used as is. The result is cached on first access. A missing file reads back as an empty
 * string or a null byte array, and deleting a missing file does nothing.
 */
using System;
using System.IO;

public static class GameSaveUtility
{
	public const string productName = "Tetrobot and Co";

	private static string _productFolder;

	public static string productFolder
	{
		get
		{
			if (_productFolder == null)
			{
				_productFolder = Environment.OSVersion.Platform == PlatformID.Win32NT ? querySavedGamesFolder() : null;
				if (_productFolder.isNullOrEmpty())
					_productFolder = UnityEngine.Application.persistentDataPath;
				else
					_productFolder = Path.Combine(_productFolder, productName);
			}
			return _productFolder;
		}
	}

	public static string getFilePath (string _fileName)
	{
		return Path.Combine(productFolder, _fileName);
	}

	public static string readFile (string _fileName)
	{
		var filePath = getFilePath(_fileName);
		return File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
	}

	public static void writeFile (string _fileName, string _content)
	{
		var filePath = getFilePath(_fileName);
		filePath.createDirectory();
		File.WriteAllText(filePath, _content);
	}

	public static void deleteFile (string _fileName)
	{
		var filePath = getFilePath(_fileName);
		if (File.Exists(filePath))
			File.Delete(filePath);
	}

	public static byte[] readFileBytes (string _fileName)
	{
		var filePath = getFilePath(_fileName);
		return File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
	}

	public static void writeFileBytes (string _fileName, byte[] _content)
	{
		var filePath = getFilePath(_fileName);
		filePath.createDirectory();
		File.WriteAllBytes(filePath, _content);
	}

	public static string querySavedGamesFolder ()
	{
		// Example: version 6.1 counts as at least 6.0 and version 5.1 does not, so 5.1 goes
		// straight to the Documents lookup.
		var hasSavedGameFolderApi = isAtLeastWindowsVersion(6, 0);
		if (hasSavedGameFolderApi)
		{
			try
			{
				var savedGamesFolder = KnownFolderUtility.getKnownFolder(KnownFolderUtility.SavedGamesGuid);
				if (!savedGamesFolder.isNullOrEmpty()) return savedGamesFolder;
			}
			catch (Exception ex)
			{
				// Lookup errors are logged and swallowed so the next fallback is still tried.
				UnityEngine.Debug.LogError("error getting KnownFolder :\n" + ex);
			}
		}

		try
		{
			var specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			if (!specialFolder.isNullOrEmpty()) return Path.Combine(specialFolder, "My Games");
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("error getting SpecialFolder :\n" + ex);
		}

		return null;
	}

	public static bool isAtLeastWindowsVersion (int major, int minor)
	{
		var version = Environment.OSVersion.Version;
		return version.Major > major || version.Major == major && version.Minor >= minor;
	}
}
