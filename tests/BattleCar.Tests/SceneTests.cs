/*
 * Checks what a track 0 race scene shows and what the waypoint export writes. GraphicsTests reads
 * the shader names of named objects for each ShaderLevel in the run-time save. EffectTests drives
 * a race and watches the signs, fan, arrow, dust, wheels, weapons and hit effect. ExportTests
 * touches button7 and parses the file it writes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GraphicsTests : RaceGame
{
	/// <summary>
	/// Throws if no active object has the name, since GameObject.Find then returns null.
	/// </summary>
	static string ShaderOf(string name) { return GameObject.Find(name).renderer.material.shader.name; }

	[Theory]
	[InlineData("", "Diffuse", "Diffuse", "Diffuse", "Diffuse", true)]
	[InlineData("0", "Diffuse", "Mobile/VertexLit (Only Directional Lights)", "Transparent/Cutout/VertexLit", "Transparent/Cutout/VertexLit", true)]
	[InlineData("1", "Mobile/VertexLit (Only Directional Lights)", "Unlit/Texture", "Transparent/VertexLit", "Transparent/VertexLit", true)]
	[InlineData("2", "Unlit/Texture", "Unlit/Texture", "Transparent/VertexLit", "Transparent/VertexLit", false)]
	public void ShaderLevel_SetsEachMaterialsShader(string level, string car, string norm, string trans, string tree, bool shadows)
	{
		StartRace(0, level == "" ? "" : "ShaderLevel=" + level + "\n");
		Drive(3);
		Assert.Equal(car, ShaderOf("Body"));
		Assert.Equal(norm, ShaderOf("Shadow"));
		Assert.Equal(norm, ShaderOf("RoadSign"));
		Assert.Equal(trans, ShaderOf("RoadSign5"));
		Assert.Equal(tree, ShaderOf("Tree"));
		Assert.All(All<FS_ShadowSimple>(), s => Assert.Equal(shadows, s.enabled));
	}
}

public class EffectTests : RaceGame
{
	[Fact]
	public void SceneEffects_ChangeAsTheRaceRuns()
	{
		StartRace(0);
		Drive(5);
		Renderer sign = GameObject.Find("RoadSign").renderer, sign5 = GameObject.Find("RoadSign5").renderer;
		// The sign may have no texture for a few frames. After its first texture appears, the
		// frames advance: sign_0, then sign_1 ten frames later.
		Drive(10, () => sign.material.mainTexture != null);
		Assert.Equal("sign_0", sign.material.mainTexture.name);
		Drive(10);
		Assert.Equal("sign_1", sign.material.mainTexture.name);
		Drive(30);
		Assert.Equal("sign_4", sign5.material.mainTexture.name);

		Transform fan = GameObject.Find("Fan").transform, arrow = GameObject.Find("Arrow").transform;
		float angle = fan.eulerAngles.x;
		Drive(3);
		Assert.NotEqual(angle, fan.eulerAngles.x, 1);
		// The arrow must point at (0, 1, 0) within one degree.
		Assert.True(Vector3.Angle(arrow.forward, new Vector3(0, 1, 0) - arrow.position) < 1);

		CarAI player = Player;
		Renderer dust = player.transform.Find("Dust").renderer;
		Assert.False(dust.enabled);
		Drive(120);
		Assert.True(dust.enabled);
		Transform wheel = player.transform.Find("Wheel_0");
		Quaternion before = wheel.rotation;
		Drive(2);
		// Two frames of driving must turn the wheel by more than 5°.
		Assert.True(Vector3.Angle(before * Vector3.up, wheel.rotation * Vector3.up) > 5);

		// A trap 20 units ahead serves as a target for the missile fired with W and the bullet
		// fired with button11.
		Object.Instantiate(Resources.Load("PreFab/traps000"), player.transform.position + player.transform.forward * 20, Quaternion.identity);
		Levels.Key(KeyCode.W);
		El("button11").Touch("ClickDown");
		Drive(5);
		Missile missile = All<Missile>().First();
		Assert.False(missile.transform.Find("Flame").renderer.enabled);
		bullet shot = All<bullet>().First();
		// Over five frames the bullet's renderer must be seen both on and off.
		bool[] shown = Enumerable.Range(0, 5).Select(i => { Levels.Run(1); return shot.renderer.enabled; }).ToArray();
		Assert.Contains(true, shown);
		Assert.Contains(false, shown);
		Drive(300, () => All<Hit000>().Any());
		Hit000 hit = All<Hit000>().First();
		Drive(1);
		Assert.Equal(1, hit.renderer.material.color.a);
		Assert.True(hit.audio.isPlaying);
	}
}

public class ExportTests : RaceGame
{
	[Fact]
	public void Button7Up_WritesAWaypointLinePerMarker()
	{
		// Absolute path the export writes to; the test deletes the file after reading it.
		const string file = "e:\\scene000.TXT";
		StartRace(3);
		Drive(2);
		El("button7").Touch("ClickUp");
		string[] lines = File.ReadAllLines(file);
		File.Delete(file);
		Assert.Equal(m_lisWay.Count, lines.Length);
		for (int k = 0; k < lines.Length; k++)
		{
			XMLInStream w = new XMLInStream(lines[k]);
			int id; float x0, z0, x1, z1, x2, z2;
			w.Attribute("ID", out id).Attribute("x0", out x0).Attribute("z0", out z0).Attribute("x1", out x1).Attribute("z1", out z1).Attribute("x2", out x2).Attribute("z2", out z2);
			Assert.Equal(k, id);
			Assert.True((new Vector3(x0, 0, z0) - m_lisWay[k][0]).magnitude < 0.01f);
			// The centre matches within 0.01, while edge points 1 and 2 lie between 0.3 and 0.6
			// units from the loaded ones.
			Assert.InRange((new Vector3(x1, 0, z1) - m_lisWay[k][1]).magnitude, 0.3f, 0.6f);
			Assert.InRange((new Vector3(x2, 0, z2) - m_lisWay[k][2]).magnitude, 0.3f, 0.6f);
		}
	}
}
