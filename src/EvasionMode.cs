/*
 * Drives an AI aircraft's evasion as a coroutine that calls the input handler's ActivateEvasion.
 * In the projectile mode it scans all Projectile objects every CheckTime seconds and dodges when
 * one of a faction other than Enemy or None is within Range of the aircraft body. In the pattern
 * mode it cycles through EvadeAction entries, each holding evasion for a time and then waiting.
 * Each branch either loops forever or ends the coroutine, so only the branch matching Mode ever
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/EvasionMode")]
public class EvasionMode : ScriptableObject
{
    public enum Modes { CloseProjectile, Pattern }

    public Modes Mode;          // 当角色即将被子弹击中时闪避
    public float CheckTime;

    public float Range;

    [Range(0f, 1f)]
    public float Chance;

    public EvadeAction[] Actions;

    public virtual IEnumerator Evade(AutomatedInputHandler inputHandler)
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
                    if (bullet.isActiveAndEnabled &&  // 子弹已经开始运动了
                        bullet.Faction != GameCore.Faction.Enemy && bullet.Faction != GameCore.Faction.None) // 当中有一部分是自己的子弹
                    {
                        // Inside Range, Chance is rolled once per qualifying bullet, so more
                        // bullets raise the odds: with Chance 0.5 and two bullets in range,
                        // evasion triggers with probability 0.75.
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
                    inputHandler.ActivateEvasion(); // 闪一下
                }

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
                    if (e.EvadeTime > 0f)
                    {
                        float timer = 0f;
                        // Evasion is requested every frame until the summed frame times reach
                        // EvadeTime; at 60 frames per second an EvadeTime of 0.1 gives about six
                        // requests.
                        while (timer < e.EvadeTime)
                        {
                            inputHandler.ActivateEvasion(); // 闪一下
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
public class EvadeAction
{
    [Range(0f, 999f)] public float EvadeTime;
    [Range(0f, 999f)] public float WaitTime;
}
