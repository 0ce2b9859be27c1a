/*
 * Lowers the car camera while the vehicle is inside a trigger zone and raises it afterwards.
 * Triggers call OnTriggerEnterr with a pitch, which starts CamLowAnim easing yaw to 0 and pitch
 * down to that value. OnTriggerExit starts CamUpAnim easing pitch back up to defPitch. A restart
 * or a crash that ends the game snaps the camera to its back position instead. The flags
 * triggered, animRun, wasFinish and camUpAnimRunning keep the two loops from running against each
 * other.
 */
using System.Collections;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;

public class LowCameraTriggerManager : MonoBehaviour
{
    private static LowCameraTriggerManager instance;
    public static LowCameraTriggerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(LowCameraTriggerManager)) as LowCameraTriggerManager;
            }

            return instance;
        }
    }

    private CarCameras cam;
    /// <summary>
    /// Only colliders on this layer start or end the camera movement.
    /// </summary>
    private int vehicleLayer = 15;
    private int lowPitchAngle = 20;
    private float defPitch = 25f;

    private bool triggered = false;
    private bool animRun = false;
    private bool wasFinish = false;
    private bool camUpAnimRunning = false;

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
            GameManager.Instance.VehicleLoaded -= GameManager_Instance_VehicleLoaded;
        }

        if (CrashHandling.Instance != null)
        {
            CrashHandling.Instance.ShouldGameEnd -= CrashHandling_Instance_ShouldGameEnd;
        }
    }

    void Start ()
    {
        cam = CameraSettingsManager.Instance.CarCamera;

        GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
        GameManager.Instance.VehicleLoaded += GameManager_Instance_VehicleLoaded;
        CrashHandling.Instance.ShouldGameEnd += CrashHandling_Instance_ShouldGameEnd;
    }

    void GameManager_Instance_VehicleLoaded()
    {
        //lowest possible defPitch = 20f
        defPitch = Mathf.Clamp(cam.pitchAngle, 20f, 25f);
    }

    void CrashHandling_Instance_ShouldGameEnd(CrashHandling.CrashHandlingResult obj)
    {
        if (obj == CrashHandling.CrashHandlingResult.EndGame)
        {
            FinishAction(true);
        }
    }

    void GameManager_Instance_GameRestart()
    {
        FinishAction(true);        
    }    

    public void OnTriggerEnterr(Collider collider, int pitchAngle)
    {
        // The pitch is stored even while lowering is running, so a running CamLowAnim aims at the
        // new value.
        lowPitchAngle = pitchAngle;

        if (!animRun)
        {
            StartAnim(collider);
        }
    }
        
    public void OnTriggerExit(Collider collider)
    {    
        // wasFinish lets only the first exit raise the camera until CamLowAnim resets it.
        if (collider.gameObject.layer == vehicleLayer && !wasFinish)
        {
            wasFinish = true;
            FinishAction(false);
        }
    }

    private IEnumerator CamLowAnim()
    {
        wasFinish = false;
        animRun = true;

        while (animRun)
        {            
            cam.yawAngle = Mathf.Lerp(cam.yawAngle, 0f, Time.deltaTime*2f);
            // Lerping by Time.deltaTime closes a fraction of the gap each frame, so pitch
            // approaches the target exponentially.
            cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, lowPitchAngle, Time.deltaTime);

            // The loop stops once the rounded pitch is at or below the target. With a target of
            // 20, a pitch of 20.4 rounds to 20 and stops it.
            if (!(Mathf.RoundToInt(cam.pitchAngle) > lowPitchAngle))
            {
                animRun = false;                
            }
             
            yield return new WaitForEndOfFrame(); 
        }
    }

    private void StartAnim(Collider collider)
    {
        if (collider.gameObject.layer == vehicleLayer && !triggered)
        {
            // Clearing this ends a running raise loop on its next frame, so raising and lowering
            // do not run together.
            camUpAnimRunning = false;   
            // triggered stays set until FinishAction, so re-entering a trigger does not restart
            // the lowering.
            triggered = true;

            if (!animRun)
            {
                StartCoroutine("CamLowAnim");
            }
        }
    }

    private void FinishAction(bool fast)
    {
        // Clearing animRun ends a running CamLowAnim on its next frame.
        triggered = false;
        animRun = false;

        if (fast)
        { 
            CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
        }
        else
        {
            StartCoroutine ("CamUpAnim");
        }
    }

    /// <summary>
    /// normal back position is back plus pitch offset = 0.1 
    /// </summary> 
    private IEnumerator CamUpAnim()
    {
        camUpAnimRunning = true;

        yield return new WaitForEndOfFrame();

        while (camUpAnimRunning)
        {
            cam.yawAngle = Mathf.Lerp(cam.yawAngle, 0f, Time.deltaTime * 1.5f);
            // The lerp only approaches its target, so aiming 0.1 above defPitch lets pitch
            // actually reach defPitch and end the loop.
            cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, defPitch + 0.1f, Time.deltaTime*1.5f);

            if (cam.pitchAngle >= defPitch)
            {                
                camUpAnimRunning = false;
            }

            yield return new WaitForEndOfFrame();
        }

    }
}
