/*
 * Shows one weapon's stats, or two weapons side by side, as a paged list of stat rows.
 * SetSingleData or SetComparisonData picks the mode, stores the weapons and levels in fields, then
 * redraws through ShowData. ShowData calls ShowSingle or ShowCompare and, when DisplayUpgrade is
 * set, shows the upgrade cost of the first weapon. Each draw maps the current page to a run of the
 * sixteen stat indices 0 to 15 and fills one UIAircraftStat per slot, hiding slots past the last
 * stat.
 */
using UnityEngine;
using UnityEngine.Localization;
using static GameCore;

// ========================================================================================
public class UIAircraftPartWeapon : UIAircraftPart
{
    public enum WeaponSlot
    {
        Primary,
        Secondary
    }

    [SerializeField]
    protected WeaponSlot slot;

    /// <summary>
    /// Turned on only by ShowSingle when there is no first weapon; single draws with a weapon and
    /// every comparison draw turn it off.
    /// </summary>
    [SerializeField]
    protected GameObject noWeaponText;

    /// <summary>
    /// The first weapon and level are read in both modes and drive the upgrade cost; the second
    /// pair is set only by SetComparisonData and reset to null and 0 by SetSingleData.
    /// </summary>
    private AircraftWeaponData weaponData_1;
    private AircraftWeaponData weaponData_2;
    private int level_1;
    private int level_2;

    // ----------------------------------------------------------------------------------------
    protected override void Awake()
    {
        // Sixteen is the number of stat indices the draw methods handle; rounding up gives one
        // page per full or partial group of slots, e.g. 5 slots gives ceil(3.2) = 4 pages, the
        // last holding only stat 15. The value is set before base.Awake runs.
        maxPages = (int)Mathf.Ceil(16.0f / statSlots.Count);
        base.Awake();
    }

    // ----------------------------------------------------------------------------------------
    public void SetSingleData(AircraftWeaponData weaponData_1, int level_1)
    {
        // Resetting the second weapon and level means no values from an earlier comparison stay in
        // the fields.
        this.weaponData_1 = weaponData_1;
        this.weaponData_2 = null;
        this.level_1 = level_1;
        this.level_2 = 0;
        displayMode = DisplayModes.Single;
        ShowData();
    }

    // ----------------------------------------------------------------------------------------
    public void SetComparisonData(AircraftWeaponData weaponData_1, int level_1,
                                  AircraftWeaponData weaponData_2, int level_2)
    {
        // Either weapon may be null; ShowCompare reads both through null-conditional access.
        this.weaponData_1 = weaponData_1;
        this.weaponData_2 = weaponData_2;
        this.level_1 = level_1;
        this.level_2 = level_2;
        displayMode = DisplayModes.Compare;
        ShowData();
    }

    // ----------------------------------------------------------------------------------------
    protected override void ShowData()
    {
        // Only these two modes draw anything; any other display mode leaves the slots as they
        // were.
        switch (displayMode)
        {
            case DisplayModes.Single: ShowSingle(); break;
            case DisplayModes.Compare: ShowCompare(); break;
        }

        // The cost always refers to the first weapon and level, in comparison mode too.
        if (DisplayUpgrade)
        {
            SetUpgradeCost(weaponData_1, level_1);
        }
    }

