/*
 * When the button is pressed, this initializes the ad SDK and shows a video. It doubles the
 * end-of-game coin reward only when the video callback reports SUCCEED.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCurrencyCommand : ButtonCommand
{

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);
        // afisat reclama vide cu 2x moneda
        ASCSDKInterface.Instance.Init();
        ASCSDKInterface.Instance.ShowVideo();
        // The callback is assigned with "=", so it replaces any earlier handler instead of adding
        // to it.
        ASCSDKInterface.Instance.OnVideoCallBack = (CallBackStatus status) => {
            if (status == CallBackStatus.SUCCEED)
            {
                AddCurrencyRewardAtEndOfGame.Instance.AddCoinsDouble();
            }
        };
    }
}
