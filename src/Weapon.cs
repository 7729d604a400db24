/*
 * Relays an aircraft weapons controller's events to this weapon's own listeners. Awake hooks the
 * controller's Fire, CheckPersistentFire and CheckUpdateSkin events, and OnDestroy unhooks them. A
 * fire request raises this weapon's Fire event after a delay equal to the controller's cooldown
 * times the parent container's offset multiplier. Persistent checks raise CheckFire at once, and
 * an inactive or disabled weapon ignores both.
 */
using System;
using System.Collections;

using UnityEngine;

public class Weapon : MonoBehaviour
{
    public event Action Fire;
    public event Action CheckFire;

    [SerializeField] protected Material enemyMaterial;

    public int MuzzlesCount { get; private set; }

    private MeshRenderer meshRenderer;
    private AircraftWeaponsController controller;
    private WeaponContainer container;

    private void Awake()
    {
        controller = GetComponentInParent<AircraftWeaponsController>();
        // Only the direct parent is checked for a WeaponContainer; without one the fire offset is
        // 0.
        container = transform.parent?.GetComponent<WeaponContainer>();
        meshRenderer = GetComponent<MeshRenderer>();

        if(controller != null)
        {
            controller.Fire += WeaponFire;
            controller.CheckPersistentFire += CheckPersistentFire;
            controller.CheckUpdateSkin += UpdateSkin;
        }

        // The count includes muzzles on inactive children.
        MuzzlesCount = GetComponentsInChildren<WeaponMuzzle>(true).Length;
    }

    protected virtual void UpdateSkin()
    {
        if(meshRenderer != null && enemyMaterial != null)
        {
            meshRenderer.material = enemyMaterial;
        }
    }

    private void WeaponFire()
    {
        if( ! isActiveAndEnabled)
        {
            return;
        }

        StartCoroutine(FireWithOffset());
    }

    private void CheckPersistentFire()
    {
        if( ! isActiveAndEnabled)
        {
            return;
        }

        CheckFire?.Invoke();
    }

    private IEnumerator FireWithOffset()
    {
        // A cooldown of 0.5 and a multiplier of 0.4 delay this weapon's shot by 0.2 seconds,
        // staggering weapons in different containers.
        float timeOffset = (controller?.GetCooldown() ?? 0) * (container?.FireOffsetMultiplier ?? 0);
        if(timeOffset > 0)
        {
            yield return new WaitForSeconds(timeOffset);
        }

        // The weapon may be disabled during the wait, so activity is checked again before firing.
        if(! isActiveAndEnabled)
        {
            yield break;
        }

        Fire?.Invoke();
    }

    private void OnDestroy()
    {
        if(controller != null)
        {
            controller.Fire -= WeaponFire;
            controller.CheckPersistentFire -= CheckPersistentFire;
            controller.CheckUpdateSkin -= UpdateSkin;
        }
    }
}
