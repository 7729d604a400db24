using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/SpawnMode")]
public class SpawnMode : ScriptableObject
{
    /// <summary>
    /// These fields only hold settings; the spawn position is worked out by whatever reads them.
    /// </summary>
    public enum Modes { Random, FixedPosition, InFrontOfPlayer }

    public Modes Mode;          // 生成模式
    public Vector2 Position;    // 无论随机还是固定，最后 z 值都不变
    public Vector2 Range;    // 无论随机还是固定，最后 z 值都不变
}
