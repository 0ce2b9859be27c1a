/*
 * Loops an animation clip whose playback speed follows the player's throttle. Above 0.1 throttle,
 * the speed eases toward twice the throttle; otherwise it drops to 0.5. The result is clamped
 * between 0.5 and maxSpeedAnim.
 */
using UnityEngine;
[RequireComponent(typeof(Animation))]

public class WignAnim : MonoBehaviour {
	public float maxSpeedAnim = 1.2f;
	public string animName = "wing";


	private float animSpeed;
	private float throttle;

	private Animation anim;
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();
		anim.wrapMode = WrapMode.Loop;
		if (!anim.isPlaying)
		{
			anim.CrossFade(animName, 0.2f);
		}

	}


	void OnEnable()
	{
		// Rerunning Start on each enable restarts the looping clip after the object is
		// reactivated.
		Start();
	}
	// Update is called once per frame
	void Update () {

		throttle = PlayerInput.Instance.Throttle;

		if(throttle > 0.1f)
		{
			// Each frame moves a fraction deltaTime*0.5 toward the target; e.g. throttle 1 targets
			// 2, which the clamp limits to 1.2 by default.
			animSpeed = Mathf.Lerp(animSpeed, throttle*2f, Time.deltaTime*0.5f);


		}else
		{
			animSpeed = 0.5f;
		}
		animSpeed = Mathf.Clamp(animSpeed, 0.5f, maxSpeedAnim);

		
		anim[animName].speed = animSpeed;
		
		
	}
}
