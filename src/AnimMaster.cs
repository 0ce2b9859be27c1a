/*
 * Tweens Unity objects over real time. Each public static call may set a start value, takes a
 * fresh integer ID and starts a coroutine on one shared component, then returns the ID. Two sets
 * shared by all coroutines hold the state: usedID lists running animations, and stopID lists stop
 * requests made through StopCoroutine. Each coroutine waits for the end of a frame, then checks
 * whether its target was destroyed or a stop is pending; if not, it interpolates toward the
 * target. When a coroutine finishes, is stopped or finds its target destroyed, it removes its ID
 * from usedID and raises stopAnimationEvent, interruptAnimationEvent or animatedObjectIsNullEvent;
 * only a finished run sets the exact end value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimMaster : MonoBehaviour {

	/// <summary>
	/// Raised with an animation's ID after it ran its full time and its target was set to the exact
	/// end value.
	/// </summary>
	public static event StopAnimMasterCoroutine stopAnimationEvent;
	/// <summary>
	/// Raised with an ID once its coroutine picks up a stop request; the target keeps the value it
	/// had on that frame.
	/// </summary>
	public static event StopAnimMasterCoroutine interruptAnimationEvent;
	/// <summary>
	/// Raised with an ID when its target is found destroyed; the ID is already freed from both sets
	/// when handlers run.
	/// </summary>
	public static event StopAnimMasterCoroutine animatedObjectIsNullEvent;

	public static float coroutineSpeed;

	/// <summary>
	/// Set only by the Instance getter, so an AnimMaster added to a scene in any other way is not
	/// the one the static methods use.
	/// </summary>
	private static AnimMaster instance;

	/// <summary>
	/// IDs of animations that are still running; generateUniqueID skips any value found here.
	/// </summary>
	private HashSet<int> usedID;
	/// <summary>
	/// Stop requests that their coroutine has not yet seen; StopCoroutine adds an ID only while
	/// that ID is in usedID.
	/// </summary>
	private HashSet<int> stopID;
	/// <summary>
	/// Starts at 0, so the first ID is 1 and real IDs stay apart from the -1 that the camera
	/// methods return.
	/// </summary>
	private int newIDCounter = 0;


	public static AnimMaster Instance
	{
		get
		{
			// Unity's == also reports a destroyed component as null, so once this object is gone
			// the next access builds a new one with empty sets and earlier IDs are unknown.
			if (instance == null)
			{
				GameObject go = new GameObject();
				instance = go.AddComponent<AnimMaster>();

				go.name = "animMaster";

				// Both sets are created only here, right after AddComponent; every other member
				// assumes they exist.
				instance.usedID = new HashSet<int>();
				instance.stopID = new HashSet<int>();
			}

			return instance;
		}
	}

	/// <summary>
	/// The three On helpers raise their event only when it has a subscriber, because invoking a
	/// null event would throw.
	/// </summary>
	private void OnInterruptAnim(int ID)
	{
		if (interruptAnimationEvent != null)
		{
			interruptAnimationEvent(ID);
		}
	}

	private void OnAnimIsNull(int ID)
	{
		if (animatedObjectIsNullEvent != null)
		{
			animatedObjectIsNullEvent(ID);
		}
	}

	private void OnStopAnim(int ID)
	{
		if (stopAnimationEvent != null)
		{
			stopAnimationEvent(ID);
		}
	}


	/// <summary>
	/// Moves the counter past every value still in usedID and claims the result. Example: counter 3
	/// with IDs 4 and 5 still running returns 6 and adds 6 to usedID.
	/// </summary>
	private int generateUniqueID()
	{
		newIDCounter++;
		while (usedID.Contains(newIDCounter))
		{
			newIDCounter++;
		}
		usedID.Add(newIDCounter);

		return newIDCounter;
	}
	/// <summary>
	/// Only records the request; the coroutine notices it after its next frame and stops there.
	/// Unknown or finished IDs, including -1, are ignored.
	/// </summary>
	public static void StopCoroutine(int ID) {
		if (Instance.usedID.Contains(ID)) {
			Instance.stopID.Add(ID);
		}
	}
	/// <summary>
	/// Turns false as soon as a stop is requested, even though the coroutine keeps running until
	/// its next check.
	/// </summary>
	public static bool CoroutineStillAlive(int ID) {
		if (Instance.usedID.Contains(ID) && !Instance.stopID.Contains(ID)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Consumes a pending stop. Removing the ID from usedID also makes the caller's final block,
	/// which tests usedID, skip setting the end value.
	/// </summary>
	private bool Interrupt(int ID)
	{
		if (stopID.Contains(ID))
		{
			usedID.Remove(ID);
			stopID.Remove(ID);
			OnInterruptAnim(ID);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unity's == treats a destroyed GameObject as null, so this catches targets destroyed
	/// mid-animation, frees the ID from both sets and raises the null event.
	/// </summary>
	private bool ObjectIsNull(int ID, GameObject go)
	{
		if (go == null)
		{
			if (usedID.Contains(ID))
			{
				usedID.Remove(ID);
			}
			if (stopID.Contains(ID))
			{
				stopID.Remove(ID);
			}
			OnAnimIsNull(ID);
			return true;
		}
		return false;
	}

	#region ChangeAlphaTo

	public static int ChangeAlphaTo(GameObject go, float fromAlpha, float toAlpha, float time)
	{
		return (Instance.changeAlphaTo(go, fromAlpha, toAlpha, time));
	}
	public static int ChangeAlphaTo(GameObject go, float toAlpha, float time)
	{
		return (Instance.changeAlphaTo(go, toAlpha, time));
	}

	/// <summary>
	/// Reading Renderer.material gives this renderer its own material instance, so the fade does
	/// not change other objects that shared the material.
	/// </summary>
	private int changeAlphaTo(GameObject go, float fromAlpha, float toAlpha, float time)
	{
		Color col = go.GetComponent<Renderer>().material.color;
		col.a = fromAlpha;

		go.GetComponent<Renderer>().material.color = col;

		int ID = generateUniqueID();

		StartCoroutine(animChangeAlphaTo(go, toAlpha, time, ID));

		return ID;
	}
	private int changeAlphaTo(GameObject go, float toAlpha, float time)
	{
		int ID = generateUniqueID();

		StartCoroutine(animChangeAlphaTo(go, toAlpha, time, ID));

		return ID;
	}

	#endregion

	#region ChangeCameraOrtographicSize

	public static int ChangeCameraOrtographicSize(Camera cam, float fromSize, float toSize, float time)
	{
		return (Instance.changeCameraOrtographicSize(cam, fromSize, toSize, time));
	}
	public static int ChangeCameraOrtographicSize(Camera cam, float toSize, float time)
	{
		return (Instance.changeCameraOrtographicSize(cam, toSize, time));
	}

	/// <summary>
	/// For a perspective camera this returns -1 without starting a coroutine or using an ID, and
	/// fromSize is not applied.
	/// </summary>
	private int changeCameraOrtographicSize(Camera cam, float fromSize, float toSize, float time)
	{
		if (cam.orthographic)
		{
			cam.orthographicSize = fromSize;

			int ID = generateUniqueID();

			StartCoroutine(animChangeCameraOrtSize(cam, toSize, time, ID));

			return ID;
		}
		return -1;
	}
	private int changeCameraOrtographicSize(Camera cam, float toSize, float time)
	{
		if (cam.orthographic)
		{
			int ID = generateUniqueID();

			StartCoroutine(animChangeCameraOrtSize(cam, toSize, time, ID));

			return ID;
		}
		return -1;
	}

	#endregion

	#region ScaleFromTo

	public static int ScaleFromTo(GameObject go, Vector3 fromScale, Vector3 toScale, float time)
	{
		return (Instance.scaleFromTo(go, fromScale, toScale, time));
	}
	public static int ScaleTo(GameObject go, Vector3 toScale, float time)
	{
		return (Instance.scaleTo(go, toScale, time));
	}

	/// <summary>
	/// Works on localScale, so the sizes are relative to the parent's scale.
	/// </summary>
	private int scaleFromTo(GameObject go, Vector3 fromScale, Vector3 toScale, float time)
	{
		go.transform.localScale = fromScale;

		int ID = generateUniqueID();

		StartCoroutine(animScaleTo(go, toScale, time, ID));

		return ID;
	}
	private int scaleTo(GameObject go, Vector3 toScale, float time)
	{
		int ID = generateUniqueID();

		StartCoroutine(animScaleTo(go, toScale, time, ID));

		return ID;
	}

	#endregion

	#region MoveFromTo

	public static int MoveFromTo(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time)
	{
		return (Instance.moveFromTo(go, fromPosition, toPosition, time));
	}
	public static int MoveTo(GameObject go, Vector3 toPosition, float time)
	{
		return (Instance.moveTo(go, toPosition, time));
	}
	/// <summary>
	/// wait counts inside time: the move itself takes time - wait seconds, and the pause comes
	/// before it when waitOnStart is true and after it otherwise.
	/// </summary>
	public static int MoveTo(GameObject go, Vector3 toPosition, float time, float wait, bool waitOnStart)
	{
		return (Instance.moveTo(go, toPosition, time, wait, waitOnStart));
	}

	/// <summary>
	/// The local variants animate localPosition, so the positions are in the parent's space.
	/// </summary>
	public static int MoveLocalFromTo(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time)
	{
		return (Instance.moveLocalFromTo(go, fromPosition, toPosition, time));
	}
	public static int MoveLocalTo(GameObject go, Vector3 toPosition, float time)
	{
		return (Instance.moveLocalTo(go, toPosition, time));
	}

	/// <summary>
	/// The overloads without fromPosition pass the current position, so curveMove's reset leaves
	/// the object where it is.
	/// </summary>
	public static int CurveMove(GameObject go, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		return (Instance.curveMove(go, go.transform.position, toPosition, time, deviation, direction));
	}
	public static int CurveMove(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		return (Instance.curveMove(go, fromPosition, toPosition, time, deviation, direction));
	}
	public static int CurveLocalMove(GameObject go, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		return (Instance.curveLocalMove(go, go.transform.localPosition, toPosition, time, deviation, direction));
	}
	public static int CurveLocalMove(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		return (Instance.curveLocalMove(go, fromPosition, toPosition, time, deviation, direction));
	}

	private int moveFromTo(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time)
	{
		go.transform.position = fromPosition;

		int ID = generateUniqueID();

		// StartCoroutine runs the coroutine up to its first yield at once, so the coroutine reads
		// the position set above as its start.
		StartCoroutine(animMoveTo(go, toPosition, time, ID));

		return ID;
	}
	private int moveTo(GameObject go, Vector3 toPosition, float time)
	{
		int ID = generateUniqueID();

		StartCoroutine(animMoveTo(go, toPosition, time, ID));

		return ID;
	}
	private int moveTo(GameObject go, Vector3 toPosition, float time, float wait, bool waitOnStart)
	{
		int ID = generateUniqueID();

		StartCoroutine(animMoveToWithWait(go, toPosition, time, ID, wait, waitOnStart));

		return ID;
	}
	private int moveLocalFromTo(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time)
	{
		go.transform.localPosition = fromPosition;

		int ID = generateUniqueID();

		StartCoroutine(animMoveLocalTo(go, toPosition, time, ID));

		return ID;
	}
	private int moveLocalTo(GameObject go, Vector3 toPosition, float time)
	{
		int ID = generateUniqueID();

		StartCoroutine(animMoveLocalTo(go, toPosition, time, ID));

		return ID;
	}
	private int curveMove(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		go.transform.position = fromPosition;

		int ID = generateUniqueID();

		StartCoroutine(animCurveMove(false, go, toPosition, time, deviation, direction, ID));

		return ID;
	}
	private int curveLocalMove(GameObject go, Vector3 fromPosition, Vector3 toPosition, float time, float deviation, Vector3 direction)
	{
		go.transform.localPosition = fromPosition;

		int ID = generateUniqueID();

		StartCoroutine(animCurveMove(true, go, toPosition, time, deviation, direction, ID));

		return ID;
	}

	#endregion

	#region Rotate

	public static int Rotate(GameObject go, Quaternion fromRotation, Quaternion toRotation, float time)
	{
		return (Instance.rotate(go, fromRotation, toRotation, time));
	}
	public static int Rotate(GameObject go, Quaternion toRotation, float time)
	{
		return (Instance.rotate(go, go.transform.localRotation, toRotation, time));
	}
	/// <summary>
	/// relativePoint and axis go to Transform.RotateAround, which takes them in world space.
	/// </summary>
	public static int RotateTowardsToPoint(GameObject go, Vector3 axis, Vector3 relativePoint, float angle, float time)
	{
		return (Instance.rotateTowardsToPoint(go, axis, relativePoint, angle, time));
	}

	/// <summary>
	/// Works on localRotation, so both rotations are relative to the parent.
	/// </summary>
	public int rotate(GameObject go, Quaternion fromQuaternion, Quaternion toQuaternion, float time)
	{
		go.transform.localRotation = fromQuaternion;

		int ID = generateUniqueID();

		StartCoroutine(animRotate(go, toQuaternion, time, ID));

		return ID;
	}

	public int rotateTowardsToPoint(GameObject go, Vector3 axis, Vector3 point, float angle, float time)
	{
		int ID = generateUniqueID();

		StartCoroutine(animRotateTowardPoint(go, axis, point, angle, time, ID));

		return ID;
	}

	#endregion


	#region Coroutines

	/// <summary>
	/// col keeps the RGB read here, so each frame writes those start colours back with the new
	/// alpha, overwriting colour changes made elsewhere during the fade.
	/// </summary>
	private IEnumerator animChangeAlphaTo(GameObject go, float toAlpha, float time, int ID)
	{
		// realtimeSinceStartup ignores Time.timeScale, so these tweens keep running while the game
		// is slowed or paused that way.
		float startCoroutineTime = Time.realtimeSinceStartup;
		Color col = go.GetComponent<Renderer>().material.color;
		float startAlpha = col.a;

		// With time at or below zero the loop never runs and the final block sets the end value at
		// once.
		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			// The destroyed check runs first, so a pending stop on a destroyed target is cleared
			// by ObjectIsNull and only the null event fires.
			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			// The time test runs before the yield, so the last pass can see elapsed time past the
			// duration. Mathf.Lerp clamps t: with time 0.5 and elapsed 0.52, t is 1.04 and is
			// clamped to 1.
			col.a = Mathf.Lerp(startAlpha, toAlpha, (Time.realtimeSinceStartup - startCoroutineTime) / time);
			go.GetComponent<Renderer>().material.color = col;
		}
		// Reached with the ID still present only after a normal finish, since both early exits
		// removed it. t of 1 lands exactly on the end value even if the last frame fell short.
		if (usedID.Contains(ID))
		{
			col.a = Mathf.Lerp(startAlpha, toAlpha, 1);
			go.GetComponent<Renderer>().material.color = col;
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	private IEnumerator animChangeCameraOrtSize(Camera cam, float toSize, float time, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		float startSize = cam.orthographicSize;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			// cam may have been destroyed during the wait, so the null test runs before
			// cam.gameObject is read, which would throw on a destroyed camera.
			if (ObjectIsNull(ID, cam == null ? null : cam.gameObject) || Interrupt(ID))
			{
				break;
			}

			cam.orthographicSize = Mathf.Lerp(startSize, toSize, (Time.realtimeSinceStartup - startCoroutineTime) / time);
		}
		if (usedID.Contains(ID))
		{
			cam.orthographicSize = Mathf.Lerp(startSize, toSize, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	private IEnumerator animScaleTo(GameObject go, Vector3 toScale, float time, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		Vector3 startScale = go.transform.localScale;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			go.transform.localScale = Vector3.Lerp(startScale, toScale, (Time.realtimeSinceStartup - startCoroutineTime) / time);
		}
		if (usedID.Contains(ID))
		{
			go.transform.localScale = Vector3.Lerp(startScale, toScale, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	private IEnumerator animMoveTo(GameObject go, Vector3 toPos, float time, int ID)
	{

		float startCoroutineTime = Time.realtimeSinceStartup;
		Vector3 startPos = go.transform.position;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			go.transform.position = Vector3.Lerp(startPos, toPos, (Time.realtimeSinceStartup - startCoroutineTime) / time);
		}
		if (usedID.Contains(ID))
		{
			go.transform.position = Vector3.Lerp(startPos, toPos, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}
	private IEnumerator animMoveToWithWait(GameObject go, Vector3 toPos, float time, int ID, float wait, bool waitOnStart)
	{
		// WaitForSeconds counts scaled time, unlike the real-time clock that drives the move, so
		// Time.timeScale stretches the pause but not the move.
		if (waitOnStart)
		{
			yield return new WaitForSeconds(wait);
		}

		float startCoroutineTime = Time.realtimeSinceStartup;
		// The target may be destroyed during the opening wait, so the start position is read only
		// from a live object; the check below then frees the ID.
		Vector3 startPos = go != null ? go.transform.position : Vector3.zero;

		if (!ObjectIsNull(ID, go) && !Interrupt(ID))
		{
			// Example: time 3 and wait 1 give a 2 s move. If time is not above wait, the loop
			// never runs and the end value is set below.
			while (Time.realtimeSinceStartup - startCoroutineTime < time - wait)
			{
				yield return new WaitForEndOfFrame();

				if (ObjectIsNull(ID, go) || Interrupt(ID))
				{
					break;
				}

				go.transform.position = Vector3.Lerp(startPos, toPos, (Time.realtimeSinceStartup - startCoroutineTime) / (time - wait));
			}
		}
		// Interrupt is evaluated before the waitOnStart test, so a stop pending here is consumed
		// even when no closing pause follows. Otherwise, without waitOnStart, the object holds its
		// end position for wait seconds.
		if (usedID.Contains(ID) && !Interrupt(ID) && !waitOnStart)
		{
			yield return new WaitForSeconds(wait);
			// Handles a stop requested during the pause, which skips the final block; a target
			// destroyed during the pause raises the null event instead.
			if (!ObjectIsNull(ID, go))
			{
				Interrupt(ID);
			}
		}
		// Snaps to toPos and raises the stop event only when neither a stop nor a destroyed target
		// ended the run.
		if (usedID.Contains(ID))
		{
			go.transform.position = Vector3.Lerp(startPos, toPos, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}
	private IEnumerator animMoveLocalTo(GameObject go, Vector3 toPos, float time, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		Vector3 startPos = go.transform.localPosition;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			go.transform.localPosition = Vector3.Lerp(startPos, toPos, (Time.realtimeSinceStartup - startCoroutineTime) / time);
		}
		if (usedID.Contains(ID))
		{
			go.transform.localPosition = Vector3.Lerp(startPos, toPos, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	private IEnumerator animCurveMove(bool isLocal, GameObject go, Vector3 toPos, float time, float deviation, Vector3 direction, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		Vector3 startPos = isLocal ? go.transform.localPosition : go.transform.position;

		// Normalising makes deviation the peak offset in units whatever the length of direction; a
		// zero direction stays zero and gives a straight path.
		direction = direction.normalized;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			// sin(progress * PI) is 0 at both ends and 1 halfway, so the path bows out by
			// deviation at the midpoint. Example: from (0,0,0) to (10,0,0) with deviation 2 and
			// direction up, at progress 0.5 the object is at (5,2,0).
			float progress = (Time.realtimeSinceStartup - startCoroutineTime) / time;
			if (!isLocal)
			{
				go.transform.position = Vector3.Lerp(startPos, toPos, progress) + direction * deviation * Mathf.Sin(progress * Mathf.PI);
			}
			else
			{
				go.transform.localPosition = Vector3.Lerp(startPos, toPos, progress) + direction * deviation * Mathf.Sin(progress * Mathf.PI);
			}
		}
		if (usedID.Contains(ID))
		{
			// At progress 1 the sine term is zero up to float rounding, so the object ends on
			// toPos.
			float progress = 1;
			if (!isLocal)
			{
				go.transform.position = Vector3.Lerp(startPos, toPos, progress) + direction * deviation * Mathf.Sin(progress * Mathf.PI);
			}
			else
			{
				go.transform.localPosition = Vector3.Lerp(startPos, toPos, progress) + direction * deviation * Mathf.Sin(progress * Mathf.PI);
			}
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}


	private IEnumerator animRotate(GameObject go, Quaternion toRotation, float time, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		Quaternion startRotation = go.transform.localRotation;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}
			else
			{
				// Quaternion.Lerp clamps t to 0..1 and normalises the result.
				go.transform.localRotation = Quaternion.Lerp(startRotation, toRotation, (Time.realtimeSinceStartup - startCoroutineTime) / time);
			}
		}
		if (usedID.Contains(ID))
		{
			go.transform.localRotation = Quaternion.Lerp(startRotation, toRotation, 1);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	private IEnumerator animRotateTowardPoint(GameObject go, Vector3 axis, Vector3 point, float angle, float time, int ID)
	{
		float startCoroutineTime = Time.realtimeSinceStartup;
		float actualAngle = 0;

		while (Time.realtimeSinceStartup - startCoroutineTime < time)
		{
			yield return new WaitForEndOfFrame();

			if (ObjectIsNull(ID, go) || Interrupt(ID))
			{
				break;
			}

			// Steps use Time.deltaTime, which is scaled time, while the loop ends on real time.
			// Each frame turns its share of angle: angle 90 and time 2 with a 0.02 s frame turn
			// 0.9 degrees.
			float periodAngle = Time.deltaTime / time * angle;
			actualAngle += periodAngle;

			go.transform.RotateAround(point, axis, periodAngle);
		}
		if (usedID.Contains(ID))
		{
			// Turns by whatever is left, so the total equals angle. Example: if the frames added
			// up to 93 of 90 degrees, this turns back 3. An interrupted run gets no correction.
			go.transform.RotateAround(point, axis, angle - actualAngle);
			usedID.Remove(ID);

			OnStopAnim(ID);
		}
	}

	#endregion

}
