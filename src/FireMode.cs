/*
 * Base asset for AI firing. Its Shoot coroutine decides when to call the abstract Fire and leaves
 * what firing means to subclasses. Random mode rolls RandomFireChance every RandomFireTime
 * seconds. Sight mode looks up the player's and this aircraft's bodies once, then fires whenever
 * they are within SightRange on the x-y plane. Pattern mode cycles ShootAction entries, firing
 * every frame for ShootTime and then waiting WaitTime. Only the branch matching Mode runs, since
 * each one loops forever or ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/FireMode")]
public abstract class FireMode : ScriptableObject // 设计为仅给子物件继承的父类 ScriptableObject
{
    public enum Modes { Random, ShootOnSight, Pattern }

    public Modes Mode;          // 射击模式
    public float RandomFireTime;
    [Range(0f, 1f)] public float RandomFireChance;

    public float SightCheckTime;
    public float SightRange;
    public float SightReactionTime;

    public ShootAction[] Actions;

    protected abstract void Fire(AutomatedInputHandler inputHandler);

    public virtual IEnumerator Shoot(AutomatedInputHandler inputHandler)
    {
        if (Mode == Modes.Random)
        {
            while (true)
            {
                // With RandomFireChance 0.25 and RandomFireTime 2, this averages one shot every 8
                // seconds.
                if (Random.Range(0f, 1f) <= RandomFireChance)
                {
                    Fire(inputHandler);
                }
                yield return new WaitForSeconds(RandomFireTime);
            }
        }

        if (Mode == Modes.ShootOnSight)
        {
            var inputPlayer = FindObjectOfType<PlayerInputHandler>();
            if (inputPlayer == null)
            {
                yield break; // 没找到玩家
            }

            var playerBody = inputPlayer.GetComponentInChildren<AircraftBody>();
            if (playerBody == null)
            {
                yield break; // 没找到 player
            }

            var enemyBody = inputHandler.GetComponentInChildren<AircraftBody>();
            if (enemyBody == null)
            {
                yield break; // 没找到 enemy
            }

            // Zeroing z measures distance on the x-y plane only: a difference of (3, 4, 10)
            // becomes (3, 4, 0), which has length 5.
            Vector3 ignoreZ = new Vector3(1, 1, 0);
            while (true)
            {
                if (SightCheckTime > 0)
                {
                    yield return new WaitForSeconds(SightCheckTime);
                }
                Vector3 distance = (playerBody.transform.position - enemyBody.transform.position);
                distance.Scale(ignoreZ); // 忽略 z 差值
                if (distance.magnitude <= SightRange)
                {
                    // After the reaction delay, Fire is called without measuring the distance
                    // again.
                    if (SightReactionTime > 0)
                    {
                        yield return new WaitForSeconds(SightReactionTime);
                    }
                    Fire(inputHandler);
                }

                // This frame yield stops the loop from spinning forever inside one frame when both
                // SightCheckTime and SightReactionTime are zero.
                yield return null;
            }

        }

        if (Mode == Modes.Pattern)
        {
            while (true)
            {
                // The frame yielded after each round keeps an empty Actions array from freezing
                // the frame.
                foreach (var e in Actions)
                {
                    if (e.ShootTime > 0f)
                    {
                        float timer = 0f;
                        while (timer < e.ShootTime)
                        {
                            Fire(inputHandler);
                            timer += Time.deltaTime;
                            yield return null; // 单帧完成，不要等待冷却
                        }
                    }

                    yield return new WaitForSeconds(e.WaitTime);
                }

                yield return null; // 一帧过去
            }
        }

    }

}

[System.Serializable]
public class ShootAction
{
    [Range(0f, 999f)] public float ShootTime;
    [Range(0f, 999f)] public float WaitTime;
}
