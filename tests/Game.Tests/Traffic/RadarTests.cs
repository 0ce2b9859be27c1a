/*
 * Checks that objects marked for detection show on both the radar and the map. Each
 * MRObjectDetectedOnRadar gets a dot under the radar's dotsParent, built from the pointer template
 * of its type, and a matching pointer under the map plane. The map camera follows the player.
 * Markers are created only after the player and level are loaded, two frames pass before the dots
 * are read, and each move or deactivation is checked one frame later.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Traffic
{
	public class RadarTests : TrafficTest
	{
		MRRadarPointer Pointer(string name)
		{
			// The template sits under the inactive Prefabs holder and lists its single child
			// renderer, so visibility can be read from pointerRenderers[0].
			GameObject go = new GameObject(name);
			go.transform.SetParent(Prefabs.transform, false);
			GameObject dot = new GameObject("Dot", typeof(MeshRenderer));
			dot.transform.SetParent(go.transform, false);
			MRRadarPointer pointer = go.AddComponent<MRRadarPointer>();
			pointer.pointerRenderers = new Renderer[] { dot.GetComponent<MeshRenderer>() };
			return pointer;
		}

		static MRObjectDetectedOnRadar Detected(string name, Radar3DObjectType type, Vector3 position)
		{
			// Type and position are set while the object is still inactive, before its components
			// run.
			return Add<MRObjectDetectedOnRadar>(name, o =>
			{
				o.objectType = type;
				o.transform.position = position;
			});
		}

		[Fact]
		public void RadarAndMapShowTheMarkedObjectsAndTheMapCameraFollowsTheVehicle()
		{
			MRRadarPointer enemyPointer = Pointer("EnemyPointer"), targetPointer = Pointer("TargetPointer");
			MRRadar radar = Add<MRRadar>("Radar", r =>
			{
				r.enemyRadarObject = enemyPointer;
				r.targetRadarObject = targetPointer;
				r.dotsParent = new GameObject("Dots").transform;
				// The radar scale is used when placing dots in dotsParent.
				r.mapScale = 2f;
			});
			Transform mapPlane = new GameObject("MapPlane").transform;
			mapPlane.position = new Vector3(0f, 50f, 0f);
			Add<MRMap>("Map", m =>
			{
				m.mapTransform = mapPlane;
				m.pointersPrefabs.Add(new MRMap.MapHelperClass { objectType = Radar3DObjectType.ENEMY, pointerPrefab = enemyPointer });
				m.pointersPrefabs.Add(new MRMap.MapHelperClass { objectType = Radar3DObjectType.TARGET, pointerPrefab = targetPointer });
			});
			MRCameraFollowAfterTarget mapCamera = Add<MRCameraFollowAfterTarget>("MapCamera", c => c.transform.position = new Vector3(0f, 100f, 0f));
			PlayerLoop.Frame();
			Car player = LoadPlayer(Vector3.zero);
			LevelLoaded();

			MRObjectDetectedOnRadar enemy = Detected("Enemy", Radar3DObjectType.ENEMY, new Vector3(30f, 0f, 0f));
			MRObjectDetectedOnRadar target = Detected("Target", Radar3DObjectType.TARGET, new Vector3(0f, 0f, 10f));
			PlayerLoop.Frames(2);

			MRRadarPointer[] dots = radar.dotsParent.GetComponentsInChildren<MRRadarPointer>();
			MRRadarPointer enemyDot = dots.Single(d => d.ObjectPointed == enemy), targetDot = dots.Single(d => d.ObjectPointed == target);
			// Both objects are the same size on the radar, yet 30 units east and 10 units north
			// both give a dot at length 2; only the enemy's dot is visible.
			Assert.Equal(new Vector3(2f, 0f, -1f), enemyDot.transform.localPosition);
			Assert.Equal(new Vector3(0f, 2f, -1f), targetDot.transform.localPosition);
			Assert.True(enemyDot.pointerRenderers[0].enabled);
			Assert.False(targetDot.pointerRenderers[0].enabled);

			MRRadarPointer enemyOnMap = mapPlane.GetComponentsInChildren<MRRadarPointer>().Single(p => p.ObjectPointed == enemy);
			// The map pointer takes the object's world x and z, and a height one above the plane
			// at 50.
			Assert.Equal(new Vector3(30f, 51f, 0f), enemyOnMap.transform.position);
			enemy.transform.position = new Vector3(40f, 0f, -5f);
			player.transform.position = new Vector3(5f, 0f, 7f);
			PlayerLoop.Frame();
			Assert.Equal(new Vector3(40f, 51f, -5f), enemyOnMap.transform.position);
			// The map camera keeps its own height of 100 and takes the player's new x and z.
			Assert.Equal(new Vector3(5f, 100f, 7f), mapCamera.transform.position);

			// Deactivating the object must drop it from the radar list and remove both its dot and
			// its map pointer.
			enemy.gameObject.SetActive(false);
			PlayerLoop.Frame();
			Assert.DoesNotContain(enemy, radar.objectsToDetect);
			Assert.Single(radar.dotsParent.GetComponentsInChildren<MRRadarPointer>());
			Assert.DoesNotContain(mapPlane.GetComponentsInChildren<MRRadarPointer>(), p => p.ObjectPointed == enemy);
		}
	}
}
