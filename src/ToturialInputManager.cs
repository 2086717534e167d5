/*
 * Turns swipes on the board area into tutorial moves. Start converts the MainField rect from
 * canvas reference units to screen pixels to form the touch area. Update calls SwipeInput only
 * while the tutorial is playing and neither the reset flag nor the swipe-disable flag is set.
 * SwipeInput records where a press began inside that area and sends one TutorialManager.Move once
 * the drag passes 40 pixels.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ToturialInputManager : MonoBehaviour
{
	private TutorialManager tm;
    private bool isDraging;
    private Vector2 startTouch;
    private Vector2 swipeDelta;

    private RectTransform mainFieldArea;
    private Rect touchArea;
    
	private CanvasScaler canvasScaler;
	
	private float referX = 0f, referY = 0f;
	private float screenHeight = 0f, screenWidth = 0f;
	private float correctX = 0f, correctY = 0f, correctWidth = 0f, correctHeight = 0f;
    
    void Awake()
    {
    	tm = FindObjectOfType<TutorialManager>();
    	mainFieldArea = GameObject.Find("MainField").GetComponent<RectTransform>();
    	canvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
    }
    
    void Start()
    {
		// Each rect value is scaled by the screen-to-reference ratio: a 550-unit width with
		// reference width 720 on a 1080-pixel-wide screen becomes 550 * 1080 / 720 = 825 pixels.
		referX = canvasScaler.referenceResolution.x; referY = canvasScaler.referenceResolution.y;
		screenHeight = Screen.height; screenWidth = Screen.width;
		correctX = mainFieldArea.rect.x * Screen.width / referX;
		correctY = mainFieldArea.rect.y * Screen.height / referY;
		correctWidth = mainFieldArea.rect.width * Screen.width / referX;
		// The height gets the aspect correction once, so it scales as the width does.
		correctHeight = mainFieldArea.rect.height * Screen.height / referY * (referY / referX / (screenHeight / screenWidth));
		//タイトル部分を除いた盤面領域を実際のスマホの大きさに合わせて修正
		//ここでの補正は　盤面サイズ（550 * 550）よりも、スマホ画面サイズの方が比率的に大きい時のみの補正なので
		//上の公式はスマホ画面の比率が縦に長いならば常に成り立つ
		touchArea.Set(correctX, correctY, correctWidth, correctHeight);
    }

    private void Reset()
    {
        startTouch = swipeDelta = Vector2.zero;
        isDraging = false;
    }

    private void SwipeInput()
    {
		// Mouse and touch are both read. A press starts a drag only if it begins inside the touch
		// area, but a release anywhere ends it.
		if(Input.GetMouseButtonDown(0) && touchArea.Contains(Input.mousePosition))
        {
            isDraging = true;
            startTouch = Input.mousePosition;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            isDraging = false;
            Reset();
        }

        // Only the first touch is looked at; further fingers are ignored.
        if(Input.touches.Length > 0)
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
		//フリックされた量を計算
        swipeDelta = Vector2.zero;
        // The delta is cleared every frame and measured only while a drag is active, so an old
        // start point cannot cause a move.
        if (isDraging)
        {

            if (Input.touches.Length > 0)
                swipeDelta = Input.touches[0].position - startTouch;
            else if (Input.GetMouseButton(0))
                swipeDelta = (Vector2)Input.mousePosition - startTouch;
        }

        // The larger axis picks the direction, and screen y grows upward, so a negative y means
        // Down. The Reset afterwards ends the drag, so one swipe gives a single move and the next
        // needs a fresh press.
        if (swipeDelta.magnitude > 40)
        {
            float x = swipeDelta.x;
            float y = swipeDelta.y;

            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (x < 0)
                {
                    tm.Move(MoveDriection.Left);
                }
                else
                {
                    tm.Move(MoveDriection.Right);
                }
            }
            else
            {
				if(y < 0)
				{
					tm.Move(MoveDriection.Down);
				}	
				else
				{
					tm.Move(MoveDriection.Up);
				}
			}
            Reset();
        }

    }

    void Update()
    {
		if(tm.State == GameState.Playing && !PublicInfo.WillResetTutorialTiles && !PublicInfo.DisableSwipeTiles)
		{
        	SwipeInput();
		}
    }
}
