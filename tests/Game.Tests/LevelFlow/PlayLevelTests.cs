/*
 * Runs whole level loads against the game scene: the shipped level from registered assets, and
 * levels downloaded through LoadLevelWWW from an HttpListener on the loopback address. LevelServer
 * starts that listener on a free port, points Game.levelURL at it and loads the shipped level
 * first, so each download replaces a level already waiting for the player. ServedLevel builds the
 * served bodies from the shipped level's own data. Checks cover the state sequence, time limits
 * per difficulty and bought extra time, and how failed downloads are reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ParkingGame.Gameplay;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using ParkingGame.VehicleSettings;
using Settings;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.LevelFlow
{
	public class PlayLevelTests : LevelFlowTest
	{
		/// <summary>
		/// The shipped level must place one ground, cones at x = -3 and 3 and the car's parent at z
		/// = -20, raise each load event once and count down from 60 s; after 30 s about 30 s
		/// remain, and 31 s later the time is up and the state is CheckingContinue.
		/// </summary>
		[Fact]
		public void LoadLevelPlacesSceneryAndLevelWaitsForThrottleAndRunsTheTimerToTimeUp()
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameSettings.Instance.levelSettings.LevelName = "level01";
			GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
			GameSettings.Instance.levelSettings.VehicleType = VehicleType.Car0;
			LevelAssets();
			GameScene();
			int levelLoaded = 0, vehicleLoaded = 0, timeUp = 0;
			Game.LevelLoaded += () => levelLoaded++;
			Game.VehicleLoaded += () => vehicleLoaded++;
			Game.TimeUp += () => timeUp++;

			LoadToWaitingForPlayer();

			Assert.Equal(TimeFlow.Decrease, GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow);
			Assert.Single(Object.FindObjectsOfType<NestedLevelElement>());
			Assert.Equal(new[] { -3f, 3f }, Object.FindObjectsOfType<Obstacle>().Select(o => o.transform.position.x).OrderBy(x => x).ToArray());
			Assert.Equal(new Vector3(0f, 0f, -20f), Game.Vehicle.transform.parent.position);
			Assert.NotEmpty(VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.OutsideCameraPositions);
			Assert.Equal(new[] { 1, 1 }, new[] { levelLoaded, vehicleLoaded });
			Assert.Equal(60f, Game.TimeLimit);

			PlayerLoop.Seconds(1f);
			Assert.Equal(GameState.WaitingForPlayer, Game.GameState);
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Frames(2);
			Assert.Equal(GameState.Playing, Game.GameState);

			PlayerLoop.Seconds(30f);
			// 60 - 30 leaves 30 seconds, with one second either side for the frames around the
			// start.
			Assert.InRange(Game.TimeLeft, 29f, 31f);
			Assert.Equal(0, timeUp);
			Assert.Empty(PlayerLoop.Exceptions);
			PlayerLoop.Seconds(31f);
			Assert.True(timeUp > 0);
			Assert.Equal(0f, Game.TimeLeft);
			Assert.Equal(GameState.CheckingContinue, Game.GameState);
		}

		/// <summary>
		/// Bought extra time raises only TimeLimit (Normal goes from 60 to 90 while
		/// TimeLimitDefault stays 60); Baby is the only row flagged infinite.
		/// </summary>
		[Theory]
		[InlineData(GameDifficulty.Normal, false, 60f, 60f, false)]
		[InlineData(GameDifficulty.Kids, false, 120f, 120f, false)]
		[InlineData(GameDifficulty.Fun, false, 75f, 75f, false)]
		[InlineData(GameDifficulty.Baby, false, 240f, 240f, true)]
		[InlineData(GameDifficulty.Normal, true, 90f, 60f, false)]
		public void DifficultyAndBoughtExtraTimeSetTheTimeLimits(GameDifficulty difficulty, bool moreTimeBought, float limit, float defaultLimit, bool infinite)
		{
			if (moreTimeBought)
			{
				// Init must create the PluginManager object that GameObject.Find then looks up, so
				// the purchase is marked before the scene loads.
				PluginManager.Init();
				GameObject.Find("PluginManager").GetComponent<AN_Billing>().MarkPaid("iap_more_time");
			}
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameSettings.Instance.levelSettings.GameDifficulty = difficulty;
			GameSettings.Instance.levelSettings.VehicleType = VehicleType.Car0;
			LevelAssets(difficulty);
			GameScene();

			LoadToWaitingForPlayer();

			Assert.Equal(new object[] { limit, defaultLimit, infinite }, new object[] { Game.TimeLimit, Game.TimeLimitDefault, Game.IsInfiniteTime });
		}

		/// <summary>The level server stand-in on this machine: answers each request, in turn, with the status and the next body.</summary>
		HttpListener LevelServer(int status, Action<string> requested, params byte[][] bodies)
		{
			HttpListener server = new HttpListener();
			int port = FreePort(), served = 0;
			server.Prefixes.Add("http://127.0.0.1:" + port + "/levels/");
			server.Start();
			// answer starts as null so the lambda can refer to itself; it waits for another
			// request only while bodies remain, so exactly bodies.Length requests are served.
			AsyncCallback answer = null;
			answer = result =>
			{
				// The callback runs on a thread-pool thread outside PlayerLoop, so requested is
				// also called from that thread.
				HttpListenerContext context = server.EndGetContext(result);
				requested(context.Request.Url.AbsolutePath);
				context.Response.StatusCode = status;
				byte[] body = bodies[served++];
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
				if (served < bodies.Length) server.BeginGetContext(answer, null);
			};
			server.BeginGetContext(answer, null);
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			LevelAssets();
			GameScene();
			// The URL is set after GameScene creates the manager, and the shipped level then
			// loads, so each test starts from level01 waiting for the player.
			Game.levelURL = "http://127.0.0.1:" + port + "/levels/";
			LoadToWaitingForPlayer();
			return server;
		}

		static byte[] ServedLevel(string name, float targetTime)
		{
			// Copies level01's Template data, renames it and sets its target time, which the tests
			// expect as TimeLimit, and duplicates the first cone so a served level has three cones
			// against the shipped level's two.
			LevelData served = LevelDataManager.Instance.GetLevelData("level01", GameMode.Template);
			served.Settings.LevelName = name;
			served.Settings.TargetTime = targetTime;
			served.Elements["Obstacles/Cone"].Add(served.Elements["Obstacles/Cone"][0]);
			return Serializer.Serialize(served);
		}

		[Fact]
		public void LoadLevelWWWPlacesEachServerLevelWithItsCarAndTimeLimitAndStartsOnThrottle()
		{
			new GameObject("EndScreen", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndScreen));
			List<string> requested = new List<string>();
			using (HttpListener server = LevelServer(200, requested.Add, ServedLevel("level01", 40f), ServedLevel("level03", 30f)))
			{
				int levelLoaded = 0;
				Game.LevelLoaded += () => levelLoaded++;
				List<string> results = new List<string>();
				for (int i = 1; i <= 2; i++)
				{
					string level = i == 1 ? "level01" : "level03";
					PlayerInput.Instance.Throttle = 0f;
					Game.LoadLevelWWW(level, results.Add);

					// The short sleep gives the listener's thread time to answer between frames,
					// with 1000 frames as the limit.
					Assert.True(PlayerLoop.Until(() => { Thread.Sleep(5); return levelLoaded == i; }, 1000), string.Join("\n", PlayerLoop.Exceptions));
					// A null result reports a successful download; the failure test expects error
					// text instead.
					Assert.Null(results.Last());
					Assert.Equal(level, Game.CurrentLevelSettings.LevelName);
					Assert.Equal(i == 1 ? 40f : 30f, Game.TimeLimit);
					Assert.True(Game.Vehicle);
					// Three obstacles show the served level replaced the shipped one; keeping both
					// would give five.
					Assert.Equal(3, Object.FindObjectsOfType<Obstacle>().Length);
					PlayerInput.Instance.Throttle = 1f;
					PlayerLoop.Frames(2);
					Assert.Equal(GameState.Playing, Game.GameState);
				}
				Assert.Equal(new[] { "/levels/level01.txt", "/levels/level03.txt" }, requested);
				Assert.Empty(PlayerLoop.Exceptions);
			}
		}

		[Theory]
		[InlineData(200, "Serialization error")]
		[InlineData(404, "404")]
		public void LoadLevelWWWReportsAFailedDownloadAndKeepsTheLevel(int status, string error)
		{
			using (HttpListener server = LevelServer(status, path => { }, new byte[] { 1, 2, 3 }))
			{
				List<string> results = new List<string>();

				Game.LoadLevelWWW("level02", results.Add);

				Assert.True(PlayerLoop.Until(() => { Thread.Sleep(5); return results.Count > 0; }, 1000));
				// Ten more frames show that no second report follows the first.
				PlayerLoop.Frames(10);
				Assert.Single(results);
				Assert.Contains(error, results[0]);
				Assert.Equal("level01", Game.CurrentLevelSettings.LevelName);
				Assert.Equal(2, Object.FindObjectsOfType<Obstacle>().Length);
				Assert.Empty(PlayerLoop.Exceptions);
			}
		}

		static int FreePort()
		{
			// Binding port 0 lets the system choose a free loopback port, which is read back and
			// released for HttpListener to use.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
