/*
 * Covers the in-race screens: the camera view toggle, the pause menu and Android back key, the
 * results buttons, the last track, and the HUD. Each test starts a race through RaceGame, touches
 * iGUI elements by name and drives frames between checks. Exits to the menu are confirmed by
 * loaded level 1 and by the WordGUIStatus line written to PlayerPrefs.txt in the test's save
 * folder.
 */
using System.Linq;
using iGUI;
using UnityEngine;
using Xunit;

public class CameraTests : RaceGame
{
	[Fact]
	public void ViewToggle_CyclesSavesAndPlacesTheCamera()
	{
		StartRace(0);
		Drive(160);
		Transform cam = Camera.main.transform, car = Player.transform;
		// Expresses the camera offset in the car's own frame, where negative z is behind and
		// positive y is above.
		Vector3 local = Quaternion.Inverse(car.rotation) * (cam.position - car.position);
		Assert.True(local.z < -1 && local.y > 3, "behind and above: " + local);

		string[] images = { "eye_1_T0", "eye_1_T1", "eye_3" };
		// Each click advances the view and saves it under tag 100, giving 1, 2, and then 0 on the
		// third click.
		for (int view = 1; view <= 3; view++)
		{
			El("image3").Touch("Click");
			Assert.Equal(view % 3, Tag(Saved("BattleCar.DAT"), "100"));
			Assert.Equal(images[view - 1], ((iGUIImage)El("image3")).image.name);
			// View 1 puts the camera within 0.3 units of the car, facing within 20° of the car's
			// direction.
			if (view == 1)
			{
				Drive(2);
				Assert.True((cam.position - car.position).magnitude < 0.3f);
				Assert.True(Vector3.Angle(cam.forward, car.forward) < 20);
			}
		}

		// A fourth click sets view 1, and reloading level 2 must restore it from the save.
		El("image3").Touch("Click");
		El("image35").Touch("Click");
		Application.LoadLevel(2);
		Drive(2);
		Assert.Equal(1, gDat_Battle.g_nSet_View);
		Assert.Equal("eye_1_T0", ((iGUIImage)El("image3")).image.name);

		Drive(150);
		Levels.Key(KeyCode.Q);
		Drive(20);
		// Start set the field of view to 60, and the speed item must widen it past 61.
		Assert.True(Camera.main.fieldOfView > 61);
	}
}

public class PauseTests : RaceGame
{
	[Fact]
	public void PauseMenu_StopsTimeResumesRestartsAndQuits()
	{
		StartRace(0);
		Drive(200);
		El("image5").Touch("Click");
		Assert.True(Visible("container3"));
		// Pausing sets the time scale to 0, so the car's position and lap time stay frozen while
		// frames run.
		Assert.Equal(0, Time.timeScale);
		Vector3 pos = Player.transform.position;
		float time = Player.g_fCircleTime;
		Drive(30);
		Assert.Equal(pos, Player.transform.position);
		Assert.Equal(time, Player.g_fCircleTime);
		// Touching image38 resumes the race.
		El("image38").Touch("Click");
		Assert.False(Visible("container3"));
		Drive(5);
		Assert.NotEqual(pos, Player.transform.position);

		CarAI old = Player;
		El("image5").Touch("Click");
		// Touching image40 restarts the race: the old player is destroyed, time runs again, traps
		// are disallowed, and the run stage stays 0 until the countdown ends.
		El("image40").Touch("Click");
		Drive(1);
		Assert.False(old);
		Assert.Equal(1, Time.timeScale);
		Assert.False(CreateTraps.g_b_Allow);
		Assert.Equal(0, Player.g_nRunStage);
		Drive(150);
		Assert.Equal(1, Player.g_nRunStage);

		El("image5").Touch("Click");
		// Touching image39 quits to level 1 and writes the prefs file, including the gun item
		// count.
		El("image39").Touch("Click");
		Drive(1);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("WordGUIStatus=1", Saved("PlayerPrefs.txt"));
		Assert.Contains("g_nRec_Item_Gun=20", Saved("PlayerPrefs.txt"));
	}

	[Fact]
	public void AndroidBackKey_HeldOverFramesTogglesOnce()
	{
		StartRace(0);
		// Setting the platform to Android makes the game read the back keys.
		Application.platform = RuntimePlatform.Android;
		Drive(10);
		// Holding Escape for five frames opens the menu once, and it stays open after release.
		// Holding Menu for five frames then closes it and restores time.
		Input.SetKey(KeyCode.Escape, true);
		Drive(5);
		Assert.True(Visible("container3"));
		Input.SetKey(KeyCode.Escape, false);
		Drive(2);
		Assert.True(Visible("container3"));
		Input.SetKey(KeyCode.Menu, true);
		Drive(5);
		Input.SetKey(KeyCode.Menu, false);
		Drive(1);
		Assert.False(Visible("container3"));
		Assert.Equal(1, Time.timeScale);
	}
}

