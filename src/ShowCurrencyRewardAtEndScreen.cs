/*
 * Shows the end-of-game currency reward in a TextMesh. When a reward is calculated and not already
 * at max, it counts up from the displayed number to the new value using a coroutine run on
 * EndScreen. When already at max, it shows a fixed label and calls UpdateCoinsNum. The text resets
 * to "0" when a game starts. Subscriptions are made in Awake only if the singletons exist, and
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Gameplay;
using UnityEngine;


public class ShowCurrencyRewardAtEndScreen : MonoBehaviour {

    public TextMesh currency;
     
    private AddCurrencyRewardAtEndOfGame addCurrencyRewardAtEndOfGame = null;
    /// <summary>
    /// Holds the running count-up so a later reward can stop it before starting another.
    /// </summary>
    private System.Collections.IEnumerator coroutine = null;

	void Awake(){
        if (AddCurrencyRewardAtEndOfGame.Instance) {
            AddCurrencyRewardAtEndOfGame.Instance.CurrencyRewardCalculated += HandLeCurrencyRewardCalculated;
        }

        if (GameManager.Instance)
        {
            GameManager.Instance.GameStarted += ResetCurrencyFont;
        }
	}
	
    //Reset The font on new game
    private void ResetCurrencyFont()
    {
        currency.text = "0";
    }
    
    void OnDestroy()
    {
        if (AddCurrencyRewardAtEndOfGame.Instance != null)
        {
            AddCurrencyRewardAtEndOfGame.Instance.CurrencyRewardCalculated -= HandLeCurrencyRewardCalculated;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameStarted -= ResetCurrencyFont;
        }
    }
 
    private void HandLeCurrencyRewardCalculated (int value, bool alreadyMax) {
        Debug.Log("22321312321321321321321321");
        if (!alreadyMax)
        {
            if (coroutine != null)
            {
                // The coroutine was started on EndScreen, so it has to be stopped through that
                // same MonoBehaviour.
                EndScreen.Instance.StopCoroutine(coroutine);
            }



            int startValue = 0;
            // If the text is not a number, TryParse leaves startValue at 0. For example, "0" after
            // a reset with value 150 counts 0 to 150, and invariant "1,200" parses as 1200.
            int.TryParse(currency.text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out startValue);
            coroutine = EndScreen.Instance.AnimateText1(startValue, value, currency, TextUtils.IntFormater, EndScreen.Instance.textAnimationTime);
            Debug.Log(value);
            Debug.Log("101010110011010");
            EndScreen.Instance.StartCoroutine(coroutine);
        }
        else
        {
            Debug.Log("sdasdas1111111111111111111111111111111111");
            currency.text = "已领取";
            AddCurrencyRewardAtEndOfGame.Instance.UpdateCoinsNum();
        }
    }


}
