/*
 * Special action asset listing the projectile assets it uses. It supplies a per-level projectile
 * count, fire cooldown and area of effect, each clamped to GameCore bounds. Its game object must
 * carry a SpecialFireFrenzy component.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/SpecialFireFrenzyData")]
public class SpecialFireFrenzyData : SpecialActionData
{
    /// <summary>
    /// Starts as an empty list, so readers get no entries rather than null when none are
    /// configured.
    /// </summary>
    [SerializeField]
    private List<ProjectileData> projectiles = new List<ProjectileData>();
    [SerializeField]
    private IntParameter projectilesCount;
    [SerializeField]
    private FloatParameter fireCooldown;

    [SerializeField]
    private IntParameter areaOfEffect;
    public List<ProjectileData> Projectiles
    {
        get => projectiles;
        private set => projectiles = value;
    }

    protected override void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<SpecialFireFrenzy>())
            gameObject = newGameObject;
    }
    /// <summary>
    /// Integer parameters use the int overload of Mathf.Clamp, so the result stays a whole number.
    /// </summary>
    public int ProjectilesCount(int level) => Mathf.Clamp(projectilesCount.ValueAtLevel(level), GameCore.MinSpecialFireProjectilesCount, GameCore.MaxSpecialFireProjectilesCount);
    public float FireCooldown(int level) => Mathf.Clamp(fireCooldown.ValueAtLevel(level), GameCore.MinSpecialFireCooldown, GameCore.MaxSpecialFireCooldown);
    public int AreaOfEffect(int level) => Mathf.Clamp(areaOfEffect.ValueAtLevel(level), GameCore.MinSpecialFireAreaOfEffect, GameCore.MaxSpecialFireAreaOfEffect);
}
