/*
 * Taps a double-coins button and checks that, when the video request fails, neither the coins nor
 * the store currency change.
 */
using IAP;
using UnityEngine;
using Xunit;

namespace Game.Tests.Garage
{
	public class RewardTests : GarageTest
	{
		[Fact]
		public void DoubleCoinsButtonAsksForAVideoAndAddsNothingWhenNoneIsShown()
		{
			PlayerPrefs.SetInt(Gemm.totalCoins, 300);
			StoreManager.Instance.SetCurrencyCount(500);
			GuiCamera();
			GameObject button = Touchable("DoubleCoins", Vector3.zero, new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(AddCurrencyCommand));
			button.SetActive(true);
			PlayerLoop.Frame();

			Tap(button.transform.position);
			// The game's video callback is wrapped after the tap but before the frames run, so the
			// status is captured and still passed on.
			System.Action<CallBackStatus> game = ASCSDKInterface.Instance.OnVideoCallBack;
			CallBackStatus? answer = null;
			ASCSDKInterface.Instance.OnVideoCallBack = status => { answer = status; game(status); };
			PlayerLoop.Frames(3);

			Assert.NotNull(game);
			Assert.Equal(CallBackStatus.FAILED, answer);
			Assert.Equal(300, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Equal(500, StoreManager.Instance.CurrencyCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
