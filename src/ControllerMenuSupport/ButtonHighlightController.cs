/*
 * Draws a frame around the selected menu button and animates it toward each new button.
 * UpdateHighlight stores a target centre and size from the button's bounds and turns on Update.
 * Update eases position, frame size and tint toward that target, then switches itself off once
 * close enough. Menu, scene-load and button-deactivation events show or hide the whole object
 * through EnableHighlight and DisableHighlight. The object is detached and kept across scene
 * loads, so it re-binds its border to the new main camera after each load.
 */
namespace ControllerMenuSupport
{
	using UnityEngine;
	using System.Collections;

	public class ButtonHighlightController : MonoBehaviour
	{
		/// <summary>
		/// Added to both frame dimensions after the bounds are scaled, giving a fixed margin around
		/// every button.
		/// </summary>
		public float addScaleFactor = 0.0f;
		public Sound highlightSwitchSound;

		private exSpriteBorder border;
		private Transform trans;
		private Vector2 targetScale;
		private Vector2 currentScale;
		private Vector3 currentPosition;
		private Vector3 targetPosition;
		private GameObject gObj;
		/// <summary>
		/// Tint read from the border at startup; the frame fades back to it after showing
		/// movingColor during a long jump.
		/// </summary>
		private Color activeColor;

		/// <summary>
		/// Real-time stamp of the last UpdateHighlight; the easing factor grows from it, so the
		/// animation also runs while Time.timeScale is zero.
		/// </summary>
		private float highlightStartTime;
		private float timeSinceHighlight;
		/// <summary>
		/// Game time of the last long jump, used to throttle the switch sound.
		/// </summary>
		private float lastPlayedSoundTime;

		public float zPosOffset = -0.5f;
		public float boarderScaleFactor = 200;
		private float speed = 4;
		private Color movingColor = new Color (0.5f, 0.5f, 0.5f, 0.5f);
		/// <summary>
		/// Starts true so the first UpdateHighlight activates the object.
		/// </summary>
		private bool highlightIsDisabled = true;
		/// <summary>
		/// Lets the first highlight snap into place instead of sliding from wherever the object
		/// happened to start.
		/// </summary>
		private bool firstHighlightSet = true;

		private IEnumerator waitForListCoroutine;

		// =================== MONO ===================
		private void Awake ()
		{
			trans = transform;
			gObj = gameObject;
			border = GetComponent<exSpriteBorder> ();
			activeColor = border.color;

			// Update stays off until UpdateHighlight supplies a target.
			enabled = false;
			// DontDestroyOnLoad only keeps root objects, so the frame is detached from its parent
			// first.
			transform.parent = null;

			MenuManager.Instance.MenuOpened += HandleMenuOpened;
			MenuManager.Instance.MenuClose += HandleMenuClose;
			MenuManager.Instance.MenuClosed += HandleMenuClosed;

			DontDestroyOnLoad (gameObject);

			UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
			UnitySceneManager.LoadSceneStarted += HandleLoadSceneStarted;
			ControllerMenuSupportAgent.AllButtonsDeactivate += HandleAllButtonsDeactivate;
		}

		private void OnDestroy()
		{
			if (MenuManager.Instance != null)
			{
				MenuManager.Instance.MenuOpened -= HandleMenuOpened;
				MenuManager.Instance.MenuClose -= HandleMenuClose;
				MenuManager.Instance.MenuClosed -= HandleMenuClosed;
			}

			UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
			UnitySceneManager.LoadSceneStarted -= HandleLoadSceneStarted;
			ControllerMenuSupportAgent.AllButtonsDeactivate -= HandleAllButtonsDeactivate;
		}

