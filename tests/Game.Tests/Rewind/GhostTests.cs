/*
 * Exercises ghost runs: recording a run, keeping it as the level's best and replaying it as a
 * ghost car on a later attempt. It also covers playing a bundled ghost file and uploading a saved
 * ghost. GhostScene registers a ghost car prefab and builds the scene. On the first vehicle load
 * it adds the ghost level element and trigger, then a manager that records on start and saves at
 * the finish. The upload tests start a local HttpListener through Server and poll with Wait,
 * because the listener answers on other threads. One test redirects the resources root, and
 * Dispose restores it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CyroRex;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rewind
{
	public class GhostTests : RewindTest
	{
		/// <summary>
		/// The resources root as it was when the test was constructed; Dispose puts it back after a
		/// test redirects it to a copy.
		/// </summary>
		readonly string shipped = Resources.RootPath;
		GhostManager ghosts;
		GhostTrigger trigger;

		public override void Dispose()
		{
			base.Dispose();
			Resources.RootPath = shipped;
		}

		/// <summary>
		/// Where the ghost for level01, Normal difficulty, Template mode and Car0 is saved; the
		/// base test selects exactly those settings.
		/// </summary>
		string GhostFile
		{
			get { return Path.Combine(DataPath, "Ghosts", "ghost_Normal_Template_Car0_level01.bin"); }
		}

		/// <summary>
		/// The ghost car prefab, the level's ghost element and trigger (placed with the level) and the
		/// scene's ghost manager that records every run and keeps the best.
		/// </summary>
		void GhostScene(Action<GhostLevelElement> level = null)
		{
			GameObject ghost = Asset("Ghost", null, typeof(GhostPlayer));
			GhostPlayer player = ghost.GetComponent<GhostPlayer>();
			player.bodyTrans = ghost.transform;
			player.wheelsTrans = new Transform[4];
			// The ghost gets four wheel transforms, each a child asset of the ghost prefab.
			for (int i = 0; i < 4; i++) player.wheelsTrans[i] = Asset("Wheel" + i, ghost).transform;
			Resources.Register("Ghosts/Ghost_Car0", ghost);
			Scene();
			Game.VehicleLoaded += () =>
			{
				// This handler runs on every vehicle load, a restart included; the trigger check
				// keeps the element and trigger from being added twice.
				if (trigger != null) return;
				Add<GhostLevelElement>("GhostLevel", g => g.recordGhostData = true);
				level?.Invoke(UnityEngine.Object.FindObjectOfType<GhostLevelElement>());
				trigger = Add<GhostTrigger>("GhostTrigger", t => t.gameObject.AddComponent<BoxCollider>().isTrigger = true);
			};
			ghosts = Add<GhostManager>("GhostManager", g => g.saveOnGameFinish = g.recordOnStart = true);
		}

		/// <summary>A run: the level starts, the car drives straight on, then the level is finished.</summary>
		void Run(float seconds, Vector3 velocity, GameResult result = GameResult.Finished)
		{
			LoadAndStart();
			Drive(seconds, velocity);
			Game.PlayEndGameAnimation(result);
			// Waits up to 600 frames for the end screen, and the failure message lists any
			// exceptions from the player loop.
			Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.EndGameScreen, 600), string.Join("\n", PlayerLoop.Exceptions));
		}

		[Fact]
		public void TheBestRunIsSavedAndItsGhostReplaysItWhenTheLevelStartsAgainOnceTheCarPassesTheTrigger()
		{
			GhostScene();
			int saved = 0;
			ghosts.GhostSaved += () => saved++;
			Vector3 start = Vector3.zero;
			float t0 = 0f;
			// Records where and when the latest attempt started; each new start overwrites these
			// values.
			Game.GameStarted += () =>
			{
				start = Game.Vehicle.transform.position;
				t0 = Game.ElapsedTime;
			};

			Run(3f, new Vector3(0f, 0f, 3f));
			Assert.Equal(1, saved);
			Assert.True(File.Exists(GhostFile));
			byte[] best = File.ReadAllBytes(GhostFile);
			// The first run's start position and time are copied here before the restart
			// overwrites them.
			Vector3 firstStart = start;
			float firstT0 = t0;

			Game.RestartLevel();
			LoadAndStart();
			GhostPlayer ghost = ghosts.ghostCar;
			Assert.True(ghosts.IsLoaded);
			// The ghost stays idle after the start and while the car drives, until the trigger is
			// entered.
			Assert.Equal(GhostPlayer.State.idle, ghost.state);
			Drive(1f, new Vector3(3f, 0f, 0f));
			Assert.Equal(GhostPlayer.State.idle, ghost.state);

			// The trigger receives the car's collider just as a physics contact would pass it.
			trigger.SendMessage("OnTriggerEnter", Game.Vehicle.GetComponentInChildren<Collider>());
			Drive(1f, new Vector3(3f, 0f, 0f));
			Assert.Equal(GhostPlayer.State.play, ghost.state);
			// The ghost follows the first run: the first start plus 3 units per second along z,
			// multiplied by the current elapsed time minus that run's start time.
			Near(firstStart + new Vector3(0f, 0f, 3f) * (Game.ElapsedTime - firstT0), ghost.transform.position, 0.1f);
			Drive(1.5f, new Vector3(3f, 0f, 0f));

			// The second run is slower: the best ghost stays.
			Game.PlayEndGameAnimation();
			Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.EndGameScreen, 600));
			// No second save happened, and the file still holds exactly the bytes of the first
			// run.
			Assert.Equal(1, saved);
			Assert.Equal(best, File.ReadAllBytes(GhostFile));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(GameResult.Finished, 100f, true)]
		[InlineData(GameResult.Failed, 0f, true)]
		[InlineData(GameResult.Failed, 100f, false)]
		public void ARunIsKeptWhenItBeatsTheBestTimeOrWhenTheLevelHasNoBestYet(GameResult result, float bestTime, bool kept)
		{
			GhostScene();
			// TimeBest is set at each start. With best 100, a finished 2 s run is kept. With best
			// 0 the level has no best, so even a failed run is kept; a failed run against best 100
			// is not.
			Game.GameStarted += () => Game.CurrentScoreData.TimeBest = bestTime;

			Run(2f, new Vector3(0f, 0f, 3f), result);

			Assert.Equal(kept, File.Exists(GhostFile));
		}

		[Fact]
		public void AGhostLevelElementLoadedWithTheLevelPlaysTheGhostFileOfTheGameAfterItsDelay()
		{
			// Two records at x = 1 running along z from 0 at 0.01 to 100 at 100, so a ghost played
			// from them sits at z equal to its play time.
			GhostRecord[] records = { new GhostRecord(new Vector3(1f, 0f, 0f), Quaternion.identity, Quaternion.identity, Quaternion.identity, 0.01f), new GhostRecord(new Vector3(1f, 0f, 100f), Quaternion.identity, Quaternion.identity, Quaternion.identity, 100f) };
			// The game's resources with the bundled ghost file of the level.
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				// Each shipped resource is copied under the data path, keeping its relative path,
				// so the copy can be extended with a ghost file.
				string copy = Path.Combine(DataPath, "Resources", Path.GetRelativePath(shipped, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			Directory.CreateDirectory(Path.Combine(DataPath, "Resources", "Ghosts", "GhostsFiles"));
			// This bundled ghost spans 100 s, while the saved ghost written later spans only 1 s.
			// The final check at about 2.5 s finds z equal to the elapsed time, so the bundled
			// file is the one played.
			File.WriteAllBytes(Path.Combine(DataPath, "Resources", "Ghosts", "GhostsFiles", "ghost_Normal_Template_Car0_level01.bytes"), Serializer.Serialize(new GhostRecordsTable(2, records, 100f)));
			Resources.RootPath = Path.Combine(DataPath, "Resources");
			GhostLevelElement saved = Add<GhostLevelElement>("Saved", g =>
			{
				g.loadGhostFileFromResources = true;
				g.delayStart = 2f;
			});
			// The configuration travels only through ElementSerializable, as when an element is
			// loaded with a level; the configured original is destroyed.
			ParkingGame.Levels.LevelElementSerializable data = saved.ElementSerializable;
			UnityEngine.Object.DestroyImmediate(saved.gameObject);
			GhostScene(g => g.ElementSerializable = data);
			Directory.CreateDirectory(Path.GetDirectoryName(GhostFile));
			File.WriteAllBytes(GhostFile, Serializer.Serialize(new GhostRecordsTable(1, records, 1f)));

			LoadAndStart();
			Assert.Equal(GhostPlayer.State.idle, ghosts.ghostCar.state);
			// With delayStart 2, the ghost turns to play within 300 frames; half a second later
			// its z matches the elapsed time.
			Assert.True(PlayerLoop.Until(() => ghosts.ghostCar.state == GhostPlayer.State.play, 300));
			PlayerLoop.Seconds(0.5f);
			Near(new Vector3(1f, 0f, Game.ElapsedTime), ghosts.ghostCar.transform.position, 0.1f);
		}

		[Fact]
		public void ASavedGhostIsUploadedWithItsFileToTheGhostServer()
		{
			byte[] body = null;
			// The handler keeps the request body and answers with the six UTF-8 bytes of stored.
			using (HttpListener server = Server(context =>
			{
				MemoryStream received = new MemoryStream();
				context.Request.InputStream.CopyTo(received);
				body = received.ToArray();
				context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("stored"), 0, 6);
			}))
			{
				GhostScene();
				Add<ServerConnect>("ServerConnect");
				string uploaded = null;
				ServerConnect.DataUploaded += text => uploaded = text;
				LoadAndStart();
				Drive(1f, new Vector3(0f, 0f, 3f));

				// Save(true) on the car's recorder writes the ghost file and sends it on to the
				// server.
				Game.Vehicle.GetComponent<GhostRecorder>().Save(true);

				// The upload completes asynchronously, so frames are played until DataUploaded
				// reports the response text.
				Assert.True(Wait(() => uploaded != null));
				Assert.Equal("stored", uploaded);
				string form = Encoding.UTF8.GetString(body);
				Assert.Contains("level upload", form);
				Assert.Contains("ghost_Normal_Template_Car0_level01.bin", form);
				// The request body holds the text level upload, the ghost file name and the saved
				// file's bytes.
				Assert.Contains(Encoding.UTF8.GetString(File.ReadAllBytes(GhostFile)), form);
			}
		}

		[Fact]
		public void AFailedUploadReportsTheServersError()
		{
			// Every request gets status 500 and an empty body.
			using (HttpListener server = Server(context => context.Response.StatusCode = 500))
			{
				GhostScene();
				Add<ServerConnect>("ServerConnect");
				string failure = null;
				ServerConnect.FailedWhenConnectingWithServer += error => failure = error;
				PlayerLoop.Frame();

				// Raw bytes are saved straight through the manager with upload enabled, and the
				// reported error begins with the status code.
				ghosts.Save(new byte[] { 1, 2, 3 }, ".bin", true);

				Assert.True(Wait(() => failure != null));
				Assert.StartsWith("500", failure);
			}
		}

		/// <summary>Frames until the condition holds, the server answering in real time (5 s at most).</summary>
		static bool Wait(Func<bool> condition)
		{
			// At most 250 rounds of one frame plus a 20 ms sleep, about 5 s; the final check
			// reports whether the condition came true.
			for (int i = 0; i < 250 && !condition(); i++)
			{
				PlayerLoop.Frame();
				Thread.Sleep(20);
			}
			return condition();
		}

		/// <summary>The ghost server's stand-in on this machine, answering each request with the handler; the game pointed at it.</summary>
		static HttpListener Server(Action<HttpListenerContext> handle)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			HttpListener server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:" + port + "/ghosts/");
			server.Start();
			// serve handles one request, then queues the next BeginGetContext, so requests are
			// answered one at a time for the listener's lifetime.
			AsyncCallback serve = null;
			serve = result =>
			{
				HttpListenerContext context;
				try
				{
					context = server.EndGetContext(result);
				}
				catch (Exception)
				{
					// EndGetContext throws once the listener is stopped or disposed, and returning
					// here ends the chain of accepts.
					return;
				}
				handle(context);
				// Closing the response sends it to the client, and only then is the next request
				// accepted.
				context.Response.Close();
				server.BeginGetContext(serve, null);
			};
			server.BeginGetContext(serve, null);
			// The URL is static, so each test's server points it at the upload script under its
			// own port.
			ServerConnect.URL = "http://127.0.0.1:" + port + "/ghosts/FileUpload.php";
			return server;
		}
	}
}
