/*
 * On Awake, multiplies the object's x and y local scale by newScale when Util.IsScreenBig is
 * false, and sets z to 1.
 */
using UnityEngine;
using ParkingGame;

public class ScaleObjectToDevice : MonoBehaviour
{

    public float newScale = 1.6f;

    private Vector3 originalScale;

    void Awake()
    {
        originalScale = transform.localScale;
        CheckAndScale();
    }

    private void CheckAndScale()
    {
        if (!Util.IsScreenBig() && (newScale != 1))
        {
            transform.localScale = new Vector3(originalScale.x * newScale, originalScale.y * newScale, 1);
        }
    }
}
