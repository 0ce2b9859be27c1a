/*
 * Pulses an object's scale between about 12 and 18 while CanPoping is true. A coroutine steps the
 * x and y scale by 0.2 every 0.01 seconds of real time. SetBool stops or starts the pulse by name
 * and resets the scale to 15.
 */
using UnityEngine;
using System.Collections;

public class Poping : MonoBehaviour {

    public bool CanPoping;
    bool isGrowing;
    float currentScale;

    public void SetBool(bool canPop)
    {
        CanPoping = canPop;
        if (!canPop)
        {
            // Stopping by name works because the coroutine is also started by name; the scale is
            // then reset to 15 on all three axes.
            StopCoroutine("PopingEnumerator");
            transform.localScale = new Vector3(15,15,15);
        }
        else
        {
            transform.localScale = new Vector3(15, 15, 15);
            // currentScale is resynced to 15 so the pulse restarts from the reset size; isGrowing
            // keeps its last value, so the first direction continues from the previous run.
            currentScale = transform.localScale.x;
            StartCoroutine("PopingEnumerator");
        }

    }
	void Start () {
        if (CanPoping)
        {
            // currentScale starts from the current scale so the pulse continues smoothly from it.
            currentScale = gameObject.transform.localScale.x;
            StartCoroutine("PopingEnumerator");
        }
        else
        {
            gameObject.transform.localScale = new Vector3(15, 15, 15);
        }
    }
	
	
	void Update () {
	
	}

    IEnumerator PopingEnumerator()
    {
        
        while (CanPoping)
        {
            if (!isGrowing)
            {
                // Shrinks while x is above 12, then flips direction. Because each change is a
                // fixed 0.2 step, the scale can end up to one step past either bound.
                if (gameObject.transform.localScale.x > 12.0f)
                {

                    currentScale -= 0.20000002f;
                    // z is set to 1 while pulsing, unlike the value of 15 used by the resets.
                    gameObject.transform.localScale = new Vector3(currentScale, currentScale, 1);
                }
                else
                {
                    isGrowing = true;
                } 
            }
            else
            {
                if (gameObject.transform.localScale.x < 18.0f)
                {

                    currentScale += 0.20000002f;
                    gameObject.transform.localScale = new Vector3(currentScale, currentScale, 1);
                }
                else
                {
                    isGrowing = false;
                }
            }

            // The unscaled wait keeps the pulse running even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.01f);
        }

    }
}
