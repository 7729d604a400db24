/*
 * Destroyable obstacle asset that adds a disappearance score, health, damage reduction and an
 * optional link to a GameObject carrying an Obstacle component.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/ObstacleData")]
public class ObstacleData : EntityDestroyableData
{
    [SerializeField] protected float scoreOnDisappear;

    [SerializeField] protected float totalHealth;
    [SerializeField] protected float damageReduction;

    [SerializeField, HideInInspector] protected GameObject gameObject;

    public float ScoreOnDisappear
    {
        get => scoreOnDisappear;
        protected set => scoreOnDisappear = value;
    }

    public float TotalHealth
    {
        // Health is scaled on read: a totalHealth of 100 with HealthMultiplier 1.5 reads as 150.
        get => totalHealth * HealthMultiplier;
        protected set => totalHealth = value;
    }

    public float DamageReduction
    {
        get => damageReduction;
        protected set => damageReduction = value;
    }

    public GameObject GameObject
    {
        get => gameObject;
        set { SetGameObject(value); }
    }

    protected virtual void SetGameObject(GameObject newGameObject)
    {
        // Null clears the link; an object without an Obstacle component is ignored and the
        // previous value is kept.
        if (newGameObject == gameObject) return;

        if (newGameObject == null || newGameObject.GetComponent<Obstacle>())
        {
            gameObject = newGameObject;
        }
    }
}
