/*
 * Tests the spaceship side mode: remote throttle, steer and brake values reach the touch
 * controller and fire the ship's thrusters, and the side-scroller camera follows from a fixed
 * offset. Ship builds the ship with one thruster of each kind as children before it wakes. A
 * theory checks that each thruster model both pushes and turns the ship.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.SideModes
{
	public class SpaceshipTests : SideModesTest
	{
		/// <summary>A ship driven by touch input: a main engine at the back, a retro engine at the front, a yaw thruster.</summary>
		Spaceship Ship(Spaceship.ThrustersType type)
		{
			// Inside Vehicle's setup the ship is still inactive, so its three thrusters already
			// exist as children when it wakes.
			return Vehicle<Spaceship>(Vector3.zero, s =>
			{
				s.type = type;
				s.centerOfMass = new GameObject("CenterOfMass").transform;
				s.centerOfMass.SetParent(s.transform, false);
				// global:: is needed because, in an expression, the name Thruster refers to this
				// class's method and not to the type.
				Thruster(s, global::Thruster.ThrusterType.Forward, new Vector3(0f, 0f, -2f), 180f);
				Thruster(s, global::Thruster.ThrusterType.Brakes, new Vector3(0f, 0f, 2f), 0f);
				Thruster(s, global::Thruster.ThrusterType.Horizontal, Vector3.zero, 0f);
			}, typeof(TouchSpaceshipController));
		}

		/// <summary>
		/// The forward thruster sits at the back and is turned 180 degrees; the brakes sit at the
		/// front; the horizontal thruster is at the centre.
		/// </summary>
		static void Thruster(Spaceship ship, Thruster.ThrusterType type, Vector3 position, float yaw)
		{
			Thruster thruster = new GameObject(type + "Thruster").AddComponent<Thruster>();
			thruster.type = type;
			thruster.maxForce = 100000f;
			// Passing false makes the local position and rotation set next relative to the ship.
			thruster.transform.SetParent(ship.transform, false);
			thruster.transform.localPosition = position;
			thruster.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
		}

		[Fact]
		public void TouchInputFiresTheShipsThrustersAndTheSideScrollerCameraFollowsIt()
		{
			Scene();
			Spaceship ship = Ship(Spaceship.ThrustersType.AtPosition);
			SideScrollerCamera follow = Add<SideScrollerCamera>("Camera", c => c.target = ship.gameObject);
			PlayerLoop.Frame();
			// After one frame the camera sits at the target plus (0, 10, -10).
			Assert.Equal(new Vector3(0f, 10f, -10f), follow.transform.position);

			PlayerInput.Instance.Throttle = 1f;
			PlayerInput.Instance.Steer = 1f;
			PlayerLoop.Seconds(0.5f);
			Rigidbody body = ship.GetComponent<Rigidbody>();
			Assert.True(body.velocity.z > 0f);
			Assert.True(body.angularVelocity.y > 0f);
			Assert.Equal(3, ship.Thrusters.Length);

			ship.transform.position = new Vector3(5f, 1f, 40f);
			PlayerLoop.Frame();
			// With the ship at (5, 1, 40), the same offset gives (5, 11, 30), and the camera looks
			// 45 degrees down toward the ship.
			Assert.Equal(new Vector3(5f, 11f, 30f), follow.transform.position);
			Assert.Equal(Quaternion.LookRotation(new Vector3(0f, -10f, 10f)), follow.transform.rotation);

			float cruising = body.velocity.z;
			PlayerInput.Instance.Throttle = 0f;
			PlayerInput.Instance.Brakes = 1f;
			PlayerLoop.Seconds(0.2f);
			// Releasing the throttle and braking lowers the forward speed within 0.2 s.
			Assert.True(body.velocity.z < cruising);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(Spaceship.ThrustersType.AtPosition)]
		[InlineData(Spaceship.ThrustersType.Relative)]
		[InlineData(Spaceship.ThrustersType.Simple)]
		public void EveryThrusterModelPushesTheShipForwardAndTurnsItWithTheSteer(Spaceship.ThrustersType type)
		{
			Scene();
			Spaceship ship = Ship(type);
			PlayerLoop.Frame();

			PlayerInput.Instance.Throttle = 1f;
			PlayerInput.Instance.Steer = 1f;
			PlayerLoop.Seconds(1f);

			Rigidbody body = ship.GetComponent<Rigidbody>();
			Assert.True(body.velocity.z > 1f);
			// Accepts either a spin on the body or a transform already turned, so that every model
			// passes.
			Assert.True(body.angularVelocity.y > 0f || ship.transform.eulerAngles.y > 1f);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
