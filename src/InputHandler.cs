/*
 * Base for anything that steers an aircraft. Subclasses fill inputMovement, Update smooths it
 * toward currentMovement and maps it to movementDirection for the current view, and movement and
 * action requests leave only as events. Start registers the handler on an Aircraft on the same
 * object when one exists. The event raisers are protected, so only subclasses can fire them.
 */
using System;
using UnityEngine;

public abstract class InputHandler : MonoBehaviour
{
    public bool IgnoreShieldCharge;
    public bool IgnoreSpecialActionCharge;

    protected Vector3 inputMovement;
    protected Vector3 currentMovement;
    protected Vector3 movementDirection;
    /// <summary>
    /// Seconds since inputMovement last changed; resetting it on a change restarts the lerp from
    /// the current smoothed value.
    /// </summary>
    protected float lerpInputTime;
    private Vector3 lastInputMovement;

    public delegate void GameViewDelegate(GameCore.View view);
    public delegate void MovementDelegate(GameCore.View view, Vector3 movement, bool checkBoundaries);
    public event MovementDelegate MovementChange;

    public event Action PrimaryFireActivate;
    public event Action SecondaryFireActivate;
    public event Action ShieldActivate;
    public event Action EvasionActivate;
    public event GameViewDelegate SpecialActionActivate;
    public event Action SpecialActionForceStop;

    protected virtual void Start()
    {
        Aircraft aircraft = GetComponent<Aircraft>();

        if(aircraft != null)
        {
            aircraft.InputHandlerInstance = this;
        }
    }

    protected virtual void Update()
    {
        // Example: with input held, deltaTime 0.02 and smooth time 0.2, the factor goes 0.1, 0.2,
        // and so on, so currentMovement reaches the input in about 10 frames; Lerp clamps factors
        // above 1.
        lerpInputTime = Time.deltaTime + (lastInputMovement == inputMovement ? lerpInputTime : 0);
        lastInputMovement = inputMovement;
        currentMovement = Vector3.Lerp(currentMovement, inputMovement, lerpInputTime / GameCore.MovementInputSmoothTime);
        movementDirection = GameCore.V3BasedOnView(currentMovement);
    }

    protected void ChangeMovement(GameCore.View view, Vector3 movement, bool checkBoundaries)
    {
        // With no subscribers, the request is dropped.
        if(MovementChange != null)
        {
            MovementChange(view, movement, checkBoundaries);
        }
    }

    protected void ActivatePrimaryFire() 
    {
        PrimaryFireActivate?.Invoke();
    }

    protected void ActivateSecondaryFire() 
    {
        SecondaryFireActivate?.Invoke();
    }

    protected void ActivateShield()
    {
        ShieldActivate?.Invoke();
    }
    
    protected void ActivateEvasion()
    {
        EvasionActivate?.Invoke();
    }

    protected void ActivateSpecialAction(GameCore.View view)
    {
        if (SpecialActionActivate != null)
        {
            SpecialActionActivate(view);
        }
    }

    protected void ForceStopSpecialAction()
    {
        SpecialActionForceStop?.Invoke();
    }
}
