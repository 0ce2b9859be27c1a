/*
 * Shows a lock on an item until it is bought. PlayerPrefs stores the bought flag under prefix plus
 * id and the coin total under Gemm.totalCoins.
 */
using UnityEngine;
using UnityEngine.UI;

[SerializeField]
public class LockController : MonoBehaviour {
	public int price;
	public Text priceText;
	int totalCoins;
	public GameObject lockImage;
	public bool islocked;
	public string prefix;
	public int id;

	void OnEnable () {
		totalCoins = PlayerPrefs.GetInt (Gemm.totalCoins);
		if (price <= 0)
			PlayerPrefs.SetInt (prefix + id.ToString (), 1);
		priceText.text = price.ToString ();
		
		// A stored 0 means the item is not bought, and Unlock(true) then sets islocked and shows
		// the lock image.
		if (PlayerPrefs.GetInt (prefix + id.ToString ()) == 0) Unlock(true);
		else Unlock(false);
	}

	public void Purchase () {
		totalCoins = PlayerPrefs.GetInt (Gemm.totalCoins);
		totalCoins -= price;
		// For example, 50 coins minus a price of 80 stores 0, and the item still unlocks.
		if (totalCoins <= 0) totalCoins = 0;
		PlayerPrefs.SetInt (Gemm.totalCoins, totalCoins);
		Debug.Log ("prefix "+prefix+" id "+ id);
		PlayerPrefs.SetInt (prefix + id.ToString (), 1);
		Unlock (false);
	}

	void Unlock(bool u) {
		islocked = u;
		lockImage.SetActive (u);

	}
}
