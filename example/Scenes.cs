// The host's scenes, built as Unity's scene loading would: the objects that the scripts look up,
// with placeholders for art, and the stage prefab that Resources.Load("Stage/SciFiCity") gives.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside SceneManager.LoadPending right after Engine.Clear, so every parentless
/// object made here becomes a root of the new scene.
/// </summary>
public static class Scenes
{
	static GameObject make(string name, Transform parent, params Type[] components)
	{
		// Passing RectTransform among the types gives the object a RectTransform; SetParent with
		// false keeps the local values, and a null parent leaves the object a root.
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	static Text text(string name, Transform parent, string value, int size = 32)
	{
		var t = make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		t.text = value;
		t.fontSize = size;
		return t;
	}

	static void set(object target, string field, object value)
	{
		// Reaches private fields by name; if the type has no field of that name, GetField returns
		// null and SetValue throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	public static void BuildTitle()
	{
		make("TitleManager", null, typeof(TitleManager));
	}

	public static void BuildGameScene()
	{
		// This is registered before the Load below; Resources.Add takes the prefab out of the
		// scene, so only its copy is live.
		Resources.Add("Stage/SciFiCity", buildStage());
		make("GameManager", null, typeof(GameManager));

		// Title, Game and Result are made in this order, which PrintScreen follows when it reports
		// the first active panel.
		var canvas = make("Canvas_UI", null, typeof(RectTransform)).transform;
		var title = make("Title", canvas, typeof(RectTransform)).transform;
		text("RankText", title, "");
		text("HighScoreText", title, "");
		text("TutorialStartText", title, "");
		var localizer = text("CatchText", title, "街ごと集めよう", 48).gameObject.AddComponent<TextLocalizer>();
		localizer.englishText = "Catch the whole city";
		localizer.englishFontSize = 40;
		text("LogoText", title, "GO!", 64).gameObject.AddComponent<TextEffect>();

		var game = make("Game", canvas, typeof(RectTransform)).transform;
		make("LoadingBG", game, typeof(RectTransform), typeof(Image));
		text("CountDownText", game, "", 120);
		text("TipsText", text("LoadingText", game, "Loading...").transform, "");
		text("CurrentPointText", game, "0 pt");
		var timeImage = make("TimeBar", game, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		var timeText = text("TimeText", game, "");

		var result = make("Result", canvas, typeof(RectTransform)).transform;
		foreach (var name in new[] { "PointText", "CumulativeText", "PeopleText", "VehicleText", "SignText" })
		{
			text(name, result, "");
		}
		var ui = make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
		ui.TimeImage = timeImage;
		ui.TimeText = timeText;

		buildPlayer();

		var stageRoot = make("StageRoot", null);
		stageRoot.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		var stage = UnityEngine.Object.Instantiate(Resources.Load("Stage/SciFiCity"), Vector3.zero, Quaternion.identity) as GameObject;
		// Reparenting keeps world placement, so the copy's localScale becomes 1 and its world
		// scale stays 0.2, not 0.04: an obstacle at local (3, 0, 3) sits at world (0.6, 0, 0.6).
		stage.transform.parent = stageRoot.transform;
		make("SatoRoot", null);

		// Agents count as on the mesh only after BuildNavMesh has been called on a surface.
		var navMesh = make("NavMeshObjects", null, typeof(NavMeshSurface)).transform;
		make("Ground", navMesh, typeof(MeshRenderer));
		make("Roads", navMesh, typeof(MeshRenderer));

		var startPoints = make("PlayerStartPoints", null).transform;
		foreach (var p in new[] { new Vector3(0, 0, 0), new Vector3(0.3f, 0, 0.3f), new Vector3(-0.3f, 0, 0.3f) })
		{
			make("StartPoint", startPoints).transform.position = p;
		}
		//巡回パターン（ワールド座標）
		var patterns = make("MovablePoints", null).transform;
		// Two square routes, r 1.5 and then 0.8, each visiting its four corners in turn; their
		// order matches the PatrolPatternIndex values 0 and 1 given to obstacles below.
		foreach (var r in new[] { 1.5f, 0.8f })
		{
			var pattern = make("Pattern", patterns).transform;
			foreach (var p in new[] { new Vector3(r, 0, r), new Vector3(-r, 0, r), new Vector3(-r, 0, -r), new Vector3(r, 0, -r) })
			{
				make("Point", pattern).transform.position = p;
			}
		}
	}

	static void buildPlayer()
	{
		var playerGO = make("Player", null, typeof(Player));
		playerGO.tag = "Player";
		var player = playerGO.GetComponent<Player>();
		var root = playerGO.transform;
		player.playerCamera = make("PlayerCamera", root, typeof(Camera)).GetComponent<Camera>();
		player.playerCamera.transform.localPosition = new Vector3(0, 2, -1.4f);
		set(player, "mRendererGO", make("Sphere", root, typeof(MeshRenderer)));
		set(player, "mColliderGO", make("Collider", root, typeof(SphereCollider)));
		// Only this child is a trigger, so it is the collider that stepPhysics tests against the
		// obstacles' boxes; the Collider child is not a trigger.
		var trigger = make("Trigger", root, typeof(SphereCollider));
		trigger.tag = "Player";
		trigger.GetComponent<SphereCollider>().isTrigger = true;
		set(player, "mTriggerGO", trigger);
		set(player, "mRadarCanvasGO", make("RadarCanvas", root, typeof(RectTransform)));
		var pointCanvas = make("PointCanvas", root, typeof(RectTransform));
		set(player, "mPointCanvasGO", pointCanvas);
		var xpCanvas = make("XPCanvas", root, typeof(RectTransform));
		make("XpSlider", xpCanvas.transform, typeof(RectTransform), typeof(Slider));
		set(player, "mXPCanvasGO", xpCanvas);

		var effect = make("CompleteEffect", null);
		// Registering detaches the object from the scene, so it exists only as a prefab that the
		// player is also given directly.
		Resources.Add("Effects/CompleteEffect", effect);
		player.EffectGO = effect;
		var pointText = make("PointText", null, typeof(RectTransform), typeof(Text), typeof(AddPointUI));
		Resources.Add("UI/PointText", pointText);
		set(player, "mPointTextPrefab", pointText);

		var control = make("PlayerControlTarget", null, typeof(Rigidbody), typeof(PlayerControl));
		set(player, "mPlayerControlGO", control);
	}

	//ステージのプレハブ（ローカル座標、StageRootと同じく0.2倍）
	static GameObject buildStage()
	{
		var stage = make("SciFiCity", null);
		stage.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		// A 9 by 9 grid without its centre gives 80 obstacles: 40 people where i + j is even and
		// 41 signs, since a negative odd sum gives -1, still not 0. Spacing 3 becomes 0.6 in the
		// world, and Math.Abs(i) % 2 alternates the route along x.
		for (int i = -4; i <= 4; i++)
		{
			for (int j = -4; j <= 4; j++)
			{
				if (i == 0 && j == 0) { continue; }
				bool isPerson = (i + j) % 2 == 0;
				obstacle(stage, isPerson ? "Person" : "Sign", isPerson ? Category.People : Category.Sign, 1, new Vector3(i * 3, 0, j * 3),
					new Vector3(1, 2, 1), isPerson ? 0.3f : 0, Math.Abs(i) % 2);
			}
		}
		foreach (var p in new[] { new Vector3(10, 0, 10), new Vector3(-10, 0, 10), new Vector3(-10, 0, -10), new Vector3(10, 0, -10) })
		{
			obstacle(stage, "Car", Category.Vehicle, 3, p, new Vector3(1.5f, 1, 2.5f), 0.6f, 0);
		}
		obstacle(stage, "Bus", Category.Vehicle, 5, new Vector3(0, 0, 18), new Vector3(2, 2, 5), 0.5f, 0);
		// The tower has speed 0, so it gets no agent and stays put.
		obstacle(stage, "Tower", Category.Sign, 10, new Vector3(18, 0, 0), new Vector3(4, 8, 4), 0, 0);
		return stage;
	}

	static void obstacle(GameObject stage, string name, Category category, int point, Vector3 position, Vector3 size, float speed, int pattern)
	{
		var go = make(name, stage.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(ConstantForce), typeof(Obstacle));
		go.tag = "Obstacle";
		go.transform.localPosition = position;
		var box = go.GetComponent<BoxCollider>();
		box.size = size;
		// Centring the box at half its height puts its bottom on the ground: a height of 2 spans 0
		// to 2.
		box.center = new Vector3(0, size.y / 2, 0);
		// stepPhysics skips kinematic bodies, so obstacles stay still until this flag is cleared;
		// after that, the upward force of 30 adds 0.5 to the speed each frame.
		go.GetComponent<Rigidbody>().isKinematic = true;
		//捕まって物理が効くと持ち上がる
		go.GetComponent<ConstantForce>().force = new Vector3(0, 30, 0);
		var obstacle = go.GetComponent<Obstacle>();
		obstacle.Category = category;
		obstacle.Point = point;
		obstacle.PatrolPatternIndex = pattern;
		// Only moving obstacles get a NavMeshAgent, which is how PrintScreen picks its walker.
		if (speed > 0)
		{
			go.AddComponent<NavMeshAgent>().speed = speed;
		}
	}
}
