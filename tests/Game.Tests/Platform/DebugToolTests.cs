/*
 * Checks the debug tools: the debug GUI buttons act when their label is clicked, DestroyOnNotDebug
 * removes its object in a build that is not a debug build, and MeshSerializer rebuilds a mesh on a
 * copy whose MeshFilter has none.
 */
using ParkingGame.Scoring;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Platform
{
	public class DebugToolTests : PlatformTest
	{
		[Fact]
		public void DebugButtonsActWhenTheirLabelIsClicked()
		{
			// engine starts false so that the ENGINE click can be seen switching it on.
			Starter.engine = false;
			new GameObject("Starter", typeof(Starter));
			new GameObject("Unlock", typeof(GUIUnlockAll));
			new GameObject("Native", typeof(TestPMNativeUtils));
			GameObject loader = new GameObject("Loader");
			loader.SetActive(false);
			// Each scene name gets a button labelled "LOAD " plus the name, as the "LOAD garage"
			// click shows.
			loader.AddComponent<LoadSceneGUI>().sceneName = new[] { "menu", "garage" };
			loader.SetActive(true);
			int unlocked = 0;
			LevelScoreDataManager.Instance.AllLevelsUnlocked += () => unlocked++;
			PlayerLoop.Frame();

			GUI.ClickButton("ENGINE");
			GUI.ClickButton("UNLOCK ALL LEVELS");
			// Get Plist has no visible result here, and it only has to run without an exception.
			GUI.ClickButton("Get Plist");
			GUI.ClickButton("LOAD garage");
			PlayerLoop.Frames(2);

			Assert.True(Starter.engine);
			Assert.Equal(1, unlocked);
			Assert.Equal("garage", SceneManager.GetActiveScene().name);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void DebugToolsAreRemovedFromABuildThatIsNotADebugBuild()
		{
			new GameObject("Unlock", typeof(GUIUnlockAll), typeof(DestroyOnNotDebug));
			PlayerLoop.Frames(2);

			Assert.Null(Object.FindObjectOfType<GUIUnlockAll>());
		}

		[Fact]
		public void SerializedMeshIsRebuiltWhenTheCopyHasNoMesh()
		{
			GameObject decal = new GameObject("Decal", typeof(MeshFilter));
			Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
			decal.GetComponent<MeshFilter>().sharedMesh = mesh;
			MeshSerializer serializer = decal.AddComponent<MeshSerializer>();
			serializer.Serialize();
			// Clearing the mesh after Serialize leaves the copy only the serialized data to
			// rebuild from.
			decal.GetComponent<MeshFilter>().sharedMesh = null;

			GameObject copy = Object.Instantiate(decal);

			Mesh rebuilt = copy.GetComponent<MeshFilter>().sharedMesh;
			Assert.NotNull(rebuilt);
			Assert.Equal(new[] { Vector3.zero, Vector3.right, Vector3.up }, rebuilt.vertices);
			Assert.Equal(new[] { 0, 1, 2 }, rebuilt.triangles);
			// The bounds are recomputed: the triangle spans 0 to 1 in x and y, so its centre is
			// (0.5, 0.5, 0).
			Assert.Equal(new Vector3(0.5f, 0.5f, 0f), rebuilt.bounds.center);
		}
	}
}
