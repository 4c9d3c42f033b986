/*
 * Base behaviour for objects that react to touch input: Start caches the transform and looks up
 * the scene's OrbitCam, and most touch hooks are empty virtuals for subclasses. The only built-in
 * behaviour is two-finger pinch zoom, which relies on MultiTouchBegin running before
 * MultiTouchUpdate to seed the stored distance.
 */
using UnityEngine;

public class BaseEntity : MonoBehaviour
{
    protected float lastMultiTouchDistance;
    protected OrbitCam orbitCam;
    public bool isAnchoredToTouch = true;
    // prevent looking up "transform" each frame
    public Transform myTransform;

    // Use this for initialization
    protected virtual void Start()
    {
        myTransform = transform;
        orbitCam = (OrbitCam)FindObjectOfType(typeof(OrbitCam));
        if (!orbitCam) Debug.Log(name + " - No link to orbitCam!");
    }

    // Update is called once per frame
    protected virtual void Update()
    {
    }

    protected virtual void FixedUpdate()
    {
    }

    public virtual void TouchBegin(Vector2 touchPosition)
    {
    }
    public virtual void TouchEnd(Vector2 touchPosition)
    {
    }
    public virtual void TouchUpdate(Vector2 touchPosition)
    {
    }
    public virtual void MultiTouchBegin(Vector2[] touchPositions)
    {
        // Seeds the reference distance so the first update zooms only by the change since the
        // touch began.
        lastMultiTouchDistance = Vector2.Distance(touchPositions[0], touchPositions[1]);
    }
    public virtual void MultiTouchEnd(Vector2[] touchPositions)
    {
    }
    public virtual void MultiTouchUpdate(Vector2[] touchPositions)
    {
        float dist = Vector2.Distance(touchPositions[0], touchPositions[1]);
        // For example, fingers 200 apart moving to 150 calls Zoom(50), so pinching in gives a
        // positive amount.
        orbitCam.Zoom(lastMultiTouchDistance - dist);
        lastMultiTouchDistance = dist;
    }
    public virtual void DoubleTapBegin(Vector2 touchPosition)
    {
    }
    public virtual void DoubleTapEnd(Vector2 touchPosition)
    {
    }
    public virtual void DoubleTapUpdate(Vector2 touchPosition)
    {
    }
}
