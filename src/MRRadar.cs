/*
 * Drives a rotating radar that shows a marker for each registered object around the player. It
 * subscribes to GameManager's level, vehicle and restart events, waiting for InstanceInit if
 * GameManager does not exist yet. Only after both the level and the vehicle have loaded does
 * FixedUpdate turn the radar with the player's heading and reposition every marker. A restart
 * clears both flags, and updates stop until the next loads. Objects register to get a marker
 * instantiated from the enemy or target prefab, and unregister to have it destroyed.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

public class MRRadar : MonoBehaviour {
  private static MRRadar _instance;
  
  public static MRRadar Instance {
    get {
      if (_instance == null) {
        // Found lazily in the scene. If none exists, this logs a warning and returns null, so
        // callers must check.
        _instance = FindObjectOfType (typeof(MRRadar)) as MRRadar;
        if (_instance == null) {
          Debug.LogWarning ("[MRRadar] : Can't find Radar instance!");
          return null;
        }
      }
      return _instance;
    }
  }

  public MRRadarPointer enemyRadarObject;
  public MRRadarPointer targetRadarObject;

  public Transform player;

  public float mapScale = 1f;
  public float radarDistance = 20f;

  public Transform dotsParent;

  private List<MRRadarPointer> radarDots = new List<MRRadarPointer> ();
  
  private Transform thisTransform;
  private Vector3 targetEulerAngles;

  private bool levelInitialized;
  private bool playerInitialized;

  public List<MRObjectDetectedOnRadar> objectsToDetect = new List<MRObjectDetectedOnRadar> ();



  private void Awake()
  {
    if (GameManager.Instance == null)
    {
      GameManager.InstanceInit += HandleInstanceInit;
    }
    else
    {
      HandleInstanceInit();
    }
  }

  private void OnDestroy()
  {
    // Removed here too in case InstanceInit never fired.
    GameManager.InstanceInit -= HandleInstanceInit;
    if (GameManager.Instance != null)
    {
      GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
      GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
      GameManager.Instance.GameRestart -= HandleGameRestart;
    }
  }

  private void FixedUpdate () {

    if(levelInitialized && playerInitialized && player != null) {
      // Only the player's yaw is used, applied on the radar's z axis. For example, a heading of
      // 90° gives z 90.
      targetEulerAngles.Set (0, 0, player.eulerAngles.y);
      thisTransform.eulerAngles = targetEulerAngles;

      for (int i = 0; i < radarDots.Count; i++)
        SetDotPosition (radarDots[i]);
    }
  }
  private void HandleInstanceInit()
  {
    // Unsubscribes itself so the three handlers are added only once.
    GameManager.InstanceInit -= HandleInstanceInit;
    GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
    GameManager.Instance.GameRestart += HandleGameRestart;
  }

  private void HandleLevelLoaded()
  {
    thisTransform = transform;

    // Parenting the markers' container to the radar makes them turn with it.
    dotsParent.parent = transform;
    dotsParent.localPosition = Vector3.zero;

    levelInitialized = true;
  }

  private void HandleVehicleLoaded()
  {
    player = GameManager.Instance.Vehicle.transform;
    playerInitialized = true;
  }

  private void HandleGameRestart()
  {
    playerInitialized = false;
    levelInitialized = false;
    player = null;
  }

  void SetDotPosition(MRRadarPointer radarDot) {
    Vector3 dir = Vector3.zero;
    Vector2 origin = new Vector2 (player.position.x, player.position.z);
    Vector2 objectPosition = new Vector2 (
                               radarDot.ObjectPointed.transform.position.x,
                               radarDot.ObjectPointed.transform.position.z);
    // Works on the XZ ground plane. The marker sits at the unit direction times mapScale whatever
    // the distance, so every marker lies on a ring of radius mapScale. For example, a target 30
    // units east with mapScale 2 ends up at local (2, 0, -1).
    Vector2 dotDirection = (objectPosition - origin).normalized;
    
    var distance = Vector2.Distance (objectPosition, origin);

    dir = dotDirection * mapScale;

    dir.Set (dir.x, dir.y, -1);
    
    radarDot.transform.localPosition = dir;
    
    // RADAR DOT DISAPEAR BEHIND ARROW
    if (distance <= radarDistance)
    {
      // Markers within radarDistance have their renderers hidden, and those beyond it have them
      // shown. Only the first renderer's state decides whether all of them are toggled.
      if (radarDot.pointerRenderers.Length > 0 && radarDot.pointerRenderers[0].enabled)
      {
        for (int j = 0; j <= radarDot.pointerRenderers.Length - 1; j++)
        {
          radarDot.pointerRenderers[j].GetComponent<Renderer>().enabled = false;
        }
      }
    }
    else
    {
      if (radarDot.pointerRenderers.Length > 0 && !radarDot.pointerRenderers[0].enabled)
      {
        for (int j = 0; j <= radarDot.pointerRenderers.Length - 1; j++)
        {
          radarDot.pointerRenderers[j].GetComponent<Renderer>().enabled = true;
        }
      }
    }
  }

  public void RegisterObject(MRObjectDetectedOnRadar obj) {
    Debug.Log (" >>>>>>>>> RADAR REGISTER: " + obj.name);
    // Only objects flagged alwaysShowOnRadar and not already listed get a marker.
    if (obj.alwaysShowOnRadar && !objectsToDetect.Contains (obj)) {
      objectsToDetect.Add (obj);

      if (objectsToDetect [objectsToDetect.Count - 1].objectType == Radar3DObjectType.ENEMY) {
        radarDots.Add (Instantiate (enemyRadarObject));
      }

      if(objectsToDetect [objectsToDetect.Count - 1].objectType == Radar3DObjectType.TARGET) {
        radarDots.Add (Instantiate (targetRadarObject));
      }
      
      
      // The marker just instantiated is the last entry of radarDots.
      radarDots [radarDots.Count - 1].transform.parent = dotsParent;
      
      radarDots[radarDots.Count -1].transform.localPosition = Vector3.zero;
    
      radarDots[radarDots.Count -1].ObjectPointed = objectsToDetect[objectsToDetect.Count -1];
      radarDots[radarDots.Count -1].AllowUpdatePosition(false);
      
    }
  }

  public void UnregisterObject(MRObjectDetectedOnRadar obj) {
    // The marker is found by the object it points at.
    MRRadarPointer radarDotToRemove = radarDots.Find (x => x.ObjectPointed == obj);
    
    if(radarDotToRemove != null) {
      radarDots.Remove (radarDotToRemove);
    }
    
    if (objectsToDetect.Contains (obj)) {
      objectsToDetect.Remove (obj);
    }

    // The marker is destroyed after it leaves radarDots, so FixedUpdate no longer touches it.
    if (radarDotToRemove != null && radarDotToRemove.gameObject != null) {
      Destroy (radarDotToRemove.gameObject);
    }
  }

}
