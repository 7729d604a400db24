/*
 * Drives an AI aircraft's movement as a coroutine that writes directions into the input handler's
 * InputMovement. Random mode rolls a new direction every MovementChangeTime seconds. Follow mode
 * steers toward a point offset from the player along z. Pattern mode plays MoveAction lists in
 * which each action moves until the body has covered a set distance. A pattern action may name
 * another MoveMode, whose Move runs to completion as a nested coroutine before the list goes on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/MoveMode")]
public class MoveMode : ScriptableObject
{
    public enum Modes { Random, FollowPlayer, Pattern }

    public Modes Mode;          // 移动模式
    public float MovementChangeTime;
    public float PlayerDistance;       // 跟随玩家时与玩家在 z 方向上保持的距离
    [Range(0f, 1f)]
    public float FollowSpeed;

    public float MoveTime;
    public MoveAction[] Actions;

    [Range(0, 99)]
    public int RepeatTimes;
    public MoveAction[] EndingActions;

    public virtual IEnumerator Move(AutomatedInputHandler inputHandler)
    {
        if (Mode == Modes.Random)
        {
            float timer = 0f;
            while (timer <= MoveTime)
            {
                float subTimer = 0f;
                // Each axis is -1, 0 or 1 because the integer Random.Range excludes its maximum,
                // so one roll in nine gives (0, 0) and the aircraft holds still.
                Vector2 movement = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
                inputHandler.InputMovement = movement;

                while (timer <= MoveTime && subTimer <= MovementChangeTime)
                {
                    // 如果说 MoveTime = 0 表示无限时间
                    if (MoveTime == 0)
                    {

                        // With MoveTime zero, timer never advances, so this mode runs until the
                        // coroutine is stopped. Adding the wait plus a frame pushes subTimer past
                        // MovementChangeTime, so a new direction is rolled after one wait.
                        if (MovementChangeTime != 0)
                        {
                            // 如果转变时间不为零，存在时间差
                            yield return new WaitForSeconds(MovementChangeTime);
                            subTimer += MovementChangeTime + Time.deltaTime;
                        }
                        else
                        {
                            // 如果转往时间为零，一帧转一次
                            yield return null;
                            subTimer += Time.deltaTime;
                        }
                    }
                    else
                    {
                        // Both timers advance together, and the inner loop exits on whichever
                        // limit passes first.
                        timer += Time.deltaTime;
                        subTimer += Time.deltaTime;

                        yield return null;
                    }
                }
            }
        }

        if (Mode == Modes.FollowPlayer)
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

            Vector3 distance = new Vector3(0, 0, PlayerDistance);

            float timer = 0f;
            while (timer <= MoveTime)
            {
                // 根据玩家和敌人的坐标差向移动
                Vector3 movement = playerBody.transform.position + distance - enemyBody.transform.position;

                // 移动方向是反向的，需要乘以 -1
                movement.x *= -1;
                movement.z *= -1;

                // Example: a player at (0, 0, 0), PlayerDistance 10 and an aircraft at (3, 0, 0)
                // give (-3, 0, 10), which is flipped to (3, 0, -10). That direction is normalized
                // and scaled by FollowSpeed before the view mapping.
                inputHandler.InputMovement = GameCore.V3BasedOnView(movement.normalized * FollowSpeed);

                if (MoveTime != 0)
                {
                    timer += Time.deltaTime;
                }
                yield return null;
            }
        }

        if (Mode == Modes.Pattern)
        {
            var enemyBody = inputHandler.GetComponentInChildren<AircraftBody>();
            if (enemyBody == null)
            {
                yield break; // 没找到 enemy
            }

            int counter = 0;
            // RepeatTimes zero repeats Actions forever, and the EndingActions step is never
            // reached; RepeatTimes 3 runs Actions three times and then EndingActions once.
            while (counter < RepeatTimes || RepeatTimes == 0)
            {
                yield return ExecuteActions(inputHandler, Actions, enemyBody);

                counter++;
                yield return null; // 一帧过去
            }

            yield return ExecuteActions(inputHandler, EndingActions, enemyBody);
        }
    }

    private IEnumerator ExecuteActions(AutomatedInputHandler inputHandler, MoveAction[] actions, AircraftBody body)
    {
        Vector3 playArea = new Vector3(GameCore.PlayAreaXMax - GameCore.PlayAreaXMin,
                                       GameCore.PlayAreaYMax - GameCore.PlayAreaYMin,
                                       GameCore.PlayAreaZMax - GameCore.PlayAreaZMin);

        // A null list is treated as empty, so an unset EndingActions just ends the pattern.
        if (actions == null)
        {
            actions = new MoveAction[0];
        }

        foreach (var e in actions)
        {
            // A sub-pattern replaces this action entirely: its own Move runs to completion, and
            // this action's input, distance and wait are skipped.
            if (e.Pattern != null)
            {
                yield return e.Pattern.Move(inputHandler);

                continue;
            }

            Vector3 startPosition = body.transform.position;

            if (e.InputNormalized)
                inputHandler.InputMovement = GameCore.V3BasedOnView(Vector3.Scale(e.InputTopDown, GameCore.TopViewSpeedNormalizer),
                                                            Vector3.Scale(e.InputSideView, GameCore.SideViewSpeedNormalizer),
                                                            Vector3.Scale(e.InputBackView, GameCore.BackViewSpeedNormalizer));
            else
                inputHandler.InputMovement = GameCore.V3BasedOnView(e.InputTopDown, e.InputSideView, e.InputBackView); // 移动方向

            float moveDistance;

            // Normalized distances are fractions of the play area along the move direction. For a
            // unit direction along x and a view-mapped play area 20 wide on x, a MoveDistance of
            // 0.5 gives 10 units.
            if (e.MoveDistanceNormalized)
            {
                Vector3 v3 = GameCore.V3BasedOnView(e.InputTopDown, e.InputSideView, e.InputBackView).normalized;
                v3.Scale(GameCore.V3BasedOnView(playArea) * e.MoveDistance);
                moveDistance = v3.magnitude;
            }
            else
                moveDistance = e.MoveDistance;

            // Polls every frame until the straight-line displacement from the start reaches
            // moveDistance; a distance of zero passes at once.
            while ((body.transform.position - startPosition).magnitude < moveDistance)
            {
                yield return null;
            }

            // Input is zeroed only when there is a wait. With WaitTime zero, the next action
            // overwrites the direction directly and the body keeps moving between actions.
            if (e.WaitTime > 0)
            {
                inputHandler.InputMovement = Vector3.zero;
                yield return new WaitForSeconds(e.WaitTime);
            }
        }
    }
}

[System.Serializable]
public class MoveAction
{
    public MoveMode Pattern; // 如果存在 pattern，就逐个执行子组合的指令

    public Vector3 InputTopDown;
    public Vector3 InputSideView;
    public Vector3 InputBackView;
    public bool InputNormalized;

    [Range(0f, 999f)] public float MoveDistance;
    public bool MoveDistanceNormalized;
    [Range(0f, 999f)] public float WaitTime;
}
