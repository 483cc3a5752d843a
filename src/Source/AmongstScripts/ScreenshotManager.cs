/*
 * Lets the player drag and pinch-resize an on-screen capture rectangle, then tap it to take a
 * screenshot of that area. _Initialize takes the screenshot callback and the rectangle's
 * Transform, sizes it to BASE_SIZE and records the screen corners in world space. Each _Update
 * then reads touches in _DetectTouch and pushes the rectangle back inside those bounds. A short
 * single tap on the rectangle hides it and runs CreateScreenshot; when that finishes, the
 * rectangle is shown again and the texture is forwarded. Instance exposes the last instance to run
 * _Initialize.
 */
using UnityEngine;
using PRIRORA.UI;

public class ScreenshotManager : Manager
{
    private enum InputState
    {
        MOVING,
        RESIZING,
        NONE,
    }

    /// <summary>
    /// A one-finger touch that ends before this many seconds counts as a tap. A longer hold on the
    /// rectangle starts dragging.
    /// </summary>
    private const float TAP_TIME_THRESHOLD = 0.15f;     //if exceed limit, ignore taps
    private const float RECT_MOVEMENT_SPEED = 10f;      //scalar speed to move the capture rect
    private const float RESIZE_SPEED = 5f;              //scalar speed to resize the cap rectangle

    /// <summary>
    /// Limits are multiples of BASE_SIZE.x: localScale.x stays between 256 × 0.75 = 192 and 256 ×
    /// 1.5 = 384.
    /// </summary>
    public const float MIN_SCALE = 0.75f;
	public const float MAX_SCALE = 1.5f;
    public const float SCALE_TO_TEXTURE_WIDTH = 0.77f;

    public delegate void OnStartDeleg();

    private PRIRORA.UI.UIElement m_capRect;
    private Transform m_capTrans;
    private PRIRORA.UI.UICamera.OnScreenShotDone m_ssDeleg;
    private InputState m_currState = InputState.NONE;
    private Rect m_screenBounds = new Rect();

    private float m_tapTimer, m_prevVal;

    private OnStartDeleg m_startDeleg;
    
    //reference to instance
    private static ScreenshotManager s_instance = null;
    //base size from texture
    public static readonly Vector2 BASE_SIZE = new Vector2(256f, 256f);
    public static ScreenshotManager Instance { get { return s_instance; } }

    public void SetScreenshotDeleg(PRIRORA.UI.UICamera.OnScreenShotDone newDeleg)
    {
        m_ssDeleg = newDeleg;
    }

    /// <summary>
    /// 256 × 0.77 = 197.12 on each axis.
    /// </summary>
    public static Vector2 TextureSize { get { return BASE_SIZE * SCALE_TO_TEXTURE_WIDTH; } }
    public OnStartDeleg StartDelegate { set { m_startDeleg = value; } }

    protected override void _Initialize(params object[] param)
    {
        s_instance = this;

        // Any other argument shape returns early and leaves m_capRect null, so _HasInitialized
        // reports false. param[1] must be a Transform, or the cast throws.
        if (param == null || param.Length != 2)
            return;

        if (param[0] is PRIRORA.UI.UICamera.OnScreenShotDone)
            m_ssDeleg = (PRIRORA.UI.UICamera.OnScreenShotDone)param[0];

        m_capTrans = (Transform)param[1];

        m_capRect = new UIElement(m_capTrans);

        m_capTrans.localScale = BASE_SIZE;

        // Screen bounds are taken once here, from the bottom-left and top-right screen corners.
        Vector3 botLeft = UILib.ScreenToWorldPos(Vector2.zero);
        Vector3 topRight = UILib.ScreenToWorldPos(Screen.width, Screen.height);

        m_screenBounds.xMin = botLeft.x;
        m_screenBounds.xMax = topRight.x;
        m_screenBounds.yMin = botLeft.y;
        m_screenBounds.yMax = topRight.y;

    }

    protected override bool _HasInitialized()
    {
        if (UtilityLib.CheckIfOneIsNull(m_capRect, m_capTrans))
            return false;

        return true;
    }

    protected override void _Update(float dt)
    {
        _DetectTouch(dt);

        _LimitToScreenBounds();
    }

