/*
 * Keeps particle-system propulsor effects under a container in step with a chosen prefab, and
 * drives their start speed from the aircraft's forward input. Because the component runs in edit
 * mode too, Update swaps the effects whenever the serialized prefab field changes. Awake
 * subscribes to aircraft speed changes, records the starting prefab and sets up the container;
 * input-handler movement events then feed AnimatePropulsors. OnDestroy removes the speed
 * subscription.
 */
using UnityEngine;

[ExecuteAlways]
public class AircraftWings : AircraftPart
{
    const string PROP_FX_CONT_NAME = "Propulsors";
    [SerializeField] protected GameObject propulsorsContainer;

    [SerializeField] GameObject propulsor;
    GameObject currentPropulsor = null;

    protected override void Awake()
    {
        base.Awake();

        if (aircraft != null) aircraft.MovementSpeedChanged += AircraftMovementSpeedChanged;

        // The starting prefab is only recorded, not instantiated, so Update swaps effects only
        // when the field later differs from it.
        currentPropulsor = propulsor;

        CreateContainer(ref propulsorsContainer, PROP_FX_CONT_NAME);
    }

    void Update()
    {
        if (propulsor != currentPropulsor) SetPropulsor(propulsor);
    }

    void SetPropulsor(GameObject value)
    {
        // Do nothing with other objects than particle systems
        if (value != null && value.GetComponent<ParticleSystem>() == false)
        {
            // Reverting the field stops Update from retrying the rejected object every frame.
            propulsor = currentPropulsor;
            return;
        }

        // Dertroy all children of all children of propulsors container
        for (int i = propulsorsContainer.transform.childCount - 1; i >= 0; i--)
        {
            // Each direct child of the container is a slot: its children are cleared and, unless
            // value is null, one copy of the new prefab is placed in it.
            GameObject propulsor = propulsorsContainer.transform.GetChild(i).gameObject;

            // Destroy in reverse order because of issues where objects would not be destroyed sometimes when GameObject gets destroyed
            for (int j = propulsor.transform.childCount - 1; j >= 0; j--)
            {
                DestroyImmediate(propulsor.transform.GetChild(j).gameObject);
            }

            if (value != null) GameObject.Instantiate(value, propulsor.transform);
        }

        currentPropulsor = value;
    }

    protected override void StartListeningToInputHandlerEvents()
    {
        if (inputHandler != null) inputHandler.MovementChange += Move;
    }

    protected override void StopListeningToInputHandlerEvents()
    {
        if (inputHandler != null) inputHandler.MovementChange -= Move;
    }

    void AircraftMovementSpeedChanged()
    {
        // A speed change resets the effects to neutral input (0).
        AnimatePropulsors(0.0f);
    }

    void Move(GameCore.View view, Vector3 movement, bool checkBoundaries)
    {
        AnimatePropulsors(movement.z);
    }

    public void AnimatePropulsors(float inputZ)
    {
        float levelBaseSpeed = GameCore.LevelBaseSpeed;

        float aircraftSpeed = aircraft.MovementSpeed;
        // The factor is scaled by (inputZ+1)/2, so full reverse gives 0. With base 10, speed 5,
        // base value 2 and multiplier 1: inputZ 1 gives 17, 0 gives 6, -1 gives 0.
        float finalSpeedFactor = (levelBaseSpeed + (aircraftSpeed * inputZ) + GameCore.PropulsorSpeedBaseValue) * ((inputZ + 1) / 2) * GameCore.PropulsorSpeedMultiplier;

        foreach (ParticleSystem propulsor in propulsorsContainer.GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.MainModule main = propulsor.main;
            // The module struct forwards writes to its particle system, so assigning through this
            // copy takes effect.
            main.startSpeedMultiplier = finalSpeedFactor;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (aircraft != null) aircraft.MovementSpeedChanged -= AircraftMovementSpeedChanged;
    }
}
