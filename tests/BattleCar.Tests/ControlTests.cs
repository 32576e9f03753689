using System.Linq;
using iGUI;
using UnityEngine;
using Xunit;

public class ControlTests : RaceGame
{
	static Renderer Part(CarAI car, string name) { return car.transform.Find(name).GetComponent<Renderer>(); }

	[Fact]
	public void Steering_ButtonsKeysTiltSwitchAndBrake()
	{
		StartRace(0, "", "");
		Drive(150);
		CarAI player = Player;
		float yaw = player.transform.eulerAngles.y;
		Input.SetKey(KeyCode.A, true);
		Levels.Run(30);
		// Holding A for 30 frames is expected to bring the steer angle to -0.99, and label14 to
		// show that value with two decimals.
		Assert.Equal(-0.99f, player.g_fRT_SteerAngle, 3);
		Assert.Equal("-0.99", El("label14").label.text);
		Assert.NotEqual(yaw, player.transform.eulerAngles.y, 0);
		Input.SetKey(KeyCode.A, false);
		Levels.Run(15);
		Assert.InRange(player.g_fRT_SteerAngle, -0.05f, 0);
		El("button2").Touch("ClickDown");
		Levels.Run(4);
		Assert.InRange(player.g_fRT_SteerAngle, 0.15f, 0.2f);
		El("button2").Touch("ClickUp");

		// After one touch of image37, tag 101 in the saved BattleCar.DAT must read 1 and the image
		// must change, and only then is tilt expected to steer.
		El("image37").Touch("Click");
		Assert.Equal(1, Tag(Saved("BattleCar.DAT"), "101"));
		Assert.Equal("zhongli", ((iGUIImage)El("image37")).image.name);
		Input.acceleration = new Vector3(0.3f, 0, 0);
		Levels.Run(1);
		// A sideways tilt of 0.3 must give a steer of 0.6, twice the tilt, within three decimals.
		Assert.Equal(0.6f, player.GetComponent<JControlledCar>().g_fSteer, 3);

		El("button8").Touch("ClickDown");
		Levels.Run(30);
		// After 30 frames, button8 is expected to light Light_0 and bring the speed below 1, and
		// button9 to turn the light off again and bring the speed back above 5.
		Assert.True(Part(player, "Light_0").enabled);
		Assert.True(player.rigidbody.velocity.magnitude < 1);
		El("button9").Touch("ClickDown");
		Levels.Run(30);
		Assert.False(Part(player, "Light_0").enabled);
		Assert.True(player.rigidbody.velocity.magnitude > 5);
	}

	[Fact]
	public void TiltStart_MovesTheBrakeButtonsOnce_AndTwoSwitchesPutThemBack()
	{
		StartRace(0);
		float left = El("button8").getAbsoluteRect().y, right = El("button9").getAbsoluteRect().y;
		Drive(2);
		// With the stub's 720-pixel screen height, both brake buttons must rise by 720 / 4 = 180
		// once two frames have run.
		Assert.Equal(left - Screen.height / 4, El("button8").getAbsoluteRect().y);
		Assert.Equal(right - Screen.height / 4, El("button9").getAbsoluteRect().y);
		El("image37").Touch("Click");
		El("image37").Touch("Click");
		// After two more touches of the switch, button9 must still sit 180 higher than at the
		// start.
		Assert.Equal(right - Screen.height / 4, El("button9").getAbsoluteRect().y);
	}

	[Fact]
	public void Controls_AreIgnoredWhileThePauseMenuIsOpen()
	{
		StartRace(0, "", "");
		Drive(150);
		El("image5").Touch("Click");
		Assert.True(Visible("container3"));
		Input.SetKey(KeyCode.A, true);
		// While container3 is open, neither holding A nor pressing Q may change anything: the
		// steer angle stays 0, and the speed item count stays 2 both on button10 and on the car.
		Levels.Key(KeyCode.Q);
		Levels.Run(5);
		Assert.Equal(0, Player.g_fRT_SteerAngle, 3);
		Assert.Equal("2", El("button10").label.text);
		Assert.Equal(2, Player.g_nItem_Speed);
	}
}

public class ItemTests : RaceGame
{
	[Fact]
	public void Items_CountDownAndHitTheCarsAhead()
	{
		StartRace(0);
		Drive(150);
		// Let the rivals pass, then fire at them.
		El("button8").Touch("ClickDown");
		Drive(90);
		El("button8").Touch("ClickDown");
		Drive(30);

		Levels.Key(KeyCode.Q);
		// Pressing Q takes the speed count shown on button10 from 2 to 1, and twenty frames later
		// Light_0 must be blinking and the camera's field of view must be above 61.
		Assert.Equal("1", El("button10").label.text);
		Drive(20);
		Assert.True(Player.transform.Find("Light_0").GetComponent<blink>().g_bReq);
		Assert.True(camfollow.CamFOV > 61);

		Levels.Key(KeyCode.W);
		Assert.Equal("4", El("button12").label.text);
		Drive(5);
		Assert.NotEmpty(All<Missile>());
		Drive(150, () => All<followObj>().Any(f => f.follow_GObj != null && f.name.StartsWith("Effect_Smoke_Big")));
		followObj smoke = All<followObj>().Single(f => f.name.StartsWith("Effect_Smoke_Big"));
		Drive(2);
		Assert.Equal(smoke.follow_GObj.transform.position, smoke.transform.position);

		Levels.Key(KeyCode.S);
		Assert.Equal("19", El("button11").label.text);
		Drive(5);
		Assert.NotEmpty(All<bullet>());
		Levels.Key(KeyCode.E);
		Assert.Equal("4", El("button13").label.text);
		Drive(5);
		Assert.NotEmpty(All<Mine>());
	}

	[Fact]
	public void Items_AtCountZeroDoNothing()
	{
		// The second argument is expected to leave button12 at "0", with W and S then creating no
		// Missile and no bullet.
		StartRace(0, "2=0\n4=0\n");
		Drive(150);
		Levels.Key(KeyCode.W);
		Levels.Key(KeyCode.S);
		Drive(10);
		Assert.Equal("0", El("button12").label.text);
		Assert.Empty(All<Missile>());
		Assert.Empty(All<bullet>());
	}

	[Fact]
	public void ItemBoxAddsAnItemAndBoostPadBoosts()
	{
		StartRace(0);
		Drive(150);
		CarAI player = Player;
		int items = player.g_nItem_Speed + player.g_nItem_Gun + player.g_nItem_Missile + player.g_nItem_Mine;
		Vector3 pad = GameObject.Find("Sensor_Acc").transform.position, box = GameObject.Find("Sensor_Item").transform.position;
		Drive(600, () => (player.transform.position - pad).magnitude < 1.5f);
		Drive(3);
		Assert.True(player.transform.Find("Light_1").GetComponent<blink>().g_bReq);
		Drive(600, () => (player.transform.position - box).magnitude < 1.5f);
		Drive(3);
		Assert.True(player.g_nItem_Speed + player.g_nItem_Gun + player.g_nItem_Missile + player.g_nItem_Mine > items);
	}
}