    private void _DetectTouch(float dt)
    {
        TapHandler.Touch currTouch1;

        //not touch --> reset touch
        if (TapHandler.TouchCount < 1)
        {
            m_tapTimer = 0;
            m_currState = InputState.NONE;
            return;
        }

        currTouch1 = TapHandler.GetTouch(0);

        if (TapHandler.TouchCount == 1)
        {
            // Ended before TAP_TIME_THRESHOLD is a tap. Every other phase, and an Ended after a
            // long hold, reaches the timer increment below.
            switch (currTouch1.phase)
            {
                // end of touch
                case TouchPhase.Ended:
                    //tap
                    if (m_tapTimer < TAP_TIME_THRESHOLD)
                    {
                        if (m_capRect.IsHit(UILib.ScreenToWorldPos(currTouch1.position)))
                            _OnScreenShotStart();

                        m_currState = InputState.NONE;
                        m_tapTimer = 0;
                        m_prevVal = 0;
                        return;
                    }
                    break;

                // on drag
                default:
                    if (m_currState == InputState.MOVING)
                    {
                        Vector3 newPos = UILib.ScreenToWorldPos(currTouch1.position);
                        Vector3 currPos = m_capTrans.position;

                        // Eases toward the finger rather than jumping: at dt 0.016 the rectangle
                        // covers 10 × 0.016 = 16% of the gap each frame.
                        currPos = Vector3.Lerp(currPos, newPos, RECT_MOVEMENT_SPEED * dt);

                        m_capTrans.position = currPos;
                    }
                    else if (m_tapTimer >= TAP_TIME_THRESHOLD)
                    {
                        //not touching the capture rect --> ignore
                        if (!m_capRect.IsHit(UILib.ScreenToWorldPos(currTouch1.position)))
                            return;

                        // Dragging starts only after the finger has rested on the rectangle past
                        // the threshold. The rectangle begins following on the next frame.
                        m_currState = InputState.MOVING;
                    }
                    else
                        m_currState = InputState.NONE;
                    break;
            }

            m_tapTimer += dt;
        }
        else if (TapHandler.TouchCount == 2)
        {
            Vector2 currDistance;

            TapHandler.Touch currTouch2 = TapHandler.GetTouch(1);

            currDistance = currTouch1.position - currTouch2.position;

            // The first two-finger frame only records the finger distance. Later frames resize by
            // the change in distance: a distance growing from 200 to 210 pixels at dt 0.02 adds 10
            // × 5 × 0.02 = 1 to each scale axis.
            if (m_currState == InputState.RESIZING)
                _ResizeTransform((currDistance.magnitude - m_prevVal) * RESIZE_SPEED * dt);

            m_prevVal = currDistance.magnitude;

            m_currState = InputState.RESIZING;
        }
    }

    private void _LimitToScreenBounds()
    {
        if (m_capRect != null && m_capTrans != null)
        {
            Vector3 offset = m_capTrans.position;

            // Shifts the rectangle back by its overshoot. Left is checked before right and bottom
            // before top, so a rectangle larger than the screen is aligned to the left and bottom
            // edges.
            if (m_capRect.Left < m_screenBounds.xMin)
                offset.x += Mathf.Abs(m_capRect.Left - m_screenBounds.xMin);
            else if (m_capRect.Right > m_screenBounds.xMax)
                offset.x -= Mathf.Abs(m_capRect.Right - m_screenBounds.xMax);

            if (m_capRect.Bottom < m_screenBounds.yMin)
                offset.y += Mathf.Abs(m_capRect.Bottom - m_screenBounds.yMin);
            else if (m_capRect.Top > m_screenBounds.yMax)
                offset.y -= Mathf.Abs(m_capRect.Top - m_screenBounds.yMax);

            m_capTrans.position = offset;
        }
    }

    private void _ResizeTransform(float sizeChange)
    {
        if (m_capTrans != null)
        {
            Vector3 prevSize = m_capTrans.localScale;

            // All three axes change by the same amount, and only x is checked against the limits,
            // so this relies on x and y staying equal.
            m_capTrans.localScale += Vector3.one * sizeChange;

            //scaling down
            if (sizeChange < 0)
            {
                // A step that would cross a scale limit, or that would push an edge off screen
                // while growing, is undone entirely rather than clamped.
                if (m_capTrans.localScale.x < BASE_SIZE.x * MIN_SCALE)
                {
                    m_capTrans.localScale = prevSize;
                }
            }

            //scaling up
            else if (sizeChange > 0)
            {
                //exceeding maximum scale
                if (m_capTrans.localScale.x > BASE_SIZE.x * MAX_SCALE && sizeChange > 0)
                {
                    m_capTrans.localScale = prevSize;
                }

                //exceed screen bounds
                else if (m_capRect.Left < m_screenBounds.xMin || m_capRect.Bottom < m_screenBounds.yMin)
                {
                    m_capTrans.localScale = prevSize;
                }

                else if (m_capRect.Right > m_screenBounds.xMax || (m_capRect.Top > m_screenBounds.yMax))
                {
                    m_capTrans.localScale = prevSize;
                }
            }

            //update positions and respond to any changes in the texture size
            m_capRect.UpdateCollider();
        }
    }

    private void _OnScreenShotStart()
    {
        if (m_startDeleg != null)
            m_startDeleg();

        // The rectangle is hidden so it does not appear in its own capture; _OnScreenShotEnd shows
        // it again.
        m_capTrans.gameObject.SetActive(false);
        UILib.CreateScreenshot(m_capRect, _OnScreenShotEnd);
    }

    private void _OnScreenShotEnd(Texture2D t)
    {
        m_capTrans.gameObject.SetActive(true);

        // m_ssDeleg comes from _Initialize or SetScreenshotDeleg. If neither set it, the texture
        // is dropped.
        if (m_ssDeleg != null)
            m_ssDeleg(t);
    }

}
