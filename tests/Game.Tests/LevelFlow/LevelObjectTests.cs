/*
 * Drives single level objects by hand. Each test builds an inactive object with Placed, fills its
 * fields, activates it, then sends it Unity messages such as OnTriggerEnter or OnCollisionEnter
 * through SendMessage, while PlayerLoop advances simulated time between checks. Most tests create
 * the disabled game manager from IdleGameManager so penalties, pauses and restarts have a manager
 * without loading a level; the scenery test instead loads the level through GameScene. Vehicles
 * arrive as the bare collider hierarchy from VehicleCollider, with the root renamed Trailer where
 * a trailer must be told apart from the car.
 */
using System.Collections.Generic;
using System.IO;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Levels.Mines;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelFlow
{
	public class LevelObjectTests : LevelFlowTest
	{
		/// <summary>
		/// Adds the components while the object is inactive, since Unity defers Awake and OnEnable
		/// of an inactive object; they run only when the test calls SetActive(true) after filling
		/// the fields.
		/// </summary>
		static GameObject Placed(string name, Vector3 position, params System.Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			foreach (System.Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>
		/// On Normal the first trigger must throw the body up and back (positive y, negative z,
		/// away from the mine at z = 2), an immediate second trigger must change nothing, and after
		/// the rearm a third must raise the speed again; on Baby every check expects no change, so
		/// the velocity stays zero.
		/// </summary>
		[Theory]
		[InlineData(GameDifficulty.Normal, true)]
		[InlineData(GameDifficulty.Baby, false)]
		public void MineBlastsTheVehicleOnceAndRearmsAfterFourSeconds(GameDifficulty difficulty, bool blasts)
		{
			GameSettings.Instance.levelSettings.GameDifficulty = difficulty;
			IdleGameManager();
			GameObject mine = Placed("Mine", new Vector3(0f, 0f, 2f), typeof(SphereCollider), typeof(Mine));
			mine.SetActive(true);
			Collider car = VehicleCollider();
			// VehicleCollider puts the collider two levels below the rigidbody, so parent.parent
			// reaches the body whose velocity the mine changes.
			Rigidbody body = car.transform.parent.parent.GetComponent<Rigidbody>();

			mine.SendMessage("OnTriggerEnter", car);
			Vector3 velocity = body.velocity;
			mine.SendMessage("OnTriggerEnter", car);

			Assert.Equal(blasts, velocity.y > 0f && velocity.z < 0f);
			Assert.Equal(velocity, body.velocity);
			// 4.1 seconds passes the four-second rearm with a margin for frame steps.
			PlayerLoop.Seconds(4.1f);
			mine.SendMessage("OnTriggerEnter", car);
			Assert.Equal(blasts, body.velocity.magnitude > velocity.magnitude);
		}

		/// <summary>
		/// The clip lengths tell which clip played: a hit with x = 4 must leave a clip that still
		/// plays at 0.5 s and has stopped by 1.5 s (the 1 s fallForward), and x = -4 one that still
		/// plays at 2.5 s and has stopped by 3.5 s (the 3 s fallBackward).
		/// </summary>
		[Theory]
		[InlineData(1f, 1f)]
		[InlineData(-1f, 3f)]
		public void AnimatedObstacleFallsAwayFromTheHitAndCostsItsPenalty(float side, float clipPlaying)
		{
			IdleGameManager();
			GameObject cone = Placed("Cone", Vector3.zero, typeof(BoxCollider), typeof(Animation), typeof(AnimatedObstacle));
			Animation animation = cone.GetComponent<Animation>();
			animation.AddClip(new AnimationClip { length = 1f }, "fallForward");
			animation.AddClip(new AnimationClip { length = 3f }, "fallBackward");
			cone.GetComponent<AnimatedObstacle>().collisionPenalty = 5f;
			cone.SetActive(true);

			// The two cases differ only in the sign of x in the vector given with the vehicle's
			// collider.
			cone.SendMessage("OnCollisionEnter", new Collision(VehicleCollider(), new Vector3(side * 4f, 0f, 1f)));

			// The obstacle's collisionPenalty of 5 must reach the manager's PenaltyTime after one
			// hit.
			Assert.Equal(5f, Game.PenaltyTime);
			PlayerLoop.Seconds(clipPlaying - 0.5f);
			Assert.True(animation.isPlaying);
			PlayerLoop.Seconds(1f);
			Assert.False(animation.isPlaying);
		}

		/// <summary>
		/// Child offsets edited on an instance must survive ElementSerializable, a serializer round
		/// trip and LevelDataManager.LoadLevel, and reappear on the placed obstacle's
		/// childTransforms.
		/// </summary>
		[Fact]
		public void ObstacleWithChildKeepsItsChildrenPlacedThroughTheLevelData()
		{
			GameObject prefab = Asset("Barrier", typeof(ObstacleWithChild));
			GameObject[] parts = { Asset("Left"), Asset("Right") };
			foreach (GameObject part in parts) part.transform.SetParent(prefab.transform, false);
			prefab.GetComponent<ObstacleWithChild>().childTransforms = new[] { parts[0].transform, parts[1].transform };
			// The prefab is registered under Prefabs/PerLevel/ plus the element key used in
			// level.Elements, Barrier, as the base class registers the cone under
			// Prefabs/PerLevel/Obstacles/Cone.
			Resources.Register("Prefabs/PerLevel/Barrier", prefab);
			ObstacleWithChild edited = Object.Instantiate(prefab).GetComponent<ObstacleWithChild>();
			edited.childTransforms[0].localPosition = new Vector3(-2f, 0f, 0f);
			edited.childTransforms[1].localRotation = Quaternion.Euler(0f, 90f, 0f);
			LevelData level = new LevelData { Settings = new ParkingGame.Levels.LevelSettings { LevelName = "barrier" } };
			level.Elements = new Dictionary<string, List<LevelElementSerializable>> { { "Barrier", new List<LevelElementSerializable> { edited.ElementSerializable } } };
			// The round trip makes the offsets travel in the serialized data, not through
			// references to the live instance.
			level = Serializer.Deserialize<LevelData>(Serializer.Serialize(level));

			LevelDataManager.Instance.LoadLevel(level);

			ObstacleWithChild placed = Object.FindObjectOfType<ObstacleWithChild>();
			Assert.Equal(new Vector3(-2f, 0f, 0f), placed.childTransforms[0].localPosition);
			// Euler angles are compared to three decimal places because the rotation passes
			// through a quaternion and back.
			Assert.Equal(90f, placed.childTransforms[1].localEulerAngles.y, 3);
		}

		/// <summary>
		/// A collider under a root named Trailer must leave the rockets idle; the car's collider
		/// must start both particle systems and play exactly one sound through the zone's
		/// AudioSource.
		/// </summary>
		[Fact]
		public void FireworksFireOnTheVehicleEnteringButNotOnATrailer()
		{
			IdleGameManager();
			GameObject zone = Placed("Fireworks", Vector3.zero, typeof(BoxCollider), typeof(AudioSource));
			FireworksTrigger fireworks = zone.AddComponent<FireworksTrigger>();
			fireworks.rootAnim = zone.transform;
			fireworks.fireworksAnim1 = new GameObject("Rocket1", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			fireworks.fireworksAnim2 = new GameObject("Rocket2", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			fireworks.fireworksSounds = new[] { new AudioClip() };
			zone.SetActive(true);

			zone.SendMessage("OnTriggerEnter", VehicleCollider("Trailer"));
			Assert.False(fireworks.fireworksAnim1.isPlaying);
			zone.SendMessage("OnTriggerEnter", VehicleCollider());

			Assert.True(fireworks.fireworksAnim1.isPlaying && fireworks.fireworksAnim2.isPlaying);
			Assert.Equal(1, zone.GetComponent<AudioSource>().OneShotsPlayed);
		}

		/// <summary>
		/// Listing level 0 must leave the sign hidden and listing level 1 leave it shown, checked
		/// once the level has loaded and waits for the player.
		/// </summary>
		[Theory]
		[InlineData(0, false)]
		[InlineData(1, true)]
		public void SceneryElementIsHiddenOnTheLevelsItLists(int listedLevel, bool shown)
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameObject sign = Placed("Sign", Vector3.zero, typeof(SceneryElementDisable));
			sign.GetComponent<SceneryElementDisable>().AddLevelToList(GameMode.Template, listedLevel);
			sign.SetActive(true);
			LevelAssets();
			GameScene();

			LoadToWaitingForPlayer();

			Assert.Equal(shown, sign.activeSelf);
		}

		/// <summary>
		/// Rows: listed among the DisableObjectInMode modes hides that object; unlisted with
		/// ActiveInSandbox false shows both; ActiveInSandbox true hides the sandbox object in
		/// Template mode. No frames run after SetActive, so each object must decide during its own
		/// activation.
		/// </summary>
		[Theory]
		[InlineData(true, false, false)]
		[InlineData(false, false, true)]
		[InlineData(false, true, false)]
		public void ModeObjectsAreHiddenOutsideTheirModes(bool listedInMode, bool activeInSandbox, bool shown)
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameObject inMode = Placed("NotInTemplate", Vector3.zero, typeof(DisableObjectInMode));
			inMode.GetComponent<DisableObjectInMode>().gameMode = listedInMode ? new[] { GameMode.Template } : new GameMode[0];
			GameObject sandbox = Placed("SandboxOnly", Vector3.zero, typeof(ToggleObjectInSandboxMode));
			sandbox.GetComponent<ToggleObjectInSandboxMode>().ActiveInSandbox = activeInSandbox;

			inMode.SetActive(true);
			sandbox.SetActive(true);

			Assert.Equal(shown, inMode.activeSelf && sandbox.activeSelf);
		}

		[Fact]
		public void AdditiveTriggerStreamsTheNextSegmentOnceUntilASceneLoadStarts()
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameObject ground = Placed("Ground", Vector3.zero, typeof(NestedLevelElement));
			ground.SetActive(true);
			GameObject trigger = Placed("ToHarbour", Vector3.zero, typeof(BoxCollider), typeof(LoadLevelAdditiveTrigger));
			trigger.GetComponent<LoadLevelAdditiveTrigger>().levelToLoad = "game_harbour";
			trigger.SetActive(true);
			GameObject connector = Placed("Connector", Vector3.zero, typeof(ScenerySegmentConnectorElement));
			connector.SetActive(true);
			int loads = 0;
			// Counting sceneLoaded events shows that the second entry starts no second load.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => loads++;

			trigger.SendMessage("OnTriggerEnter", VehicleCollider());
			// Frames are played after each entry so that a load it started can run before the next
			// step.
			PlayerLoop.Frames(3);
			trigger.SendMessage("OnTriggerEnter", VehicleCollider());
			PlayerLoop.Frames(3);

			Assert.Equal(1, loads);
			Assert.Equal("game_harbour", LoadLevelAdditiveTrigger.lastLoadedLevel);
			// A destroyed Unity object compares equal to null only through the overloaded ==, so
			// Assert.True(x == null) is used instead of Assert.Null.
			Assert.True(ground == null);
			// A full scene load must clear the static lastLoadedLevel, so the next segment can
			// stream again.
			UnitySceneManager.LoadUnityScene("menu");
			Assert.Null(LoadLevelAdditiveTrigger.lastLoadedLevel);
		}

		/// <summary>
		/// The first session enters a tutorial trigger and restarts, which must write
		/// level01_Template.txt under LevelState; the second session, after a reset, must neither
		/// open the Tutorial_0 popup nor pause the game when its new trigger is entered.
		/// </summary>
		[Fact]
		public void TutorialSeenOnALevelStaysSeenInTheNextSession()
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			IdleGameManager();
			GameObject tutorial = Placed("Tutorial", Vector3.zero, typeof(BoxCollider), typeof(TutorialTrigger));
			tutorial.SetActive(true);
			PlayerLoop.Frames(2);
			tutorial.SendMessage("OnTriggerEnter", VehicleCollider());
			Game.RestartLevel();
			Assert.True(File.Exists(Path.Combine(DataPath, "LevelState", "level01_Template.txt")));

			// Reset and FreshStart clear the loop and the statics, so whatever carries into the
			// second session has to come from the saved file.
			PlayerLoop.Reset();
			FreshStart();
			// The orthographic GUI camera and the Tutorial_0 popup give a tutorial a window to
			// open, so its staying closed can be observed.
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			GameObject menu = Placed("Tutorial_0", Vector3.zero, typeof(BoxCollider), typeof(MenuWindow));
			menu.GetComponent<MenuWindow>().defaultPlacementData = new MenuWindow.WindowPlacementData();
			menu.GetComponent<MenuWindow>().windowType = MenuWindowType.PopupWindow;
			menu.SetActive(true);
			IdleGameManager();
			tutorial = Placed("Tutorial", Vector3.zero, typeof(BoxCollider), typeof(TutorialTrigger));
			tutorial.SetActive(true);
			PlayerLoop.Frames(2);
			tutorial.SendMessage("OnTriggerEnter", VehicleCollider());

			Assert.NotEqual(MenuWindow.MenuState.Open, menu.GetComponent<MenuWindow>().CurrentMenuState);
			Assert.False(Game.IsPaused);
		}

		/// <summary>
		/// One frame after RestartLevel the DestroyAfterGame object must be gone, and the camera
		/// with DestroyOnGameManagerAwake must be destroyed having rendered exactly once.
		/// </summary>
		[Fact]
		public void DestroyAfterGameGoesOnRestartAndThePrerenderCameraAtOnce()
		{
			IdleGameManager();
			GameObject skidMark = new GameObject("SkidMark", typeof(DestroyAfterGame));
			GameObject prerender = new GameObject("Prerender", typeof(Camera));
			Camera camera = prerender.GetComponent<Camera>();
			prerender.AddComponent<DestroyOnGameManagerAwake>();
			PlayerLoop.Frames(2);

			Game.RestartLevel();
			PlayerLoop.Frame();

			Assert.True(skidMark == null);
			Assert.True(prerender == null);
			Assert.Equal(1, camera.RenderCount);
		}
	}
}
