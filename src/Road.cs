/*
 * Finds the scene's Road on first access and caches it; while none exists it returns null and
 * searches again on the next access.
 */
using UnityEngine;

public class Road : StoringMonoBehaviour
{
    private static Road instance;

    public static Road Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(Road)) as Road;
            }
            return instance;
        }
    }
}
