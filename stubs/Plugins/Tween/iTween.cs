// Stand-in for the iTween tweening plugin: MoveTo moves a GameObject to a position over time, once or in a loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType
	{
		none,
		loop
	}

	Vector3 from;
	Vector3 to;
	float time;
	bool isLocal;
	LoopType loopType;

	/// <summary>
	/// Pairs of key and value, e.g. Hash("position", p, "time", 2f).
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			throw new ArgumentException("iTween.Hash needs key and value pairs.");
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>
	/// Keys: "position" (Vector3, the target), "time" (seconds, default 1), "islocal" (move the
	/// local position, default false), "looptype" (LoopType.loop jumps back to the start and
	/// moves again). The motion is linear. A new MoveTo on the same object replaces the running
	/// one.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null)
		{
			return;
		}
		foreach (iTween running in target.GetComponents<iTween>())
		{
			running.StopAllCoroutines();
			Destroy(running);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		tween.from = tween.isLocal ? target.transform.localPosition : target.transform.position;
		tween.to = args.ContainsKey("position") ? (Vector3)args["position"] : tween.from;
		tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		tween.StartCoroutine(tween.Move());
	}

	IEnumerator Move()
	{
		do
		{
			float elapsed = 0f;
			SetPosition(from);
			while (elapsed < time)
			{
				yield return null;
				elapsed += Time.deltaTime;
				SetPosition(Vector3.Lerp(from, to, time > 0f ? elapsed / time : 1f));
			}
			SetPosition(to);
			if (loopType == LoopType.loop)
			{
				yield return null;
			}
		}
		while (loopType == LoopType.loop);

		Destroy(this);
	}

	void SetPosition(Vector3 position)
	{
		if (isLocal)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}
	}
}
