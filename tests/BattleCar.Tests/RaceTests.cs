/*
 * Sets up races and checks the core race rules. RaceGame writes both save files, loads the track's
 * waypoints and starts level track + 2. Each frame it sets the tilt input toward the waypoint the
 * player must reach next, and Tag reads an integer from a save's tag=value lines. RaceTests runs
 * all eight tracks from the countdown to the results. RaceRuleTests calls CarAI's private
 * OnTriggerEnter with named markers to step through laps by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>Races with the player steered by tilt (control type 1) toward its next waypoint.</summary>
public abstract class RaceGame : Game
{
	/// <summary>
	/// One entry per waypoint: index 0 is the centre the driver steers to, and index 1 is the
	/// outer-edge post. A test that moves to another track must reload it.
	/// </summary>
	protected List<Vector3[]> m_lisWay;

	/// <summary>
	/// Writes both save files before the level starts, overwriting any left by an earlier StartRace
	/// in the same test: rtSave goes to BattleCar_RT.DAT and save to BattleCar.DAT.
	/// </summary>
	protected void StartRace(int track, string rtSave = "", string save = "101=1\n")
	{
		System.IO.Directory.CreateDirectory(m_strSave);
		System.IO.File.WriteAllText(System.IO.Path.Combine(m_strSave, "BattleCar.DAT"), save);
		System.IO.File.WriteAllText(System.IO.Path.Combine(m_strSave, "BattleCar_RT.DAT"), rtSave);
		m_lisWay = Levels.Waypoints(track);
		Start(track + 2);
	}

	/// <summary>
	/// Throws when no player car exists, whereas Drive just skips the steering.
	/// </summary>
	protected CarAI Player { get { return All<CarAI>().First(c => c.g_bPlayerControl); } }

	/// <summary>Runs a frame with the tilt set toward the player's next waypoint.</summary>
	protected void Drive(int frames = 1, Func<bool> until = null)
	{
		// The until condition is checked before each frame, so one that is already true runs no
		// frame; frames is only the upper limit.
		for (int i = 0; i < frames && (until == null || !until()); i++)
		{
			CarAI p = All<CarAI>().FirstOrDefault(c => c.g_bPlayerControl);
			if (p != null)
			{
				// Steers for waypoint nColliderID - 1, and dropping the heights keeps only the
				// turn in the ground plane.
				Vector3 to = m_lisWay[p.nColliderID - 1][0] - p.transform.position, f = p.transform.forward;
				to.y = 0; f.y = 0;
				// Scaling the cross product's y by 1000 and clamping to ±1 turns it into a side
				// sign. The tilt is the angle over 60, clamped to ±0.5, so a 15° turn gives 0.25
				// and 30° or more gives 0.5.
				float angle = Vector3.Angle(f, to) * Mathf.Clamp(Vector3.Cross(f, to).y * 1000, -1, 1);
				Input.acceleration = new Vector3(Mathf.Clamp(angle / 60, -0.5f, 0.5f), 0, 0);
			}
			Levels.Run(1);
		}
	}

	protected bool Visible(string name) { return El(name).Visible; }
	/// <summary>
	/// Matching on tag plus "=" keeps tag 1 from matching lines such as 10= or 101=. A missing tag
	/// gives -1, and a value that is not an integer throws.
	/// </summary>
	protected static int Tag(string saved, string tag)
	{
		string line = saved.Split('\n').FirstOrDefault(l => l.StartsWith(tag + "="));
		return line == null ? -1 : int.Parse(line.Substring(tag.Length + 1));
	}
}

public class RaceTests : RaceGame
{
	/// <summary>
	/// Expected number of cars on each track, indexed by track.
	/// </summary>
	static readonly int[] s_aryCars = { 4, 4, 5, 5, 6, 6, 7, 7 };

	[Theory]
	[InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)] [InlineData(7)]
	public void Race_CountdownLapsAndResults(int track)
	{
		StartRace(track);
		List<string> countdown = new List<string>();
		// Records each change of the countdown image over 150 frames; image12 showing while
		// image11 is hidden counts as "go".
		for (int i = 0; i < 150; i++)
		{
			Drive();
			iGUIImage img = (iGUIImage)El("image11");
			string name = img.Visible && img.image != null ? img.image.name : Visible("image12") ? "go" : null;
			if (name != null && (countdown.Count == 0 || countdown.Last() != name)) countdown.Add(name);
		}
		Assert.Equal(new[] { "CoutDown_3", "CoutDown_2", "CoutDown_1", "go" }, countdown);
		Assert.Equal(s_aryCars[track], All<CarAI>().Length);

		// Both speed-up items, early, to keep ahead of the rivals.
		Levels.Key(KeyCode.Q);
		Drive(300);
		Levels.Key(KeyCode.Q);
		Drive(6000, () => Visible("container2"));
		Assert.True(Visible("container2"));
		CarAI[] rivals = All<CarAI>().Where(c => !c.g_bPlayerControl).ToArray();
		// Rivals finish too, so each must have run every lap.
		Drive(3000, () => rivals.All(c => !c.g_bRun));
		Assert.All(rivals, c => Assert.Equal(c.g_nRace_TotalCircle, c.g_nCircle));

		int rank = int.Parse(El("label6").label.text);
		string saved = Saved("BattleCar.DAT");
		Assert.Equal(rank, Tag(saved, "SR" + track));
		Assert.True(rank <= 3, "rank " + rank);
		// Ranks 1, 2 and 3 pick the perfect, ordinary and good images.
		Assert.Equal(new[] { "over_ui_perfect", "over_ui_ordinary", "over_ui_good" }[rank - 1], ((iGUIImage)El("image27")).image.name);
		Assert.True(Visible("image28"));
		// PrizeType0 holds one prize per rank, split by '_'.
		int prize = int.Parse(XML_DB.g_lis_Scene[track].PrizeType0.Split('_')[rank - 1]);
		Assert.Equal(prize, Tag(saved, "1"));
		// Finishing unlocks the next track as SL(track + 1)=0. Track 7 has no next track, so Tag
		// returns -1 there.
		Assert.Equal(track < 7 ? 0 : -1, Tag(saved, "SL" + (track + 1)));
		Assert.Equal(track < 7, Visible("image59"));
	}
}

public class RaceRuleTests : RaceGame
{
	/// <summary>
	/// The marker is placed far away and entered by reflection, so CarAI reacts only to its name.
	/// SB_ plus a three-digit index names each waypoint's block.
	/// </summary>
	static void Trigger(CarAI car, string name)
	{
		GameObject marker = new GameObject(name);
		marker.transform.position = new Vector3(0, 1000, 0);
		typeof(CarAI).GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(car, new object[] { marker.AddComponent<SphereCollider>() });
	}

	[Fact]
	public void Laps_CountOnTheBlockAfterTheWrapAndStopPastTheLast()
	{
		StartRace(0);
		Drive(3);
		CarAI car = All<CarAI>().First(c => !c.g_bPlayerControl);
		car.g_nRace_TotalCircle = 2;
		float before = car.g_Race_fAccDistance;
		Trigger(car, "SB_000");
		// The first block adds nothing to the distance run: the car has not yet passed a waypoint.
		Assert.InRange(car.g_Race_fAccDistance - before, -0.01f, 0.01f);
		Trigger(car, "SB_001");
		// A block passed already, entered again as the car is pushed back, adds nothing.
		float passed = car.g_Race_fAccDistance;
		Trigger(car, "SB_000");
		Assert.Equal(passed, car.g_Race_fAccDistance);
		// After blocks 000 and 001 the id is 3, and entering 000 again did not lower it.
		Assert.Equal(3, car.nColliderID);
		for (int k = 2; k < m_lisWay.Count; k++) Trigger(car, "SB_" + k.ToString("000"));
		// Passing the last block wraps the id back to 1 without counting a lap; the lap goes up
		// only on block 000 after the wrap.
		Assert.Equal(1, car.nColliderID);
		Assert.Equal(1, car.g_nCircle);
		Trigger(car, "SB_000");
		Assert.Equal(2, car.g_nCircle);
		Assert.True(car.g_bRun);
		for (int k = 1; k < m_lisWay.Count; k++) Trigger(car, "SB_" + k.ToString("000"));
		Trigger(car, "SB_000");
		// Block 000 after the last lap stops the car, and the lap count stays at the total.
		Assert.False(car.g_bRun);
		Assert.Equal(2, car.g_nCircle);
		// Each waypoint's fLen_Right must equal the length of its v3Right_Dir.
		Assert.All(gDat_Battle.lis_WayPoint, w => Assert.Equal(w.v3Right_Dir.magnitude, w.fLen_Right, 3));
	}

	[Fact]
	public void LastPlace_KeepsTheSavedBestRankAndPaysNothing()
	{
		StartRace(0);
		// Presets a best rank of 2 and 50 coins, which a last-place finish must leave unchanged.
		System.IO.File.AppendAllText(System.IO.Path.Combine(m_strSave, "BattleCar.DAT"), "SR0=2\n1=50\n");
		Drive(150);
		// The player brakes and stays stopped until every rival has stopped, then button8 is
		// touched again and the race runs to the results.
		El("button8").Touch("ClickDown");
		CarAI[] rivals = All<CarAI>().Where(c => !c.g_bPlayerControl).ToArray();
		Drive(3000, () => rivals.All(c => !c.g_bRun));
		El("button8").Touch("ClickDown");
		Drive(3000, () => Visible("container2"));
		Assert.Equal("4", El("label6").label.text);
		string saved = Saved("BattleCar.DAT");
		Assert.Equal(2, Tag(saved, "SR0"));
		Assert.Equal(50, Tag(saved, "1"));
		Assert.False(Visible("image59"));
	}

	[Fact]
	public void XmlDb_LoadsOnlyTheFlaggedTables()
	{
		Start(1);
		XML_DB db = new GameObject("XML_DB").AddComponent<XML_DB>();
		db.g_bLoad_Scene = true;
		Levels.Run(1);
		// Only g_bLoad_Scene is set, so the scene table fills with 8 rows while the car and item
		// tables stay empty.
		Assert.Equal(8, XML_DB.g_lis_Scene.Count);
		Assert.Empty(XML_DB.g_lis_Car);
		Assert.Empty(XML_DB.g_lis_Item);
	}
}
