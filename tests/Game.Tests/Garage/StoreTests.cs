/*
 * Exercises the in-game store: currency purchases, real-money packs through the billing plugin,
 * item dependencies, game items, and the currency menus that choose between an enough and a
 * not-enough window. GatedButton and CountLabel build the touchable buttons and count labels used
 * throughout, and OfferMenus assembles the currency menus around one gated button. Several tests
 * call Restart to show that currency, owned items and the chosen vehicle persist.
 */
using System;
using System.Collections.Generic;
using Garage;
using IAP;
using UnityEngine;
using Xunit;

namespace Game.Tests.Garage
{
	public class StoreTests : GarageTest
	{
		/// <summary>A button gated by a store condition, as the shop menus hold it, touchable at the given point.</summary>
		GameObject GatedButton(Vector3 at, params System.Type[] components)
		{
			// ObserverCollider goes first, ahead of the given components; the ConditionalButton is
			// set to act immediately once its condition is met.
			List<System.Type> types = new List<System.Type> { typeof(ObserverCollider) };
			types.AddRange(components);
			GameObject go = Touchable("Buy", at, new Vector3(2f, 1f, 0f), types.ToArray());
			go.AddComponent<ConditionalButton>().conditionFullfiledAction = ConditionalButton.ConditionFullfiledAction.Immediate;
			return go;
		}

		/// <summary>
		/// Created inactive so DisplayItemCount gets its label before the object is enabled;
		/// callers activate it when ready.
		/// </summary>
		static Label CountLabel(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<exSpriteFont>();
			Label label = go.AddComponent<Label>();
			go.AddComponent<DisplayItemCount>().label = label;
			return label;
		}

