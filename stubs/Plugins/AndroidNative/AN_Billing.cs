// Stand-in for the Android-native plugin's store billing: there is no store and no payment, so a purchase never goes through; only the host (a test) may mark a product as paid.
using System.Collections.Generic;
using UnityEngine;

public class AN_Billing : MonoBehaviour
{
	readonly HashSet<string> paid = new HashSet<string>();

	public void LoadStore(string[] productIds) { }

	/// <summary>Starts a purchase; true only when the product is already paid (nothing is ever charged here).</summary>
	public bool Purchase(string productId) { return paid.Contains(productId); }

	public bool IsPaid(string productId) { return productId != null && paid.Contains(productId); }

	/// <summary>Host: marks a product as paid.</summary>
	public void MarkPaid(string productId) { paid.Add(productId); }
}
