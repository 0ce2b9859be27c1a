// Stand-in for the Android-native plugin: a MonoBehaviour singleton, found in the scene or else created on its own GameObject.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T current;

	public static T instance
	{
		get
		{
			if (current == null)
			{
				current = FindObjectOfType(typeof(T)) as T;
				if (current == null)
				{
					current = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return current;
		}
	}
}
