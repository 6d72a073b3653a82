/*
 * Each frame, turns the object's Animator off when it is far from the main camera and back on when
 * it comes near again, in Play and PlayTest only. DetectIfOutOfCamera only records when the in/out
 * result changes, by setting needsDisplayChange. Update then applies that change once through
 * ToggleComponentsActivation and clears the flag. Update also follows LevelManager.State: Bones is
 * hidden in Edit, the Animator is switched off on entering Edit, and leaving Edit asks for a
 * refresh.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using Renvevo.Level;

public class DisplayOptimizations : MonoBehaviour
{
    public GameObject Bones;

    [Space(5)]
    public bool logTracer;

    /// <summary>
    /// Fetched in Start; while it is null, DetectIfOutOfCamera treats the object as inside the
    /// camera area.
    /// </summary>
    private CameraController target;
    private GameObject ColliderGFX;

    public Animator objectAnimator;
    private CorgiController corgiController;

    private bool isOutOfCameraArea;
    private bool needsDisplayChange;
    /// <summary>
    /// Last LevelManager.State that Update saw, so the state branch runs once per change rather
    /// than every frame.
    /// </summary>
    private LevelManager.LevelState currentState;
    [Range(0, 10)]
    private float activationDistanceOffset = 2f;

    public DisplayOptimizations()
    {
    }        
    void Start ()
    {
        target = Camera.main.GetComponent<CameraController>();

        // Replaces the inspector value with the camera's globalDistanceClipping, so the margin is
        // set by the camera rather than by this component.
        activationDistanceOffset = target.globalDistanceClipping;
    }    
    void Update()
    {
        DetectIfOutOfCamera();
        if (needsDisplayChange)
        {            
            ToggleComponentsActivation(!isOutOfCameraArea);
            needsDisplayChange = false;
        }

        if (currentState != LevelManager.State)
        {
            if (Bones != null)
            {
                // Bones is shown in every state except Edit.
                Bones.SetActive(!(LevelManager.State == LevelManager.LevelState.Edit));
            }

            // Leaving Edit requests a display refresh, so ToggleComponentsActivation turns the
            // Animator back on once the object is inside the camera area.
            if (objectAnimator != null && objectAnimator.enabled && LevelManager.State == LevelManager.LevelState.Edit)
            {
                objectAnimator.enabled = false;
            }
            else if (currentState == LevelManager.LevelState.Edit && LevelManager.State != LevelManager.LevelState.Edit)
            {
                needsDisplayChange = true;
            }
            currentState = LevelManager.State;
        }
    }

    void ToggleComponentsActivation(bool activate)
    {
        if (objectAnimator == null)
        {
            // Found lazily in this object or its children; if there is none, toggling does
            // nothing.
            objectAnimator = GetComponentInChildren<Animator>();
        }

        if (objectAnimator != null)
        {
            objectAnimator.enabled = activate;
        }
    }

    void DetectIfOutOfCamera()
    {
        // With no camera, clipping turned off, a zero half-screen size, or any state other than
        // Play and PlayTest, the object counts as in view, and a pending out-of-view result is
        // undone.
        if (
            target == null ||
            !target.clipping || 
            target.hypothenuseHalfScreen == 0 ||
            (LevelManager.State != LevelManager.LevelState.Play && LevelManager.State != LevelManager.LevelState.PlayTest)
        )
        {
            if (isOutOfCameraArea)
            {
                needsDisplayChange = true;                
            }
            isOutOfCameraArea = false;
            return;
        }        
        
        float distanceToCamera = (target.transform.position - transform.position).magnitude;        
        // Strictly greater: with hypothenuseHalfScreen 10 and offset 2, a distance of 12 is still
        // in view and 12.5 is out.
        bool isOutOfCamera = distanceToCamera > (target.hypothenuseHalfScreen + activationDistanceOffset);

        if (isOutOfCamera != isOutOfCameraArea)
        {
            needsDisplayChange = true;
        }

        isOutOfCameraArea = isOutOfCamera;        
    }
    
    void OnDrawGizmos()
    {
        if (!logTracer)
            return;

        Gizmos.color = isOutOfCameraArea ? Color.white : Color.red;
        // Colour shows the last result, white when out of view and red when in view; the radius is
        // only the offset, not the full threshold.
        Gizmos.DrawWireSphere(transform.position, activationDistanceOffset);
    }
}
