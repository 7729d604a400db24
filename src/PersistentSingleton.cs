using UnityEngine;

/// <summary>
/// The rule of the singletons kept across scene loads (UIUtilityCanvas, AudioManager,
/// TransitionManager): each must be a root object; the first one is kept, and a copy in a scene
/// loaded later removes itself.
/// </summary>
public static class PersistentSingleton
{
    /// <summary>
    /// True when self is the one to keep (instance is none yet, or self): it is then kept across
    /// scene loads. A copy is deactivated first, so that its children never start, and destroyed.
    /// </summary>
    public static bool Keep(MonoBehaviour self, MonoBehaviour instance)
    {
        if (instance != null && instance != self)
        {
            self.gameObject.SetActive(false);
            Object.Destroy(self.gameObject);
            return false;
        }

        Object.DontDestroyOnLoad(self.gameObject);
        return true;
    }
}
