/*
 * Reads the Level action map each frame and turns it into movement and action events through
 * InputHandler. Movement is read before base.Update so smoothing uses this frame's stick value,
 * and it is sent in the next view while the view is transitioning. Auto fire is a toggle that
 * fires both weapons every frame. The shield/evasion button uses the shield when the aircraft has
 * one in its children and evasion otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputHandler : InputHandler
{
    bool isAutoFireOn;

    public delegate void AutoFireDelegate(bool value);
    public event AutoFireDelegate AutoFireChanged;

    public bool IsAutoFireOn 
    { 
        get => isAutoFireOn; 
        // Stores the new value, then raises the event with it.
        set { isAutoFireOn = value; AutoFireChanged?.Invoke(value); }
    }

    /// <summary>
    /// Passed with every movement event from Update; ForceDirection always sends false.
    /// </summary>
    public bool CheckBoundaries;

    protected override void Update()
    {
        if(GameCore.PlayerInput.Level.Move.enabled)
        {
            // The Vector2 converts to a Vector3 with z set to 0.
            inputMovement = GameCore.PlayerInput.Level.Move.ReadValue<Vector2>();
        }
        else
        {
            inputMovement = Vector3.zero;
        }

        base.Update();

        if (GameCore.CurrentFlightMode != GameCore.View.Transitioning)
        {
            ChangeMovement(GameCore.CurrentFlightMode, movementDirection, CheckBoundaries);
        }
        else
        {
            ChangeMovement(GameCore.NextFlightMode, movementDirection, CheckBoundaries);
        }

        // WasPressedThisFrame flips the toggle once per press, not on every held frame.
        if (GameCore.PlayerInput.Level.ToggleAutoFire.WasPressedThisFrame())
        {
            IsAutoFireOn = !isAutoFireOn;
        }

        if(isAutoFireOn)
        {
            ActivatePrimaryFire();
            ActivateSecondaryFire();
        }
        else
        {
            // Values below 0.1 count as released for these analog actions.
            if (GameCore.PlayerInput.Level.PrimaryFire.ReadValue<float>() >= 0.1f)
            {
                ActivatePrimaryFire();
            }

            if (GameCore.PlayerInput.Level.SecondaryFire.ReadValue<float>() >= 0.1f)
            {
                ActivateSecondaryFire();
            }
        }

        if (GameCore.PlayerInput.Level.ShieldEvasion.ReadValue<float>() >= 0.1f)
        {
            // Looked up each frame, so gaining or losing a shield changes what the button does.
            if (GetComponentInChildren<AircraftShield>() != null)
            {
                ActivateShield();
            }
            else
            {
                ActivateEvasion();
            }
        }

        if (GameCore.PlayerInput.Level.SpecialFire.ReadValue<float>() >= 0.1f)
        {
            // Uses the current view even during a transition, unlike movement.
            ActivateSpecialAction(GameCore.CurrentFlightMode);
        }
    }

    /// <summary>
    /// Sends the direction at least once and then every frame until time seconds pass, so time 0
    /// still sends one frame. Update keeps sending its own movement events in the meantime.
    /// </summary>
    public IEnumerator ForceDirection(Vector3 direction, float time)
    {
        float t = 0;

        do
        {
            ChangeMovement(GameCore.CurrentFlightMode, direction, false);
            t += Time.deltaTime;
            yield return null;
        }
        while (t < time);
    }
}
