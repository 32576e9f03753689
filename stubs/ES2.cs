// Working replacement for the Easy Save 2 asset: "FILE?tag=NAME" names a value NAME in the text
// file FILE in Application.persistentDataPath, one NAME=value a line, so a save can be read and
// written by hand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
	static string FilePath(string identifier, out string tag)
	{
		string[] parts = identifier.Split(new[] { "?tag=" }, StringSplitOptions.None);
		tag = parts.Length > 1 ? parts[1] : "";
		return Path.Combine(Application.persistentDataPath, parts[0]);
	}

	internal static Dictionary<string, string> ReadLines(string file)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		if (File.Exists(file))
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		return values;
	}

	internal static void WriteLine(string file, string key, string value)
	{
		Dictionary<string, string> values = ReadLines(file);
		values[key] = value;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
		File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
	}

	public static bool Exists(string identifier)
	{
		string tag;
		return ReadLines(FilePath(identifier, out tag)).ContainsKey(tag);
	}

	public static T Load<T>(string identifier)
	{
		string tag;
		return (T)Convert.ChangeType(ReadLines(FilePath(identifier, out tag))[tag], typeof(T), CultureInfo.InvariantCulture);
	}

	public static void Save<T>(T data, string identifier)
	{
		string tag;
		WriteLine(FilePath(identifier, out tag), tag, Convert.ToString(data, CultureInfo.InvariantCulture));
	}
}
