/*
 * Holds two static string names, one for vehicle purchase and one for coin total.
 */
using UnityEngine;

public class Gemm : MonoBehaviour
{
	public static string vehiclePurchased = "vehiclePurchased";
	public static string totalCoins = "totalCoins";
}
