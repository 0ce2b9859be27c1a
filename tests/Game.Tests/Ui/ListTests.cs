/*
 * Tests for sliding lists and their helpers: a horizontal SlideList paged by drags, flicks and an
 * indicator, the older PMGUI list, a grid that places children, clipping tied to the visible area,
 * and a mission list built from level data. Each page is one visible area wide. With a 6-unit
 * area, pages sit at x 0, 6 and 12, and turning one page moves the list's parent to x −6.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class ListTests : UiTest
	{
		/// <summary>
		/// Sets the area, horizontal alignment and rightward direction while the object is
		/// inactive, then activates it.
		/// </summary>
		SlideList List(Vector2 area)
		{
			GameObject go = Inactive("List", typeof(BoxCollider), typeof(ObserverCollider), typeof(SlideList));
			SlideList list = go.GetComponent<SlideList>();
			list.visibleArea = area;
			list.alignment = Alignment.Horizontal;
			list.direction = Direction.Right;
			go.SetActive(true);
			return list;
		}

		ListManager Pages(SlideList list, params string[] names)
		{
			GameObject go = Inactive("Pages");
			// Children are created in the given order, but the list is expected to hold them
			// sorted by name, as the first test checks.
			foreach (string name in names) new GameObject(name).transform.parent = go.transform;
			ListManager manager = go.AddComponent<ListManager>();
			manager.list = list;
			go.SetActive(true);
			return manager;
		}

		[Fact]
		public void DraggingTheListSnapsToTheNextPageAndReportsTheFocus()
		{
			GuiCamera();
			SlideList list = List(new Vector2(6f, 3f));
			List<string> focus = new List<string>();
			list.FocusChange += e => focus.Add(e.name);
			Pages(list, "Page2", "Page0", "Page1");
			PlayerLoop.Frame();
			Assert.Equal(new[] { "Page0", "Page1", "Page2" }, list.elements.ConvertAll(e => e.name));
			Assert.Equal(new[] { 0f, 6f, 12f }, list.elements.ConvertAll(e => e.transform.localPosition.x));
			// Clears focus reports from setup so only the drag's focus change is checked.
			focus.Clear();

			// A slow 3.5-unit leftward drag over 20 frames is expected to land on page 1 at −6.
			// The theory below shows a slow 1.5-unit drag staying put.
			Drag(new Vector3(1f, 0f, 0f), new Vector3(-2.5f, 0f, 0f), 20);
			PlayerLoop.Seconds(1f);

			Assert.Equal(-6f, list.parent.localPosition.x, 2);
			Assert.Equal(new[] { "Page1" }, focus);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// A slow 1.5-unit drag over 20 frames stays at 0. The same distance in 2 frames counts as
		/// a flick and turns to −6. A rightward flick from the first page stays at 0 because there
		/// is no earlier page.
		/// </summary>
		[Theory]
		[InlineData(1.5f, 20, 0f)]
		[InlineData(1.5f, 2, -6f)]
		[InlineData(-1.5f, 2, 0f)]
		public void ShortDragStaysButAFlickTurnsOnePageWithinTheBounds(float distance, int frames, float page)
		{
			GuiCamera();
			SlideList list = List(new Vector2(6f, 3f));
			Pages(list, "A", "B", "C");
			PlayerLoop.Frame();

			Drag(new Vector3(1.5f, 0f, 0f), new Vector3(1.5f - distance, 0f, 0f), frames);
			PlayerLoop.Seconds(1f);

			// Compared to two decimal places because the snap ends on a float position.
			Assert.Equal(page, list.parent.localPosition.x, 2);
		}

		[Fact]
		public void AWheelFlickedPastItsLastElementStaysOnIt()
		{
			GuiCamera();
			SlideList list = List(new Vector2(6f, 3f));
			// In wheel mode with rotation bounds, starting on the last of three elements, a
			// 1.5-unit leftward flick must leave the current element at 2 without throwing.
			list.movementBounds = SlideList.ElementMovementBounds.Rotation;
			list.slideMode = SlideList.SlideMode.Wheel;
			Pages(list, "A", "B", "C");
			PlayerLoop.Frame();
			list.SetCurrentElement(2, false);

			Drag(new Vector3(1.5f, 0f, 0f), new Vector3(0f, 0f, 0f), 2);
			PlayerLoop.Seconds(1f);

			Assert.Empty(PlayerLoop.Exceptions);
			Assert.Equal(2, list.CalculateCurrentElement());
		}

		[Fact]
		public void ElementIndicatorShowsOnePageDotPerElementAndMarksTheFocusedOne()
		{
			GuiCamera();
			SlideList list = List(new Vector2(6f, 3f));
			// Three dots are expected under the dots object, one per page, built from this model
			// button. The Next button is already a child of the dots object.
			GameObject model = Touchable("Dot", new Vector3(0f, -4f, 0f), new Vector3(0.4f, 0.4f, 0f), typeof(ObserverCollider), typeof(SwitchButton));
			GameObject next = Touchable("Next", new Vector3(0f, -4f, 0f), new Vector3(0.4f, 0.4f, 0f), typeof(ObserverCollider), typeof(Button));
			GameObject dots = Inactive("Dots");
			dots.transform.position = new Vector3(0f, -4f, 0f);
			next.transform.parent = dots.transform;
			next.SetActive(true);
			ElementIndicator indicator = dots.AddComponent<ElementIndicator>();
			indicator.slideList = list;
			indicator.indicatorModel = model.GetComponent<SwitchButton>();
			indicator.buttonNext = next.GetComponent<Button>();
			dots.SetActive(true);
			Pages(list, "A", "B", "C");
			PlayerLoop.Frame();
			SwitchButton[] dot = dots.GetComponentsInChildren<SwitchButton>();
			Assert.Equal(3, dot.Length);
			Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(dot, d => d.State));

			// Next turns one page, so the list sits at −6 and the second dot is on.
			Tap(next.transform.position);
			PlayerLoop.Seconds(1f);
			Assert.Equal(-6f, list.parent.localPosition.x, 2);
			Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(dot, d => d.State));

			// Jumping to the last element without animation updates the dots at once and hides
			// Next, since no later page exists.
			list.SetCurrentElement(2, false);
			Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(dot, d => d.State));
			Assert.False(next.activeSelf);
		}

		[Fact]
		public void PlaceChildrenOnGridFillsTheCellsRowByRowInNameOrder()
		{
			// Each child's 2-by-2 bounds in a 6-by-4 box give three columns at x −2, 0 and 2 and
			// two rows at y 1 and −1. Children added as D, B, A, C fill the rows in name order, so
			// D starts the second row. The zero depth offset keeps z at 0.
			GameObject go = Inactive("Grid", typeof(BoxCollider), typeof(Grid), typeof(PlaceChildrenOnGrid));
			go.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 0f);
			go.GetComponent<Grid>().depthElementOffset = 0f;
			foreach (string name in new[] { "D", "B", "A", "C" })
			{
				GameObject child = new GameObject(name);
				BoundsObject bounds = child.AddComponent<BoundsObject>();
				bounds.boundsMode = BoundsObject.BoundsCalculation.BoundsRelative;
				bounds.bounds = new Bounds(Vector3.zero, new Vector3(2f, 2f, 0f));
				child.transform.parent = go.transform;
			}
			go.SetActive(true);
			PlayerLoop.Frame();

			Dictionary<string, Vector3> at = new Dictionary<string, Vector3>();
			foreach (Transform child in go.transform) at[child.name] = child.position;
			Assert.Equal(new Vector3(-2f, 1f, 0f), at["A"]);
			Assert.Equal(new Vector3(0f, 1f, 0f), at["B"]);
			Assert.Equal(new Vector3(2f, 1f, 0f), at["C"]);
			Assert.Equal(new Vector3(-2f, -1f, 0f), at["D"]);
		}

		[Fact]
		public void ListElementClippingFollowsTheVisibleArea()
		{
			GuiCamera();
			SlideList list = List(new Vector2(6f, 3f));
			// Adding the clipping helper is expected to give the list an exClipping sized from the
			// current 6-unit width.
			ListElementClipping clip = list.gameObject.AddComponent<ListElementClipping>();
			exClipping clipping = list.GetComponent<exClipping>();
			Assert.Equal(6f, clipping.width);

			// Setting the VisibleArea property, not the field, is expected to resize the clipping
			// to 8 by 2.
			list.VisibleArea = new Vector2(8f, 2f);

			Assert.Equal(8f, clipping.width);
			Assert.Equal(2f, clipping.height);
		}

		[Fact]
		public void PmguiListPagesByDragToo()
		{
			GuiCamera();
			GameObject go = Inactive("OldList", typeof(BoxCollider), typeof(ObserverCollider), typeof(SlideListPMGUI));
			SlideListPMGUI list = go.GetComponent<SlideListPMGUI>();
			list.visibleArea = new Vector2(6f, 3f);
			list.direction = Direction.Right;
			go.SetActive(true);
			GameObject pages = Inactive("OldPages");
			foreach (string name in new[] { "A", "B", "C" }) new GameObject(name).transform.parent = pages.transform;
			pages.AddComponent<ListManagerPMGUI>().list = list;
			pages.SetActive(true);
			int focus = -1;
			list.FocusChange += i => focus = i;
			PlayerLoop.Frame();

			// The same slow 3.5-unit drag as in the first test must also turn the PMGUI list one
			// page.
			Drag(new Vector3(1f, 0f, 0f), new Vector3(-2.5f, 0f, 0f), 20);
			PlayerLoop.Seconds(1f);

			Assert.Equal(-6f, list.parent.localPosition.x, 2);
			// Either 1 or −1 passes this check.
			Assert.Equal(1, System.Math.Abs(focus));
		}

		[Fact]
		public void LevelListBuildsAPageOfMissionButtonsFromTheLevelData()
		{
			GuiCamera();
			SlideList list = List(new Vector2(8f, 4f));
			GameObject prefab = Touchable("MissionButton", Vector3.zero, new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(BoundsObject), typeof(ParkingGame.Levels.MissionButton));
			prefab.GetComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			GameObject go = Inactive("Missions");
			ParkingGame.Levels.MissionListManager missions = go.AddComponent<ParkingGame.Levels.MissionListManager>();
			missions.list = list;
			missions.listElement = prefab.GetComponent<BoundsObject>();
			go.SetActive(true);

			// After three frames, one button is expected for each level of the current game mode,
			// all on a single list page, with the first button for the first level.
			PlayerLoop.Frames(3);

			string[] levels = ParkingGame.Levels.LevelDataManager.Instance.GetLevelList(Settings.GameSettings.Instance.levelSettings.GameMode);
			Assert.NotEmpty(levels);
			Assert.Equal(levels.Length, missions.listElements.Count);
			Assert.Equal(levels[0], missions.listElements[0].LevelName);
			Assert.True(missions.listElements[0].gameObject.activeSelf);
			Assert.Single(list.elements);
			Assert.Same(list.elements[0].transform, missions.listElements[0].transform.parent);
		}
	}
}
