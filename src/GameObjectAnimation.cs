/*
 * Drives a tween on its own GameObject by turning the AnimationData entries into a list of
 * animation containers and advancing them all with one shared time value. Awake captures the
 * starting transform and the sprite and font colours, which the Determine methods read whenever a
 * play, rewind or jump rebuilds the containers through InitAnimations. Play and PlayReverse start
 * the AnimationPlayer coroutine, which waits out startDelay, maps elapsed game or real time to
 * CurrentTime through the speed, and pushes that value into SetAnimationTime each frame. The wrap
 * mode decides whether a finished pass ends the coroutine, restarts it or flips its direction, and
 * the three events report the finish, each cycle and a stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame;

/// <summary>
/// Component to control animations executed at a GameObject, such as boxes being opened or doors moving.
/// </summary>
public class GameObjectAnimation : MonoBehaviour
{
	/// <summary>
	/// Event triggered after the animation reaches the end.
	/// </summary>
	public event System.Action<GameObjectAnimation> AnimationFinished;

	/// <summary>
	/// Event triggered after an animation cycle is finished.
	/// </summary>
	public event System.Action<GameObjectAnimation> AnimationCycleFinished;

	/// <summary>
	/// Event triggered when the animation is stopped.
	/// </summary>
	public event System.Action<GameObjectAnimation> AnimationStopped;

    /// <summary>
    /// Chooses what Start does once: play from animationStartTime, jump to the first frame with
    /// Rewind, or nothing for None.
    /// </summary>
    public enum ActionOnAwake
    {
        None,
        Play,
        Rewind,
    }
	 
	/// <summary>
	/// How AnimationPlayer treats a finished pass: None ends the coroutine and raises
	/// AnimationFinished; Loop rebuilds the containers and restarts from zero; PingPong flips the
	/// sign of the speed so the next pass runs from animationTime back to zero. Loop and PingPong
	/// set isOver back to false, so their coroutine never raises AnimationFinished and runs until
	/// something stops its coroutines.
	/// </summary>
	public enum AnimationWrapMode
	{
		None,
		Loop,
		PingPong
	}

	/// <summary>
	/// The time the animation starts at when played.
	/// </summary>
	public float animationStartTime;
	
	/// <summary>
	/// The animation delay to be executed when this GameObject awakes.
	/// </summary>
	public float startDelay;

	/// <summary>
	/// Mode of wrapping animation
	/// </summary>
	public AnimationWrapMode wrapMode;
	
	/// <summary>
	/// The management of the animation start.
	/// </summary>
	public ActionOnAwake actionOnAwake;
	
	/// <summary>
	/// The reference for the container object that has the bounds configuration
	/// A different BoundsObject can be set for a different screen resolution
	/// </summary>
	public BoundsObject boundsObject;

    /// <summary>
    /// Sprites whose colour and alpha are animated; InitStartValues removes null entries, and
    /// startColor is indexed in step with this array.
    /// </summary>
    public exSprite[] sprites;

    /// <summary>
    /// Fonts whose top and bottom colours are animated; they are cleaned of nulls like sprites,
    /// with startFontColorTop and startFontColorBot indexed in step.
    /// </summary>
    public exSpriteFont[] spriteFonts;

    /// <summary>
    /// Selects the clock read by GameTime: GameTime uses Time.time, which follows Time.timeScale,
    /// and any other value uses Time.realtimeSinceStartup, which does not.
    /// </summary>
    public AnimationContainers.TimeMode timeMode;
	
    /// <summary>
    /// Container with the animation data, indexed by animation type.
    /// </summary>
    public AnimationData[] animationData;

    /// <summary>
    /// Gets the current time.
    /// </summary>
	public float CurrentTime { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameObjectAnimation"/> is currently playing.
    /// </summary>
    public bool IsPlaying { get; private set; }
		
    /// <summary>
    /// Gets a value indicating whether this <see cref="GameObjectAnimation"/> is currently paused.
    /// </summary>
    public bool IsPaused { get; private set; }
		
    /// <summary>
    /// Gets a value indicating whether this <see cref="GameObjectAnimation"/> is defined (has animation data).
    /// </summary>
    public bool IsDefined { get { return animationData.Length > 0; } }

    /// <summary>
    /// A speed modifier.
    /// </summary>
    public float Speed { get; set; }
		
    /// <summary>
    /// Containers rebuilt by InitAnimations on every play, rewind or jump and advanced together by
    /// SetAnimationTime; the list order is the order in which MoveTo is called each frame.
    /// </summary>
    private List<AnimationContainers.AnimationContainer> animations = new List<AnimationContainers.AnimationContainer>();
	/// <summary>
	/// Length of one pass, handed to every container; SetEndPosition jumps to it, and a negative
	/// speed counts down from it.
	/// </summary>
	public float animationTime = 0.5f;

	// initial values
    private Vector3 startLocalPosition;
	/// <summary>
	/// World position, used in place of startLocalPosition when the movement data asks to
	/// compensate local position.
	/// </summary>
	private Vector3 startPosition;
    private Vector3 startLocalScale;
    /// <summary>
    /// Local rotation as Euler angles, returned for CurrentRotation.
    /// </summary>
    private Vector3 startLocalRotation;
    /// <summary>
    /// Captured sprite colours, one per sprite after null cleanup; CurrentColor and both alpha
    /// types read them by sprite index.
    /// </summary>
    private Color[] startColor;
	private Color[] startFontColorTop;
	private Color[] startFontColorBot;
	private float startTime;

    /// <summary>
    /// Indicates if the initial values were already loaded.
    /// Make sure to call InitStartValues as an alternative to wait for Awake if you need the initial values beforehand.
    /// </summary>
    public bool StartValuesInitialized { get; private set; }

    /// <summary>
    /// Set by every play, rewind and jump entry point before the containers are built, so the Init
    /// methods construct each container with start and end swapped; the speed keeps its sign.
    /// </summary>
    private bool isReversed;

    // Speed and direction of the running play, kept so that UnPause resumes with them.
    private float playSpeed = 1f;
	
	// Awake is called on object creation
    void Awake()
    {
        // Speed would otherwise start at zero, and a zero speed matches neither branch in
        // AnimationPlayer, so CurrentTime would never advance.
        Speed = 1;
        
        // InitStartValues may already have been called from outside before Awake; skipping it here
        // keeps those earlier captured values.
        if (!StartValuesInitialized)
        {
            InitStartValues();
        }
    }

    // Start is called after all Awakes
    void Start()
    {
        // Runs after every Awake, so the start values captured in Awake are in place before any
        // containers are built.
        switch (actionOnAwake)
        {
            case ActionOnAwake.Play:
                Play();
                break;

            case ActionOnAwake.Rewind:
                Rewind();
                break;
        }
    }
		
    /// <summary>
    /// The current animation time
    /// </summary>
    /// <value>Game time or Realtime.time, depending on the setting</value>
    float GameTime
    {
        get
        {
            switch (timeMode)
            {
                case AnimationContainers.TimeMode.GameTime:
                    return Time.time;

                default:
                    return Time.realtimeSinceStartup;
            }
        }
    }
		
    /// <summary>
    /// Reinitialize the start values
    /// </summary>
    public void InitStartValues()
    {		
		// Captures the rest state that the Determine methods fall back to; calling this again
		// later makes the current transform and colours the new baseline.
		IsPlaying = false;
		startLocalPosition = this.transform.localPosition;
		startPosition = this.transform.position;
		startLocalScale = transform.localScale;
		startLocalRotation = this.transform.localRotation.eulerAngles;

		// clean up null sprites
        CleanUpNullElements(ref sprites);
		
        // Sized after null cleanup, so index i here and in sprites refers to the same sprite; an
        // empty array gives empty colour arrays and no colour containers.
        startColor = new Color[sprites.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            startColor[i] = sprites[i].color;
        }

        // Same cleanup for fonts, so both font colour arrays line up with spriteFonts.
        CleanUpNullElements(ref spriteFonts);
        startFontColorTop = new Color[spriteFonts.Length];
        startFontColorBot = new Color[spriteFonts.Length];

        for (int i = 0; i < spriteFonts.Length; i++)
        {
            startFontColorTop[i] = spriteFonts[i].topColor;
            startFontColorBot[i] = spriteFonts[i].botColor;
        }

        StartValuesInitialized = true;
    }
    
    // Initialization functions
    // --------------------------------------------------------------------
    
    /// <summary>
    /// Plays the animation with the configured start time.
    /// </summary>
    public void Play()
    {
		// animationStartTime is the unscaled startTime of AnimationPlayer: with Speed 2 and
		// animationStartTime 0.1, the first computed CurrentTime after the delay is 0.2.
		Play(animationStartTime);
    }

    /// <summary>
    /// Plays the animation with defined start time.
    /// </summary>   
    public void Play(float startTime)
    {
		// isReversed is cleared before StartAnimationCoroutine because InitAnimations reads it
		// while building the containers.
		isReversed = false;
        // Speed is copied here; AnimationPlayer and UnPause use this copy, so a later change to
        // Speed waits for the next play.
        playSpeed = Speed;
        StartAnimationCoroutine(startTime);
    }

    /// <summary>
    /// Play In Reverse.
    /// </summary>
    public void PlayReverse()
    {
        // Starts the reversed play at time zero of the swapped containers, which is the pose the
        // forward play ends in.
        PlayReverse(0);
    }
  
    /// <summary>
    /// Play In Reverse with defined start time.
    /// </summary>
    public void PlayReverse(float startTime)
    {
		isReversed = true;
		playSpeed = Speed;
		StartAnimationCoroutine(startTime);
    }

    /// <summary>
    /// Resets the to the first frame.
    /// </summary>
	public void Rewind()
	{
		// Builds forward containers and sets time zero without starting the coroutine, so
		// IsPlaying is left as it was.
		isReversed = false;
		SetStartPosition();
	}
  
    /// <summary>
    /// Resets to the first frame if played in reverse.
    /// </summary>
    public void RewindReversed()
    {
		// Time zero of the swapped containers shows the end pose of the forward animation.
		isReversed = true;
		SetStartPosition();
    }
   
    /// <summary>
    /// Stops the animation.
    /// </summary>
	public void Stop()
    {
        // Unlike a finished pass, stopping raises only AnimationStopped and never
        // AnimationFinished, and CurrentTime keeps its last value.
        StopAllCoroutines();
        IsPlaying = false;
        IsPaused = false;

		OnAnimationStopped();
    }

    /// <summary>
    /// Jumps to the last frame.
    /// </summary>
	public void SetLastFrame() 
	{
		// Builds forward containers and moves them to animationTime without playing.
		isReversed = false;
		SetEndPosition();
	}
    
    /// <summary>
    /// Jumps to the last frame if played in reverse.
    /// </summary>
    public void SetLastFrameReversed()
    {
		// animationTime on swapped containers is the forward animation's start pose.
		isReversed = true;
		SetEndPosition();
    }
   
    /// <summary>
    /// Pause this animation.
    /// </summary>
	public void Pause()
    {
        // The guard makes a repeated Pause do nothing; IsPlaying stays true while paused, and no
        // event is raised.
        if (!IsPaused)
        {
            StopAllCoroutines();
            IsPaused = true;
        }
    }
   
    /// <summary>
    /// Unpause this animation.
    /// </summary>
	public void UnPause()
    {
        if (IsPaused)
        {
            IsPaused = false;
            // Converts CurrentTime back into the startTime argument that AnimationPlayer's formula
            // turns into the same CurrentTime. Forward: speed 2 and CurrentTime 0.4 give 0.2, and
            // (0.2 + 0) * 2 = 0.4. Backward: animationTime 0.5, speed -1 and CurrentTime 0.3 give
            // (0.3 - 0.5) / -1 = 0.2, and 0.5 + 0.2 * -1 = 0.3. At speed zero CurrentTime is
            // passed unchanged.
            float resumeTime = CurrentTime;
            if (playSpeed > 0f) resumeTime = CurrentTime / playSpeed;
            else if (playSpeed < 0f) resumeTime = (CurrentTime - animationTime) / playSpeed;
            // Restarts through StartAnimationCoroutine, so the containers are rebuilt from
            // isReversed and startDelay is waited out again.
            StartAnimationCoroutine(resumeTime);
        }
    }
		
    private void StartAnimationCoroutine(float startTime)
    {
        // Keeps a single AnimationPlayer running at a time; a new play replaces any running or
        // paused one.
        StopAllCoroutines();
        IsPlaying = true;
			
        // The containers are built before the coroutine starts, because the coroutine's first step
        // already calls SetAnimationTime.
        InitAnimations();
			
        StartCoroutine(AnimationPlayer(startTime));
    }

    private void SetStartPosition()
    {
			
        // Rebuilds the containers to match isReversed before setting the time; CurrentTime is then
        // set to match the shown pose.
        InitAnimations();
        SetAnimationTime(0);
        CurrentTime = 0;
    }

    private void SetEndPosition()
	{
			
        InitAnimations();
        SetAnimationTime(animationTime);
        CurrentTime = animationTime;
    }

    /// <summary>
    /// Replaces the caller's array through ref with a copy that has no null entries and keeps the
    /// order: [a, null, b] becomes [a, b]. When there are no nulls, the same array instance is
    /// kept.
    /// </summary>
    private void CleanUpNullElements<T>(ref T[] array) where T : class
    {
        int nullCounter = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == null) nullCounter++;
        }
        if (nullCounter == 0) return;
        T[] newArray = new T[array.Length - nullCounter];
        int newArrayCounter = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] != null)
            {
                newArray[newArrayCounter] = array[i];
                newArrayCounter++;
            }
        }
        array = newArray;
    }

    /// <summary>
    /// startTime is a time before multiplication by speed; startTimeCurrent is the clock reading
    /// that elapsed time is measured from.
    /// </summary>
    IEnumerator AnimationPlayer(float startTime)
    {
        // Speed is read once per Play or PlayReverse, so changing it mid-play only takes effect on
        // the next Play or PlayReverse.
        float speed = playSpeed;

        float startTimeCurrent = GameTime;
        // Shows the pose at startTime itself, before any delay and without applying speed.
        SetAnimationTime(startTime);
				
        // wait for delay, if defined
        if (startDelay > 0)
        {
            while(GameTime - startTimeCurrent  < startDelay)
            {
                yield return null;
            }
            // Advancing the base by exactly startDelay, instead of to the current clock, counts
            // the overshoot of the last waiting frame as elapsed play time.
            startTimeCurrent += startDelay;
        }
        bool isOver = false;
				
        // wait for the time this animation is playing
        while(!isOver)
        {
            // Forward: CurrentTime = (startTime + elapsed) * speed, so startTime 0, elapsed 0.25
            // and speed 2 give 0.5. Backward: it counts down from animationTime, so animationTime
            // 0.5, elapsed 0.1 and speed -1 give 0.4. A zero speed enters neither branch, and
            // CurrentTime stays where it was.
            if (speed > 0f)
            {
                CurrentTime = (startTime + GameTime - startTimeCurrent) * speed;
            }
            else if(speed < 0f)
            {
                CurrentTime = animationTime + (startTime + GameTime - startTimeCurrent) * speed;
            }
					
            // SetAnimationTime returns true once no container's MoveTo returned true, which ends
            // the pass; the check runs after the frame yields, so the final pose is shown for one
            // frame before the wrap handling.
            isOver = SetAnimationTime(CurrentTime);
            yield return null;
          
            // check for loop and compensate for loop time difference
			if(isOver){
				// Every later pass starts from zero, whatever the first startTime was.
				startTime = 0;
				switch(wrapMode)
				{
					case AnimationWrapMode.Loop:
                		// Resetting the clock base here makes the next cycle's elapsed time start
                		// from this frame.
                		startTimeCurrent = GameTime;
                		// The containers are rebuilt with the current isReversed flag, so a looping
                		// reversed play stays reversed.
                		SetStartPosition();
                		isOver = false;
                		OnAnimationCycleFinished();
                		break;
           
					case AnimationWrapMode.PingPong:
						startTimeCurrent = GameTime;
						// Flipping the sign switches the formula between counting up from zero and
						// counting down from animationTime, without rebuilding the containers.
						// Storing it in playSpeed lets UnPause resume in the current direction.
						// With animationTime 0.5 and speed 1, the speed becomes -1 after the first
						// pass, and CurrentTime runs from 0.5 down to 0.
						speed = -speed;
						playSpeed = speed;
						isOver = false;
						OnAnimationCycleFinished();
						break;
				}
			}
        }

        // After a pass that ends under wrap mode None, CurrentTime becomes the time elapsed since
        // the delay ended, not scaled by speed.
        CurrentTime = GameTime - startTimeCurrent;			
        IsPlaying = false;

		OnAnimationFinished();
    }
		
    /// <summary>
    /// This function executes the call for all AnimationContainers set with the given time within their respective timeframe.
    /// </summary>
    public bool SetAnimationTime(float targetTime)
	{
        // Starts true and stays true only while every MoveTo returns false; with no containers the
        // result is true, so under wrap mode None a play with nothing defined finishes after one
        // frame.
        bool isOver = true;
        for (int i = 0; i < animations.Count; i++)
        {
            bool isAnimationOver = animations[i].MoveTo(targetTime);
            isOver = isOver && (!isAnimationOver);
        }
        return isOver;
    }
		
    private void InitAnimations()
    {
        if (animations.Count > 0) animations.Clear();
		// Containers are added in a fixed order: rotation, scale, movement, sprite colour, sprite
		// alpha, font colour and font alpha. Each Init method returns null when its type is not
		// defined. When sprite colour and sprite alpha are both used, both build
		// exSpriteColorAnimation containers for the same sprites, and the alpha ones are moved
		// later in each frame.
		AnimationContainers.AnimationContainer containerRotation = InitRotation();
        if(containerRotation != null) animations.Add(containerRotation);
		AnimationContainers.AnimationContainer containerScaling = InitScaling();
        if(containerScaling != null) animations.Add(containerScaling);
		AnimationContainers.AnimationContainer containerMovement = InitMovement();
        if(containerMovement != null) animations.Add(InitMovement());
		AnimationContainers.AnimationContainer[] containerColors = InitColor();
        if(containerColors != null) animations.AddRange(containerColors);
		AnimationContainers.AnimationContainer[] containerAlphas = InitAlpha();
        if(containerAlphas != null) animations.AddRange(containerAlphas);
        AnimationContainers.AnimationContainer[] containerFontColors = InitFontColor();
        if (containerFontColors != null)
        {
			Debug.Log(name + ":ADDING FONT COLORS " + containerFontColors.Length);
            animations.AddRange(containerFontColors);
        }
        AnimationContainers.AnimationContainer[] containerFontAlpha = InitFontAlpha();
        if (containerFontAlpha != null) animations.AddRange(containerFontAlpha);
    }
		
    private AnimationContainers.AnimationContainer InitMovement()
    {
		// Returns null unless the movement entry exists and is marked used.
		AnimationData movementData = GetDataOfType(AnimationData.AnimationType.Move);
		
		if (movementData == null) return null;	
		
		Vector3 endPosition;
		Vector3 startPosition;
		
		// A relative start is measured from the end, so the end is resolved first from a zero
		// base; otherwise the end may be measured from the start. Example: from RelativeVector (0,
		// -2, 0) and to LocalPosition (1, 1, 0) give end (1, 1, 0) and start (1, -1, 0).
		if (movementData.positionFromType == AnimationData.PositionType.RelativeVector)
		{
			endPosition = InitPositionTo(movementData, Vector3.zero);
			startPosition = InitPositionFrom(movementData, endPosition);
		}
		else
		{
			startPosition = InitPositionFrom(movementData, Vector3.zero);
			endPosition = InitPositionTo(movementData, startPosition);
		}
		
		// A reversed play passes end before start, so the same MoveTo times walk the path
		// backwards.
		if (isReversed)
		{
			return new AnimationContainers.MoveAnimation(this.transform, endPosition, startPosition, animationTime, movementData.ease);
		}
		
		return new AnimationContainers.MoveAnimation(this.transform, startPosition, endPosition, animationTime, movementData.ease);
	}

	/// <summary>
	/// Gets the start position with the given parameters.
	/// </summary>
	/// <returns>The start position.</returns>
	/// <param name="movementData">Movement data.</param>
	/// <param name="positionTo">End position.</param>
	private Vector3 InitPositionFrom(AnimationData movementData, Vector3 positionTo)
	{
		// The reference position is the captured local position, or the captured world position
		// when compensateLocalPosition is set.
		return DeterminePosition(
			movementData.positionFromType, 
			movementData.positionFromEdge,
			this.boundsObject, 
			!movementData.compensateLocalPosition? startLocalPosition:startPosition, 
			movementData.positionFrom, 
			positionTo, 
			movementData.edgeMarginFrom, 
			this.transform, 
			movementData.compensateLocalPosition);
	}

	/// <summary>
	/// Gets the end position with the given parameters.
	/// </summary>
	/// <returns>The end position.</returns>
	/// <param name="movementData">Movement data.</param>
	/// <param name="positionFrom">Start position.</param>
	private Vector3 InitPositionTo(AnimationData movementData, Vector3 positionFrom)
	{

		Vector3 startPositionCurrent = !movementData.compensateLocalPosition ? startLocalPosition : startPosition;
		// When both ends are screen-edge positions, the end is measured from the already resolved
		// start instead of the captured position; with compensation that start is local to the
		// parent and is turned back into world space, which needs a parent.
		if (
			(movementData.positionFromType == AnimationData.PositionType.ScreenEdgeInside || movementData.positionFromType == AnimationData.PositionType.ScreenEdgeOutside) &&
			(movementData.positionToType == AnimationData.PositionType.ScreenEdgeInside || movementData.positionToType == AnimationData.PositionType.ScreenEdgeOutside))
		{	
			startPositionCurrent = !movementData.compensateLocalPosition? positionFrom: transform.parent.TransformPoint(positionFrom);
		}
		return DeterminePosition(
			movementData.positionToType, 
			movementData.positionToEdge,
			this.boundsObject, 
			startPositionCurrent, 
			movementData.positionTo, 
			positionFrom, 
			movementData.edgeMarginTo, 
			this.transform, 
			movementData.compensateLocalPosition);
	}

    private AnimationContainers.AnimationContainer InitScaling()
	{
		AnimationData scaleData = GetDataOfType(AnimationData.AnimationType.Scale);
		if (scaleData == null) return null;
		
		Vector3 endScaling;
		Vector3 startScaling;
		
		// Same order rule as movement: a relative start scales the end, so the end is resolved
		// first from a unit base. Example: to LocalScale (2, 2, 1) and from RelativeScale (0.5,
		// 0.5, 1) give end (2, 2, 1) and start (1, 1, 1).
		if (scaleData.scaleFromType == AnimationData.ScaleType.RelativeScale)
		{
			endScaling = DetermineScale(scaleData.scaleToType, scaleData.scaleTo, Vector3.one);
			startScaling = DetermineScale(scaleData.scaleFromType, scaleData.scaleFrom, endScaling);
		}
		else
		{
			startScaling = DetermineScale(scaleData.scaleFromType, scaleData.scaleFrom, Vector3.one);
			endScaling = DetermineScale(scaleData.scaleToType, scaleData.scaleTo, startScaling);
		}
		
		if (isReversed)
		{
			return new AnimationContainers.ScaleAnimation(this.transform, endScaling, startScaling, animationTime, scaleData.ease);
		}
		
		return new AnimationContainers.ScaleAnimation(this.transform, startScaling, endScaling, animationTime, scaleData.ease);
    }

    private AnimationContainers.AnimationContainer InitRotation()
    {
		AnimationData rotationData = GetDataOfType(AnimationData.AnimationType.Rotate);
		if (rotationData == null) return null;
		
		// Rotations have no relative type, so start and end are resolved independently as Euler
		// angles.
		Vector3 startRotation = DetermineRotation(rotationData.rotationFromType, rotationData.rotationFrom);
		Vector3 endRotation = DetermineRotation(rotationData.rotationToType, rotationData.rotationTo);
		
		if (isReversed)
		{
			return new AnimationContainers.RotationAnimation(this.transform, endRotation, startRotation, animationTime, rotationData.ease);
		}
		
		return new AnimationContainers.RotationAnimation(this.transform, startRotation, endRotation, animationTime, rotationData.ease);
    }

    private AnimationContainers.AnimationContainer[] InitColor()
    {
		AnimationData colorData = GetDataOfType(AnimationData.AnimationType.exSpriteColor);
		if (colorData == null) return null;
		
		// Both arrays have one entry per sprite, so index i pairs the same sprite's start and end
		// colour.
		Color[] startColors = DetermineColors(colorData.colorFromType, colorData.colorFrom);
		Color[] endColors = DetermineColors(colorData.colorToType, colorData.colorTo);
		
		// create animations for all sprites
		AnimationContainers.AnimationContainer[] result = new AnimationContainers.AnimationContainer[sprites.Length];
		for(int i = 0; i < result.Length; i++)
		{
			if(isReversed)
			{
				result[i] = 
						new AnimationContainers.exSpriteColorAnimation(
						sprites[i], 
						endColors[i], 
						startColors[i], 
						animationTime, 
						colorData.ease);
			}
			else
			{
				result[i] = 
						new AnimationContainers.exSpriteColorAnimation(
						sprites[i], 
						startColors[i], 
						endColors[i], 
						animationTime, 
						colorData.ease);
			}
		}
		return result;
	}
	
	private AnimationContainers.AnimationContainer[] InitAlpha()
    {
		AnimationData alphaData = GetDataOfType(AnimationData.AnimationType.exSpriteAlpha);
		if (alphaData == null) return null;
		
		// Alpha reuses the colour container type, with colours that keep each sprite's captured
		// RGB and vary only alpha.
		Color[] startColors = DetermineAlpha(alphaData.alphaFromType, alphaData.alphaFrom);
		Color[] endColors = DetermineAlpha(alphaData.alphaToType, alphaData.alphaTo);
		
		// create animations for all sprites
		AnimationContainers.AnimationContainer[] result = new AnimationContainers.AnimationContainer[sprites.Length];
		for(int i = 0; i < result.Length; i++)
		{
			if(isReversed)
			{
				result[i] = 
						new AnimationContainers.exSpriteColorAnimation(
						sprites[i], 
						endColors[i], 
						startColors[i], 
						animationTime, 
						alphaData.ease);
			}
			else
			{
				result[i] = 
						new AnimationContainers.exSpriteColorAnimation(
						sprites[i], 
						startColors[i], 
						endColors[i], 
						animationTime, 
						alphaData.ease);
			}
		}
		return result;
	}
		
    private AnimationContainers.AnimationContainer[] InitFontColor()
    {
		AnimationData fontColorData = GetDataOfType(AnimationData.AnimationType.exSpriteFontColor);
		if (fontColorData == null) return null;
		
		
		Color[] startColorsTop = null;
        Color[] startColorsBot = null;
        Color[] endColorsTop = null;
        Color[] endColorsBot = null;

		// Top and bottom gradient colours are resolved separately, each as one array entry per
		// font.
		DetermineFontColors(fontColorData.colorFromType, fontColorData.fontColorFromTop, fontColorData.fontColorFromBot, out startColorsTop, out startColorsBot);
        DetermineFontColors(fontColorData.colorToType, fontColorData.fontColorToTop, fontColorData.fontColorToBot, out endColorsTop, out endColorsBot);
      
		// create animations for all sprites
		AnimationContainers.AnimationContainer[] result = new AnimationContainers.AnimationContainer[spriteFonts.Length];
		for(int i = 0; i < result.Length; i++)
		{
            Debug.Log(i + ":" + fontColorData + ":" + spriteFonts + ":" + startColorsTop + ":" + startColorsBot + ":" + endColorsTop + ":" + endColorsBot);
			if(isReversed)
			{
				result[i] = 
						new AnimationContainers.exFontColorAnimation(
						spriteFonts[i], 
						endColorsTop[i], 
						endColorsBot[i], 
						startColorsTop[i], 
						startColorsBot[i], 
						animationTime, 
						fontColorData.ease);
			}
			else
			{
				result[i] = 
						new AnimationContainers.exFontColorAnimation(
						spriteFonts[i], 
						startColorsTop[i],
						startColorsBot[i],
						endColorsTop[i],
						endColorsBot[i],
						animationTime,
						fontColorData.ease);
			}
		}
		return result;
	}
    private AnimationContainers.AnimationContainer[] InitFontAlpha()
    {
        AnimationData fontAlphaData = GetDataOfType(AnimationData.AnimationType.exSpriteFontAlpha);
        if (fontAlphaData == null) return null;


        Color[] startColorsTop = null;
        Color[] startColorsBot = null;
        Color[] endColorsTop = null;
        Color[] endColorsBot = null;

        // Font alpha reuses the font colour container, with the captured top and bottom colours
        // whose alpha values are replaced.
        DetermineFontAlpha(fontAlphaData.alphaFromType, fontAlphaData.fontAlphaFromTop, fontAlphaData.fontAlphaFromBot, out startColorsTop, out startColorsBot);
        DetermineFontAlpha(fontAlphaData.alphaToType, fontAlphaData.fontAlphaToTop, fontAlphaData.fontAlphaToBot, out endColorsTop, out endColorsBot);

        // create animations for all sprites
        AnimationContainers.AnimationContainer[] result = new AnimationContainers.AnimationContainer[spriteFonts.Length];
        for (int i = 0; i < result.Length; i++)
        {        
            if (isReversed)
            {
                result[i] =
                        new AnimationContainers.exFontColorAnimation(
                        spriteFonts[i],
                        endColorsTop[i],
                        endColorsBot[i],
                        startColorsTop[i],
                        startColorsBot[i],
                        animationTime,
                        fontAlphaData.ease);
            }
            else
            {
                result[i] =
                        new AnimationContainers.exFontColorAnimation(
                        spriteFonts[i],
                        startColorsTop[i],
                        startColorsBot[i],
                        endColorsTop[i],
                        endColorsBot[i],
                        animationTime,
                        fontAlphaData.ease);
            }
        }
        return result;
    }

    private Vector3 DetermineScale(AnimationData.ScaleType scaleType, Vector3 scaleValue, Vector3 relativeBase)
    {
		// Types not matched below give a unit scale; CurrentScale ignores scaleValue and returns
		// the captured local scale.
		Vector3 result = Vector3.one;
		switch (scaleType)
		{
			case AnimationData.ScaleType.CurrentScale:
				result = startLocalScale;
				break;
			case AnimationData.ScaleType.LocalScale:
				result = scaleValue;
				break;
			case AnimationData.ScaleType.RelativeScale:
				// Component-wise product: base (2, 4, 1) times (0.5, 0.5, 1) gives (1, 2, 1).
				result = Vector3.Scale(relativeBase, scaleValue);
				break;
        }

		return result;
    }

    private Vector3 DetermineRotation(AnimationData.RotationType rotationType, Vector3 rotationValue)
    {
		// Types not matched below give zero rotation.
		Vector3 result = Vector3.zero;
		switch (rotationType)
		{
			case AnimationData.RotationType.CurrentRotation:
				result = startLocalRotation;
				break;
			case AnimationData.RotationType.LocalRotation:
				result = rotationValue;
				break;
			}
		return result;
    }

    private Color[] DetermineColors(AnimationData.ColorType colorType, Color colorValue)
    {
		// Entries for a type not matched below stay at default(Color). CurrentColor needs
		// startColor to be at least as long as sprites, which InitStartValues ensures for the same
		// array.
		Color[] result = new Color[sprites.Length];
		switch (colorType)
		{
			case AnimationData.ColorType.CurrentColor:
				for(int i = 0; i < result.Length; i++)
				{
					result[i] = startColor[i];
				}
				break;
			case AnimationData.ColorType.Color:
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = colorValue;
				}
				break;
		}
		return result;
    }

	private Color[] DetermineAlpha(AnimationData.AlphaType alphaType, float alphaValue)
    {
		Color[] result = new Color[sprites.Length];
		switch (alphaType)
		{
			case AnimationData.AlphaType.CurrentAlpha:
				for(int i = 0; i < result.Length; i++)
				{
					result[i] = startColor[i];
				}
				break;
			case AnimationData.AlphaType.Alpha:
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = startColor[i];
					// Keeps the captured RGB: captured (1, 0.5, 0, 1) with alphaValue 0.2 becomes
					// (1, 0.5, 0, 0.2).
					result[i].a = alphaValue;
				}
				break;
		}
		return result;
    }
    
	private void DetermineFontColors(AnimationData.ColorType colorType, Color colorValueTop, Color colorValueBot, out Color[] colorsTop, out Color[] colorsBot)
    {
        // Both out arrays are assigned, one entry per font, before the type switch.
        colorsTop = new Color[spriteFonts.Length];
        colorsBot = new Color[spriteFonts.Length];
        switch (colorType)
        {
            case AnimationData.ColorType.CurrentColor:
                for (int i = 0; i < colorsTop.Length; i++)
                {
                    colorsTop[i] = startFontColorTop[i];
                    colorsBot[i] = startFontColorBot[i];
                }
                break;
            case AnimationData.ColorType.Color:
                for (int i = 0; i < colorsTop.Length; i++)
                {
                    colorsTop[i] = colorValueTop;
                    colorsBot[i] = colorValueBot;
                }
                break;
        }
     
    }
		
    private void DetermineFontAlpha(AnimationData.AlphaType alphaType, float alphaValueTop, float alphaValueBot, out Color[] colorsTop, out Color[] colorsBot)
    {
        colorsTop = new Color[spriteFonts.Length];
        colorsBot = new Color[spriteFonts.Length];
        switch (alphaType)
        {
            case AnimationData.AlphaType.CurrentAlpha:
                for (int i = 0; i < colorsTop.Length; i++)
                {
                    colorsTop[i] = startFontColorTop[i];
                    colorsBot[i] = startFontColorBot[i];
                }
                break;

            case AnimationData.AlphaType.Alpha:
                for (int i = 0; i < colorsTop.Length; i++)
                {
                    // Each font keeps its own captured top and bottom RGB, while top and bottom
                    // alpha come from separate values.
                    colorsTop[i] = startFontColorTop[i];
                    colorsBot[i] = startFontColorBot[i];

                    colorsTop[i].a = alphaValueTop;
                    colorsBot[i].a = alphaValueBot;
                }
                break;
        }

    }

	/// <summary>
	/// The parameters named transform, boundsObject and startPosition hide the fields of the same
	/// names inside this method; callers pass the component's own transform and boundsObject, and
	/// startPosition is the reference position the caller chose.
	/// </summary>
	private Vector3 DeterminePosition(AnimationData.PositionType positionType, ScreenEdgePosition screenEdge, BoundsObject boundsObject, Vector3 startPosition, Vector3 positionValue, Vector3 relativeBase, Vector2 screenEdgeMargin, Transform transform, bool compensateLocalPosition) 
	{
		Vector3 result = Vector3.zero;
		switch (positionType)
        {
            case AnimationData.PositionType.CurrentPosition:
                // CurrentPosition returns the captured local position whatever the compensation
                // setting.
                result = startLocalPosition;
                break;
            case AnimationData.PositionType.LocalPosition:
                if (compensateLocalPosition && transform.parent != null)
                {
                    // With compensation, positionValue goes through PlacementManager's
                    // TransformPoint and then into the parent's local space; without a parent it
                    // is used as given.
                    result = PlacementManager.Instance.TransformPoint(positionValue);
                    result = transform.parent.InverseTransformPoint(result);
                }
                else
                {
                    result = positionValue;
                }
                break;
            case AnimationData.PositionType.ScreenEdgeInside:
                // Reads boundsObject.Bounds, which recalculates the bounds on each access, so a
                // boundsObject must be assigned for screen-edge types. With compensation and a
                // parent, the returned point is passed through the parent's InverseTransformPoint.
                result = PlacementManager.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, true);
                if (compensateLocalPosition && transform.parent != null)
                {
                    result = transform.parent.InverseTransformPoint(result);
                }
                break;
            case AnimationData.PositionType.ScreenEdgeOutside:
                // Same as the inside case, with the last argument false.
                result = PlacementManager.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, false);
                if (compensateLocalPosition && transform.parent != null)
                {
                    result = transform.parent.InverseTransformPoint(result);
                }
                break;
            case AnimationData.PositionType.RelativeVector:
                // Adds the offset to relativeBase, which is the other end of the path as resolved
                // by InitMovement or InitPositionTo.
                result = relativeBase + positionValue;
                break;
        }
		return result;
	}
		
	/// <summary>
	/// Gets the animation of a given animation type.
	/// </summary>
	/// <returns>The animation data of the given type.</returns>
	/// <param name="animationType">Animation type.</param>
	public AnimationData GetDataOfType(AnimationData.AnimationType animationType)
	{
		if(IsTypeDefined(animationType))
		{
			// animationData is indexed by the enum value, so each entry must sit at the position
			// of its type's number.
			return animationData[(int)animationType];
		}
		return null;
	}
		
	/// <summary>
	/// Gets if an animation is set for the given animation type.
	/// </summary>
	/// <returns><c>true</c>, if type defined, <c>false</c> otherwise.</returns>
	/// <param name="animationType">Animation type.</param>
	public bool IsTypeDefined(AnimationData.AnimationType animationType)
	{
        // A type beyond the array's length counts as undefined: with two entries, a type whose
        // value is 3 returns false, and GetDataOfType returns null.
        if (animationData.Length > (int)animationType)
        {
            return animationData[(int)animationType].isUsed;
        }
        return false;

	}
	
	/// <summary>
	/// Each raiser below checks for subscribers first and passes this component to them.
	/// </summary>
	private void OnAnimationFinished()
	{
		if(AnimationFinished != null)
		{
			AnimationFinished(this);
		}
	}

	private void OnAnimationCycleFinished()
	{
		if(AnimationCycleFinished != null)
		{
			AnimationCycleFinished(this);
		}
	}

	private void OnAnimationStopped()
	{
		if(AnimationStopped != null)
		{
			AnimationStopped(this);
		}
	}
}
