/*
 * Garage shop that keeps the coin total and vehicle ownership in PlayerPrefs. Ownership is a
 * string of '0'/'1' characters, indexed by the garage's current vehicle index. Awake seeds the
 * prefs with only the first vehicle owned and zero coins, and Start loads them and refreshes the
 * view. CheckBuy shows the price and name of the current vehicle and switches the buy/drive
 * buttons and the lock image. BuyClick sets the ownership flag, subtracts the cost and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using Garage;

public class ShopManage : MonoBehaviour

{
    public Text priceText;
    public int vehicleCost = 0;
    public int[] vehicleCostArray;
    public Text totalCoinsText;
    public int totalCoins = 0;
    public GameObject buyBtn;
	public static ShopManage _instance;
    string vehiclePurchasedStr;
    public GameObject driveBtn;
    public GameObject shopButton;
    void Awake()
    {
        // The prefs are seeded in Awake, so Start always finds both keys present.
        setPlayerfbs(); _instance = this; }
    
    void Start()
    {
       
        totalCoinsText.text = PlayerPrefs.GetInt(Gemm.totalCoins).ToString();
        totalCoins = PlayerPrefs.GetInt(Gemm.totalCoins);
       
        vehiclePurchasedStr = PlayerPrefs.GetString(Gemm.vehiclePurchased);
        CheckBuy();
    }

    public void CheckBuy()
    {

        // currentIndex must be a valid index into vehicleCostArray, CarName, lockImage and the
        // ownership string.
        vehicleCost = vehicleCostArray[GarageVehiclesList.Instance.currentIndex];
        
        DragObserver.Instance.Carname.text = DragObserver.Instance.CarName[GarageVehiclesList.Instance.currentIndex];
        priceText.text = vehicleCost.ToString();
        // A free vehicle, or an ownership string with every flag set, shows Drive; otherwise Buy
        // is shown with the lock. Unless all flags are set, CarUnlockCheck then decides from the
        // vehicle's own flag.
        if (vehicleCost == 0 || (PlayerPrefs.GetString(Gemm.vehiclePurchased) == "11111111111111111"))
        {
            Debug.LogWarning("Array___" + PlayerPrefs.GetString(Gemm.vehiclePurchased));
            buyBtn.SetActive(false);
            driveBtn.SetActive(true);
            DragObserver.Instance.lockImage[GarageVehiclesList.Instance.currentIndex].SetActive(false);

        }
        else
        {
            Debug.LogWarning("Array else___" + PlayerPrefs.GetString(Gemm.vehiclePurchased));
            DragObserver.Instance.lockImage[GarageVehiclesList.Instance.currentIndex].SetActive(true);
            buyBtn.SetActive(true);
            driveBtn.SetActive(false);
        }

        if (PlayerPrefs.GetString(Gemm.vehiclePurchased) != "11111111111111111")
        {
            CarUnlockCheck(GarageVehiclesList.Instance.currentIndex);
        }


    }

    bool CarUnlockCheck(int _index)
    {
       
        // Reads the cached vehiclePurchasedStr rather than PlayerPrefs; Start and BuyClick refresh
        // that cache.
        if (vehiclePurchasedStr.Substring(_index, 1) == "1")
        {
           
            driveBtn.SetActive(true);
            DragObserver.Instance.lockImage[_index].SetActive(false);
            buyBtn.SetActive(false);
            return true;
        }
        else
        {
            DragObserver.Instance.lockImage[_index].SetActive(true);
            driveBtn.SetActive(false);
            return true;
        }
    }



    public void ButtonBuyOnclick()
    {
		BuyClick (GarageVehiclesList.Instance.currentIndex);

	}

	public void BuyClick(int _index){

		char[] tempChar = vehiclePurchasedStr.ToCharArray ();

		// With "1000..." and index 2, the string becomes "1010...", is saved, and is read back
		// into the cache.
		tempChar [_index] = '1';

		string tempStr1 = new string (tempChar);

		Debug.Log (tempStr1);

		Debug.Log (tempStr1);

		PlayerPrefs.SetString (Gemm.vehiclePurchased, tempStr1);

		vehiclePurchasedStr = PlayerPrefs.GetString (Gemm.vehiclePurchased);




		Debug.Log ("you can buy");

		// vehicleCost is the value set by the last CheckBuy call.
		totalCoins = totalCoins - vehicleCost;

		Debug.Log ("totalcoins after purchase::" + totalCoins);

		PlayerPrefs.SetInt (Gemm.totalCoins, totalCoins);

		UpdateCoinText ();

        if (PlayerPrefs.GetString(Gemm.vehiclePurchased) != "11111111111111111")
        {
            CarUnlockCheck(_index);
        }



    }

    void UpdateCoinText()
	{
		totalCoinsText.text=PlayerPrefs.GetInt(Gemm.totalCoins).ToString();
		totalCoins = PlayerPrefs.GetInt(Gemm.totalCoins);
	}

    void setPlayerfbs()
    {

        if (!PlayerPrefs.HasKey(Gemm.vehiclePurchased))
        {
            PlayerPrefs.SetString(Gemm.vehiclePurchased, "10000000000000000");
        }
        if (!PlayerPrefs.HasKey(Gemm.totalCoins))
        {
            PlayerPrefs.SetInt(Gemm.totalCoins, 0);
        }


    }




}
