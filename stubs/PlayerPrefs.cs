// Working replacement for PreviewLabs.PlayerPrefs: key=value lines in PlayerPrefs.txt in
// Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public static void SetInt(string key, int value)
		{
			ES2.WriteLine(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), key, value.ToString());
		}
	}
}
