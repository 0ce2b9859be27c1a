/*
 * Exercises the device-performance layer. DevicePerformance resolves a class when initialised,
 * raises PerformanceInitialized and PerformanceClassChanged, and scene components adjust far clip,
 * lighting, object presence, shaders and LOD bias to that class. DisabledFunctionalityParams
 * parses remote rule strings into class and device sections, which DevicePerformance resolves
 * against the current class and device. Other tests cover placement by screen size, render setup
 * on a GLES 2 device and per-camera quality settings. Dispose resets the engine globals these
 * tests write before the base cleanup runs.
 */
using System.Collections.Generic;
using Performance;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cameras
{
	public class PerformanceTests : CamerasTest
	{
		/// <summary>
		/// Builds one lighting entry that ties a lighting type to the object shown for it.
		/// </summary>
		static ChangeLightingOnTargetPerformance.LightingHelperClass Light(LightingType type, GameObject go)
		{
			return new ChangeLightingOnTargetPerformance.LightingHelperClass { lightingType = type, lightingObject = go };
		}

		[Fact]
		public void DeviceClassIsSetOnStartAndTheSceneFollowsItAndItsChanges()
		{
			GameObject camera = Inactive("MainCamera", typeof(Camera));
			ChangeCameraParamsOnTargetPerformance farClip = camera.AddComponent<ChangeCameraParamsOnTargetPerformance>();
			farClip.cameraClassParameters = new[]
			{
				new ChangeCameraParamsOnTargetPerformance.CameraClassParameters { devicePerformance = DevicePerformanceClass.Medium_Slow, distance = 300f },
				new ChangeCameraParamsOnTargetPerformance.CameraClassParameters { devicePerformance = DevicePerformanceClass.Fast, distance = 900f }
			};
			// With an empty device table, only the class table decides the far clip.
			farClip.cameraDeviceParameters = new ChangeCameraParamsOnTargetPerformance.CameraDeviceParameters[0];
			camera.SetActive(true);

			GameObject baked = new GameObject("BakedLights");
			GameObject realtime = new GameObject("RealtimeLights");
			GameObject lighting = Inactive("Lighting");
			ChangeLightingOnTargetPerformance lights = lighting.AddComponent<ChangeLightingOnTargetPerformance>();
			// Each class maps to one lighting type. None maps to NONE, under which neither
			// lighting object is active.
			lights.perClassParams.Add(new PerClassLighting { devicePerformanceClass = DevicePerformanceClass.None, lightingType = LightingType.NONE });
			lights.perClassParams.Add(new PerClassLighting { devicePerformanceClass = DevicePerformanceClass.Medium_Slow, lightingType = LightingType.BAKED });
			lights.perClassParams.Add(new PerClassLighting { devicePerformanceClass = DevicePerformanceClass.Fast, lightingType = LightingType.REALTIME });
			lights.lightingObjects.Add(Light(LightingType.BAKED, baked));
			lights.lightingObjects.Add(Light(LightingType.REALTIME, realtime));
			lighting.SetActive(true);

			GameObject mirror = Inactive("Mirror");
			DestroyOnSpecifiedDevices mirrorRule = mirror.AddComponent<DestroyOnSpecifiedDevices>();
			// The mirror's rule names class None and the trees' rule names Medium_Slow. Both
			// objects stay active at Fast and go inactive once the current class is the one their
			// rule names.
			mirrorRule.functionalityType = PerformanceFunctionality.MIRRORS;
			mirrorRule.performanceClass = DevicePerformanceClass.None;
			mirror.SetActive(true);
			GameObject trees = Inactive("Trees");
			trees.AddComponent<DestroyOnSpecifiedDevices>().performanceClass = DevicePerformanceClass.Medium_Slow;
			trees.SetActive(true);
			GameObject flag = new GameObject("Flag", typeof(Animation));
			// The flag's rule names Fast, the class this environment resolves to, so its Animation
			// component is gone after the next frames.
			flag.AddComponent<DestroyAnimOnSpecifiedDevices>().performanceClass = DevicePerformanceClass.Fast;
			List<string> raised = new List<string>();
			DevicePerformance.Instance.PerformanceInitialized += () => raised.Add("initialized");
			DevicePerformance.Instance.PerformanceClassChanged += () => raised.Add("changed");
			PlayerLoop.Frame();

			// In the test engine InitPerformance resolves the class to Fast.
			DevicePerformance.Instance.InitPerformance();
			PlayerLoop.Frame();
			Assert.True(DevicePerformance.Instance.IsInitialized);
			Assert.Equal(DevicePerformanceClass.Fast, DevicePerformance.Instance.PerformanceClass);
			Assert.Equal(900f, camera.GetComponent<Camera>().farClipPlane);
			Assert.True(realtime.activeSelf);
			Assert.False(baked.activeSelf);
			Assert.True(mirror.activeSelf);
			Assert.True(trees.activeSelf);
			Assert.Null(flag.GetComponent<Animation>());

			// Class changes apply without a frame: far clip, lighting and trees follow at once.
			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Medium_Slow);
			Assert.Equal(300f, camera.GetComponent<Camera>().farClipPlane);
			Assert.True(baked.activeSelf);
			Assert.False(realtime.activeSelf);
			Assert.False(trees.activeSelf);

			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.None);
			Assert.False(baked.activeSelf);
			Assert.False(realtime.activeSelf);
			Assert.False(mirror.activeSelf);
			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.None);
			// Setting None a second time raises nothing. The list holds one initialisation and two
			// changes, for Medium_Slow and None.
			Assert.Equal(new[] { "initialized", "changed", "changed" }, raised);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(DevicePerformanceClass.None, "100")]
		[InlineData(DevicePerformanceClass.Medium_Slow, "500")]
		[InlineData(DevicePerformanceClass.Fast, "500")]
		public void RemoteClassRulesGiveTheLowestEntryAtOrAboveTheDeviceClass(DevicePerformanceClass device, string distance)
		{
			DevicePerformance.Instance.InitPerformance();
			DevicePerformance.Instance.SetPerformanceClass(device);
			// The classes section maps Fast to 500 and None to 100; the trailing @bad on None's
			// entry does not stop its distance from being read. The devices section lists only
			// Tablet7.
			DisabledFunctionalityParams rules = DisabledFunctionalityParams.ParseFromString("classes = Fast@distance:500 ; None@distance:100@bad | devices=Tablet7@distance:42");

			Assert.True(rules.ClassDefined);
			Assert.True(rules.DevicesDefined);
			// The lowest listed class at or above the device's own class answers. None gets None's
			// 100; Medium_Slow has no entry, so Fast's 500 is next; Fast gets its own 500.
			Assert.Equal(distance, DevicePerformance.Instance.GetValueForCurrentClass(rules).parameters["distance"]);
			// The current device isn't Tablet7, so no device entry applies.
			Assert.False(DevicePerformance.Instance.ContainsCurrentDevice(rules));
			Assert.Null(rules.GetParamsForCurrentDevice());
		}

		/// <summary>
		/// "clear", in either case, marks a section as defined with no params. The classes entry
		/// "Slowest@a:1" leaves classes undefined. "classes=fast;medium_slow", a bare section and
		/// an empty one yield no rules, so the parser returns null.
		/// </summary>
		[Theory]
		[InlineData("classes=clear", true, false)]
		[InlineData("devices=CLEAR|classes=Slowest@a:1", false, true)]
		[InlineData("classes=fast;medium_slow", false, false)]
		[InlineData("classes|devices=", false, false)]
		public void RemoteRulesParseClearsAndDropUnknownOrEmptySections(string rule, bool classes, bool devices)
		{
			DisabledFunctionalityParams rules = DisabledFunctionalityParams.ParseFromString(rule);

			if (!classes && !devices)
			{
				Assert.Null(rules);
				return;
			}
			Assert.Equal(classes, rules.ClassDefined);
			Assert.Equal(devices, rules.DevicesDefined);
			Assert.Null(rules.classParams);
			Assert.Null(rules.deviceParams);
		}

		[Fact]
		public void ListedDeviceIsCaughtByTheDeviceRuleWhateverItsClass()
		{
			DevicePerformance.Instance.InitPerformance();
			// The current device's own identifier goes second in the device list, with a distance
			// of 42.
			DisabledFunctionalityParams rules = DisabledFunctionalityParams.ParseFromString("devices=Tablet7;" + DevicePerformance.Instance.GetCurrentStringIdentifier() + "@distance:42");

			Assert.True(DevicePerformance.Instance.ContainsCurrentDevice(rules));
			Assert.Equal("42", rules.GetParamsForCurrentDevice().GetParam("distance"));
			// With no classes section, ClassSlowerEqual answers false even though the device is
			// listed.
			Assert.False(DevicePerformance.Instance.ClassSlowerEqual(rules, DevicePerformanceClass.Medium_Slow));
		}

		[Theory]
		[InlineData(1920, 1080, true, 0f, 1f)]
		[InlineData(800, 480, false, -1f, 1.6f)]
		public void ScreenSizePicksTheObjectsPlacementAndScale(int width, int height, bool hd, float y, float scale)
		{
			// Screen size is settable in the test engine, and Dispose puts back 1280 × 720.
			Screen.width = width;
			Screen.height = height;
			GameObject hdOnly = Inactive("HdBanner", typeof(EnableObjectForDevice));
			hdOnly.GetComponent<EnableObjectForDevice>().enabledInHD = true;
			hdOnly.SetActive(true);
			GameObject moved = Inactive("Hint");
			moved.AddComponent<MoveObjectOnDevice>().positionChangeVector = new Vector3(0f, -1f, 0f);
			moved.SetActive(true);
			GameObject scaled = Inactive("Icon");
			scaled.AddComponent<ScaleObjectToDevice>();
			scaled.SetActive(true);
			PlayerLoop.Frame();

			// 1920 × 1080 counts as HD: banner on, no offset, scale 1. 800 × 480 does not: the
			// banner is off, the hint moves by its vector to y = −1, and the icon is scaled 1.6 in
			// x and y with z left at 1.
			Assert.Equal(hd, hdOnly.activeSelf);
			Assert.Equal(y, moved.transform.position.y);
			Assert.Equal(new Vector3(scale, scale, 1f), scaled.transform.localScale);
		}

		[Fact]
		public void LevelShadersAreSwappedForTheDeviceClassAndBackWhenItChanges()
		{
			new GameObject("ApplicationInitializer", typeof(ApplicationInitialization));
			GameScene();
			PlayerLoop.Frame();
			DevicePerformance.Instance.InitPerformance();
			// The class is already Medium_Slow before the swapper exists, so the first swap
			// happens at LevelLoaded.
			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Medium_Slow);
			Material paint = new Material(Shader.Find("Standard"));
			GameObject crate = new GameObject("Crate", typeof(MeshFilter), typeof(MeshRenderer));
			crate.GetComponent<MeshRenderer>().sharedMaterial = paint;
			GameObject shaders = Inactive("Shaders");
			shaders.AddComponent<ChangeShadersOnTargetPerformance>().shaderQualityChange = new[]
			{
				new ChangeShadersOnTargetPerformance.ShaderQualityCahnge
				{
					baseShader = Shader.Find("Standard"),
					mode = ChangeShadersOnTargetPerformance.StandardShaderMode.Opaque,
					shaderQualityPair = new[]
					{
						new ChangeShadersOnTargetPerformance.ShaderQualityPair { devicePerformance = DevicePerformanceClass.Medium_Slow, changeToShader = Shader.Find("Mobile/Diffuse") },
						new ChangeShadersOnTargetPerformance.ShaderQualityPair { devicePerformance = DevicePerformanceClass.Fast, changeToShader = Shader.Find("Standard") }
					},
					shaderDeviceTypePair = new ChangeShadersOnTargetPerformance.ShaderDeviceTypePair[0]
				}
			};
			shaders.SetActive(true);

			LevelLoaded();
			// LevelLoaded swaps the Standard material to the Medium_Slow entry's shader, and
			// changing to Fast swaps it back.
			Assert.Equal("Mobile/Diffuse", paint.shader.name);
			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Fast);
			Assert.Equal("Standard", paint.shader.name);
			// Destroy takes effect at the end of a frame, so one frame runs before the next class
			// change. After that, nothing swaps the shader.
			Object.Destroy(shaders);
			PlayerLoop.Frame();
			DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Medium_Slow);
			Assert.Equal("Standard", paint.shader.name);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(30f, 90f, 1f)]
		[InlineData(90f, 120f, 0.5f)]
		[InlineData(10f, 40f, 2f)]
		public void LodBiasFollowsTheFrameRateAgainstItsThresholdsOnceTheGameRuns(float minFps, float maxFps, float bias)
		{
			GameScene();
			GameObject camera = Inactive("MainCamera", typeof(Camera));
			ChangeCameraDistanceRealtime lod = camera.AddComponent<ChangeCameraDistanceRealtime>();
			lod.MinFPSThreshold = minFps;
			lod.MaxFPSThreshold = maxFps;
			lod.MinLODBias = 0.5f;
			lod.MaxLODBias = 2f;
			lod.BiasStep = 0.05f;
			lod.biasChangeEnabled = true;
			camera.SetActive(true);
			PlayerLoop.Frame();
			Raise("GameStarted");
			PlayerLoop.Seconds(0.4f);
			// Bias is still 1 for the first 0.4 s after GameStarted.
			Assert.Equal(1f, QualitySettings.lodBias);

			PlayerLoop.Seconds(2f);
			// The outcomes bound the simulated frame rate. With thresholds 30–90 it stays 1; under
			// a minimum of 90 it falls to MinLODBias 0.5; over a maximum of 40 it climbs to
			// MaxLODBias 2, moving in steps of 0.05.
			Near(bias, QualitySettings.lodBias);
		}

		[Fact]
		public void RenderSetupSetsQueuesShadowPoseAndTexturesAndDropsLightmapsOnGles2()
		{
			GameScene();
			// GLES 2 and 2048 MB of memory are set before the components below are activated, and
			// Dispose restores both.
			SystemInfo.graphicsDeviceVersion = "OpenGL ES 2.0";
			SystemInfo.systemMemorySize = 2048;
			GameObject sign = Inactive("Sign", typeof(MeshFilter), typeof(MeshRenderer));
			MeshRenderer signRenderer = sign.GetComponent<MeshRenderer>();
			signRenderer.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
			signRenderer.lightmapIndex = 2;
			int secondQueue = signRenderer.sharedMaterials[1].renderQueue;
			sign.AddComponent<SetRenderQueue>();
			sign.SetActive(true);
			new GameObject("Lightmaps", typeof(RemoveLightMapsOnOpenGLES2));
			Material hud = new Material(Shader.Find("Standard"));
			GameObject textures = Inactive("Textures");
			textures.AddComponent<TextureQualityLoader>().materialData = new[]
			{
				new TextureQualityLoader.MaterialData { material = hud, pathHiResAndroid_no_alpha = "2D/Atlases/hud_hi/hud_hi", pathLowResAndroid_no_alpha = "2D/Atlases/hud_lo/hud_lo" }
			};
			textures.SetActive(true);
			GameObject car = new GameObject("Car");
			car.transform.SetPositionAndRotation(new Vector3(3f, 1f, 2f), Quaternion.Euler(10f, 90f, 0f));
			GameObject shadow = new GameObject("BlobShadow", typeof(BlobShadowController));
			shadow.transform.SetParent(car.transform, false);
			Material gui = new Material(Shader.Find("ex2D/Alpha Blended (Clipping)"));
			gui.mainTexture = new Texture2D(4, 4) { name = "hud" };
			gui.SetTexture("_AlphaTex", null);
			gui.SetFloat("_HasAlphaChannel", 1f);
			new GameObject("Label", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = gui;
			new GameObject("Clipping", typeof(ExClippingShaderHandler));
			PlayerLoop.Frames(3);

			// Only the first material's queue is set, to 3000; the second keeps its own.
			Assert.Equal(3000, signRenderer.sharedMaterials[0].renderQueue);
			Assert.Equal(secondQueue, signRenderer.sharedMaterials[1].renderQueue);
			// The loader takes the hi-res path, and the texture carries that path's last segment
			// as its name.
			Assert.Equal("hud_hi", hud.mainTexture.name);
			// The missing _AlphaTex is filled with a texture named after the main texture plus
			// "_alpha", and _HasAlphaChannel is cleared to 0.
			Assert.Equal("hud_alpha", gui.GetTexture("_AlphaTex").name);
			Assert.Equal(0f, gui.GetFloat("_HasAlphaChannel"));
			// The blob shadow sits 10 units above the car at (3, 1, 2) and faces straight down.
			// Its up is the car's flattened heading reversed: yaw 90 gives a heading of +x, so up
			// is −x.
			Near(new Vector3(3f, 11f, 2f), shadow.transform.position);
			Near(Vector3.down, shadow.transform.forward);
			Vector3 heading = car.transform.forward;
			heading.y = 0f;
			Near(-heading.normalized, shadow.transform.up);
			// The lightmap index survives the frames and is cleared to −1 only at LevelLoaded.
			Assert.Equal(2, signRenderer.lightmapIndex);
			LevelLoaded();
			Assert.Equal(-1, signRenderer.lightmapIndex);
		}

		/// <summary>
		/// Puts back the engine globals the tests here change, which are static and would otherwise
		/// carry into the next test; the base cleanup runs after.
		/// </summary>
		public override void Dispose()
		{
			Screen.width = 1280;
			Screen.height = 720;
			QualitySettings.lodBias = 1f;
			SystemInfo.graphicsDeviceVersion = "Null Device";
			SystemInfo.systemMemorySize = 4096;
			Application.targetFrameRate = -1;
			RenderSettings.fog = false;
			base.Dispose();
		}

		[Fact]
		public void QualityComponentsSetFrameRateFarClipAndFogPerCamera()
		{
			GameObject slow = Inactive("Camera", typeof(Camera));
			// With checkForTestSlowDevice set, enabling the camera sets a far clip of 1200 and a
			// 30 fps target.
			slow.AddComponent<CameraQualitySettings>().checkForTestSlowDevice = true;
			slow.AddComponent<DisableFogPerCamera>();
			slow.SetActive(true);
			Assert.Equal(1200f, slow.GetComponent<Camera>().farClipPlane);
			Assert.Equal(30, Application.targetFrameRate);
			new GameObject("Fps", typeof(SetFPS));
			PlayerLoop.Frame();
			// After one frame, SetFPS raises the target to 60.
			Assert.Equal(60, Application.targetFrameRate);

			RenderSettings.fog = true;
			// The render callbacks are sent by hand. Fog is off for the camera's render and back
			// on after it.
			slow.SendMessage("OnPreRender");
			Assert.False(RenderSettings.fog);
			slow.SendMessage("OnPostRender");
			Assert.True(RenderSettings.fog);
		}
	}
}
