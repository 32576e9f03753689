using System;
using System.IO;
using System.Linq;
using iGUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host on a level with a save folder of the test's own.</summary>
public abstract class Game : IDisposable
{
	protected readonly string m_strSave = Path.Combine(Path.GetTempPath(), "battlecar-" + Guid.NewGuid().ToString("N"));

	protected void Start(int level)
	{
		Directory.CreateDirectory(m_strSave);
		UnityEngine.Random.seed = 7;
		// The settings the game keeps in statics start as a new run of the game has them.
		gDat_Battle.g_nSet_View = 0; gDat_Battle.g_nSet_SW_Snd = 1; gDat_Battle.g_fLen_Track = 0;
		CreateTraps.g_b_Allow = false; camfollow.CamFOV = 60;
		Levels.Start(level, m_strSave);
	}

	protected static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindSceneObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	protected static iGUIElement El(string name) { return iGUIRoot.Element(name); }
	protected string Saved(string file) { string p = Path.Combine(m_strSave, file); return File.Exists(p) ? File.ReadAllText(p) : ""; }

	public void Dispose() { if (Directory.Exists(m_strSave)) Directory.Delete(m_strSave, true); }
}
