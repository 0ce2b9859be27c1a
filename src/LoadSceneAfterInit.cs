/*
 * On start, waits two seconds of scaled time and then calls
 * ApplicationInitialization.InitInstance.
 */
using System.Collections;
using UnityEngine;

public class LoadSceneAfterInit : MonoBehaviour
{
    void Start(){
        StartCoroutine(start());
    }

    IEnumerator start(){
        Debug.Log("loggle");
        yield return new WaitForSeconds(2);
        ApplicationInitialization.InitInstance();
    }
}
