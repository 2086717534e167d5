using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns a mouse drag or the first touch that starts inside the playing field into one tile move
/// per swipe.
/// </summary>
public class InputManager : MonoBehaviour
{
    private GameManager gm;

    /// <summary>
    /// Check if finger is sliding
    /// </summary>
    private bool isDraging;

    /// <summary>
    /// Coordidates of the initial finger contackt point.
    /// </summary>
    private Vector2 startTouch;

    /// <summary>
    /// The offset from the startTouch to the current point in the swipe.
    /// </summary>
    private Vector2 swipeDelta;

    /// <summary>
    /// The main game area that tiles can slide, where game sense only touch input in the area.
    /// </summary>
    private RectTransform mainFieldArea;

    /// <summary>
    /// Area that sense touch up from corrected screen
    /// </summary>
    private Rect touchArea;

    private CanvasScaler canvasScaler;

    // Reference resolution
    private float referX;
    private float referY;

    // current Screen resolution
    private float screenHeight;
    private float screenWidth;

    // Corrected fileds
    private float correctX;
    private float correctY;
    private float correctWidth;
    private float correctHeight;

    private void Reset()
    {
        startTouch = swipeDelta = Vector2.zero;
        isDraging = false;
    }

    private void SwipeInput()
    {
        // Deal with Pc cases
        if (Input.GetMouseButtonDown(0) && touchArea.Contains(Input.mousePosition))
        {
            isDraging = true;
            startTouch = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isDraging = false;
            Reset();
        }

        // Deal with Cell phone Touches cases
        if (Input.touches.Length > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Began && touchArea.Contains(Input.touches[0].position))
            {
                isDraging = true;
                startTouch = Input.touches[0].position;
            }
            else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
            {
                isDraging = false;
                Reset();
            }
        }

        // Calculate the distance from dragging
        swipeDelta = Vector2.zero;
        if (isDraging)
        {
            // Mobile input
            if (Input.touches.Length > 0)
                swipeDelta = Input.touches[0].position - startTouch;
            // PC input
            else if (Input.GetMouseButton(0))
                swipeDelta = (Vector2) Input.mousePosition - startTouch;
        }

        // Calculate the actual moving distacne and direction
        if (swipeDelta.magnitude > 40)
        {
            var dragX = swipeDelta.x;
            var dragY = swipeDelta.y;

            if (Mathf.Abs(dragX) > Mathf.Abs(dragY))
            {
                if (dragX < 0)
                    gm.Move(MoveDriection.Left);
                else
                    gm.Move(MoveDriection.Right);
            }
            else
            {
                if (dragY < 0)
                    gm.Move(MoveDriection.Down);
                else
                    gm.Move(MoveDriection.Up);
            }

            // Clearing the start point ends the drag, so a single swipe makes only one move until
            // the finger is lifted and put down again.
            Reset();
        }
    }

    private void Awake()
    {
        gm = FindObjectOfType<GameManager>();

        mainFieldArea = GameObject.Find("MainField").GetComponent<RectTransform>();

        canvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
    }

    private void Start()
    {
        // Get current and reference resoultion
        referX = canvasScaler.referenceResolution.x;
        referY = canvasScaler.referenceResolution.y;

        screenHeight = Screen.height;
        screenWidth = Screen.width;

        // Correct the touch Area
        correctX = mainFieldArea.rect.x * Screen.width / referX;
        correctY = mainFieldArea.rect.y * Screen.height / referY;
        correctWidth = mainFieldArea.rect.width * Screen.width / referX;
        // The height is also multiplied by the ratio of the reference aspect to the screen aspect,
        // so it scales as the width does. When both aspects match, that factor is 1.
        correctHeight = mainFieldArea.rect.height * Screen.height / referY *
                        (referY / referX / (screenHeight / screenWidth));
        // This is computed once in Start, so the area does not follow later changes to resolution
        // or orientation.
        touchArea.Set(correctX, correctY, correctWidth, correctHeight);
    }

    private void Update()
    {
        // Input is read only while playing and while swipes are not switched off.
        if (gm.State == GameState.Playing && !PublicInfo.DisableSwipeTiles)
        {
            SwipeInput();
        }
    }
}
