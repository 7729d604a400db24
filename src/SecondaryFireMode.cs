/*
 * Fire mode whose every shot, whatever the timing mode, triggers the input handler's secondary
 * fire.
 */
using UnityEngine;

//  以下属性允许该类在 Unity 编辑器菜单中进行创建
[CreateAssetMenu(menuName = "ScriptableObjects/EnemyAI/SecondaryFireMode")]
public class SecondaryFireMode : FireMode
{
    protected override void Fire(AutomatedInputHandler inputHandler)
    {
        inputHandler.ActivateSecondaryFire();
    }
}
