using UnityEngine;

//handles singleton behavior, but does nothing else
public class MonoBehaviourSingleton<TSelfType> : MonoBehaviour where TSelfType: MonoBehaviour
{
	private static TSelfType m_Instance;
	/// <summary>
	/// Set after the first lookup and never reset, so once the instance is destroyed the getter
	/// returns null instead of finding or creating another.
	/// </summary>
	private static bool wasInitialized;
	/// <summary>
	/// Access singleton instance through this propriety.
	/// </summary>
	public static TSelfType Instance
	{
		get
		{
			if (m_Instance == null && !wasInitialized)
			{
				// Reuses an object already in the scene before creating a new one, so a placed
				// instance keeps its inspector settings.
				m_Instance = (TSelfType)FindObjectOfType(typeof(TSelfType));
				if (m_Instance == null)
				{
					GameObject go = new GameObject(typeof(TSelfType).Name);
					m_Instance = go.AddComponent<TSelfType>();
				}
				// Keeps the instance alive across scene loads; this applies to found objects as
				// well as created ones.
				DontDestroyOnLoad(m_Instance.gameObject);
				wasInitialized = true;
			}
			return m_Instance;
		}
	}
}
