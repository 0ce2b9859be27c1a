using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Counts down before gameplay resumes, showing each number through MessageDisplayManager. The
/// countdown runs on real time, so it also runs while the game is paused.
/// </summary>
public class MessageManager : MonoBehaviour
{
    public int countDownFrom = 3;
    public float countDownStepTime = 1f;

    public event Action CountdownFinished;
    public event Action CountdownCanceled;

    public bool CountDownRunning { get; private set; }

    private IEnumerator countDownRoutine;

    private static MessageManager instance;
    public static MessageManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MessageManager)) as MessageManager;
            }
            return instance;
        }
    }

    public void PlayCountDown()
    {
        StopCountDown();

        CountDownRunning = true;
        countDownRoutine = CountDown();
        StartCoroutine(countDownRoutine);
    }

    /// <summary>
    /// A running countdown is stopped and CountdownCanceled raised; otherwise nothing happens.
    /// </summary>
    public void StopCountDown()
    {
        if (!CountDownRunning)
        {
            return;
        }

        StopCoroutine(countDownRoutine);
        countDownRoutine = null;
        CountDownRunning = false;

        if (CountdownCanceled != null)
        {
            CountdownCanceled();
        }
    }

    private IEnumerator CountDown()
    {
        for (int i = countDownFrom; i > 0; i--)
        {
            if (MessageDisplayManager.Instance != null)
            {
                MessageDisplayManager.Instance.DisplayMessage(i.ToString(), 0.1f, countDownStepTime * 0.8f);
            }
            yield return new WaitForSecondsRealtime(countDownStepTime);
        }

        countDownRoutine = null;
        CountDownRunning = false;

        if (CountdownFinished != null)
        {
            CountdownFinished();
        }
    }
}
