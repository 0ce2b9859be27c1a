/*
 * Tests for the menu managers. They cover opening, closing and going back through windows, a
 * slide-in from the bottom screen edge while touches are blocked, stacked popups, a window that
 * plays its children's animations in sequence, the older PMGUI manager, and clearing of history on
 * scene load. The events list collects manager notifications as text such as "open Options", so a
 * test can check their order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class MenuTests : UiTest
	{
		/// <summary>
		/// xUnit creates a new test-class instance for each test, so this list starts empty in
		/// every test.
		/// </summary>
		readonly List<string> events = new List<string>();

		/// <summary>
		/// Builds a window sized by its collider bounds. When slides is set, it first gets a
		/// 0.5-second move animation from just outside the bottom screen edge to its local
		/// position. Closed windows are expected below y −5.
		/// </summary>
		MenuWindow Window(string name, MenuWindowType type, bool isDefault, bool slides)
		{
			GameObject go = Inactive(name, typeof(BoxCollider), typeof(BoundsObject));
			go.GetComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			if (slides)
			{
				GameObjectAnimation anim = Animation(go, 0.5f, new AnimationData
				{
					animationType = AnimationData.AnimationType.Move,
					positionFromType = AnimationData.PositionType.ScreenEdgeOutside,
					positionFromEdge = ScreenEdgePosition.Bottom,
					positionToType = AnimationData.PositionType.LocalPosition
				});
				anim.boundsObject = go.GetComponent<BoundsObject>();
			}
			MenuWindow window = go.AddComponent<MenuWindow>();
			window.defaultPlacementData = new MenuWindow.WindowPlacementData();
			window.windowType = type;
			window.isDefault = isDefault;
			go.SetActive(true);
			return window;
		}

		void Record(MenuWindow w, string what)
		{
			events.Add(what + " " + w.name);
		}

		[Fact]
		public void OpenMenuSlidesTheWindowInFromItsEdgeBlockingTouchesAndGoBackReturns()
		{
			GuiCamera();
			MenuManager menus = MenuManager.Instance;
			menus.GoBack(false);
			menus.MenuOpen += w => Record(w, "open");
			menus.MenuOpened += w => Record(w, "opened");
			menus.MenuClose += w => Record(w, "close");
			menus.MenuClosed += w => Record(w, "closed");
			MenuWindow main = Window("MainMenu", MenuWindowType.NormalWindow, true, false);
			MenuWindow options = Window("Options", MenuWindowType.NormalWindow, false, true);
			PlayerLoop.Frame();
			Assert.Same(main, menus.CurrentMenu);
			Assert.Equal(Vector3.zero, main.transform.position);
			Assert.True(options.transform.position.y < -5f);
			// Setup notifications are cleared so only those from the switch to Options are
			// compared.
			events.Clear();

			menus.OpenMenu("Options");
			PlayerLoop.Frame();
			// One frame into the 0.5-second slide, touches are blocked and Options is still below
			// its final place.
			Assert.True(DragObserver.BlockTouches);
			Assert.True(menus.IsAnimating);
			Assert.InRange(options.transform.position.y, -15f, -0.01f);
			PlayerLoop.Seconds(0.6f);

			// The current window closes fully before the new one opens, so the four events arrive
			// in this order.
			Assert.Equal(new[] { "close MainMenu", "closed MainMenu", "open Options", "opened Options" }, events);
			Assert.False(DragObserver.BlockTouches);
			Assert.Equal(MenuWindow.MenuState.Open, options.CurrentMenuState);
			Assert.Equal(Vector3.zero, options.transform.localPosition);
			Assert.True(main.transform.position.y < -5f);
			// The history holds two windows, and going back reduces it to one.
			Assert.Equal(2, menus.WindowsInCycle);

			menus.GoBack();
			PlayerLoop.Seconds(0.6f);
			Assert.Same(main, menus.CurrentMenu);
			Assert.Equal(MenuWindow.MenuState.Open, main.CurrentMenuState);
			Assert.Equal(MenuWindow.MenuState.Closed, options.CurrentMenuState);
			Assert.True(options.transform.position.y < -5f);
			Assert.Equal(1, menus.WindowsInCycle);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void PopupsStackAndCloseMenuCommandOrCloseLastPopupClosesTheTopOne()
		{
			GuiCamera();
			MenuManager menus = MenuManager.Instance;
			MenuWindow main = Window("MainMenu", MenuWindowType.NormalWindow, true, false);
			MenuWindow quit = Window("QuitPopup", MenuWindowType.PopupWindow, false, false);
			MenuWindow rate = Window("RatePopup", MenuWindowType.PopupWindow, false, false);
			GameObject close = Touchable("CloseRate", new Vector3(0f, 0f, -1f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(CloseMenuCommand));
			close.GetComponent<CloseMenuCommand>().menuName = "RatePopup";
			close.SetActive(true);
			PlayerLoop.Frame();

			// Popups open on top of MainMenu without replacing it as the current menu, and the
			// newest popup is the current one.
			menus.OpenMenu("QuitPopup");
			menus.OpenMenu("RatePopup");
			Assert.Equal(2, menus.OpenPopups);
			Assert.Same(rate, menus.CurrentPopupMenu);
			Assert.Same(main, menus.CurrentMenu);

			// The close button names RatePopup, so the tap closes it and QuitPopup becomes the
			// current popup again.
			Tap(close.transform.position);
			Assert.Equal(MenuWindow.MenuState.Closed, rate.CurrentMenuState);
			Assert.Same(quit, menus.CurrentPopupMenu);

			// CloseLastPopup closes the remaining popup, and MainMenu stays open throughout.
			menus.CloseLastPopup();
			Assert.Equal(0, menus.OpenPopups);
			Assert.Null(menus.CurrentPopupMenu);
			Assert.Equal(MenuWindow.MenuState.Closed, quit.CurrentMenuState);
			Assert.Equal(MenuWindow.MenuState.Open, main.CurrentMenuState);
		}

		[Fact]
		public void SequentialWindowWithoutItsOwnAnimationPlaysItsChildrenAndOpens()
		{
			GuiCamera();
			MenuManager menus = MenuManager.Instance;
			menus.MenuOpened += w => Record(w, "opened");
			// Tips has no animation of its own. Its child Panel scales from zero to one over 0.5
			// seconds and is marked as a menu element for the ChildrenSequential mode to play.
			GameObject go = Inactive("Tips", typeof(BoxCollider));
			GameObject panel = new GameObject("Panel");
			panel.transform.parent = go.transform;
			Animation(panel, 0.5f, new AnimationData
			{
				animationType = AnimationData.AnimationType.Scale,
				scaleFrom = Vector3.zero,
				scaleTo = Vector3.one
			});
			panel.AddComponent<MenuElement>();
			MenuWindow window = go.AddComponent<MenuWindow>();
			window.defaultPlacementData = new MenuWindow.WindowPlacementData();
			window.animationMode = MenuWindow.MenuAnimationMode.ChildrenSequential;
			go.SetActive(true);
			PlayerLoop.Frame();

			menus.OpenMenu("Tips");
			PlayerLoop.Seconds(0.6f);

			// Only the opened notification is subscribed here, so it is the single recorded event.
			Assert.Equal(new[] { "opened Tips" }, events);
			Assert.Equal(MenuWindow.MenuState.Open, window.CurrentMenuState);
			Assert.Equal(Vector3.one, panel.transform.localScale);
			Assert.Equal(Vector3.zero, window.transform.position);
		}

		/// <summary>
		/// The PMGUI counterpart of Window, with no animation.
		/// </summary>
		MenuWindowPMGUI OldWindow(string name, bool isDefault)
		{
			GameObject go = Inactive(name, typeof(BoxCollider));
			MenuWindowPMGUI window = go.AddComponent<MenuWindowPMGUI>();
			window.defaultPlacementData = new MenuWindowPMGUI.WindowPlacementData();
			window.isDefault = isDefault;
			go.SetActive(true);
			return window;
		}

		[Fact]
		public void PmguiMenuStackOpensGoesBackAndClosesTheLastWindow()
		{
			GuiCamera();
			MenuManagerPMGUI menus = MenuManagerPMGUI.Instance;
			MenuWindowPMGUI main = OldWindow("OldMain", true);
			MenuWindowPMGUI shop = OldWindow("OldShop", false);
			PlayerLoop.Frame();
			Assert.Same(main, menus.CurrentMenu);

			// The PMGUI manager is expected to switch windows within the call, with no frames run:
			// the shop sits at the origin and the main window below y −5.
			menus.OpenMenu("OldShop");
			Assert.Equal(MenuWindowPMGUI.MenuState.Open, shop.CurrentMenuState);
			Assert.Equal(MenuWindowPMGUI.MenuState.Closed, main.CurrentMenuState);
			Assert.Equal(new Vector3(0f, 0f, 0f), shop.transform.position);
			Assert.True(main.transform.position.y < -5f);

			menus.GoBack();
			Assert.Same(main, menus.CurrentMenu);
			Assert.Equal(1, menus.WindowsInCycle);

			// Closing the last window leaves no current menu.
			menus.CloseMenu("OldMain");
			Assert.Null(menus.CurrentMenu);
			Assert.Equal(MenuWindowPMGUI.MenuState.Closed, main.CurrentMenuState);
		}

		[Fact]
		public void LoadingASceneResetsTheHistory()
		{
			GuiCamera();
			MenuManager menus = MenuManager.Instance;
			Window("MainMenu", MenuWindowType.NormalWindow, true, false);
			Window("Garage", MenuWindowType.NormalWindow, false, false);
			Window("QuitPopup", MenuWindowType.PopupWindow, false, false);
			PlayerLoop.Frame();
			// After opening Garage and the popup, the manager counts two windows in its cycle.
			menus.OpenMenu("Garage");
			menus.OpenMenu("QuitPopup");
			Assert.Equal(2, menus.WindowsInCycle);

			// Loading a scene is expected to clear the cycle, the popups and the current menu, and
			// to forget windows by name.
			UnitySceneManager.LoadUnityScene("menu");
			Assert.True(PlayerLoop.Until(() => !UnitySceneManager.IsLoading, 10));

			Assert.Equal(0, menus.WindowsInCycle);
			Assert.Equal(0, menus.OpenPopups);
			Assert.Null(menus.CurrentMenu);
			Assert.Null(menus.GetMenu("Garage"));
		}
	}
}
