/*
 * Fire mode whose every shot, whatever the timing mode, triggers the input handler's primary fire.
 */
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[System.Serializable]
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/PrimaryFireMode")]
public class PrimaryFireMode : FireMode
{
    protected override void Fire(AutomatedInputHandler inputHandler)
    {
        inputHandler.ActivatePrimaryFire();
    }
}
