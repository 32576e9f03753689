// The host's level table, doing what Unity's scenes and prefabs do: it builds, in code, the few
// objects each level needs so the game's scripts run. Level 0 is the Welcome screen, level 1 the
// track menu (not part of this project), levels 2..9 the race on track 0..7.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using iGUI;
using UnityEngine;

public static class Levels
{
	/// <summary>Sets the engine up with this level table and the prefabs, then loads the level.</summary>
	public static void Start(int level, string saveFolder, bool android = false)
	{
		Engine.Reset(saveFolder);
		if (android) Application.platform = RuntimePlatform.Android;
		Engine.Levels[0] = Welcome;
		for (int n = 0; n < 8; n++) { int id = n; Engine.Levels[n + 2] = () => Race(id); }
		Prefabs();
		Application.LoadLevel(level);
		Run(1);
	}

	public static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.Step(); }

	/// <summary>Presses a key for one frame, then releases it.</summary>
	public static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Step();
		Input.SetKey(key, false);
	}

	static void Welcome()
	{
		GameObject screen = new GameObject("iGUI_Welcome");
		iGUIRoot.Build(screen.AddComponent<iGUICode_Welcome>(), e => null);
	}

	//---------------------------------- prefabs ----------------------------------
	static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}
	static GameObject Child(GameObject parent, string name, Vector3 local, params Type[] components)
	{
		GameObject go = Make(name, components);
		go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}
	static T Sphere<T>(GameObject go, float radius, bool trigger) where T : Component
	{
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = trigger;
		return go.GetComponent<T>();
	}
	static Texture2D Tex(string path) { return (Texture2D)Resources.Load(path, typeof(Texture2D)); }
	static AudioClip Snd(string path) { return (AudioClip)Resources.Load(path, typeof(AudioClip)); }

	static void Prefabs()
	{
		Engine.Prefab("PreFab/GlobalParam", () => Make("GlobalParam", typeof(GlobalParam)));

		GameObject hit = Engine.Prefab("PreFab/Hit000", () =>
		{
			GameObject go = Make("Hit000", typeof(Renderer), typeof(AudioSource), typeof(Hit000), typeof(SndControl));
			go.audio.clip = Snd("snd/cr0");
			go.audio.playOnAwake = false;
			return go;
		});
		GameObject spark = Engine.Prefab("PreFab/Effect_Spark", () => Make("Effect_Spark", typeof(Renderer), typeof(followObj)));
		GameObject smokeSmall = Engine.Prefab("PreFab/Effect_Smoke_Small", () => Make("Effect_Smoke_Small", typeof(Renderer), typeof(followObj)));
		GameObject smokeBig = Engine.Prefab("PreFab/Effect_Smoke_Big", () => Make("Effect_Smoke_Big", typeof(Renderer), typeof(followObj)));

		GameObject bullet = Engine.Prefab("PreFab/bullet", () =>
		{
			GameObject go = Make("bullet", typeof(Renderer), typeof(Rigidbody), typeof(AudioSource), typeof(bullet), typeof(Shoot));
			Sphere<bullet>(go, 0.1f, false).gobj_Hit000 = hit;
			go.audio.clip = Snd("snd/cr0");
			return go;
		});
		GameObject missile = Engine.Prefab("PreFab/Missile", () =>
		{
			GameObject go = Make("Missile", typeof(Renderer), typeof(Rigidbody), typeof(AudioSource), typeof(Missile));
			Sphere<Missile>(go, 0.2f, false).gobj_Hit000 = hit;
			go.audio.clip = Snd("snd/cr0");
			Child(go, "Flame", new Vector3(0, 0, -0.3f), typeof(Renderer), typeof(MissileBlink));
			return go;
		});
		GameObject mine = Engine.Prefab("PreFab/Mine", () =>
		{
			GameObject go = Make("Mine", typeof(Renderer), typeof(Rigidbody), typeof(AudioSource), typeof(Mine));
			Sphere<Mine>(go, 0.3f, false).gobj_Hit000 = hit;
			go.audio.clip = Snd("snd/cr0");
			return go;
		});
		for (int i = 0; i < 4; i++)
		{
			string name = "traps00" + i;
			Engine.Prefab("PreFab/" + name, () => { GameObject go = Make(name, typeof(Renderer), typeof(traps)); Sphere<traps>(go, 0.5f, false).gobj_Hit000 = hit; return go; });
		}

		TextAsset cars = (TextAsset)Resources.Load("xml/tlb_cars", typeof(TextAsset));
		new XMLInStream(cars.text).List("RECORD", record =>
		{
			string prefab;
			record.Content("PreFabName", out prefab);
			Engine.Prefab("PreFab/" + prefab, () =>
			{
				GameObject go = Make(prefab, typeof(Rigidbody), typeof(JControlledCar), typeof(CarAI));
				go.rigidbody.mass = 1000;
				CarAI ai = Sphere<CarAI>(go, 0.5f, false);
				ai.Effect_Spark = spark; ai.Effect_Smoke_Small = smokeSmall; ai.Effect_Smoke_Big = smokeBig;
				Child(go, "Body", Vector3.zero, typeof(Renderer), typeof(blink), typeof(FS_ShadowSimple), typeof(shader_car));
				Child(go, "Light_0", new Vector3(-0.3f, 0.2f, -0.5f), typeof(Renderer), typeof(blink));
				Child(go, "Light_1", new Vector3(0.3f, 0.2f, -0.5f), typeof(Renderer), typeof(blink));
				Child(go, "Gun", new Vector3(0, 0.3f, 0.3f), typeof(Renderer), typeof(Shoot_Gun)).GetComponent<Shoot_Gun>().gobj_Bullet = bullet;
				Child(go, "Launcher", new Vector3(0, 0.3f, 0), typeof(Renderer), typeof(Shoot_Missile)).GetComponent<Shoot_Missile>().gobj_Missile = missile;
				Child(go, "MineDropper", new Vector3(0, 0, -1.2f), typeof(Renderer), typeof(Shoot_Mine)).GetComponent<Shoot_Mine>().gobj_Mine = mine;
				for (int w = 0; w < 4; w++)
					Child(go, "Wheel_" + w, new Vector3(w % 2 == 0 ? -0.4f : 0.4f, 0, w < 2 ? 0.4f : -0.4f), typeof(Renderer), typeof(WheelRot));
				dust d = Child(go, "Dust", new Vector3(0, 0, -0.6f), typeof(Renderer), typeof(dust)).GetComponent<dust>();
				d.g_Tex0 = Tex("game/dust_0"); d.g_Tex1 = Tex("game/dust_1"); d.g_Tex2 = Tex("game/dust_2");
				Child(go, "Shadow", Vector3.zero, typeof(Renderer), typeof(FS_ShadowSimple), typeof(shader_shadow));
				return go;
			});
		});
	}

	//---------------------------------- race levels ----------------------------------
	/// <summary>The waypoint centres and edges of a track, read from its SCENEN_DAT table.</summary>
	public static List<Vector3[]> Waypoints(int sceneID)
	{
		List<Vector3[]> list = new List<Vector3[]>();
		TextAsset dat = (TextAsset)Resources.Load("xml/SCENE" + sceneID + "_DAT", typeof(TextAsset));
		new XMLInStream(dat.text).List("WAYPOINT", w =>
		{
			float[] v = new float[9];
			string[] names = { "x0", "y0", "z0", "x1", "y1", "z1", "x2", "y2", "z2" };
			for (int i = 0; i < 9; i++) w.Attribute(names[i], out v[i]);
			list.Add(new[] { new Vector3(v[0], v[1], v[2]), new Vector3(v[3], v[4], v[5]), new Vector3(v[6], v[7], v[8]) });
		});
		return list;
	}

	static readonly string[] s_aryResults = { "image26", "image27", "image28", "image29", "image30", "image31", "image32", "image33", "image34",
		"image35", "image53", "image54", "image59", "label5", "label6", "label7", "label8", "label9", "label10", "label11", "label12" };
	static readonly string[] s_aryPause = { "image38", "image39", "image40", "switch1" };
	static readonly string[] s_aryHidden = { "container2", "container3", "image11", "image12", "image13", "image14", "progressBar1", "image54", "image59", "image2" };

	static void Race(int sceneID)
	{
		GameObject dat = Make("gDat_Battle", typeof(gDat_Battle));
		dat.tag = "gDatBattle";
		dat.GetComponent<gDat_Battle>().g_nSceneID = sceneID;
		XML_DB db = Make("XML_DB", typeof(XML_DB)).GetComponent<XML_DB>();
		db.g_bLoad_Car = db.g_bLoad_Item = db.g_bLoad_Scene = true;

		CreateTraps traps = Make("CreateTraps", typeof(CreateTraps)).GetComponent<CreateTraps>();
		traps.g_go_traps000 = (GameObject)Resources.Load("PreFab/traps000");
		traps.g_go_traps001 = (GameObject)Resources.Load("PreFab/traps001");
		traps.g_go_traps002 = (GameObject)Resources.Load("PreFab/traps002");
		traps.g_go_traps003 = (GameObject)Resources.Load("PreFab/traps003");

		GameObject cam = Make("Main Camera", typeof(Camera), typeof(camfollow));
		cam.tag = "MainCamera";

		List<Vector3[]> wp = Waypoints(sceneID);
		for (int k = 0; k < wp.Count; k++)
		{
			Vector3 dir = wp[(k + 1) % wp.Count][0] - wp[(k + wp.Count - 1) % wp.Count][0];
			GameObject sb = Make("SB_" + k.ToString("000"));
			sb.transform.position = wp[k][0];
			sb.transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z));
			Sphere<Transform>(sb, (wp[k][1] - wp[k][0]).magnitude + 1, true);
			for (int edge = 1; edge <= 2; edge++)
				Sphere<Transform>(Make("COLLIDER_SIDE_OUT"), 0.5f, false).position = wp[k][edge];
		}
		Sphere<Transform>(Make("Sensor_Acc"), 1.5f, true).position = Vector3.Lerp(wp[2][0], wp[3][0], 0.5f);
		Sphere<Transform>(Make("Sensor_Item"), 1.5f, true).position = Vector3.Lerp(wp[4][0], wp[5][0], 0.5f);

		// Spawn points two abreast behind waypoint 0, facing along the track.
		Vector3 fwd = Vector3.Normalize(wp[0][0] - wp[wp.Count - 1][0]);
		Vector3 side = Vector3.Cross(Vector3.up, fwd);
		for (int i = 0; i < 8; i++)
		{
			GameObject pos = Make("Pos" + i);
			pos.tag = "Pos" + i;
			pos.transform.position = wp[0][0] - fwd * (8 + 2.5f * (i / 2)) + side * (i % 2 == 0 ? -1.5f : 1.5f);
			pos.transform.rotation = Quaternion.LookRotation(fwd);
		}

		Dressing(wp[1][1]);

		GameObject bgm = Make("BGM", typeof(AudioSource));
		bgm.audio.clip = Snd("snd/bgm");
		bgm.audio.playOnAwake = false;
		GameObject screen = new GameObject("iGUI_Scence" + sceneID);
		MonoBehaviour code = (MonoBehaviour)screen.AddComponent("iGUICode_Scence" + sceneID);
		code.GetType().GetField("bgmMusic").SetValue(code, bgm.audio);
		iGUIRoot.Build(code, e => s_aryResults.Contains(e) ? "container2" : s_aryPause.Contains(e) ? "container3" : null);
		Layout();
	}

	static void Dressing(Vector3 edge)
	{
		GameObject sign = Make("RoadSign", typeof(Renderer), typeof(RoadSign), typeof(shader_norm));
		sign.transform.position = edge + new Vector3(0, 2, 0);
		RoadSign rs = sign.GetComponent<RoadSign>();
		rs.texture0 = Tex("track/sign_0"); rs.texture1 = Tex("track/sign_1"); rs.texture2 = Tex("track/sign_2");
		GameObject sign5 = Make("RoadSign5", typeof(Renderer), typeof(RoadSign5), typeof(shader_trans));
		sign5.transform.position = edge + new Vector3(0, 3, 0);
		RoadSign5 rs5 = sign5.GetComponent<RoadSign5>();
		rs5.texture0 = Tex("track/sign_0"); rs5.texture1 = Tex("track/sign_1"); rs5.texture2 = Tex("track/sign_2");
		rs5.texture3 = Tex("track/sign_3"); rs5.texture4 = Tex("track/sign_4");
		Make("Fan", typeof(Renderer), typeof(Fan_Rot)).transform.position = edge + new Vector3(0, 4, 0);
		Make("Tree", typeof(Renderer), typeof(Shader_Tree)).transform.position = edge + new Vector3(2, 0, 0);
		Make("Arrow", typeof(Renderer), typeof(testdir)).transform.position = edge + new Vector3(0, 1, 2);
	}

	static void Layout()
	{
		foreach (string hidden in s_aryHidden) iGUIRoot.Element(hidden).setEnabled(false);
		iGUIRoot.Element("root1").positionAndSize = iGUIRoot.Element("container1").positionAndSize =
			iGUIRoot.Element("container2").positionAndSize = iGUIRoot.Element("container3").positionAndSize = new Rect(0, 0, Screen.width, Screen.height);
		iGUIRoot.Element("image4").positionAndSize = new Rect(Screen.width - 220, 20, 200, 200);
		for (int i = 15; i <= 21; i++) iGUIRoot.Element("image" + i).positionAndSize = new Rect(0, 0, 12, 12);
	}

	//---------------------------------- show ----------------------------------
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("level " + Application.loadedLevel + (Time.timeScale == 0 ? " (paused)" : ""));
		foreach (iGUIElement e in UnityEngine.Object.FindSceneObjectsOfType(typeof(iGUIElement)).Cast<iGUIElement>())
		{
			if (!e.Visible || e is iGUIContainer || e is iGUIRoot) continue;
			sb.Append("  " + e.name);
			if (e.label.text != "") sb.Append(" \"" + e.label.text + "\"");
			iGUIImage img = e as iGUIImage;
			if (img != null && img.image != null) sb.Append(" [" + img.image.name + "]");
			if (e.opacity != 1) sb.Append(" opacity " + e.opacity.ToString("0.00", CultureInfo.InvariantCulture));
			if (e is iGUIProgressBar) sb.Append(" value " + ((iGUIProgressBar)e).value);
			if (e.rotation != 0) sb.Append(" rotation " + e.rotation);
			sb.AppendLine();
		}
		foreach (CarAI car in UnityEngine.Object.FindSceneObjectsOfType(typeof(CarAI)).Cast<CarAI>())
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  car {0}{1}: lap {2}/{3} speed {4:0.0} position {5}{6}", car.name,
				car.g_bPlayerControl ? " (player)" : "", car.g_nCircle, car.g_nRace_TotalCircle, car.rigidbody.velocity.magnitude,
				car.transform.position, car.g_bRun ? "" : " stopped"));
		return sb.ToString();
	}
}