public class ResultsTests : RaceGame
{
	/// <summary>
	/// Uses the speed item and drives until the results show, for at most 3000 frames.
	/// </summary>
	void Finish()
	{
		Drive(150);
		Levels.Key(KeyCode.Q);
		Drive(3000, () => Visible("container2"));
	}

	[Fact]
	public void Results_NextTrackRestartAndBackToTheMenu()
	{
		StartRace(0);
		// Hidden results do nothing when touched.
		Assert.False(El("image34").Touch("Click"));
		Finish();
		El("image35").Touch("Click");
		Assert.False(Visible("container2"));
		Assert.True(Visible("container1"));
		Finish();
		// Records the speed items left at the finish, to compare with the next track's start.
		int speed = Player.g_nItem_Speed;
		El("image34").Touch("Click");
		Drive(2);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1, Tag(Saved("BattleCar_RT.DAT"), "201"));
		// The next track starts with the items the last race left.
		Assert.Equal(speed, Player.g_nItem_Speed);

		m_lisWay = Levels.Waypoints(1);
		Finish();
		foreach (string back in new[] { "image33", "image53" })
		{
			// The prefs file is deleted before each back button, so what it then holds must come
			// from that touch.
			System.IO.File.Delete(System.IO.Path.Combine(m_strSave, "PlayerPrefs.txt"));
			El(back).Touch("Click");
			Assert.Contains("WordGUIStatus=1", Saved("PlayerPrefs.txt"));
			Assert.Contains("g_nRec_Acc_Score_New=", Saved("PlayerPrefs.txt"));
		}
		Drive(1);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void NextTrack_StillLocked_ReturnsToTheMenu()
	{
		StartRace(0, "200=2\n", "101=1\nSL1=1\n");
		Drive(150);
		// With zero tilt and the player stopped, the results must show within 10 frames.
		Input.acceleration = Vector3.zero;
		Player.g_bRun = false;
		Drive(10);
		Assert.True(Visible("container2"));
		// SL1=1 keeps track 1 locked, so the next-track button goes back to the menu instead.
		El("image34").Touch("Click");
		Drive(1);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("WordGUIStatus=1", Saved("PlayerPrefs.txt"));
	}
}

public class LastTrackTests : RaceGame
{
	[Fact]
	public void LastTrack_OffersNoNextTrack()
	{
		StartRace(7, "200=2\n", "101=1\nSL7=0\n");
		Drive(150);
		Player.g_bRun = false;
		Drive(10);
		Assert.True(Visible("container2"));
		Assert.False(Visible("image34"));
		// image34 is hidden, and calling its handler directly still returns to the menu.
		All<iGUICode_Scence7>().Single().image34_Click(null);
		Drive(1);
		Assert.Equal(1, Application.loadedLevel);
	}
}

public class HudTests : RaceGame
{
	[Fact]
	public void Hud_MinimapSpeedometerLapTimeAndRank()
	{
		StartRace(0);
		Drive(400);
		CarAI[] cars = All<CarAI>();
		Rect map = El("image4").getAbsoluteRect();
		// The minimap scale is map pixels per unit of PosMapSize.
		float ratio = map.width / XML_DB.g_lis_Scene[0].PosMapSize;
		Rect icon = El("image15").getAbsoluteRect();
		Vector3 p = Player.transform.position;
		// The x axis is mirrored, and the icon is centred on the mapped point.
		Assert.Equal(-p.x * ratio + map.x + map.width / 2 - icon.width / 2, icon.x, 2);
		Assert.Equal(p.z * ratio + map.y + map.height / 2 - icon.height / 2, icon.y, 2);
		Assert.True(Visible("image18"));
		Assert.False(Visible("image19"));
		Assert.False(Visible("image21"));

		// The speedometer needle sits at 60 plus 14 per unit of speed, rounded, so a speed of 10
		// gives 200.
		Assert.Equal(60 + Mathf.Round(Player.rigidbody.velocity.magnitude * 14), El("image41").rotation);
		// The labels change together, once every 10 frames.
		string time = El("label3").label.text;
		Drive(10, () => El("label3").label.text != time);
		Assert.Matches(@"^\d+ km/h$", El("label4").label.text);
		Assert.Equal("1  /  1", El("label1").label.text);
		Assert.Matches(@"^0:\d\d:\d\d$", El("label3").label.text);
		// The rank is 1 plus the number of rivals whose accumulated distance plus run length is at
		// least the player's, so ties count against the player.
		int rank = 1 + cars.Count(c => !c.g_bPlayerControl && c.g_Race_fAccDistance + c.g_Race_fRunLength >= Player.g_Race_fAccDistance + Player.g_Race_fRunLength);
		Assert.Equal(rank.ToString(), El("label2").label.text);
	}
}
