/*
 * Drives an orthographic level camera from one-finger touch pans, two-finger pinches, the scroll
 * wheel, keyboard camera axes and a cursor held near a screen edge. Update turns input into a pan
 * velocity (resultPan), a zoom target (resultZoom) and a move target (posMoveTo). LateUpdate lerps
 * the ortho size, applies the pan, eases toward posMoveTo, sets the next target from keys and
 * edges, and finally clamps the camera inside the level rectangle. posMoveTo equal to posDisable
 * means no move is pending, and recenter keeps a move going until it lands.
 */
using Renvevo;
using Renvevo.Level;
using Renvevo.Utilities;
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
    [HideInInspector]
    public Vector3 startPos;

    public bool PanEnabled { get; set; }
    public bool ZoomEnabled { get; set; }
    public bool EdgeEnabled { get; set; }
    /// <summary>
    /// While set, Move keeps easing past its 0.01 stop and keyboard movement is skipped; Move,
    /// Boundaries (when pinned in a corner) and ReInitializePan clear it.
    /// </summary>
    public bool recenter;

    [Header("Boundaries")]
    public Vector2 posLimitX = new Vector2(0f, 200f);
    public Vector2 posLimitY = new Vector2(-5f, 80f);
    /// <summary>
    /// Times the ortho size gives the vertical gap kept between camera centre and level edge; the
    /// width margin is replaced in Awake from the aspect ratio.
    /// </summary>
    public float marginPercentHeight = 0.85f;
    public float marginPercentWidth = 1.2f;

    [Header("Pan")]
    public float panAcc = 1f;
    public float panDec = 10f;
    public float panDecReleasedMult = 0.8f;
    public float panDelay = 0.05f;

    [Header("Zoom PC")]
    public float pcZoomDistDefault = 10f;
    public float pcZoomDistMin = 5f;
    public float pcZoomDistMax = 15f;
    public float pcZoomStepCount = 3f;
    public float pcZoomSmooth = 10f;

    [Header("Zoom MOBILE")]
    public float mobileZoomDistDefault = 7f;
    public float mobileZoomDistMin = 5f;
    public float mobileZoomDistMax = 10f;

    [Header("MoveTo")]
    public float moveToSmooth = 10f;

    [Header("MoveToward")]
    public float moveTowardSpeed = 2f;

    [Header("EdgeMovement")]
    [Range(0, .49f)]
    public float edgePercent = .03f;

    private Camera cameraMain;

    private float panDelayCur;

    private float zoomDistCur;
    private float zoomDistTarget;
    /// <summary>
    /// One scroll step of zoom, the range split into pcZoomStepCount parts on both platforms, e.g.
    /// (15 - 5) / 3 ≈ 3.33 on PC.
    /// </summary>
    private float zoomDistStep;
    private float resultZoom;
    /// <summary>
    /// Touch delta in pixels; LateUpdate scales it by deltaTime and adds it to the position as
    /// world units.
    /// </summary>
    private Vector2 resultPan;

    Touch touchZero;
    Touch touchOne;

    private bool moveWithInputs;

    private Vector2 posMoveTo = Vector2.zero;
    /// <summary>
    /// Sentinel for no target; as it is the origin, a target exactly at (0,0) also reads as none.
    /// </summary>
    private Vector2 posDisable = Vector2.zero;


    private float orthoZoomSpeed = .5f;

    void OnEnable()
    {
        ZoomEnabled = true;
        PanEnabled = true;

        GeneralLayerManager.instance.SwitchReferentCamera(GetComponent<Camera>());
    }

    void Awake()
    {
        Initialize();
        AdaptRatioScreen();
    }

    void Update()
    {
        Pan();
        Zoom();
    }

    /// <summary>
    /// Move uses the target set last frame, then keys and edges set the next one, and Boundaries
    /// runs last so the camera ends each frame inside the level.
    /// </summary>
    void LateUpdate()
    {
        Move();

        // Eases toward resultZoom by pcZoomSmooth * deltaTime of the gap, e.g. 10 * 0.016 = 16%
        // per frame at 60 fps; pinch zoom writes resultZoom too, so this lerp does not pull
        // against it.
        cameraMain.orthographicSize = Mathf.Lerp(cameraMain.orthographicSize, resultZoom, pcZoomSmooth * Time.deltaTime);

        cameraMain.transform.position += (Vector3)resultPan * Time.deltaTime;

        // Keyboard movement is skipped during screenshots, recentering, with the inspector panel
        // open or Ctrl held, and on adventure maps up to TutoAdventureManager.nbMissions.
        if (!GuiEditManager.Instance.isInScreenshot && !recenter && !GuiEditManager.Instance.inspectorPanel.activeSelf && !GuiEditManager.Instance.IsPressingCtrl())
        {
            if (Settings.state != Settings.State.Adventure || (Settings.state == Settings.State.Adventure && Settings.levelData.mapIndex > TutoAdventureManager.nbMissions))
            {
                CheckInputMoveCamera();
            }
        }

        OnMouseReachScreenEdge();
        Boundaries();
    }

    private void Initialize()
    {
        startPos = transform.position;

        cameraMain = Camera.main;

        PanEnabled = true;
        ZoomEnabled = true;

        panDelayCur = panDelay;

        if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
        {
            zoomDistStep = (mobileZoomDistMax - mobileZoomDistMin) / pcZoomStepCount;
            zoomDistTarget = mobileZoomDistDefault;
            zoomDistCur = mobileZoomDistDefault;
        }
        else
        {
            zoomDistStep = (pcZoomDistMax - pcZoomDistMin) / pcZoomStepCount;
            zoomDistTarget = pcZoomDistDefault;
            zoomDistCur = pcZoomDistDefault;
        }

        resultZoom = zoomDistCur;
    }

    /// <summary>
    /// An orthographic view's half-width is aspect times ortho size, so the margin tracks the
    /// aspect; e.g. 16:9 (1.78) gets 1.75, keeping the centre 17.5 units from the sides at size 10.
    /// </summary>
    private void AdaptRatioScreen()
    {
        if (cameraMain.aspect >= 1.7f)
        {
            //16:9 or 16:10
            marginPercentWidth = 1.75f;
        }
        else if (cameraMain.aspect >= 1.6f)
        {
            //5:3
            marginPercentWidth = 1.5f;
        }
        else
        {
            //4:3 or iPads
            marginPercentWidth = 1.12f;
        }
    }

    /// <summary>
    /// Teleports and zooms with no easing; posMoveTo takes the new position so Move does not drag
    /// the camera back to an older target.
    /// </summary>
    public void ReInitialize(Vector3 pos, float zoom)
    {
        transform.position = pos;
        posMoveTo = pos;
        zoomDistCur = zoomDistTarget = resultZoom = zoom;
    }

    public void ReInitializePan()
    {
        posMoveTo = posDisable;

        resultPan = Vector2.zero;

        panDelayCur = panDelay;

        recenter = false;
    }

    public void MoveTo(Vector2 val_worldPos)
    {
        posMoveTo = val_worldPos;
    }

    /// <summary>
    /// Sets a target one step of moveTowardSpeed * val_mult from the camera toward the point,
    /// whatever its distance; a point at the camera gives a zero direction, so the target is the
    /// current position.
    /// </summary>
    public void MoveToward(Vector2 val_worldPos, float val_mult = 1f)
    {
        val_worldPos -= new Vector2(cameraMain.transform.position.x, cameraMain.transform.position.y);

        posMoveTo = cameraMain.transform.position + new Vector3(val_worldPos.normalized.x * val_mult * moveTowardSpeed, val_worldPos.normalized.y * val_mult * moveTowardSpeed, cameraMain.transform.position.z);
    }

    /// <summary>
    /// Targets mid-height, a fraction of the screen width right of the given x; e.g. 1920 px wide
    /// at 16:9 shifts 0.32 * 1920 ≈ 614 px. Both the 5:3 and 4:3 branches use 0.37.
    /// </summary>
    public void MoveTowardRight(Vector2 val_screenPos)
    {
        float mouseMult;

        if (cameraMain.aspect >= 1.7f)
        {
            //16:9 or 16:10
            mouseMult = .32f;
        }
        else if (cameraMain.aspect >= 1.6f)
        {
            //5:3
            mouseMult = 0.37f;
        }
        else
        {
            //4:3 or iPads
            mouseMult = .37f;
        }

        posMoveTo = cameraMain.ScreenToWorldPoint(new Vector2(val_screenPos.x + Screen.width * mouseMult, Screen.height * 0.5f));
    }

    /// <summary>
    /// Pan is blocked in the erase, drag and build states, with the pointer off screen or the
    /// inspector close button shown; the screenshot state re-enables it over all of those.
    /// </summary>
    void Pan()
    {
        bool isPanEnabled = true;

        State curState = LevelEditor.stateMachine.StateCur;
        State stErase = LevelEditor.stateMachine.erase;
        State stDrag = LevelEditor.stateMachine.drag;
        State stBuildGround = LevelEditor.stateMachine.buildGround;
        State stBuildPipe = LevelEditor.stateMachine.buildPipe;
        State stScreenshot = LevelEditor.stateMachine.screenshot;
        State stBuildObject = LevelEditor.stateMachine.buildObject;
        bool pointerOnScreen = LevelEditor.pointerOnScreen;
        bool isInspectorPanelOpen = GuiEditManager.Instance.inspectorClose.activeInHierarchy;

        if (curState == stErase)
            isPanEnabled = false;

        if (curState == stDrag)
            isPanEnabled = false;

        if (curState == stBuildGround)
            isPanEnabled = false;

        if (curState == stBuildPipe)
            isPanEnabled = false;

        if (curState == stBuildObject)
            isPanEnabled = false;

        if (pointerOnScreen == false)
            isPanEnabled = false;

        if (isInspectorPanelOpen == true)
            isPanEnabled = false;

        if (curState == stScreenshot)
            isPanEnabled = true;

        //MOBILE
        if ((Input.touchCount == 1) && (isPanEnabled == true))
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                // Clears any move target so a new drag starts from rest.
                ReInitializePan();
            }

            if ((touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Stationary))
            {
                // Negated so the view follows the finger: dragging right moves the camera left.
                resultPan = -touch.deltaPosition;
            }

        }
        else
        {
            // With zero or two touches the pan stops at once, so releasing leaves no glide.
            resultPan = Vector2.zero;
        }
    }

    void Zoom()
    {
        if (!ZoomEnabled)
        {
            return;
        }

        float mouseAxis = 0.0f;

        //FROM MOBILE
        if (Input.touchCount == 2)
        {
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;
            // Positive when fingers close (zoom out), negative when they spread; e.g. spreading 40
            // px gives -40 / 20 * 0.5 = -1, so size 7 becomes 6.
            float difference = prevMagnitude - currentMagnitude;

            difference /= 20;

            if (cameraMain.orthographic && cameraMain.orthographicSize >= mobileZoomDistMin && cameraMain.orthographicSize <= mobileZoomDistMax)
            {
                cameraMain.orthographicSize += difference * orthoZoomSpeed;
                cameraMain.orthographicSize = Mathf.Clamp(cameraMain.orthographicSize, mobileZoomDistMin, mobileZoomDistMax);

                zoomDistCur = cameraMain.orthographicSize;
                resultZoom = zoomDistCur;
            }
            else if (cameraMain.orthographicSize < mobileZoomDistMin || cameraMain.orthographicSize > mobileZoomDistMax)
            {
                cameraMain.orthographicSize = Mathf.Clamp(cameraMain.orthographicSize, mobileZoomDistMin, mobileZoomDistMax);
            }
        }

        //FROM PC
        mouseAxis += Input.GetAxis("Mouse ScrollWheel") / 1000f;

        HandleZoom(mouseAxis);
    }

    /// <summary>
    /// maxDelta is at most one zoomDistStep past the current target and never past the limit, e.g.
    /// size and target 10 on PC zooming in give min(10 - 10 + 3.33, 10 - 5) = 3.33.
    /// </summary>
    private void HandleZoom(float scrollWheelAxis)
    {
        bool isMobile = Singleton<MobileHelper>.Instance.IsPlatformMobile();

        float minZoomDist = isMobile ? mobileZoomDistMin : pcZoomDistMin;
        float maxZoomDist = isMobile ? mobileZoomDistMax : pcZoomDistMax;

        //if we're zooming in but there is still some left OR if we're zooming out and there is still some left
        if ((scrollWheelAxis > 0 && zoomDistTarget > minZoomDist) ||
            (scrollWheelAxis < 0 && zoomDistTarget < maxZoomDist))
        {
            float maxDelta;
            if (scrollWheelAxis > 0)
            {
                maxDelta = Mathf.Min(cameraMain.orthographicSize - zoomDistTarget + zoomDistStep, cameraMain.orthographicSize - minZoomDist);
            }
            else if (scrollWheelAxis < 0)
            {
                maxDelta = Mathf.Min(zoomDistTarget - cameraMain.orthographicSize + zoomDistStep, maxZoomDist - cameraMain.orthographicSize);
            }
            else
            {
                return;
            }

            // The camera shifts toward the cursor by the same fraction the size shrinks (maxDelta
            // * axis / size), keeping the world point under the cursor roughly in place; a
            // negative axis shifts it away.
            float percentageOfCurrentOrthoZoom = (1f / cameraMain.orthographicSize) * maxDelta * scrollWheelAxis;

            //calculate new target position
            Vector3 targetPos = transform.position;
            targetPos += (cameraMain.ScreenToWorldPoint(Common.CursorPos) - transform.position) * percentageOfCurrentOrthoZoom;
            MoveTo(targetPos);

            //perform zoom
            zoomDistTarget = cameraMain.orthographicSize - (maxDelta * scrollWheelAxis);
            zoomDistTarget = Mathf.Clamp(zoomDistTarget, minZoomDist, maxZoomDist);

            zoomDistCur = zoomDistTarget;
            resultZoom = zoomDistCur;
        }
    }

    /// <summary>
    /// Eases by moveToSmooth * deltaTime of the gap; without key input or recenter the target is
    /// dropped once within 0.01 units.
    /// </summary>
    void Move()
    {
        Vector3 dest = new Vector3(posMoveTo.x, posMoveTo.y, cameraMain.transform.position.z);

        if (posMoveTo == posDisable)
        {
            return;
        }

        if (!moveWithInputs && !recenter)
        {
            if (Vector2.Distance(new Vector2(cameraMain.transform.position.x, cameraMain.transform.position.y), posMoveTo) < 0.01f)
            {
                posMoveTo = posDisable;
                return;
            }
        }
        cameraMain.transform.position = Vector3.Lerp(cameraMain.transform.position, dest, moveToSmooth * Time.deltaTime);
        // Unity's Vector3 == allows a tiny tolerance, so this is reached while the lerp
        // approaches.
        if (cameraMain.transform.position == dest)
        {
            recenter = false;
        }
    }

    /// <summary>
    /// Keeps the centre a margin of ortho size times the margin percents inside 0..levelWidth by
    /// 0..levelHeight; e.g. size 10, margin 0.85 and height 80 limit y to 8.5..71.5.
    /// </summary>
    void Boundaries()
    {
        float height = marginPercentHeight * cameraMain.orthographicSize;
        float width = marginPercentWidth * cameraMain.orthographicSize;

        Bounds bounds;

        Bounds levelBounds = new Bounds(Vector3.zero, Vector3.one * 10);
        levelBounds.max = new Vector3(Settings.levelData.levelWidth, Settings.levelData.levelHeight, 0f);
        levelBounds.min = new Vector3(0f, 0f, 0f);

        bounds = levelBounds;

        Vector2 posMinMaxX = new Vector2(width - bounds.min.x, bounds.max.x - width);
        Vector2 posMinMaxY = new Vector2(height - bounds.min.y, bounds.max.y - height);

        if (GuiEditManager.Instance.isInScreenshot)
        {
            // In screenshots the lower limit shrinks to 0.7 times the size, letting the view reach
            // further down.
            posMinMaxY.x = .7f * cameraMain.orthographicSize - bounds.min.y;
        }

        posLimitX = posMinMaxX;
        posLimitY = posMinMaxY;

        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x, posMinMaxX.x, posMinMaxX.y);
        pos.y = Mathf.Clamp(pos.y, posMinMaxY.x, posMinMaxY.y);

        // Clamp returns the bound itself, so these exact compares detect a corner pin, where
        // recentering stops.
        if (pos.x == posMinMaxX.x || pos.x == posMinMaxX.y)
        {
            if (pos.y == posMinMaxY.x || pos.y == posMinMaxY.y)
            {
                recenter = false;
            }
        }

        cameraMain.transform.position = pos;
    }

    /// <summary>
    /// Each axis of the camera's screen centre moves to the border the cursor is within edgePercent
    /// of, else stays centred; e.g. at 0.03 a cursor at 98% width targets the right edge.
    /// MoveToward normalises, so corners move as fast as edges.
    /// </summary>
    void OnMouseReachScreenEdge()
    {
        if (!EdgeEnabled || moveWithInputs)
        {
            return;
        }

        Vector2 screenPos = cameraMain.WorldToScreenPoint(cameraMain.transform.position);

        Vector2 cursorPosPercents = new Vector2(Common.CursorPos.x / Screen.width, Common.CursorPos.y / Screen.height);

        screenPos = new Vector2(cursorPosPercents.x > .5f ? cursorPosPercents.x + edgePercent > 1f ? Screen.width : screenPos.x :
            cursorPosPercents.x - edgePercent < 0f ? 0f : screenPos.x,
            cursorPosPercents.y > .5f ? cursorPosPercents.y + edgePercent > 1f ? Screen.height : screenPos.y :
            cursorPosPercents.y - edgePercent < 0f ? 0f : screenPos.y);

        MoveToward(cameraMain.ScreenToWorldPoint(screenPos));
    }

    /// <summary>
    /// Resetting to the current position drops pending MoveTo targets; the arrow axes are read
    /// second, so they win over CameraHorizontal and CameraVertical when both are held.
    /// </summary>
    private void CheckInputMoveCamera()
    {
        moveWithInputs = false;

        posMoveTo = cameraMain.transform.position;

        if (Input.GetAxis("CameraHorizontal") != 0)
        {
            posMoveTo.x = cameraMain.transform.position.x + Input.GetAxis("CameraHorizontal") * moveTowardSpeed;
            moveWithInputs = true;
        }

        if (Input.GetAxis("CameraHorizontalArrow") != 0)
        {
            posMoveTo.x = cameraMain.transform.position.x + Input.GetAxis("CameraHorizontalArrow") * moveTowardSpeed;
            moveWithInputs = true;
        }

        if (Input.GetAxis("CameraVertical") != 0)
        {
            posMoveTo.y = cameraMain.transform.position.y + Input.GetAxis("CameraVertical") * moveTowardSpeed;
            moveWithInputs = true;
        }

        if (Input.GetAxis("CameraVerticalArrow") != 0)
        {
            posMoveTo.y = cameraMain.transform.position.y + Input.GetAxis("CameraVerticalArrow") * moveTowardSpeed;
            moveWithInputs = true;
        }
    }
}
