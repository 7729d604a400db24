/*
 * Inspector-set data for entities that can be destroyed: score on death, health and scale
 * multipliers, and a weighted table of drops. GetDrop rolls one random number and walks the Drop
 * entries, each of which owns a slice of the range from 0 to 1, to pick at most one pick-up.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class EntityDestroyableData : EntityData
{
    [SerializeField] protected float scoreOnDeath;

    [SerializeField] protected Drop[] drops; // 可能的掉落物及其几率

    // 旧掉落物
    [SerializeField] protected PickUpData pickUpDropOnDeath;
    [SerializeField][Range(0f, 1f)] protected float dropChance;

    public float ScoreOnDeath
    {
        get => scoreOnDeath;
        protected set => scoreOnDeath = value;
    }

    public Drop[] Drops
    {
        get => drops;
        protected set => drops = value;
    }

    // 旧有变量
    public PickUpData PickUpDropOnDeath
    {
        get => pickUpDropOnDeath;
        protected set => pickUpDropOnDeath = value;
    }

    public float DropChance
    {
        get => dropChance;
        protected set => dropChance = value;
    }

    /// <summary>
    /// Chances stack in array order: with chances 0.2 and 0.5, a roll of 0.6 misses [0, 0.2) and
    /// lands in [0.2, 0.7), so the second pick-up is returned; a roll of 0.8 lands past every slice
    /// and returns null, as does a null or empty Drops.
    /// </summary>
    public PickUpData GetDrop()
    {
        if (Drops != null && Drops.Length > 0)
        {
            float chance = 0f; // 默认值是 0

            float decision = Random.Range(0f, 1f);

            for (int i = 0; i < Drops.Length; ++i)
            {
                if (decision >= chance && decision < chance + Drops[i].DropChance)
                {
                    return Drops[i].PickUpDropOnDeath; // 确定索引
                }

                chance += Drops[i].DropChance; // 继续寻找
            }
        }



        return null;
    }

    [Range(0.1f, 50f)] public float HealthMultiplier = 1f; // 给 Enemy 使用

    [Range(0.1f, 5f)] public float ScaleMultiplier = 1f; // 给 Enemy 使用
}

[System.Serializable]
public class Drop
{
    [SerializeField] protected PickUpData pickUpDropOnDeath;
    [SerializeField] [Range(0f, 1f)] protected float dropChance;

    public PickUpData PickUpDropOnDeath
    {
        get => pickUpDropOnDeath;
        protected set => pickUpDropOnDeath = value;
    }

    public float DropChance
    {
        get => dropChance;
        protected set => dropChance = value;
    }
}