		[Fact]
		public void CurrencyPurchaseSpendsCurrencyUnlocksTheCarAndKeepsItAfterRestart()
		{
			GuiCamera();
			StoreManager.Instance.SetCurrencyCount(1000);
			Label coins = CountLabel("Coins");
			// DisplayCurrencyCount feeds the store currency into the label's DisplayItemCount,
			// which is why the label text follows CurrencyCount below.
			coins.gameObject.AddComponent<DisplayCurrencyCount>().countDisplay = coins.GetComponent<DisplayItemCount>();
			coins.gameObject.SetActive(true);

			// Buying the 800 item from 1000 should leave 200, set Car2 as the garage vehicle,
			// disable the price tag's collider and show the owned badge.
			GameObject buy = GatedButton(Vector3.zero, typeof(CurrencyOnlyCondition));
			buy.GetComponent<CurrencyOnlyCondition>().itemID = IAPItemID.iap_unlock_car_800;
			buy.AddComponent<SetGarageVehicleType>().vehicleType = VehicleType.Car2;
			buy.SetActive(true);
			GameObject priceTag = Inactive("PriceTag", typeof(BoxCollider), typeof(ShopButtonStateChangeWithIAP));
			priceTag.GetComponent<ShopButtonStateChangeWithIAP>().itemID = IAPItemID.iap_unlock_car_800;
			priceTag.GetComponent<ShopButtonStateChangeWithIAP>().renderers = new Renderer[0];
			priceTag.transform.position = new Vector3(5f, 3f, 0f);
			priceTag.SetActive(true);
			GameObject ownedBadge = Inactive("Owned", typeof(ShowElementWithIAPAndStars));
			ownedBadge.GetComponent<ShowElementWithIAPAndStars>().itemID = IAPItemID.iap_unlock_car_800;
			ownedBadge.SetActive(true);
			PlayerLoop.Frames(2);
			Assert.True(priceTag.GetComponent<Collider>().enabled);
			Assert.False(ownedBadge.activeSelf);

			Tap(buy.transform.position);
			PlayerLoop.Seconds(1f);

			Assert.Equal(200, StoreManager.Instance.CurrencyCount);
			Assert.Equal("200", coins.Text);
			Assert.True(buy.GetComponent<CurrencyOnlyCondition>().IsFullfiled());
			Assert.Equal(VehicleType.Car2, GarageConfigDataManager.Instance.Config.CurrentVehicleType);
			Assert.False(priceTag.GetComponent<Collider>().enabled);
			Assert.True(ownedBadge.activeSelf);

			// After Restart, the currency, the ownership and the chosen vehicle are read back, and
			// the 2800 car stays unowned.
			Restart();
			Assert.Equal(200, StoreManager.Instance.CurrencyCount);
			Assert.True(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_800));
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_2800));
			Assert.Equal(VehicleType.Car2, GarageConfigDataManager.Instance.Config.CurrentVehicleType);
		}

		/// <summary>
		/// The scene's currency menus with 100 currency: the vehicle-offer windows, the cost label, and a button gated
		/// by the given condition in the window where it is shown (currency in the enough one, coin pack in the other).
		/// </summary>
		CurrencyMenus OfferMenus(Type buttonCondition, out MenuWindow enough, out MenuWindow notEnough, out Label cost, out GameObject button)
		{
			GuiCamera();
			StoreManager.Instance.SetCurrencyCount(100);
			enough = Window(CurrencyMenus.CommonEnoughCurrencyMenuName);
			notEnough = Window(CurrencyMenus.CommonNotEnoughCurrencyMenuName);
			cost = CountLabel("Cost");
			cost.gameObject.SetActive(true);
			// The button sits in the enough window when it spends currency and in the not-enough
			// window when it buys a pack; the condition it does not provide comes from the menus
			// object's own component.
			bool currency = buttonCondition == typeof(CurrencyOnlyCondition);
			button = GatedButton(new Vector3(0f, 0f, -1f), buttonCondition);
			button.transform.parent = (currency ? enough : notEnough).transform;
			button.SetActive(true);
			GameObject menusObject = Inactive("CurrencyMenus", typeof(CurrencyMenus), typeof(CurrencyOnlyCondition), typeof(IAPCondition));
			CurrencyMenus menus = menusObject.GetComponent<CurrencyMenus>();
			menus.EnoughCurrencyMenu = enough;
			menus.NotEnoughCurrencyMenu = notEnough;
			menus.unlockCarCurrencyCondition = (currency ? button : menusObject).GetComponent<CurrencyOnlyCondition>();
			menus.unlockCarDisplayIAPCurrencyCount = cost.gameObject.AddComponent<DisplayIAPCurrencyCost>();
			// The one cost label serves both windows.
			menus.notEnoughCurrencyIAPCurrencyCount = menus.unlockCarDisplayIAPCurrencyCount;
			menus.buyCoinsPackIAPCondition = (currency ? menusObject : button).GetComponent<IAPCondition>();
			menusObject.SetActive(true);
			return menus;
		}

		[Fact]
		public void VehicleOfferTurnsAffordableAndBuyingMakesItTheGarageVehicle()
		{
			MenuWindow enough, notEnough;
			Label cost;
			GameObject buy;
			CurrencyMenus menus = OfferMenus(typeof(CurrencyOnlyCondition), out enough, out notEnough, out cost, out buy);
			int bought = 0;
			CurrencyMenus.SpecificGarageVehicleBought += () => bought++;
			PlayerLoop.Frames(2);

			// With 100 currency the Car2 offer opens the not-enough window, naming the 3k pack and
			// showing a cost of 800; raising the currency to 1000 switches to the enough window
			// without another call.
			CurrencyMenus.OpenCommon(VehicleType.Car2);
			PlayerLoop.Frames(2);
			Assert.Equal(MenuWindow.MenuState.Open, notEnough.CurrentMenuState);
			Assert.Equal(IAPItemID.iap_currency_pack_3k, menus.buyCoinsPackIAPCondition.itemID);
			Assert.Equal("800", cost.Text);

			StoreManager.Instance.SetCurrencyCount(1000);
			PlayerLoop.Frames(2);
			Assert.Equal(MenuWindow.MenuState.Open, enough.CurrentMenuState);
			// One tap spends 800, raises the static bought event once and closes the enough
			// window.
			Tap(buy.transform.position);
			PlayerLoop.Frames(3);

			Assert.Equal(200, StoreManager.Instance.CurrencyCount);
			Assert.Equal(1, bought);
			Assert.Equal(VehicleType.Car2, GarageConfigDataManager.Instance.Config.CurrentVehicleType);
			Assert.NotEqual(MenuWindow.MenuState.Open, enough.CurrentMenuState);
		}

		/// <summary>
		/// Initialises the plugins and returns the billing component of the PluginManager object,
		/// whose MarkPaid the tests use to make a product count as paid.
		/// </summary>
		static AN_Billing Billing()
		{
			PluginManager.Init();
			return GameObject.Find("PluginManager").GetComponent<AN_Billing>();
		}

		[Fact]
		public void CoinPackIsSoldForRealMoneyOnlyOnceTheStoreIsPaid()
		{
			MenuWindow enough, notEnough;
			Label cost;
			GameObject pack;
			CurrencyMenus menus = OfferMenus(typeof(IAPCondition), out enough, out notEnough, out cost, out pack);
			PlayerLoop.Frames(2);
			CurrencyMenus.OpenCommon(VehicleType.Car2);
			PlayerLoop.Frames(2);

			// Before the pack is paid, a tap changes nothing. Once it is paid, a tap adds 3000 to
			// reach 3100 and the enough window opens, though the car itself is still unbought.
			Tap(pack.transform.position);
			PlayerLoop.Frames(3);
			Assert.Equal(100, StoreManager.Instance.CurrencyCount);
			Assert.Equal(MenuWindow.MenuState.Open, notEnough.CurrentMenuState);

			Billing().MarkPaid(IAPItemID.iap_currency_pack_3k.ToString());
			Tap(pack.transform.position);
			PlayerLoop.Frames(3);
			Assert.Equal(3100, StoreManager.Instance.CurrencyCount);
			Assert.Equal(MenuWindow.MenuState.Open, enough.CurrentMenuState);
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_800));
		}

		[Fact]
		public void AnItemPaidInTheStoreIsOwnedWithWhatDependsOnIt()
		{
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_500));

			// Paying for deluxe makes car_500 and level_Fun owned through their dependency, but
			// not skip_level.
			Billing().MarkPaid(IAPItemID.iap_deluxe.ToString());

			Assert.True(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_500));
			Assert.True(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_level_Fun));
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_skip_level));
		}

		[Fact]
		public void GameItemsAreAddedShownGatedAndUsed()
		{
			GuiCamera();
			Label count = CountLabel("Continues");
			DisplayGameItemCount display = count.gameObject.AddComponent<DisplayGameItemCount>();
			display.itemID = GameItemID.continue_level;
			display.itemCountDisplay = count.GetComponent<DisplayItemCount>();
			count.gameObject.SetActive(true);
			GameObject shown = Make("ContinueButton", typeof(ShowElementWithGameItemCount));
			GameObject add = Touchable("Watch", new Vector3(-3f, 0f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(AddGameItemCommand));
			GameObject use = Touchable("Use", new Vector3(3f, 0f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(UseGameItemCommand), typeof(GameItemCondition));
			add.SetActive(true);
			use.SetActive(true);
			PlayerLoop.Frames(2);
			Assert.False(shown.activeSelf);
			Assert.False(use.GetComponent<GameItemCondition>().IsFullfiled());

			// Watching adds one continue, and the label, the shown element and the condition
			// follow it. Two taps on Use spend it; the second finds none left, and the count stays
			// at 0.
			Tap(add.transform.position);
			PlayerLoop.Seconds(1f);
			Assert.Equal(1, StoreManager.Instance.GetGameItemCount(GameItemID.continue_level));
			Assert.Equal("1", count.Text);
			Assert.True(shown.activeSelf);
			Assert.True(use.GetComponent<GameItemCondition>().IsFullfiled());

			Tap(use.transform.position);
			Tap(use.transform.position);
			PlayerLoop.Seconds(1f);
			Assert.Equal(0, StoreManager.Instance.GetGameItemCount(GameItemID.continue_level));
			Assert.Equal("0", count.Text);
			Assert.False(shown.activeSelf);
		}

		[Fact]
		public void ItemCountChangedWhileHiddenIsShownWhenTheLabelShowsAgain()
		{
			Label count = CountLabel("Continues");
			DisplayGameItemCount display = count.gameObject.AddComponent<DisplayGameItemCount>();
			display.itemID = GameItemID.continue_level;
			display.itemCountDisplay = count.GetComponent<DisplayItemCount>();
			count.gameObject.SetActive(true);
			PlayerLoop.Seconds(1f);
			Assert.Equal("0", count.Text);

			// The count changes while the label is inactive, and re-enabling the label must show 2
			// at once, without running any frames.
			count.gameObject.SetActive(false);
			StoreManager.Instance.AddGameItems(GameItemID.continue_level, 2);
			count.gameObject.SetActive(true);

			Assert.Equal("2", count.Text);
		}

		/// <summary>
		/// For deluxe the expected result is -1 cast to the enum, which matches none of the packs.
		/// </summary>
		[Theory]
		[InlineData(IAPItemID.iap_unlock_car_800, IAPItemID.iap_currency_pack_3k)]
		[InlineData(IAPItemID.iap_unlock_car_25000, IAPItemID.iap_currency_pack_25k)]
		[InlineData(IAPItemID.iap_unlock_car_57000, IAPItemID.iap_currency_pack_100k)]
		[InlineData(IAPItemID.iap_deluxe, (IAPItemID)(-1))]
		public void LowestCurrencyPackCoversTheItemsCost(IAPItemID item, IAPItemID pack)
		{
			Assert.Equal(pack, StoreManager.Instance.GetLowestCurrencyPackAllowingToBuyItem(item));
		}

		/// <summary>
		/// ItemDependencyCheck(item, bought) tells whether buying the second item unlocks the
		/// first. Deluxe covers car_500 and all cars, and all cars covers car_500, but not the
		/// reverse; no_ads and all cars unlock nothing listed here.
		/// </summary>
		[Theory]
		[InlineData(IAPItemID.iap_unlock_car_500, IAPItemID.iap_deluxe, true)]
		[InlineData(IAPItemID.iap_unlock_car_500, IAPItemID.iap_unlock_all_cars, true)]
		[InlineData(IAPItemID.iap_unlock_all_cars, IAPItemID.iap_deluxe, true)]
		[InlineData(IAPItemID.iap_unlock_all_cars, IAPItemID.iap_unlock_car_500, false)]
		[InlineData(IAPItemID.iap_deluxe, IAPItemID.iap_no_ads, false)]
		[InlineData(IAPItemID.iap_level_Fun, IAPItemID.iap_unlock_all_cars, false)]
		public void BuyingAnItemUnlocksOnlyWhatDependsOnIt(IAPItemID item, IAPItemID bought, bool unlocked)
		{
			Assert.Equal(unlocked, StoreManager.Instance.ItemDependencyCheck(item, bought));
		}

		[Fact]
		public void OwnedCarsUnlockNothingElseAndAreNotPaidTwice()
		{
			// Buying car_500 twice from 900 charges once, leaving 400, and unlocks neither all
			// cars nor car_800.
			StoreManager.Instance.SetCurrencyCount(900);
			StoreManager.Instance.TryCurrencyPurchase(IAPItemID.iap_unlock_car_500);
			StoreManager.Instance.TryCurrencyPurchase(IAPItemID.iap_unlock_car_500);

			Assert.Equal(400, StoreManager.Instance.CurrencyCount);
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_all_cars));
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_unlock_car_800));
		}

		/// <summary>
		/// 799 is one short of the 800 car, and deluxe fails even with 1000000. Each failure fires
		/// the event once with the item's name and leaves currency and ownership as they were.
		/// </summary>
		[Theory]
		[InlineData(IAPItemID.iap_unlock_car_800, 799)]
		[InlineData(IAPItemID.iap_deluxe, 1000000)]
		public void CurrencyPurchaseFailsWithoutEnoughCurrencyOrAPrice(IAPItemID item, int currency)
		{
			StoreManager.Instance.SetCurrencyCount(currency);
			List<string> failed = new List<string>();
			StoreManager.Instance.InAppPurchuaseFail += failed.Add;

			StoreManager.Instance.TryCurrencyPurchase(item);

			Assert.Equal(new[] { item.ToString() }, failed);
			Assert.Equal(currency, StoreManager.Instance.CurrencyCount);
			Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(item));
		}

		[Fact]
		public void EarningCurrencyWithoutAVideoFailsAndLeavesTheCurrency()
		{
			// Trying to earn the 800 item from 100 ends in one earning failure after three frames,
			// with the currency unchanged and the condition unmet.
			StoreManager.Instance.SetCurrencyCount(100);
			GameObject go = Make("Unlock", typeof(CurrencyIAPCondition));
			CurrencyIAPCondition condition = go.GetComponent<CurrencyIAPCondition>();
			condition.itemID = IAPItemID.iap_unlock_car_800;
			int failed = 0;
			StoreManager.Instance.CurrencyEarningFail += () => failed++;

			condition.TryFulfilling();
			PlayerLoop.Frames(3);

			Assert.Equal(1, failed);
			Assert.Equal(100, StoreManager.Instance.CurrencyCount);
			Assert.False(condition.IsFullfiled());
		}
	}
}
