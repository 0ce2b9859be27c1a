/*
 * Deforms a car's parts on impact and tracks its health. Start caches squared limits and calls
 * InitializeParts, which stores rest vertices for mesh parts and registers each distinct bone with
 * its initial local pose. OnCollisionEnter drops weak or vertical hits and turns the relative
 * velocity into a damage magnitude. For each part it then either pushes vertices or bones toward
 * the car's centre or only tests for a hit, and it lowers part and car hit points, starting damage
 * animations or detaching parts. Update drives those animations by speed and, while repair is set,
 * eases mesh vertices back to rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.VehicleDamage;

public class CarDamageBones : MonoBehaviour
{
	/// <summary>
	/// 1 when the body moves faster than minimalAnimVel, else 0; given to every registered damage
	/// animation state so they stop while the car is nearly still.
	/// </summary>
	private float playAnimationsSpeed;

	public float minimalAnimVel = 1f;

	public List<DeformablePart> deformableParts = new List<DeformablePart>();

	/// <summary>
	/// Parts flagged critical, rebuilt by InitializeParts; collisions never lower a critical part's
	/// hit points.
	/// </summary>
	private List<DeformablePart> criticalParts = new List<DeformablePart>();

	public float deformNoise = 0.005f;

	public float deformRadius = 0.5f;

	private float bounceBackSleepCap = 0.002f;

	public float bounceBackSpeed = 2f;

	/// <summary>
	/// True while there is no deformation to undo; a collision above minForce clears it, and the
	/// repair pass in Update runs only while it is false.
	/// </summary>
	private bool sleep = true;

	public float maxDeform = 0.5f;

	/// <summary>
	/// Threshold on the part of the relative speed along the contact normal; weaker hits change
	/// nothing.
	/// </summary>
	private float minForce = 5f;

	public float multiplier = 0.1f;

	public float YforceDamp = 1f;

	public float maxBoneDeform = 0.1f;

	/// <summary>
	/// Entered as a half-width in degrees; Start replaces it with 180 minus that value, so the
	/// stored number is the lower bound of angles counted as frontal, while backAngleWide stays an
	/// upper bound.
	/// </summary>
	public float forntAngleWide = 45f;

	public float backAngleWide = 45f;

	public float forntDamageMultiplayer = 1.1f;

	public float sideDamageMultiplayer = 0.7f;

	public float backDamageMultiplayer = 0.4f;

	public float attackForntDamageMultiplayer = 1f;

	public float attackSideDamageMultiplayer = 1f;

	public float attackBackDamageMultiplayer = 1f;

	public float carMaxHitPoints = 100f;

	/// <summary>
	/// Car health, lowered by every qualifying collision after the angle multipliers and clamped at
	/// zero.
	/// </summary>
	private float carHitPoints = 100f;

	/// <summary>
	/// One bit per entry of allBones, cleared at the start of each qualifying collision and set
	/// when a bone moves, so a bone near several contacts or shared by several parts moves at most
	/// once per collision.
	/// </summary>
	private BitArray dirtyBones;

	/// <summary>
	/// Each distinct bone of all parts, once; a bone's index here is its id in boneIds and
	/// dirtyBones.
	/// </summary>
	private List<Transform> allBones;

	private List<BoneTransform> initialBoneTransforms;

	/// <summary>
	/// Initial local pose per bone, which DeformBones uses to find the bone's rest position.
	/// </summary>
	private Dictionary<Transform, BoneTransform> dictInitialBoneTransforms;

	/// <summary>
	/// The struck object's own CarDamageBones from the latest collision, or null when it has none;
	/// when set, its attack multipliers also scale this car's damage.
	/// </summary>
	private CarDamageBones other;

	private Vector3 colRelVel;

	/// <summary>
	/// Squared limits are computed once in Start so distance checks can compare sqrMagnitude
	/// without square roots.
	/// </summary>
	private float deformRadiusSq;

	private Vector3[] colliderVerts;

	private float maxDeformSq;

	private float maxBoneDeformSq;

	/// <summary>
	/// Animation states started on half-damaged parts; Update sets their speed and DetachPart
	/// removes a part's states.
	/// </summary>
	private List<AnimationState> partsAnimations;

	/// <summary>
	/// Set by other code to start repair; Update clears it once every vertex has settled.
	/// </summary>
	[HideInInspector]
	public bool repair;

	private Vector3 vec;

	private Transform trs;

	private Transform myTransform;

	private Rigidbody body;

	private int i;

	private void Start()
	{
		carHitPoints = carMaxHitPoints;
		// The default 45 becomes 135, so hits with an angle above 135 degrees count as frontal.
		forntAngleWide = 180f - forntAngleWide;
		myTransform = base.transform;
		body = base.GetComponent<Rigidbody>();
		maxDeformSq = maxDeform * maxDeform;
		maxBoneDeformSq = maxBoneDeform * maxBoneDeform;
		deformRadiusSq = deformRadius * deformRadius;
		allBones = new List<Transform>(deformableParts.Count * 2);
		initialBoneTransforms = new List<BoneTransform>(deformableParts.Count * 2);
		dictInitialBoneTransforms = new Dictionary<Transform, BoneTransform>(deformableParts.Count * 2);
		partsAnimations = new List<AnimationState>(deformableParts.Count);
		// InitializeParts clears and fills the collections created above, so it must follow them.
		InitializeParts();
		ParkingGame.VehicleDamage.VehicleDamageManager.Instance.Init();
	}

	/// <summary>
	/// Each call takes every part's current hitPoints as its maxHitPoints and current vertices as
	/// rest data.
	/// </summary>
	public void InitializeParts()
	{
		allBones.Clear();
		initialBoneTransforms.Clear();
		dictInitialBoneTransforms.Clear();
		criticalParts.Clear();

		for (int i = 0; i < deformableParts.Count; i++)
		{
			DeformablePart part = deformableParts[i];

			// Mesh
			if (part.bones.Count == 0)
			{
				part.originalMeshData = part.meshFilter.mesh.vertices;
			}

			part.gameObject = part.meshFilter.gameObject;

			part.maxHitPoints = part.hitPoints;
			part.boneIds = new int[part.bones.Count];
			for (int j = 0; j < part.bones.Count; j++)
			{
				Transform bone = part.bones[j];
				// A bone shared by parts is registered once: IndexOf finds the earlier entry and
				// its id is reused, so the first part listing a bone fixes its initial pose.
				int boneId = allBones.IndexOf(bone);
				if (boneId < 0)
				{
					boneId = allBones.Count;
					allBones.Add(bone);

					BoneTransform boneTransform = new BoneTransform(bone);
					dictInitialBoneTransforms.Add(bone, boneTransform);
					initialBoneTransforms.Add(boneTransform);
				}
				part.boneIds[j] = boneId;
			}

			if (part.critical)
			{
				criticalParts.Add(part);
			}
		}

		dirtyBones = new BitArray(allBones.Count);
		dirtyBones.SetAll(false);
	}

	private void Update()
	{
		// The speed is pushed to all states only when the first one differs, which relies on every
		// state holding the same speed.
		playAnimationsSpeed = ((body.velocity.magnitude > minimalAnimVel) ? 1f : 0f);
		if (partsAnimations.Count > 0)
		{
			if (partsAnimations[0].speed != playAnimationsSpeed)
			{
				for (int i = 0; i < partsAnimations.Count; i++)
				{
					partsAnimations[i].speed = playAnimationsSpeed;
				}
			}
		}
		// Repair restores health at once and eases vertices back each frame. It ends when every
		// vertex is within bounceBackSleepCap of its rest position. Parts moved by bones keep no
		// rest vertices, so only their health is restored.
		if (!sleep && repair && bounceBackSpeed > 0f)
		{
			// Assume finished; any vertex still at least bounceBackSleepCap from rest sets it back
			// to false.
			sleep = true;
			for (int i = 0; i < deformableParts.Count; i++)
			{
				DeformablePart part = deformableParts[i];
				// Hit points are restored on every frame of the pass, for bone parts and critical
				// parts too.
				part.hitPoints = part.maxHitPoints;
				if (part.bones.Count > 0)
				{
					continue;
				}
				Vector3[] newVertices = part.meshFilter.mesh.vertices;

				for (int j = 0; j < newVertices.Length; j++)
				{
					// Each frame closes the fraction Time.deltaTime × bounceBackSpeed of the
					// remaining gap: at 0.02 s and speed 2 a vertex 0.1 from rest moves 0.004, so
					// the approach is exponential and does not overshoot while that product stays
					// below 1.
					newVertices[j] += (part.originalMeshData[j] - newVertices[j]) * (Time.deltaTime * bounceBackSpeed);
					if ((part.originalMeshData[j] - newVertices[j]).magnitude >= bounceBackSleepCap)
					{
						sleep = false;
					}
				}

				// Apply damage to mesh
				part.meshFilter.mesh.vertices = newVertices;
				part.meshFilter.mesh.RecalculateNormals();
				part.meshFilter.mesh.RecalculateBounds();
			}

			if(sleep)
				repair = false;
		}
		if (Application.isEditor)
		{
			// Keeps the scale factor in OnCollisionEnter between 0 and 1 while tuning in the
			// editor.
			YforceDamp = Mathf.Clamp01(YforceDamp);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		// myTransform is set in Start, so collisions before Start are ignored.
		if (collision.contacts.Length > 0 && myTransform != null)
		{
			other = collision.gameObject.GetComponent<CarDamageBones>();

			colRelVel = collision.relativeVelocity;
			Debug.DrawLine(base.transform.position, new Vector3(base.transform.position.x + colRelVel.x, base.transform.position.y + colRelVel.y, base.transform.position.z + colRelVel.z), Color.yellow);
			// Scales down hits whose contact normal lines up with the car's up axis: with
			// YforceDamp 1 a normal straight up gives factor 0 and removes the hit, a horizontal
			// normal keeps full velocity.
			colRelVel *= 1f - Mathf.Abs(Vector3.Dot(myTransform.up, collision.contacts[0].normal)) * YforceDamp;

			// 1 when the velocity runs along the normal, near 0 when it grazes.
			float dotNormal = Mathf.Abs(Vector3.Dot(collision.contacts[0].normal, colRelVel.normalized));


			// Only the normal component must reach minForce: 10 m/s at 60 degrees to the normal
			// gives 10 × 0.5 = 5, just enough with the default 5.
			if (colRelVel.magnitude * dotNormal >= minForce)
			{
				sleep = false;
				// InverseTransformDirection ignores scale, so collisionMagnitude is |colRelVel| ×
				// multiplier × 0.1; 20 m/s with multiplier 0.1 gives 0.2, which drives offsets and
				// hit point loss alike.
				vec = myTransform.InverseTransformDirection(colRelVel) * multiplier * 0.1f;
				float collisionMagnitude = vec.magnitude;

				// The unscaled local velocity is only drawn as a debug line.
				vec = myTransform.InverseTransformDirection(colRelVel);
				Debug.DrawLine(base.transform.position, new Vector3(base.transform.position.x + vec.x, base.transform.position.y + vec.y, base.transform.position.z + vec.z), Color.cyan);

				dirtyBones.SetAll(false);

				for (int j = 0; j < deformableParts.Count; j++)
				{
					DeformablePart part = deformableParts[j];
					if ((part != null) && (part.hitPoints > 0f))
					{
						// Non-deformable parts only test for a hit; deformable ones count as hit
						// when something moved. For a non-deformable part that was not hit,
						// DeformPart still runs and returns false.
						if ((!part.deformable && WasPartHit(part, collision)) || DeformPart(part, collision, collisionMagnitude))
						{
							if (!part.critical)
							{
								part.hitPoints = Mathf.Max(0f, part.hitPoints - collisionMagnitude);
							}
							// At zero a detachable part is detached; any other part stays and is
							// skipped by later collisions.
							if (part.hitPoints <= 0f)
							{
								if (part.detachable)
								{
									DetachPart(part);
								}
							}
							else if (part.hitPoints <= (part.maxHitPoints / 2f) && part.gameObject.GetComponent<Animation>() != null)
							{
								var partAnimation = part.gameObject.GetComponent<Animation>();
								if (!partAnimation.isPlaying)
								{
									partAnimation.wrapMode = WrapMode.Loop;
									partAnimation.Play();
									foreach (AnimationState animation in partAnimation)
									{
										partsAnimations.Add(animation);
										animation.speed = playAnimationsSpeed;
									}
								}
							}
						}
					}

				}

				Vector2 hittingVector = (new Vector2(colRelVel.x, colRelVel.z));
				// Angle in degrees, 0 to 180, between the horizontal relative velocity and the
				// car's horizontal forward. With defaults, above 135 takes the front multiplier,
				// below 45 the back one, otherwise the side one: 170 gives 1.1, 90 gives 0.7.
				float hitAngle = Vector2.Angle(hittingVector, new Vector2(myTransform.forward.x, myTransform.forward.z));
				float angleDamageMultiplier = 1;
				angleDamageMultiplier = (forntAngleWide < hitAngle) ?
					angleDamageMultiplier * forntDamageMultiplayer : (backAngleWide > hitAngle) ?
					angleDamageMultiplier * backDamageMultiplayer : angleDamageMultiplier * sideDamageMultiplayer;

				if (other != null)
				{
					// Same banding from the other car's side, with the velocity reversed and its
					// thresholds, multiplying in its attack multiplier.
					Vector2 attackingVector = new Vector2(-colRelVel.x, -colRelVel.z);
					float attackingAngle = Vector2.Angle(attackingVector, new Vector2(other.transform.forward.x, other.transform.forward.z));
					angleDamageMultiplier = (other.forntAngleWide < attackingAngle) ?
						angleDamageMultiplier * other.attackForntDamageMultiplayer : (other.backAngleWide > attackingAngle) ? angleDamageMultiplier * other.attackBackDamageMultiplayer : angleDamageMultiplier * other.attackSideDamageMultiplayer;
				}
				// Damage is collisionMagnitude times both multipliers: 0.2 × 1.1 × 1 removes 0.22
				// hit points.
				carHitPoints -= collisionMagnitude * angleDamageMultiplier;
				if (carHitPoints <= 0f)
				{
					carHitPoints = Mathf.Max(0, carHitPoints);
					Debug.Log(name + "CAR DESTROYED");
				}
			}
		}

	}

	/// <summary>
	/// Turns a part into a free physics object and drops it from damage handling.
	/// </summary>
	private void DetachPart(DeformablePart part)
	{
		MeshFilter meshFilter = part.meshFilter;

		part.hitPoints = 0;

		GameObject partGameObject = part.gameObject;
		Debug.Log(part + ":" + partGameObject + ":" + part.gameObject);
		if (partGameObject.GetComponent<Animation>() != null)
		{
			var partAnimation = partGameObject.GetComponent<Animation>();
			// Its states leave partsAnimations so Update stops changing them.
			if (partAnimation.isPlaying)
			{
				partAnimation.Stop();
				foreach (AnimationState animation in partAnimation)
				{
					partsAnimations.Remove(animation);
				}
			}
		}
		MeshCollider collider = partGameObject.AddComponent<MeshCollider>();
		// Convex so Unity accepts the collider on a non-kinematic Rigidbody; it takes the part's
		// current, deformed mesh.
		collider.convex = true;
		collider.sharedMesh = meshFilter.mesh;

		Rigidbody rigidbody = partGameObject.AddComponent<Rigidbody>();
		rigidbody.mass = 1;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

		partGameObject.transform.position = meshFilter.transform.position;
		partGameObject.transform.rotation = meshFilter.transform.rotation;

		partGameObject.AddComponent<DetachedPart>();

		partGameObject.transform.parent = myTransform.root;
		// Removed from deformableParts so later collisions and repair ignore it.
		deformableParts.Remove(part);
	}

	/// <summary>
	/// Hit test without moving anything, used for non-deformable parts: bones if the part has any,
	/// otherwise vertices.
	/// </summary>
	private bool WasPartHit(DeformablePart part, Collision collision)
	{
		if (part.bones.Count > 0)
		{
			return WereBonesHit(part, collision);
		}
		else
		{
			return WereVerticesHit(part, collision);
		}
	}

	private bool WereVerticesHit(DeformablePart part, Collision collision)
	{
		Transform meshTransform = part.meshFilter.transform;
		Vector3[] originalVertices = part.meshFilter.mesh.vertices;

		for (int c = 0; c < collision.contacts.Length; c++)
		{
			ContactPoint contact = collision.contacts[c];
			// Compared in mesh space against current, possibly deformed vertices; returns on the
			// first vertex within deformRadius of any contact.
			Vector3 hitPoint = meshTransform.InverseTransformPoint(contact.point);
			for (int i = 0; i < originalVertices.Length; i++)
			{
				if ((hitPoint - originalVertices[i]).sqrMagnitude < deformRadiusSq)
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool WereBonesHit(DeformablePart part, Collision collision)
	{
		bool result = false;

		// Stops after the first contact that hits; bones already moved in this collision are
		// skipped, and positions are compared in world space.
		for (int c = 0; !result && c < collision.contacts.Length; c++)
		{
			ContactPoint contact = collision.contacts[c];
			Vector3 hitPoint = contact.point;

			for (int i = 0; i < part.bones.Count; i++)
			{
				if (dirtyBones[part.boneIds[i]])
				{
					continue;
				}

				Transform bone = part.bones[i];
				Vector3 bonePosition = bone.position;
				if ((hitPoint - bonePosition).sqrMagnitude < deformRadiusSq)
				{
					result = true;
				}
			}
		}

		return result;
	}

	private bool DeformPart(DeformablePart part, Collision collision, float collisionMagnitude)
	{
		bool result = false;

		// Parts with bones are deformed through their bones only; non-deformable parts return
		// false.
		if (part.bones.Count > 0 && part.deformable)
		{
			result = DeformBones(part, collision, collisionMagnitude);
		}
		else if (part.deformable)
		{
			result = DeformVertices(part, collision, collisionMagnitude);
		}

		return result;
	}

	private bool DeformVertices(DeformablePart part, Collision collision, float collisionMagnitude)
	{
		float invDeformRadius = 1f / deformRadius;
		bool result = false;

		Transform meshTransform = part.meshFilter.transform;
		Mesh deformableMesh = part.meshFilter.mesh;
		Vector3[] originalVertices = part.originalMeshData;
		Vector3[] newVertices = deformableMesh.vertices;

		for (int c = 0; c < collision.contacts.Length; c++)
		{
			ContactPoint contact = collision.contacts[c];
			// Direction from the contact toward the car's centre, so dents point inward, in mesh
			// space like the hit point.
			Vector3 direction = meshTransform.InverseTransformDirection((myTransform.position - contact.point).normalized);
			Vector3 hitPoint = meshTransform.InverseTransformPoint(contact.point);
			for (int i = 0; i < newVertices.Length; i++)
			{
				Vector3 distance = hitPoint - newVertices[i];
				if (distance.sqrMagnitude < deformRadiusSq)
				{
					result = true;

					// Noise Offset for each vertex
					newVertices[i] += (collisionMagnitude * direction * (deformRadius - distance.magnitude)) * invDeformRadius
						+ UnityEngine.Random.onUnitSphere * deformNoise;

					// Clamp to max defformation value
					if (maxDeform > 0f && (newVertices[i] - originalVertices[i]).sqrMagnitude > maxDeformSq)
					{
						newVertices[i] = originalVertices[i] + Vector3.ClampMagnitude(newVertices[i] - originalVertices[i], maxDeform);
					}
				}
			}
		}

		// Apply damage to mesh
		if (result)
		{
			// The mesh is written back only when some vertex moved.
			deformableMesh.vertices = newVertices;
			deformableMesh.RecalculateBounds();
		}

		return result;
	}

	private bool DeformBones(DeformablePart part, Collision collision, float collisionMagnitude)
	{
		float invDeformRadius = 1f / deformRadius;
		bool result = false;

		for (int c = 0; c < collision.contacts.Length; c++)
		{
			ContactPoint contact = collision.contacts[c];

			Vector3 hitPoint = contact.point;
			for (int i = 0; i < part.bones.Count; i++)
			{
				if (dirtyBones[part.boneIds[i]])
				{
					continue;
				}
				Transform bone = part.bones[i];
				Vector3 bonePosition = bone.position;
				if ((hitPoint - bonePosition).sqrMagnitude < deformRadiusSq)
				{
					BoneTransform initialTransform;
					dictInitialBoneTransforms.TryGetValue(bone, out initialTransform);
					Vector3 direction = (myTransform.position - bonePosition).normalized;
					result = true;
					// No distance falloff here: each bone within deformRadius moves
					// collisionMagnitude / deformRadius, so 0.2 with radius 0.5 gives 0.4, then
					// clamped to maxBoneDeform, 0.1 by default.
					Vector3 offset = (collisionMagnitude * direction * invDeformRadius) + UnityEngine.Random.onUnitSphere * deformNoise;
					bonePosition += offset;
					// newOffset is the bone's whole displacement from its initial position, which is
					// kept local to the bone's parent.
					Vector3 restPosition = bone.parent.TransformPoint(initialTransform.position);
					Vector3 newOffset = (bonePosition - restPosition);

					if (newOffset.sqrMagnitude > maxBoneDeformSq)
					{
						newOffset = Vector3.ClampMagnitude(newOffset, maxBoneDeform);
					}

					bone.position = restPosition + newOffset;
					// Later contacts and other parts sharing this bone skip it until the next
					// collision.
					dirtyBones[part.boneIds[i]] = true;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Fraction of health left: 75 of 100 gives 0.75, and 0 once destroyed.
	/// </summary>
	public float carHitPointsPercent()
	{
		return carHitPoints / carMaxHitPoints;
	}

	/// <summary>
	/// Pose relative to the parent, captured once per bone by InitializeParts.
	/// </summary>
	private struct BoneTransform
	{
		public Vector3 position;

		public Quaternion rotation;

		public BoneTransform(Vector3 _position, Quaternion _rotation)
		{
			position = _position;
			rotation = _rotation;
		}

		public BoneTransform(Transform transform)
		{
			position = transform.localPosition;
			rotation = transform.localRotation;
		}
	}
}
