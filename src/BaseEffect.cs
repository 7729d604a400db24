/*
 * Base for coroutine-driven effects: Activate runs the subclass coroutine; disabling the component
 * stops it, calls RevertEffect if it was started, then destroys the effect's GameObject.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseEffect : MonoBehaviour
{
    public int Level { get; set; }

    protected Coroutine effectCoroutine;

    public void Activate()
    {
        effectCoroutine = StartCoroutine(ExecuteEffect());
    }

    protected abstract IEnumerator ExecuteEffect();

    private void OnDisable()
    {
        if (effectCoroutine != null)
        {
            StopAllCoroutines();
            RevertEffect();
        }

        Destroy(gameObject);
    }

    protected abstract void RevertEffect();
}
