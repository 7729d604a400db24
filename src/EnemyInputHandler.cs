/*
 * Brings an enemy in along z at boosted speed and with approach invulnerability, then starts its
 * AI once it reaches the enemy z limit. When it later passes the play area's lower z bound, its AI
 * stops and it is forced forward at boosted speed. It removes itself from
 * GameCore.InstancedEnemies when destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyInputHandler : AutomatedInputHandler
{
    /// <summary>
    /// Makes the switch in Update happen once, so the speed multiplier is multiplied only once.
    /// </summary>
    bool limitReached;

    protected override void ExecuteInitialization()
    {
        StartCoroutine(Approach());
    }

    IEnumerator Approach()
    {
        // Multiplied here and divided after the loop, so the base speed returns exactly when the
        // approach ends.
        aircraft.MovementSpeedMultiplier *= GameCore.EnemyApproachSpeedMultiplier;

        if (health != null)
        {
            health.IsInvulnerableByApproaching = true;
        }
        else
        {
            Debug.Log("Health not found");
        }

        movementDirection = new Vector3(0, 0, 1);

        // Loops while z is above the limit; once z is at or below it, the normal AI starts.
        while (body.transform.position.z > GameCore.PlayAreaEnemyZLimit)
        {
            // During a transition, movement is sent in the upcoming view, the same way the
            // player handler does it.
            if (GameCore.CurrentFlightMode == GameCore.View.Transitioning)
            {
                ChangeMovement(GameCore.NextFlightMode, movementDirection, false);
            }
            else
            {
                ChangeMovement(GameCore.CurrentFlightMode, movementDirection, false);
            }
            yield return null;
        }

        aircraft.MovementSpeedMultiplier /= GameCore.EnemyApproachSpeedMultiplier;

        if (health != null)
        {
            health.IsInvulnerableByApproaching = false;
        }

        // StartAIRoutines still waits here if SetAI hasn't been called yet.
        StartCoroutine(StartAIRoutines());
    }

    protected override void Update()
    {
        base.Update();

        // StopAIRoutines(false) keeps the aircraft moving through ForceForward, and the approach
        // multiplier is applied again with no later division.
        if (!limitReached && body.transform.position.z < GameCore.PlayAreaZMin)
        {
            limitReached = true;
            StopAIRoutines(false);
            aircraft.MovementSpeedMultiplier *= GameCore.EnemyApproachSpeedMultiplier;
        }
    }

    protected void OnDestroy()
    {
        GameCore.InstancedEnemies.Remove(this);
    }
}
