using System;
using UnityEngine;

namespace Game.Tests.Ui
{
	/// <summary>Base of the UI tests: a GUI camera with the game's DragObserver, touches and tween data.</summary>
	public abstract class UiTest : EngineTest
	{
		protected Camera Cam;

		/// <summary>The GUI camera the scene holds: orthographic, half height 5, 10 units in front of z = 0.</summary>
		protected Camera GuiCamera()
		{
			Cam = MakeGuiCamera();
			return Cam;
		}

		/// <summary>An inactive object, so that fields can be set before Awake runs.</summary>
		protected static GameObject Inactive(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		protected static GameObject Touchable(string name, Vector3 position, Vector3 size, params Type[] components)
		{
			GameObject go = Inactive(name, typeof(BoxCollider));
			go.transform.position = position;
			go.GetComponent<BoxCollider>().size = size;
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		protected Vector2 ScreenPoint(Vector3 world)
		{
			Vector3 p = Cam.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		/// <summary>One finger in the given phase for one frame.</summary>
		protected void Touch(Vector3 world, TouchPhase phase, int finger = 0)
		{
			Touch(Cam, world, phase, finger);
		}


		protected void Tap(Vector3 world)
		{
			Touch(world, TouchPhase.Began);
			Touch(world, TouchPhase.Ended);
		}

		protected void Drag(Vector3 from, Vector3 to, int steps = 5)
		{
			Touch(from, TouchPhase.Began);
			for (int i = 1; i <= steps; i++) Touch(Vector3.Lerp(from, to, (float)i / steps), TouchPhase.Moved);
			Touch(to, TouchPhase.Ended);
		}

		/// <summary>A GameObjectAnimation (inactive object, empty sprite lists) with one animation type in use.</summary>
		protected static GameObjectAnimation Animation(GameObject go, float time, params AnimationData[] data)
		{
			GameObjectAnimation anim = go.AddComponent<GameObjectAnimation>();
			anim.sprites = new exSprite[0];
			anim.spriteFonts = new exSpriteFont[0];
			anim.animationTime = time;
			anim.timeMode = AnimationContainers.TimeMode.GameTime;
			anim.animationData = new AnimationData[7];
			for (int i = 0; i < anim.animationData.Length; i++)
			{
				anim.animationData[i] = new AnimationData { animationType = (AnimationData.AnimationType)i };
			}
			foreach (AnimationData d in data)
			{
				d.isUsed = true;
				anim.animationData[(int)d.animationType] = d;
			}
			return anim;
		}
	}
}
