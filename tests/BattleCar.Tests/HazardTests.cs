/*
 * Checks the race hazards on track 0: traps the game lays after the start, traps placed by hand in
 * the player's path, collisions fed to CarAI directly, and whether the hit effect plays its sound.
 * Every test starts through RaceGame.StartRace and advances with Drive or Levels.Run, so the
 * player keeps steering toward its next waypoint between checks. TrapAhead and Hit build their
 * objects at the player's current position, so they need a loaded race.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HazardTests : RaceGame
{
	/// <summary>
	/// Loads the trap prefab from Resources and places it distance units along the car's facing,
	/// with no rotation, so a small distance puts it in the car's path within a few frames.
	/// </summary>
	static GameObject TrapAhead(CarAI car, float distance)
	{
		return (GameObject)Object.Instantiate(Resources.Load("PreFab/traps000"), car.transform.position + car.transform.forward * distance, Quaternion.identity);
	}

	[Fact]
	public void Traps_ArePlacedAfterTheStart_SlowCarsAndAreDestroyed_WallsSpark()
	{
		StartRace(0, "200=2\n");
		Drive(120);
		Assert.Empty(All<traps>());
		// Nothing may be laid in the first 120 frames; after that, up to 3000 frames run until the
		// first trap appears.
		Drive(3000, () => All<traps>().Any());
		traps placed = All<traps>().First();
		// Index 0 of each waypoint entry is its centre, and the laid trap must be within 26 units
		// of one of them.
		Assert.Contains(m_lisWay, w => (placed.transform.position - w[0]).magnitude < 26);
		Object.Destroy(placed.gameObject);

		CarAI player = Player;
		GameObject trap = TrapAhead(player, 3);
		// Stops as soon as the trap is destroyed, because Unity's bool conversion reads a
		// destroyed object as false.
		Drive(15, () => !trap);
		Assert.False(trap);
		Drive(1);
		Assert.Equal(400, player.g_nLife);
		Assert.Equal(-1, player.GetComponent<JControlledCar>().g_fAccel);
		Assert.NotEmpty(All<Hit000>());

		Drive(60);
		// Stopped by the brake, the gun takes the trap's three lives, and the fourth hit destroys it.
		El("button8").Touch("ClickDown");
		Drive(30);
		trap = TrapAhead(player, 12);
		for (int shot = 1; shot <= 4; shot++)
		{
			Assert.True(trap, "before shot " + shot);
			El("button11").Touch("ClickDown");
			Drive(10);
		}
		Assert.False(trap);
		Assert.Equal(400, player.g_nLife);
		El("button9").Touch("ClickDown");

		// Steered into the post at the outer edge of the waypoint ahead.
		Vector3 post = m_lisWay[player.nColliderID % m_lisWay.Count][1];
		for (int i = 0; i < 300 && !All<followObj>().Any(f => f.name.StartsWith("Effect_Spark")); i++)
		{
			Vector3 to = post - player.transform.position, f = player.transform.forward;
			// The sign of the cross product's y says which side of the car's facing the post lies
			// on, and the clamp limits the tilt to ±0.5; the loop gives up after 300 frames.
			Input.acceleration = new Vector3(Mathf.Clamp(Vector3.Cross(f, to).y, -0.5f, 0.5f), 0, 0);
			Levels.Run(1);
		}
		Assert.Contains(All<followObj>(), f => f.name.StartsWith("Effect_Spark"));
		Assert.Contains(player.GetComponentsInChildren(typeof(AudioSource)).Cast<AudioSource>(), a => a.clip.name == "cr0" && a.isPlaying);
	}

	/// <summary>
	/// Fakes a collision without physics. The object is raised 500 units so its own collider
	/// touches nothing, gets one upward-facing contact at the car, and is passed by reflection to
	/// CarAI's non-public OnCollisionEnter. Only the name changes between the kinds of hit.
	/// </summary>
	static void Hit(CarAI car, string name)
	{
		GameObject other = new GameObject(name);
		other.transform.position = car.transform.position + new Vector3(0, 500, 0);
		Collision c = new Collision { collider = other.AddComponent<SphereCollider>(), contacts = new[] { new ContactPoint { point = car.transform.position, normal = Vector3.up } } };
		typeof(CarAI).GetMethod("OnCollisionEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(car, new object[] { c });
	}

	[Fact]
	public void CarAI_ReactsToEachKindOfHit()
	{
		StartRace(0, "200=2\n");
		Drive(160);
		CarAI car = Player;
		blink body = car.transform.Find("Body").GetComponent<blink>();
		foreach (string hit in new[] { "bullet(Clone)", "Missile(Clone)", "Mine(Clone)" })
		{
			// Cleared before each hit, so the assertion shows that this hit set it.
			body.g_bReq = false;
			Hit(car, hit);
			Levels.Run(1);
			Assert.True(body.g_bReq, hit);
			Assert.Equal(-1, car.GetComponent<JControlledCar>().g_fAccel);
			Levels.Run(130);
		}
		// The three hits together leave exactly one big smoke effect following the car.
		Assert.Single(All<followObj>(), f => f.name.StartsWith("Effect_Smoke_Big") && f.follow_GObj == car.gameObject);

		// With armor 3, a traps001 hit leaves life at 430. At 50 life the same hit takes it to 0
		// and stops the car.
		car.g_nArmor = 3;
		Hit(car, "traps001(Clone)");
		Assert.Equal(430, car.g_nLife);
		Assert.True(car.g_bRun);
		car.g_nLife = 50;
		Hit(car, "traps001(Clone)");
		Assert.Equal(0, car.g_nLife);
		Assert.False(car.g_bRun);

		int sparks = All<followObj>().Count(f => f.name.StartsWith("Effect_Spark"));
		Hit(car, "caa_car3(Clone)");
		Levels.Run(1);
		Assert.Equal(sparks + 1, All<followObj>().Count(f => f.name.StartsWith("Effect_Spark")));
	}

	[Fact]
	public void SoundOff_SilencesTheSpawnedEffects()
	{
		// Runs once with tag 102 of the main save at 1 and once at 0; the second StartRace starts
		// the level afresh.
		foreach (int snd in new[] { 1, 0 })
		{
			StartRace(0, "", "101=1\n102=" + snd + "\n");
			Drive(150);
			TrapAhead(Player, 3);
			Drive(15);
			Assert.Equal(snd == 1, All<Hit000>().Single().audio.isPlaying);
		}
	}
}
