/*
 * Builds a garage scene by hand and drives it with taps and drags to check vehicle switching,
 * painting, the turntable, coin purchases, upgrades and a coin-locked tile. BuildGarage wires the
 * GarageManager, colour swatches, three GarageVehicles, the coin shop, the turntable and the name
 * label, then runs three frames; the fields keep the parts the tests touch. GarageTest's Restart
 * resets the singletons and reloads PlayerPrefs, so building the garage again afterwards shows
 * what was saved.
 */
using Garage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Garage
{
	public class GarageTests : GarageTest
	{
		/// <summary>
		/// BuildGarage creates one vehicle per type and one swatch per colour in this order, so
		/// list and swatch indices follow these arrays.
		/// </summary>
		static readonly VehicleType[] Types = { VehicleType.Car0, VehicleType.Car1, VehicleType.Car2 };
		static readonly Color[] Swatches = { Color.white, Color.red, Color.blue };

		GarageVehiclesList list;
		GameObject next, previous, rotationSurface;
		GameObject[] swatches;
		ShopManage shop;
		Transform platform;
		GameObjectAnimation zoom;
		Label vehicleName;

		/// <summary>The garage scene: menus, vehicles, colour swatches, coin shop, turntable and the switch buttons.</summary>
		void BuildGarage()
		{
			GuiCamera();
			// DragObserver's names and lock images line up with Types: index 1 is Van, and
			// lockImage[2] belongs to Car2.
			DragObserver.Instance.Carname = new GameObject("CarName").AddComponent<Text>();
			DragObserver.Instance.CarName = new[] { "Truck", "Van", "Lorry" };
			DragObserver.Instance.lockImage = new[] { new GameObject("Lock0"), new GameObject("Lock1"), new GameObject("Lock2") };
			new GameObject("GarageCamera");
			Window("Garage");
			Window("Levels");

			next = Touchable("Next", new Vector3(4f, -3f, 0f), Vector3.one, typeof(ObserverCollider), typeof(Button));
			previous = Touchable("Previous", new Vector3(-4f, -3f, 0f), Vector3.one, typeof(ObserverCollider), typeof(Button));
			next.SetActive(true);
			previous.SetActive(true);
			// Built inactive and activated only once its buttons and colour picker are set.
			GameObject managerObject = Inactive("GarageManager", typeof(GarageManager));
			GarageManager manager = managerObject.GetComponent<GarageManager>();
			manager.switchCarNextButton = next.GetComponent<Button>();
			manager.switchCarPreviousButton = previous.GetComponent<Button>();
			manager.colorPicker = true;
			managerObject.SetActive(true);

			GameObject colors = new GameObject("Colors");
			swatches = new GameObject[Swatches.Length];
			for (int i = 0; i < Swatches.Length; i++)
			{
				swatches[i] = Touchable("Color" + i, new Vector3(-2f + 2f * i, 3f, 0f), Vector3.one, typeof(ObserverCollider), typeof(Button), typeof(GarageColor));
				swatches[i].GetComponent<GarageColor>().color = Swatches[i];
				swatches[i].transform.parent = colors.transform;
				swatches[i].SetActive(true);
			}
			GameObject indicator = Inactive("ColorIndicator");
			GarageColorsList colorsList = colors.AddComponent<GarageColorsList>();
			colorsList.currentColorIndicatorAnimation = Animation(indicator, 0.1f, new AnimationData { animationType = AnimationData.AnimationType.Move });
			indicator.SetActive(true);

			GameObject vehicles = new GameObject("Vehicles");
			for (int i = 0; i < Types.Length; i++)
			{
				GameObject v = Inactive(Types[i].ToString(), typeof(GarageVehicle));
				v.transform.parent = vehicles.transform;
				GarageVehicle vehicle = v.GetComponent<GarageVehicle>();
				vehicle.vehicleType = Types[i];
				vehicle.wheels = new Transform[0];
				vehicle.cameraAnchor = new GameObject("Anchor" + i).transform;
				vehicle.bodyworkGarage = new Material((Shader)null);
				vehicle.defaultColor = new Color(0.5f, 0.5f, 0.5f);
				// cameraZPos is 2 + index, so showing vehicle 2 expects the zoom move to target z
				// 4.
				vehicle.cameraZPos = 2f + i;
				v.SetActive(true);
			}
			list = vehicles.AddComponent<GarageVehiclesList>();

			GameObject shopObject = Inactive("Shop", typeof(ShopManage));
			shop = shopObject.GetComponent<ShopManage>();
			shop.priceText = new GameObject("Price").AddComponent<Text>();
			shop.totalCoinsText = new GameObject("Coins").AddComponent<Text>();
			// Prices by vehicle index: 0, 500 and 800 coins.
			shop.vehicleCostArray = new[] { 0, 500, 800 };
			shop.buyBtn = new GameObject("BuyButton");
			shop.driveBtn = new GameObject("DriveButton");
			shop.shopButton = new GameObject("ShopButton");
			shopObject.SetActive(true);

			platform = new GameObject("Platform").transform;
			GameObject outside = Inactive("OutsideCamera", typeof(Camera));
			zoom = Animation(outside, 0.2f, new AnimationData { animationType = AnimationData.AnimationType.Move });
			outside.SetActive(true);
			rotationSurface = Touchable("Turntable", new Vector3(0f, -1f, 0f), new Vector3(4f, 2f, 0f), typeof(ObserverCollider), typeof(GarageRotation));
			GarageRotation rotation = rotationSurface.GetComponent<GarageRotation>();
			rotation.rotableObject = GarageRotation.RotableObjects.Platform;
			rotation.platformParent = platform;
			rotation.outsideCamera = outside.GetComponent<Camera>();
			rotationSurface.SetActive(true);

			GameObject nameObject = Inactive("VehicleName", typeof(exSpriteFont), typeof(Label), typeof(SetGarageVehicleName));
			vehicleName = nameObject.GetComponent<Label>();
			nameObject.SetActive(true);

			PlayerLoop.Frames(3);
		}

		[Fact]
		public void GarageStepsPaintsAndSavesTheVehicleShownAgainAfterRestart()
		{
			BuildGarage();
			MenuManager.Instance.OpenMenu("Garage", false);
			Assert.Equal(0, list.currentIndex);

			// Two taps on Next move to index 2 and set the zoom target to (0, 0, 4); Previous then
			// shows index 1, priced 500 and named Van.
			Tap(next.transform.position);
			Tap(next.transform.position);
			Assert.Equal(2, list.currentIndex);
			Assert.Equal(new Vector3(0f, 0f, 4f), zoom.animationData[0].positionTo);
			Tap(previous.transform.position);
			Assert.Equal(1, list.currentIndex);
			Assert.Equal("500", shop.priceText.text);
			Assert.Equal("Van", DragObserver.Instance.Carname.text);

			Tap(swatches[2].transform.position);
			Assert.Equal(Color.blue, list.CurrentGarageVehicle.bodyworkGarage.color);
			// Opening Levels lets SetGarageVehicleName show the alias of the chosen Car1.
			MenuManager.Instance.OpenMenu("Levels", false);
			PlayerLoop.Frames(2);
			Assert.Equal(SetGarageVehicleName.aliases[VehicleType.Car1], vehicleName.Text);

			// The player loop and singletons are reset and the scene rebuilt; the chosen vehicle,
			// its index, colour ID 2 and blue paint must all come back from saved data.
			PlayerLoop.Reset();
			Restart();
			BuildGarage();
			Assert.Equal(VehicleType.Car1, GarageConfigDataManager.Instance.Config.CurrentVehicleType);
			Assert.Equal(1, list.currentIndex);
			Assert.Equal(2, list.CurrentGarageVehicle.CurrentColorID);
			Assert.Equal(Color.blue, list.CurrentGarageVehicle.bodyworkGarage.color);
		}

		/// <summary>
		/// Signed smallest turn from one angle to another, in [-180, 180). C# % keeps the sign of
		/// the dividend, so 540 is added before the second modulo; from 359 to 1: -358 % 360 =
		/// -358, + 540 = 182, % 360 = 182, - 180 = 2.
		/// </summary>
		static float Turned(float from, float to)
		{
			return ((to - from) % 360f + 540f) % 360f - 180f;
		}

		[Fact]
		public void TurntableSpinsSlowlyAloneAndFollowsADrag()
		{
			BuildGarage();
			float start = platform.eulerAngles.y;
			// Left alone for ten frames, the platform turns between 1 and 2 degrees in the
			// negative direction.
			PlayerLoop.Frames(10);
			float idle = Turned(start, platform.eulerAngles.y);
			Assert.InRange(idle, -2f, -1f);

			start = platform.eulerAngles.y;
			// A drag from right to left across the turntable must turn it more than a degree the
			// other way.
			Drag(rotationSurface.transform.position + new Vector3(1.5f, 0f, 0f), rotationSurface.transform.position - new Vector3(1.5f, 0f, 0f));
			Assert.True(Turned(start, platform.eulerAngles.y) > 1f);
		}

		[Fact]
		public void CoinShopBuysTheShownVehicleWithCoins()
		{
			// With 1200 coins the 800-coin third vehicle is affordable, its buy button and lock
			// image show, and buying it leaves 400.
			PlayerPrefs.SetInt(Gemm.totalCoins, 1200);
			BuildGarage();
			Tap(next.transform.position);
			Tap(next.transform.position);
			Assert.True(shop.buyBtn.activeSelf);
			Assert.True(DragObserver.Instance.lockImage[2].activeSelf);

			shop.ButtonBuyOnclick();

			Assert.Equal(400, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Equal("400", shop.totalCoinsText.text);
			Assert.Equal("10100000000000000", PlayerPrefs.GetString(Gemm.vehiclePurchased));
			Assert.True(shop.driveBtn.activeSelf);
			Assert.False(DragObserver.Instance.lockImage[2].activeSelf);

			// OpenshopBtn is checked separately: tapping it activates the shop button that was
			// hidden just before.
			GameObject open = Touchable("OpenShop", new Vector3(0f, 2f, 0f), Vector3.one, typeof(ObserverCollider), typeof(Button), typeof(OpenshopBtn));
			open.SetActive(true);
			shop.shopButton.SetActive(false);
			Tap(open.transform.position);
			Assert.True(shop.shopButton.activeSelf);
		}

		[Fact]
		public void UpgradesStopAtTheVehiclesUpgradeFilesAndAreSaved()
		{
			// Car0 takes exactly two upgrades before refusing, and Car4 takes none. After Restart
			// the saved level and maximum are both 2, and two downgrades succeed before the third
			// is refused.
			Assert.True(GarageUpgrades.UpgradeVehicle(VehicleType.Car0));
			Assert.True(GarageUpgrades.UpgradeVehicle(VehicleType.Car0));
			Assert.False(GarageUpgrades.UpgradeVehicle(VehicleType.Car0));
			Assert.False(GarageUpgrades.UpgradeVehicle(VehicleType.Car4));

			Restart();
			GarageVehicleSerializableParameters saved = GarageConfigDataManager.Instance.Config.GetSerializableParameters(VehicleType.Car0);
			Assert.Equal(2, saved.upgradeLevel);
			Assert.Equal(2, saved.maxUpgradeLevel);
			Assert.True(GarageUpgrades.DowngradeVehicle(VehicleType.Car0));
			Assert.True(GarageUpgrades.DowngradeVehicle(VehicleType.Car0));
			Assert.False(GarageUpgrades.DowngradeVehicle(VehicleType.Car0));
		}

		[Fact]
		public void LockedTileUnlocksWithCoins()
		{
			PlayerPrefs.SetInt(Gemm.totalCoins, 300);
			GameObject tile = Inactive("Tile", typeof(LockController));
			LockController lockController = tile.GetComponent<LockController>();
			// The unlock is saved under prefix plus id, here level4 set to 1, and the 200 price
			// leaves 100 of 300 coins.
			lockController.price = 200;
			lockController.prefix = "level";
			lockController.id = 4;
			lockController.priceText = new GameObject("Price").AddComponent<Text>();
			lockController.lockImage = new GameObject("Lock");
			tile.SetActive(true);
			Assert.True(lockController.lockImage.activeSelf);

			lockController.Purchase();

			Assert.Equal(100, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Equal(1, PlayerPrefs.GetInt("level4"));
			Assert.False(lockController.lockImage.activeSelf);
		}
	}
}
