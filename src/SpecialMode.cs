/*
 * Drives an AI aircraft's special action as a coroutine. One mode waits for the SpecialAction
 * found in the handler's children to report full charge and then activates it. The pattern mode
 * walks SpecialActionAction entries, activating, waiting and stopping on a timed script. Every
 * activation passes GameCore.CurrentFlightMode as it reads at the moment of the call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/SpecialMode")]
public class SpecialMode : ScriptableObject
{
    public enum Modes { UseWhenCharged, Pattern }

    public Modes Mode;          // 特殊行动模式
    public float CheckTime;       // 多久检查一次充能状态
    public float WaitTime;

    public SpecialActionAction[] Actions;

    public virtual IEnumerator Special(AutomatedInputHandler inputHandler)
    {
        if (Mode == Modes.UseWhenCharged)
        {
            var special = inputHandler.GetComponentInChildren<SpecialAction>();
            if (special == null)
            {
                yield break; // 没找到 special action
            }

            while (true)
            {
                // Only a charge exactly equal to 1 triggers, so a value such as 0.999 waits for
                // the next check; the charge is not checked again after WaitTime.
                if (special.SpecialCharge == 1f)
                {
                    if (WaitTime > 0)
                    {
                        yield return new WaitForSeconds(WaitTime);
                    }
                    inputHandler.ActivateSpecialAction(GameCore.CurrentFlightMode);
                }
                
                yield return new WaitForSeconds(CheckTime);
            }
        }

        if (Mode == Modes.Pattern)
        {
            while (true)
            {
                foreach (var e in Actions)
                {
                    if (e.ActivateBefore)
                    {
                        inputHandler.ActivateSpecialAction(GameCore.CurrentFlightMode);
                    }

                    yield return new WaitForSeconds(e.WaitTime);

                    // ForceStopAfter is consulted only when ActivateAfter is false. An entry with
                    // both ActivateBefore and ActivateAfter set activates twice, WaitTime apart.
                    if (e.ActivateAfter)
                    {
                        inputHandler.ActivateSpecialAction(GameCore.CurrentFlightMode);
                    }
                    else if (e.ForceStopAfter)
                    {
                        inputHandler.ForceStopSpecialAction();
                    }
                }

                // Keeps an empty Actions list from freezing the frame, as in the other pattern
                // loops.
                yield return null; // 一帧过去
            }
        }
    }
}

[System.Serializable]
public class SpecialActionAction
{
    public bool ActivateBefore;
    [Range(0f, 999f)] public float WaitTime;
    public bool ActivateAfter;
    public bool ForceStopAfter;
}
