/*
 * Drives an AI aircraft's shield as a coroutine that calls the input handler's ActivateShield. In
 * the projectile mode it scans all Projectile objects every CheckTime seconds. When one is within
 * Range and the Chance roll succeeds, it requests the shield every frame for ActiveTime seconds.
 * In the pattern mode it cycles ShieldAction entries made of a shield time and a wait time. Only
 * the branch matching Mode ever runs, since each one loops forever or ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/ShieldMode")]
public class ShieldMode : ScriptableObject
{
    public enum Modes { CloseProjectile, Pattern }

    public Modes Mode;          // 当角色即将被子弹击中时开启护盾
    public float CheckTime;

    public float Range;

    [Range(0f, 1f)]
    public float Chance;

    /// <summary>
    /// The attribute limits each hold to at most one second per detection.
    /// </summary>
    [Range(0f, 1f)]
    public float ActiveTime;

    public ShieldAction[] Actions;

    public virtual IEnumerator Shield(AutomatedInputHandler inputHandler)
    {
        if (Mode == Modes.CloseProjectile)
        {
            var enemyBody = inputHandler.GetComponentInChildren<AircraftBody>();
            if (enemyBody == null)
            {
                yield break; // 没找到 enemy
            }

            while (true)
            {
                var bullets = FindObjectsOfType<Projectile>();
                bool bulletInRange = false;

                foreach (var bullet in bullets)
                {
                    // Only active projectiles of a faction other than Enemy or None count. Chance
                    // is rolled once per counted bullet in range, so two of them at Chance 0.5
                    // trigger the shield with probability 0.75.
                    if (bullet.isActiveAndEnabled &&  // 子弹已经开始运动了
                        bullet.Faction != GameCore.Faction.Enemy && bullet.Faction != GameCore.Faction.None) // 当中有一部分是自己的子弹
                    {
                        if ((enemyBody.transform.position - bullet.transform.position).magnitude <= Range)
                        {
                            // bullet in range
                            if (Random.Range(0f, 1f) <= Chance)
                            {
                                bulletInRange = true;
                                break; // 找到子弹了，停止寻找
                            }
                        }

                    }
                }

                if (bulletInRange)
                {
                    float timer = 0f;
                    while (timer < ActiveTime)
                    {
                        inputHandler.ActivateShield(); // 开一下
                        timer += Time.deltaTime;
                        yield return null; // 单帧完成，不要等待冷却
                    }
                }

                // The check interval starts only after the hold ends, so one detection cycle lasts
                // ActiveTime plus CheckTime.
                yield return new WaitForSeconds(CheckTime); // 等下次再寻找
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
                    if (e.ShieldTime > 0f)
                    {
                        float timer = 0f;
                        while (timer < e.ShieldTime)
                        {
                            inputHandler.ActivateShield(); // 开一下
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
public class ShieldAction
{
    [Range(0f, 999f)] public float ShieldTime;
    [Range(0f, 999f)] public float WaitTime;
}
