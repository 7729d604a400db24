/*
 * Abstract base for special-action part assets, adding a start-charged flag and a per-level charge
 * rate clamped to GameCore bounds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class SpecialActionData : AircraftPartData
{
    [SerializeField]
    private bool startCharged;

    [SerializeField]
    private FloatParameter chargeRate;

    public bool StartCharged
    {
        get => startCharged;
        private set => startCharged = value;
    }
    public float ChargeRate(int level) => Mathf.Clamp(chargeRate.ValueAtLevel(level), GameCore.MinSpecialChargeRate, GameCore.MaxSpecialChargeRate);
}
