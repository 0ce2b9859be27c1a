/*
 * Shows short text messages on a fixed pool of MessageLabel copies that are reused round-robin.
 * Once the GUI camera is available, Init records a default position in front of it, clones the
 * label prefab messageElementPool times and subscribes to game events. Every DisplayMessage
 * overload ends in the five-argument form. That form cases the text, refuses a message whose
 * position already holds one of equal or higher priority, starts the next label's animation and
 * returns that label's index as the message id, or -1 when refused. Messages leave the position
 * list when their label raises AnimationFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;

public class MessageDisplayManager : MonoBehaviour {

    public TextDisplayMode textDisplayMode;

    public MessageLabel label;
    public MessageLabel[] labels;

    /// <summary>
    /// Pool size and the modulus for labelIndex, so ids run from 0 to this value minus one and each
    /// label is reused after that many accepted messages.
    /// </summary>
    public int messageElementPool = 10;

    /// <summary>
    /// Timings used by overloads that take none: 0.5 for display duration and 0.25 for the text
    /// animation.
    /// </summary>
    private float displayMessageDurationDefault = 0.5f;
    private float messageTextAnimationTimeDefault = 0.25f;

    private Camera guiCamera;

    private Vector3 defaultPosition;

    private int labelIndex = 0;

    /// <summary>
    /// Messages still animating, searched by position to detect overlap; HandleAnimationFinished
    /// removes them.
    /// </summary>
    private List<Message> messages = new List<Message>();

    private MessageBubble currentBubble;

    #region Singleton
    private static MessageDisplayManager instance;

    public static MessageDisplayManager Instance {
        get {
            if( instance == null ) {
                instance = FindObjectOfType( typeof( MessageDisplayManager ) ) as MessageDisplayManager;
            }
            return instance;
        }
    }
    #endregion

    #region Properties
    public Vector3 DefaultPosition {
        get => defaultPosition;
    }
    #endregion

    void Start() {
        if (PlacementManager.Instance.Cam != null)
        {
            Init();
        }
        else
        {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }
    }

    private void OnDestroy()
    {
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }

    private void HandleCameraLoaded()
    {
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
        Init();
    }

    private void Init()
    {
        guiCamera = PlacementManager.Instance.Cam;
        // The default position is the camera's x and y with this object's z.
        defaultPosition = guiCamera.transform.position;
        defaultPosition.z = transform.position.z;

        InitializeLabelInstances();
        HideAllIcons();

        GameManager.Instance.GameFinished += HandleGameFinished;
        // The same handler serves LevelLoaded, so loading a level also stops every label's
        // animation.
        GameManager.Instance.LevelLoaded += HandleGameFinished;
    }

    private void HandleGameFinished()
    {
        foreach (var label in labels)
        {
            label.StopAnimation();
        }
    }

    void InitializeLabelInstances() {
        labels = new MessageLabel[messageElementPool];
        for (int i = 0; i < messageElementPool; i++) {
            labels[i] = Instantiate( label );
            labels[i].transform.parent = this.transform;
            labels[i].AnimationFinished += HandleAnimationFinished;
        }
    }

    void HandleAnimationFinished( Message obj ) {
        messages.Remove( obj );
    }
    
    void HideAllIcons() {
        foreach( MessageLabel item in labels ) {
            item.HideAllIcons();
        }
    }

    public int DisplayMessage(string message )
    {
        return DisplayMessage(message, defaultPosition);
    }

    public int DisplayMessage(string message, float textAnimationTime, float duration)
    {
        return DisplayMessage(message, MessageStyle.Default, defaultPosition, textAnimationTime, duration);
    }

    public int DisplayMessage(string message, Vector3 position)
    {
        return DisplayMessage(message, MessageStyle.Default, position, messageTextAnimationTimeDefault, displayMessageDurationDefault);
    }

    public int DisplayMessage(string message, MessageStyle style)
    {
        return DisplayMessage(message, style, defaultPosition, messageTextAnimationTimeDefault, displayMessageDurationDefault);
    }

    public int DisplayMessage(string message, MessageStyle style, Vector3 position)
    {
        return DisplayMessage(message, style, position, messageTextAnimationTimeDefault, displayMessageDurationDefault);
    }

    public int DisplayMessage(string message, MessageStyle style, float textAnimationTime, float duration)
    {
        return DisplayMessage(message, style, defaultPosition, textAnimationTime, duration);
    }

    public int DisplayMessage(string messageText, MessageStyle style, Vector3 position, float textAnimationTime, float duration)
    {
        Message shortTextMessage = new Message();
        shortTextMessage.position = position;
        
        switch (textDisplayMode)
        {
            case TextDisplayMode.Normal:
                shortTextMessage.text = messageText;
                break;
            case TextDisplayMode.ForceUpper:
                shortTextMessage.text = messageText.ToUpper();
                break;
            case TextDisplayMode.ForceLower:
                shortTextMessage.text = messageText.ToLower();
                break;
            default:
                shortTextMessage.text = messageText;
                break;
        }

        shortTextMessage.index = labelIndex;

        Message messageInPosition = GetMessageInPosition(position);
        if (messageInPosition != null)
        {
            // Every new Message has priority 1, so equal priorities mean a second message at an
            // occupied position is refused with -1. When the new one wins, the label stopped is
            // the one at labelIndex, which is reused just below.
            if (messageInPosition.priority < shortTextMessage.priority)
            {
                labels[shortTextMessage.index].StopAnimation();   
            }
            else
            {
                return -1;
            }
        }

        messages.Add(shortTextMessage);
        

        MessageLabel label = labels[labelIndex];
        // Stopping first clears whatever the reused label was still showing before the new style
        // and animation are applied.
        label.StopAnimation();
        label.ApplyStyle(style);
        label.StartAnimation(duration, textAnimationTime, shortTextMessage);

        int messageId = labelIndex;
        // With a pool of 10, the call that uses label 9 returns 9 and sets labelIndex back to 0.
        labelIndex = (labelIndex +1) % messageElementPool;
        return messageId;
    }

    public void StopMessageDisplay(int messageId)
    {
        // Ids outside the pool, including the -1 from a refused message, are ignored.
        if (messageId >= 0 && messageId < labels.Length)
        {
            labels[messageId].StopAnimation();
        }
    }

    private Message GetMessageInPosition(Vector3 position)
    {
        foreach(Message message in messages)
        {
            // Unity's Vector3 equality treats vectors closer than about 1e-5 as equal, so
            // positions must match almost exactly.
            if(message.position == position)
            {
                return message;
            }
        }

        return null;
    }

    public class Message
    {
        public int priority;
        public Vector3 position;
        public string text;
        public int index;

        public Message()
        {
            // Each message starts at priority 1, and DisplayMessage never changes it.
            priority = 1;
            position = Vector3.zero;
        }
    }
}