		private void Update ()
		{
			timeSinceHighlight = Time.realtimeSinceStartup - highlightStartTime;

			// The factor is elapsed time times speed, clamped to 1 by Lerp. With speed 4, 0.1 s
			// gives 0.4, and anything past 0.25 s lands on the target. Lerping from the current
			// value each frame also makes the approach ease out.
			currentPosition = Vector3.Lerp (currentPosition, targetPosition, timeSinceHighlight * speed);
			currentPosition.z += zPosOffset;
			trans.position = currentPosition;

			currentScale = Vector2.Lerp (currentScale, targetScale, timeSinceHighlight * speed);
			SetBoarderDimensions (currentScale);

			// The tint uses a quarter of that rate, so it fully returns to activeColor only after
			// one second, unless the snap below ends the animation sooner.
			border.color = Color.Lerp (border.color, activeColor, timeSinceHighlight * 0.25f * speed);

			// Distances are taken in 2D, so the z offset added to the position does not stop the
			// check from passing.
			if (Vector2.Distance (trans.position, targetPosition) < 0.1f && Vector2.Distance (currentScale, targetScale) < 0.1f) {
				currentPosition = targetPosition;
				currentPosition.z += zPosOffset;
				trans.position = currentPosition;
				SetBoarderDimensions (targetScale);
				border.color = activeColor;
				// Per-frame work stops until the next target arrives.
				enabled = false;
			}
		}

		// =================== PRIVATE ===================
		private void HandleTouchBlockingStateChanged (bool blockTouches)
		{
			if (MenuManager.Instance.CurrentMenu != null || MenuManager.Instance.CurrentPopupMenu != null)
			{
				if (blockTouches)
				{
					DisableHighlight ();
				}
				else
				{
					EnableHighlight ();
				}
			}
		}

		private void HandleMenuClose (MenuWindow menuWindow)
		{
			DisableHighlight ();
		}

		private void HandleMenuClosed (MenuWindow menuWindow)
		{
			// Only closing a popup re-shows the highlight, and only when a popup or a regular menu
			// is still open beneath it; the preceding close event has already hidden it.
			if (menuWindow.windowType == MenuWindowType.PopupWindow)
			{
				// ak je zatvoreny, ale otvereny je popup
				if (MenuManager.Instance.CurrentPopupMenu != null)
				{
					EnableHighlight ();
				}
				// ak je zatvoreny, ale otvereny je menu
				else if (MenuManager.Instance.CurrentMenu != null)
				{
					EnableHighlight ();
				}
			}
		}

		private void HandleMenuOpened (MenuWindow menuWindow)
		{
			EnableHighlight ();
		}

		private void HandleLoadSceneFinished (string sceneName)
		{
			// The border renders through a camera, and the main camera is replaced with each scene
			// while this object survives.
			border.renderCamera = Camera.main;
		}

		private void HandleLoadSceneStarted (string sceneName)
		{
			DisableHighlight ();
		}

		private void HandleAllButtonsDeactivate ()
		{
			DisableHighlight ();
		}

		public void UpdateHighlight (Bounds bounds)
		{
			if (highlightIsDisabled)
				EnableHighlight ();

			targetPosition = bounds.center;
			// Extents are half-sizes: for extents (1, 0.5), the default factor 200 and no margin,
			// the target frame is 200 by 100.
			targetScale = bounds.extents * boarderScaleFactor;
			targetScale += new Vector2(addScaleFactor, addScaleFactor);
			// Restarting the clock resets the easing, so each move begins slowly from the current
			// state.
			highlightStartTime = Time.realtimeSinceStartup;
			enabled = true;

			if (firstHighlightSet) {
				firstHighlightSet = false;
				currentPosition = targetPosition;
				currentPosition.z += zPosOffset;
				trans.position = currentPosition;
			}
			else if (Vector2.Distance (trans.position, targetPosition) > 0.5f) // border sa hybe
			{
				// Jumps longer than 0.5 units in the plane grey the frame and may play the switch
				// sound; short moves stay silent.
				border.color = movingColor;
				// The timestamp below is refreshed on every long jump even when no sound plays, so
				// a chain of jumps less than 0.05 s apart stays silent after its first.
				if (Time.time - lastPlayedSoundTime > 0.05f) // privela vela hybanie znizit zvuk switcheru
				{
					AudioManager.Instance.Play (highlightSwitchSound);
				}

				lastPlayedSoundTime = Time.time;
			}
		}

		public void EnableHighlight ()
		{
			highlightIsDisabled = false;
			gObj.SetActive (true);
		}

		public void DisableHighlight ()
		{
			highlightIsDisabled = true;
			gObj.SetActive (false);
		}

		/// <summary>
		/// Sets the boarder dimensions on both axis.
		/// </summary>
		/// <param name="size">Size.</param>
		private void SetBoarderDimensions (Vector2 size)
		{
			border.width = size.x;
			border.height = size.y;
		}
	}
}
