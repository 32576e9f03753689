/*
 * Plays the distance and chase modes and checks their results screen and saved values. Distance
 * starts with tag 200 of the run-time save at 2, and chase starts with it at 3. Both wait for
 * container2, read the score from label6, and read coins from tag 1 of BattleCar.DAT through
 * RaceGame.Tag.
 */
using System.Linq;
using iGUI;
using UnityEngine;
using Xunit;

public class DistanceModeTests : RaceGame
{
	[Fact]
	public void Distance_ReachesTheTargetAndPays_OrFailsWithLifeLostToTraps()
	{
		StartRace(0, "200=2\n");
		Drive(150);
		Assert.Single(All<CarAI>());
		Assert.True(Visible("progressBar1"));
		Assert.False(Visible("label1"));
		Drive(3000, () => Visible("container2"));
		CarAI player = Player;
		// PrizeType1 holds two numbers split by '_': the target first, then the award.
		int target = int.Parse(XML_DB.g_lis_Scene[0].PrizeType1.Split('_')[0]), award = int.Parse(XML_DB.g_lis_Scene[0].PrizeType1.Split('_')[1]);
		// The score is the target less 20 per unit of lap time. A target of 300 and a lap time of
		// 10 give 100.
		int score = (int)(target - player.g_fCircleTime * 20);
		Assert.Equal(score.ToString(), El("label6").label.text);
		string saved = Saved("BattleCar.DAT");
		Assert.Equal(score, Tag(saved, "SS2_0"));
		Assert.Equal(award, Tag(saved, "1"));
		// The same award also goes under tag 10 of the run-time save.
		Assert.Equal(award, Tag(Saved("BattleCar_RT.DAT"), "10"));
		Assert.Equal("over_ui_perfect", ((iGUIImage)El("image27")).image.name);

		// The same track again, with traps laid in front of the car until its life runs out.
		El("image35").Touch("Click");
		Drive(150);
		GameObject trap = (GameObject)Resources.Load("PreFab/traps000");
		// Lays a trap 3 units ahead every 20 frames while the car runs, for at most 2000 frames or
		// until the results show.
		for (int i = 0; i < 2000 && !Visible("container2"); i++)
		{
			if (i % 20 == 0 && Player.g_bRun)
				Object.Instantiate(trap, Player.transform.position + Player.transform.forward * 3, Quaternion.identity);
			Drive();
		}
		Assert.Equal(0, Player.g_nLife);
		Assert.Equal("over_ui_failure", ((iGUIImage)El("image27")).image.name);
		// The failed run pays nothing, so the coin tag still holds the first run's award.
		Assert.Equal(award, Tag(Saved("BattleCar.DAT"), "1"));
	}
}

public class ChaseModeTests : RaceGame
{
	/// <summary>
	/// Uses the speed item and expects the chase to end with every car stopped and a good result.
	/// It then checks the stored track length against the sum of the distances between consecutive
	/// waypoint centres, wrapping from the last back to the first. The score must be 24 per unit of
	/// length less 50 per unit of lap time, truncated to an int.
	/// </summary>
	void WinChase(int track)
	{
		Drive(150);
		Levels.Key(KeyCode.Q);
		Drive(4000, () => Visible("container2"));
		Assert.All(All<CarAI>(), c => Assert.False(c.g_bRun));
		Assert.Equal("over_ui_good", ((iGUIImage)El("image27")).image.name);
		float len = 0;
		for (int k = 0; k < m_lisWay.Count; k++) len += (m_lisWay[k][0] - m_lisWay[(k + 1) % m_lisWay.Count][0]).magnitude;
		Assert.Equal(len, gDat_Battle.g_fLen_Track, 2);
		Assert.Equal(((int)(len * 24 - Player.g_fCircleTime * 50)).ToString(), El("label6").label.text);
	}

	[Fact]
	public void Chase_WinsOnTheLeadAndScoresEachLevelOnItsOwnTrack()
	{
		StartRace(0, "200=3\n");
		// SL1=0 unlocks track 1, so that image34 on the results can load it.
		System.IO.File.AppendAllText(System.IO.Path.Combine(m_strSave, "BattleCar.DAT"), "SL1=0\n");
		Drive(5);
		CarAI[] cars = All<CarAI>();
		Assert.Equal(2, cars.Length);
		Assert.Equal("caa_car1(Clone)", cars.Single(c => !c.g_bPlayerControl).name);
		WinChase(0);
		string saved = Saved("BattleCar.DAT");
		int award = int.Parse(XML_DB.g_lis_Scene[0].PrizeType2.Split('_')[1]);
		Assert.Equal(int.Parse(El("label6").label.text), Tag(saved, "SS3_0"));
		Assert.Equal(award, Tag(saved, "1"));

		El("image34").Touch("Click");
		Drive(2);
		// Track 1 is level 3, because StartRace loads track + 2; the waypoints must be reloaded to
		// match it before driving.
		Assert.Equal(3, Application.loadedLevel);
		m_lisWay = Levels.Waypoints(1);
		WinChase(1);
	}
}