    // ----------------------------------------------------------------------------------------
    protected void ShowSingle()
    {
        // Index of the first stat on this page, with currentPage counted from 1: with 4 slots and
        // page 2 it starts at 4, so the slots show stats 4 to 7.
        int statToDisplay = (currentPage - 1) * statSlots.Count;
        if (weaponData_1 == null)
        {
            // With no weapon the rows are cleared and the placeholder text shown; the footer is
            // not activated on this path.
            Clear();
            noWeaponText.SetActive(true);
            return;
        }
        footer.SetActive(true);

        noWeaponText.SetActive(false);
        mainInfo.Fill(weaponData_1.Name, level_1);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat statSlot = statSlots[i];
            // Each slot gets the stat matching its running index; the last bool argument greys the
            // row when the stat does not apply to this weapon.
            if (statToDisplay == 0)
            {
                statSlot.Fill(StatsDictionary.StatProjectileDamage,
                              weaponData_1.Projectile.Damage(level_1), MinProjectileDamage, MaxProjectileDamage, true);
            }
            else if (statToDisplay == 1)
            {
                // This row and row 7 use the EquipParameter overload, which takes name, range and
                // decimals from the parameter itself and draws only if it is a float parameter.
                statSlot.Fill(AircraftWeaponData.CooldownPar,
                              weaponData_1.Cooldown(level_1));
            }
            else if (statToDisplay == 2)
            {
                statSlot.Fill(StatsDictionary.StatProjectileSpeed,
                              weaponData_1.Projectile.Speed(level_1), MinProjectileSpeed, MaxProjectileSpeed, true);
            }
            else if (statToDisplay == 3)
            {
                // Multipliers are shown as percentages on a 0 to 2000 scale, e.g. 1.5 becomes 150.
                statSlot.Fill(StatsDictionary.StatProjectileScaleMultiplier,
                              weaponData_1.Projectile.ScaleMultiplier(level_1) * 100,
                              0, 2000, true);
            }
            else if (statToDisplay == 4)
            {
                // A range of zero or less greys the row; rows 5, 8 and 10 apply the same test to
                // their own value.
                statSlot.Fill(StatsDictionary.StatProjectileRange,
                              weaponData_1.Projectile.Range(level_1), MinProjectileRange, MaxProjectileRange,
                              weaponData_1.Projectile.Range(level_1) > 0);
            }
            else if (statToDisplay == 5)
            {
                statSlot.Fill(StatsDictionary.StatProjectileDuration,
                              weaponData_1.Projectile.Duration(level_1), MinProjectileDuration, MaxProjectileDuration,
                              weaponData_1.Projectile.Duration(level_1) > 0);
            }
            else if (statToDisplay == 6)
            {
                // Bullet count and reload time are greyed for weapons that do not need to reload.
                statSlot.Fill(StatsDictionary.StatWeaponBullets,
                              weaponData_1.Bullets(level_1), MinWeaponBullets, MaxWeaponBullets,
                              weaponData_1.MustReload);
            }
            else if (statToDisplay == 7)
            {
                statSlot.Fill(AircraftWeaponData.ReloadExtraTimePar,
                              weaponData_1.ReloadExtraTime(level_1),
                              weaponData_1.MustReload);
            }
            else if (statToDisplay == 8)
            {
                statSlot.Fill(StatsDictionary.StatProjectileExplosionTime,
                              weaponData_1.Projectile.ExplosionTime(level_1), MinProjectileExplosionTime, MaxProjectileExplosionTime,
                              weaponData_1.Projectile.ExplosionTime(level_1) > 0);
            }
            else if (statToDisplay == 9)
            {
                // Explosion scale is greyed when the projectile has no explosion time, just as
                // rotation speed below is greyed when there is no find range.
                statSlot.Fill(StatsDictionary.StatProjectileExplosionScaleMultiplier,
                              weaponData_1.Projectile.ExplosionScale(level_1)*100,
                              0, 1000, weaponData_1.Projectile.ExplosionTime(level_1) > 0);
            }
            else if (statToDisplay == 10)
            {
                statSlot.Fill(StatsDictionary.StatProjectileFindRange,
                              weaponData_1.Projectile.FindRange(level_1), MinProjectileFindRange, MaxProjectileFindRange,
                              weaponData_1.Projectile.FindRange(level_1) > 0);
            }
            else if (statToDisplay == 11)
            {
                statSlot.Fill(StatsDictionary.StatProjectileRotationSpeed,
                              weaponData_1.Projectile.RotationSpeed(level_1),
                              MinProjectileRotationSpeed, MaxProjectileRotationSpeed, weaponData_1.Projectile.FindRange(level_1) > 0);
            }
            else if (statToDisplay == 12)
            {
                // With no effect the name falls back to StatsDictionary.Empty and the row is
                // greyed; the chance rows 13 and 15 use the same effect-exists test.
                statSlot.Fill(StatsDictionary.StatSelfEffect,
                              weaponData_1.Projectile.SelfEffect?.EffectName ?? StatsDictionary.Empty,
                              weaponData_1.Projectile.SelfEffect != null);
            }
            else if (statToDisplay == 13)
            {
                statSlot.Fill(StatsDictionary.StatSelfEffectChance,
                              weaponData_1.Projectile.SelfEffectChance(level_1) * 100, 0, 100,
                              weaponData_1.Projectile.SelfEffect != null);
            }
            else if (statToDisplay == 14)
            {
                statSlot.Fill(StatsDictionary.StatTargetEffect,
                              weaponData_1.Projectile.TargetEffect?.EffectName ?? StatsDictionary.Empty,
                              weaponData_1.Projectile.TargetEffect != null);
            }
            else if (statToDisplay == 15)
            {
                statSlot.Fill(StatsDictionary.StatTargetEffectChance,
                              weaponData_1.Projectile.TargetEffectChance(level_1) * 100, 0, 100,
                              weaponData_1.Projectile.TargetEffect != null);
            }
            else
            {
                // Indices past 15 have no stat, so spare slots on the last page are hidden.
                statSlot.Hide();
            }

            // Advances once per slot, hidden or not, so slot i always shows stat start + i.
            statToDisplay++;
        }
    }

    // ----------------------------------------------------------------------------------------
    protected void ShowCompare()
    {
        // There is no null check here: a missing weapon's values come through ?. as null, which
        // the comparison row shows as 0.
        int statToDisplay = (currentPage - 1) * statSlots.Count;
        // A missing weapon counts as not reloading, so rows 6 and 7 show 0 for it; reloads_1 being
        // true also means weaponData_1 is non-null for the direct calls below.
        bool reloads_1 = weaponData_1?.MustReload ?? false;
        bool reloads_2 = weaponData_2?.MustReload ?? false;
        footer.SetActive(true);

        noWeaponText.SetActive(false);
        // The header shows the second weapon's name together with both levels.
        mainInfo.Fill(weaponData_2?.Name ?? StatsDictionary.Empty, level_1, level_2);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat statSlot = statSlots[i];
            if (statToDisplay == 0)
            {
                // The last argument here is greaterIsBetter, not a used flag; every row passes
                // true except cooldown and reload time, where lower is better.
                statSlot.Fill(StatsDictionary.StatProjectileDamage,
                              weaponData_1?.Projectile.Damage(level_1),
                              weaponData_2?.Projectile.Damage(level_2),
                              MinProjectileDamage, MaxProjectileDamage, true);
            }
            else if (statToDisplay == 1)
            {
                // Cooldown and reload time use fixed stat names and Min/Max ranges here instead of
                // the parameters used in the single view.
                statSlot.Fill(StatsDictionary.StatWeaponFireCooldown,
                              weaponData_1?.Cooldown(level_1),
                              weaponData_2?.Cooldown(level_2),
                              MinWeaponCooldown, MaxWeaponCooldown, false);
            }
            else if (statToDisplay == 2)
            {
                statSlot.Fill(StatsDictionary.StatProjectileSpeed,
                              weaponData_1?.Projectile.Speed(level_1),
                              weaponData_2?.Projectile.Speed(level_2), MinProjectileSpeed, MaxProjectileSpeed, true);
            }
            else if (statToDisplay == 3)
            {
                // Null times 100 stays null, so a missing weapon still reaches the row as null.
                statSlot.Fill(StatsDictionary.StatProjectileScaleMultiplier,
                              weaponData_1?.Projectile.ScaleMultiplier(level_1) * 100,
                              weaponData_2?.Projectile.ScaleMultiplier(level_2) * 100,
                              0, 2000, true);
            }
            else if (statToDisplay == 4)
            {
                // Rows greyed in the single view are never greyed here; a weapon without the stat
                // just compares with its value.
                statSlot.Fill(StatsDictionary.StatProjectileRange,
                              weaponData_1?.Projectile.Range(level_1),
                              weaponData_2?.Projectile.Range(level_2), MinProjectileRange, MaxProjectileRange, true);
            }
            else if (statToDisplay == 5)
            {
                statSlot.Fill(StatsDictionary.StatProjectileDuration,
                              weaponData_1?.Projectile.Duration(level_1),
                              weaponData_2?.Projectile.Duration(level_2), MinProjectileDuration, MaxProjectileDuration, true);
            }
            else if (statToDisplay == 6)
            {
                // A weapon that does not reload compares as 0 bullets, e.g. a reloading weapon
                // with 30 bullets against one that does not shows 30 > 0.
                statSlot.Fill(StatsDictionary.StatWeaponBullets,
                              reloads_1? weaponData_1.Bullets(level_1) : 0,
                              reloads_2? weaponData_2?.Bullets(level_2) : 0,
                              MinWeaponBullets, MaxWeaponBullets);
            }
            else if (statToDisplay == 7)
            {
                statSlot.Fill(StatsDictionary.StatWeaponReloadTime,
                              reloads_1? weaponData_1.ReloadExtraTime(level_1) : 0,
                              reloads_2? weaponData_2?.ReloadExtraTime(level_2) : 0,
                              MinWeaponReloadTime, MaxWeaponReloadTime, false);
            }
            else if (statToDisplay == 8)
            {
                statSlot.Fill(StatsDictionary.StatProjectileExplosionTime,
                              weaponData_1?.Projectile.ExplosionTime(level_1),
                              weaponData_2?.Projectile.ExplosionTime(level_2),
                              MinProjectileExplosionTime, MaxProjectileExplosionTime, true);
            }
            else if (statToDisplay == 9)
            {
                statSlot.Fill(StatsDictionary.StatProjectileExplosionScaleMultiplier,
                              weaponData_1?.Projectile.ExplosionScale(level_1) * 100,
                              weaponData_2?.Projectile.ExplosionScale(level_2) * 100,
                              0, 1000, true);
            }
            else if (statToDisplay == 10)
            {
                statSlot.Fill(StatsDictionary.StatProjectileFindRange,
                              weaponData_1?.Projectile.FindRange(level_1),
                              weaponData_2?.Projectile.FindRange(level_2),
                              MinProjectileFindRange, MaxProjectileFindRange, true);
            }
            else if (statToDisplay == 11)
            {
                statSlot.Fill(StatsDictionary.StatProjectileRotationSpeed,
                              weaponData_1?.Projectile.RotationSpeed(level_1),
                              weaponData_2?.Projectile.RotationSpeed(level_2),
                              MinProjectileRotationSpeed, MaxProjectileRotationSpeed, true);
            }
            else if (statToDisplay == 12)
            {
                // Effect names are compared as localized text, with a missing effect treated as
                // StatsDictionary.Empty.
                statSlot.Fill(StatsDictionary.StatSelfEffect,
                              weaponData_1?.Projectile.SelfEffect?.EffectName ?? StatsDictionary.Empty,
                              weaponData_2?.Projectile.SelfEffect?.EffectName ?? StatsDictionary.Empty);
            }
            else if (statToDisplay == 13)
            {
                statSlot.Fill(StatsDictionary.StatSelfEffectChance,
                              weaponData_1?.Projectile.SelfEffectChance(level_1) * 100,
                              weaponData_2?.Projectile.SelfEffectChance(level_2) * 100, 0, 100, true);
            }
            else if (statToDisplay == 14)
            {
                statSlot.Fill(StatsDictionary.StatTargetEffect,
                              weaponData_1?.Projectile.TargetEffect?.EffectName ?? StatsDictionary.Empty,
                              weaponData_2?.Projectile.TargetEffect?.EffectName ?? StatsDictionary.Empty);
            }
            else if (statToDisplay == 15)
            {
                statSlot.Fill(StatsDictionary.StatTargetEffectChance,
                              weaponData_1?.Projectile.TargetEffectChance(level_1) * 100,
                              weaponData_2?.Projectile.TargetEffectChance(level_2) * 100,
                              0, 100, true);
            }
            else
            {
                // Slots past stat 15 are hidden, as in the single view.
                statSlot.Hide();
            }

            statToDisplay++;
        }
    }

}
