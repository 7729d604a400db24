// Stand-in for Visual Scripting (Unity.VisualScripting): only what the game calls.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        /// <summary>Adds a T to the GameObject itself or to the GameObject of a Component.</summary>
        public static T AddComponent<T>(this UnityEngine.Object uo) where T : Component => uo switch
        {
            GameObject go => go.AddComponent<T>(),
            Component c when c.gameObject != null => c.gameObject.AddComponent<T>(),
            _ => null
        };
    }
}
