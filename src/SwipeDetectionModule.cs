/*
 * Turns a press, drag and release from the first touch or the left mouse button into one swipe
 * event per press. Update calls DetectSwipe only while listening and swipeActive are both on.
 * DetectSwipe reads input through GetTouchInput, then GetMouseInput, which record the start and
 * end positions and the start time. When the swipe is long enough, it is matched against the
 * registered cardinal directions and the matching directional event fires, followed by onSwiped.
 * The directions table and swipeVelocity are static, so every instance shares them.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

///<summary>
/// Detects swiping by detecting click or touch position and calculates swipe positions
///</summary>
public class SwipeDetectionModule : MonoBehaviour {

    #region Variables

    /// <summary>
    /// Copied into listenToSwipe in Awake, so changing it later has no effect.
    /// </summary>
    [SerializeField]
    public bool activeOnStart = false;

    private class CardinalDirection
    {
        public static readonly Vector2 Up = new Vector2(0, 1);
        public static readonly Vector2 Down = new Vector2(0, -1);
        public static readonly Vector2 Right = new Vector2(1, 0);
        public static readonly Vector2 Left = new Vector2(-1, 0);
    }

    public enum SwipeDirection
    {
        None, Right, Left, Down, Up
    }


    /// <summary>
    /// Assigned in Awake; the swipe logic shown here never reads these two transforms.
    /// </summary>
    private RectTransform mRectTransform;

    private RectTransform mCanvasRectTransform;

    ///<summary> When this is false we not listen to swiping, set true to start detecting swip </summary>
    private bool listenToSwipe;
    
    public OnSwipedLeft onSwipedLeft;
    public OnSwipedRight onSwipedRight;
    public OnSwipedUp onSwipedUp;
    public OnSwipedDown onSwipedDown;
    public OnSwiped onSwiped;

    /// <summary>
    /// The swipingX flags are read only in Awake, where they decide which directions are added to
    /// the shared table.
    /// </summary>
    public bool waitForReleasingTouch = true;
    public bool swipingLeft = true;
    public bool swipingRight = true;
    public bool swipingUp = true;
    public bool swipingDown = true;
    
    /// <summary>
    /// Static, so it holds the value from the last swipe detected by any instance.
    /// </summary>
    public static Vector2 swipeVelocity;

    /// <summary>
    /// Set by Swiping once a held press passes the minimum length. Reset whenever DetectSwipe gets
    /// a report from input.
    /// </summary>
    private bool wasOverMinDistance = false;

    private SwipeDirection swipeDirection;

    public bool swipeActive = true;
    [Tooltip("Min swipe distance (inches) to register as swipe")]
    [SerializeField]
    private float minSwipeLength = 0.5f;
    [Tooltip("If true, a swipe is counted when the min swipe length is reached. If false, a swipe is counted when the touch/click ends.")]
    [SerializeField]
    private bool triggerSwipeAtMinLength = true;
    //this constant defines how close (0 to 1) a direction needs to match up to the cardinal directions defined above
    private const float fourDirAngle = 0.25f;

    private const float defaultDPI = 72f;
    // how many dots per centimeter the device has; this variable is currently set in Awake as it is calculated from the device's DPI
    // dpcm = dpi / 2.54
    private const float dpcmFactor = 2.54f;
    /// <summary>
    /// Pixels per centimetre, used to turn pixel distances into the unit of minSwipeLength; for
    /// example, 72 dpi gives about 28.35.
    /// </summary>
    private float dpcm;

    /// <summary>
    /// Shared by all instances. Entries are only ever added, so a direction enabled by one instance
    /// stays matchable for every other instance.
    /// </summary>
    private static Dictionary<SwipeDirection, Vector2> cardinalDirections = new Dictionary<SwipeDirection, Vector2>();

    float swipeStartTime;
    float swipeEndTime;

    /// <summary>
    /// Set once a swipe has fired and cleared on the next press, which limits each press to one
    /// event.
    /// </summary>
    bool swipeEnded;

    /// <summary>
    /// Screen-space pixels. The end position is written on release and, while held, by Swiping
    /// with the pointer's current position.
    /// </summary>
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;

    #endregion

    #region Custom Callbacks

    ///<summary> If we want we can get the right, left bool from our delegate but we could work with the direction enum or the given swipevector </summary>
    [Serializable]
    public class OnSwiped : UnityEvent<SwipeDirection, Vector2> { }

    [Serializable]
    public class OnSwipedLeft : UnityEvent<Vector2> { }

    [Serializable]
    public class OnSwipedRight : UnityEvent<Vector2> { }

    [Serializable]
    public class OnSwipedUp : UnityEvent<Vector2> { }

    [Serializable]
    public class OnSwipedDown : UnityEvent<Vector2> { }

    #endregion

    #region Methods

    /// <summary>
    /// Turning listening off stops Update polling, but any DetectSwipe call that gets no input
    /// report turns it back on.
    /// </summary>
    public void SetListenToSwipe( bool active ) {
        listenToSwipe = active;
    }

    void Awake() {
        // initializatize cardinal directions according to selected options
        if ( swipingLeft ) {
            cardinalDirections[SwipeDirection.Left] = CardinalDirection.Left;
        }
        if ( swipingRight ) {
            cardinalDirections[SwipeDirection.Right] = CardinalDirection.Right;
        }
        if ( swipingUp ) {
            cardinalDirections[SwipeDirection.Up] = CardinalDirection.Up;
        }
        if ( swipingDown ) {
            cardinalDirections[SwipeDirection.Down] = CardinalDirection.Down;
        }

        listenToSwipe = activeOnStart;

        // If no Canvas is returned, only an error is logged; the swipe logic continues without it.
        Canvas canvas = transform.GetComponentInParents<Canvas>();
        if ( canvas != null ) {
            mCanvasRectTransform = canvas.GetComponent<RectTransform>();
        } else {
            Debug.LogError( "parent should have a canvas component" );
        }

        mRectTransform = GetComponent<RectTransform>();

        // Screen.dpi reports 0 when the density is unknown, so 72 dpi is used in that case.
        var dpi = Screen.dpi == 0 ? defaultDPI : Screen.dpi;
        dpcm = dpi / dpcmFactor;
    }

    void Update() {

        // get touch input
        if ( listenToSwipe && swipeActive ) {
            DetectSwipe();
        }
    }


    bool GetTouchInput() {
        // check for touch input
        if ( Input.touches.Length > 0 ) {
            //get touch
            Touch touch = Input.GetTouch( 0 );

            // check if just pressed
            if ( touch.phase == TouchPhase.Began ) {
                // The Began frame only records the start and returns false, so no swipe is
                // measured on the first frame.
                firstPressPos = touch.position;
                // start swipe time
                swipeStartTime = Time.time;
                swipeEnded = false;

                //if not yet released
            } else if ( touch.phase != TouchPhase.Ended  ) {
                // This branch also handles Moved, Stationary and Canceled touches. Swipes
                // triggered here use the touch's current position.
                Swiping( touch.position );
                //if we want the check the swipe while still pressed down
                if ( triggerSwipeAtMinLength ) {
                    return true;
                }


                // if touch is finished (last phase)
            } else if ( touch.phase == TouchPhase.Ended ) {
                // get second touch pos
                secondPressPos = touch.position;

                // Detect Swipe, 
                // is checked in update function
                return true;

            }
        }

        return false;
    }

    /// <summary>
    /// Reached only when GetTouchInput returned false, because of the short-circuit in DetectSwipe.
    /// </summary>
    bool GetMouseInput() {
        // check if pressing down
        if ( Input.GetMouseButtonDown( 0 ) ) {
            // get first swipe pos
            firstPressPos = Input.mousePosition;
            // start swipe time
            swipeStartTime = Time.time;
            swipeEnded = false;
        } else {
            // check if pressing up/down
            if ( Input.GetMouseButtonUp( 0 ) ) {
                // get snd swipe pos
                secondPressPos = Input.mousePosition;

                // detect swipe is triggered in update
                return true; 
                // if mouse is pressed, but not yet released
            } else if ( Input.GetMouseButton( 0 ) ) {
                Swiping( Input.mousePosition );
                if ( triggerSwipeAtMinLength ) {
                    return true;
                }
            }
        }
        return false;
    }
    
    //a small calculation to determine if a vector is within a cardinal direction
    bool IsDirection(Vector2 direction, Vector2 cardinalDirection) {
        // With both vectors normalized, the dot product is the cosine of the angle between them. A
        // value above 0.25 means within about 75.5 degrees, so a diagonal such as (0.6, 0.8)
        // matches both Right and Up.
        return Vector2.Dot(direction, cardinalDirection) > fourDirAngle;
    }

    
    SwipeDirection GetSwipeDirByTouch(Vector2 currentSwipe) {
        //set "currentSwipe" (the vector given from the difference of the touch start and end,and represents where the person has swiped) to the normalized version of itself (AKA a UNIT VECTOR!:D), which takes away it's length, meaning we only have the angle now 
        currentSwipe.Normalize();

        //take the first of the "cardinalDirections" the swipe matches
        return cardinalDirections.FirstOrDefault(dir => IsDirection(currentSwipe, dir.Value)).Key;
    }

    /// <summary>
    /// Runs one detection pass, then compares the stored direction, which keeps the last swipe's
    /// value until another swipe is detected.
    /// </summary>
    bool IsSwipingDirection(SwipeDirection swipeDir) {
        DetectSwipe();
        return swipeDirection == swipeDir;
    }
    

    void DetectSwipe() {
        if ( GetTouchInput() || GetMouseInput() ) {
            wasOverMinDistance = false;

            // Once a swipe has fired, further reports during the same press are ignored.
            if ( swipeEnded ) {
                return;
            }

            //distance should never be negative so use magnitude
            Vector2 currentSwipe = secondPressPos - firstPressPos;
            // Example: 0.5 × 28.35 means a swipe under about 14.2 pixels is ignored at 72 dpi.
            var swipeLength = currentSwipe.magnitude / dpcm;
            //if the swipe is not long enough, ignore it
            if ( swipeLength < minSwipeLength ) {
                if ( !triggerSwipeAtMinLength && Application.isEditor ) {
                }
                return;
            }

            // get swipe end time
            swipeEndTime = Time.time;

            // This is the swipe vector divided by the elapsed seconds; for example, (200, 0) over 0.5 s
            // gives (400, 0).
            swipeVelocity = currentSwipe / (swipeEndTime - swipeStartTime);
            Debug.Log( swipeVelocity );

            // call once
            swipeEnded = true;

            // evoke onSwipe Event
            swipeDirection = GetSwipeDirByTouch( currentSwipe );
            Debug.Log( swipeDirection );
            // When the direction is None, no directional event fires, but onSwiped still does,
            // with None.
            switch ( swipeDirection ) {
                case SwipeDirection.Left: { onSwipedLeft.Invoke( currentSwipe ); } break;
                case SwipeDirection.Right: { onSwipedRight.Invoke( currentSwipe ); } break;
                case SwipeDirection.Up: { onSwipedUp.Invoke( currentSwipe ); } break;
                case SwipeDirection.Down: { onSwipedDown.Invoke( currentSwipe ); } break;
            }

            onSwiped.Invoke(swipeDirection, currentSwipe);
        } else {
            //do not immediately, wait for release in case we check swipe every frame
            listenToSwipe = true;
        }
    }



    void Swiping( Vector2 currentPosition ) {
        secondPressPos = currentPosition;
        Vector2 currentSwipe = currentPosition - firstPressPos;

        // Returns early until the drag first reaches the minimum length; after that, the flag
        // stays set.
        if ( (minSwipeLength > currentSwipe.magnitude / dpcm) && !wasOverMinDistance ) {
            return;
        }
        if ( !wasOverMinDistance ) {
        }
        wasOverMinDistance = true;
    }
    #endregion
}
