/*
 * Checks the components that fit GUI elements to the screen, the word-wrapping font layout, and
 * the screen-size change event. The GUI camera shows 10 units vertically, and the 1280x720 screen
 * sets the visible width. Each expected size or position below is worked out from those two
 * figures.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class ScreenTests : UiTest
	{
		/// <summary>
		/// Half the visible width: half height 5 times aspect 1280/720, about 8.889 units.
		/// </summary>
		const float HalfWidth = 5f * 1280f / 720f;

		/// <summary>
		/// Compares vectors within 0.001 so float error from the camera maths does not fail the
		/// checks.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " but was " + actual);
		}

		[Fact]
		public void ElementsStretchToTheScreenAndSitInItsCornersAndAnchors()
		{
			GuiCamera();
			GameObject box = Inactive("Backdrop", typeof(BoxCollider), typeof(StretchBoxColliderToScreen));
			box.GetComponent<StretchBoxColliderToScreen>().margin = new Vector2(1f, 0.5f);
			GameObject border = Inactive("Frame", typeof(exSpriteBorder), typeof(StretchBorderToScreen));
			GameObject wide = Inactive("Wide", typeof(BoxCollider), typeof(StretchColliderToScreen));
			GameObject backdrop = Inactive("Backdrop", typeof(MeshFilter), typeof(MeshRenderer), typeof(StretchScaleToScreen));
			backdrop.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)) };
			GameObject corner = Inactive("Pause", typeof(BoxCollider), typeof(CorneredElement));
			corner.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0f);
			CorneredElement cornered = corner.GetComponent<CorneredElement>();
			cornered.screenEdgePosition = ScreenEdgePosition.TopRight;
			cornered.margin = new Vector2(0.5f, 0.5f);
			cornered.placeByCollider = true;
			foreach (GameObject go in new[] { box, border, wide, backdrop, corner }) go.SetActive(true);
			GameObject anchored = new GameObject("Hint");
			anchored.transform.position = new Vector3(3f, 3f, 2f);

			PlayerLoop.Frame();
			anchored.transform.ScreenPlacement(ScreenPosition.LowerLeft, Cam);

			// Full screen less the margin on each side: width 2*8.889 - 2*1 and height 10 - 2*0.5
			// = 9.
			Near(new Vector3(2f * HalfWidth - 2f, 9f, 0f), box.GetComponent<BoxCollider>().size);
			// The border is measured at 10 per world unit, so the full screen is about 177.8 wide
			// and 10*10 = 100 high.
			Assert.Equal(2f * HalfWidth * 10f, border.GetComponent<exSpriteBorder>().width, 3);
			Assert.Equal(100f, border.GetComponent<exSpriteBorder>().height, 3);
			Near(new Vector3(2f * HalfWidth, 10f, 1f), wide.GetComponent<BoxCollider>().size);
			Near(new Vector3(2f * HalfWidth, 10f, 1f), backdrop.transform.localScale);
			// TopRight by collider: the 2x2 collider's half size 1 plus margin 0.5 gives x = 8.889
			// - 1.5 and y = 5 - 1.5 = 3.5.
			Near(new Vector3(HalfWidth - 1.5f, 3.5f, 0f), corner.transform.position);
			Assert.True(cornered.WasPlaced);
			// LowerLeft moves x and y to the bottom-left screen corner while the object's z of 2
			// is kept.
			Near(new Vector3(-HalfWidth, -5f, 2f), anchored.transform.position);
		}

		[Fact]
		public void FontLayoutWrapsWordsIntoRowsAndShrinksPastMaxRows()
		{
			GameObject go = new GameObject("Story", typeof(exSpriteFont), typeof(exSpriteFontLayout));
			exSpriteFontLayout layout = go.GetComponent<exSpriteFontLayout>();
			layout.MaxWidth = 160f;
			// With a 160 width limit the text breaks into three rows, one more than maxRows
			// allows.
			layout.maxRows = 2;
			PlayerLoop.Frame();

			layout.text = "park the car in the bay";

			Assert.Equal("park the \ncar in \nthe bay", layout.text);
			Assert.Equal(3, layout.Rows);
			// Three rows against a limit of two gives the expected scale 2/3.
			Assert.Equal(2f / 3f, layout.SetFontScale().x, 3);
		}

		[Fact]
		public void ScreenChangeHandlerReportsANewResolutionOnce()
		{
			new GameObject("Screen", typeof(ScreenChangeHandler));
			int changes = 0;
			System.Action count = () => changes++;
			ScreenChangeHandler.ScreenSizeChanged += count;
			try
			{
				// Two frames first so the handler records the starting size; then three frames
				// after the change, to show the event fires once and not on every frame.
				PlayerLoop.Frames(2);
				UnityEngine.Screen.width = 1920;
				UnityEngine.Screen.height = 1080;
				PlayerLoop.Frames(3);
			}
			finally
			{
				ScreenChangeHandler.ScreenSizeChanged -= count;
				UnityEngine.Screen.width = 1280;
				UnityEngine.Screen.height = 720;
			}
			Assert.Equal(1, changes);
		}
	}
}
