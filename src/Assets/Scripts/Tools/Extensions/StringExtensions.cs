using System.IO;

// Short forms for the string calls the game makes everywhere ("{0} - {1}".format(a, b), path.createDirectory()...).
public static class StringExtensions
{
	public static string format(this string _format, params object[] _args)
	{
		return string.Format(_format, _args);
	}

	public static bool isNullOrEmpty(this string _string)
	{
		return string.IsNullOrEmpty(_string);
	}

	// creates the folder that will hold the file _filePath
	public static void createDirectory(this string _filePath)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
	}

	public static string removeExtension(this string _path)
	{
		return Path.ChangeExtension(_path, null);
	}
}
