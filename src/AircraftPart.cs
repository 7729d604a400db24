/*
 * Base for aircraft parts. Awake finds the parent Aircraft and subscribes to its handler changes.
 * Each change unsubscribes the part from the old handler, stores the new one, reapplies the skin
 * and subscribes again, with the events chosen by each subclass. UpdateSkin applies the enemy
 * material only for an EnemyInputHandler, and the handler is still null during Awake.
 */
using UnityEngine;

public abstract class AircraftPart : MonoBehaviour
{
    [SerializeField]
    protected Material enemyMaterial;

    protected Aircraft aircraft;
    protected InputHandler inputHandler;
    protected MeshRenderer meshRenderer;

    protected abstract void StartListeningToInputHandlerEvents();
    protected abstract void StopListeningToInputHandlerEvents();

    protected virtual void Awake()
    {
        aircraft = GetComponentInParent<Aircraft>();
        meshRenderer = GetComponent<MeshRenderer>();

        if (aircraft != null)
        {
            aircraft.InputHandlerChanged += InputHandlerChange;
        }

        UpdateSkin();
    }
    /// <summary>
    /// Unsubscribing must come before the field is replaced, or the old handler would keep calling
    /// this part.
    /// </summary>
    protected virtual void InputHandlerChange(InputHandler newInputHandler)
    {
        StopListeningToInputHandlerEvents();
        inputHandler = newInputHandler;

        UpdateSkin();
        StartListeningToInputHandlerEvents();
    }
    protected virtual void UpdateSkin()
    {
        if (inputHandler != null
            && meshRenderer != null
            && enemyMaterial != null
            && inputHandler is EnemyInputHandler)
        {
            meshRenderer.material = enemyMaterial;
        }
    }

    /// <summary>
    /// Leaves an assigned container untouched; otherwise it builds an empty child with the given
    /// name.
    /// </summary>
    protected void CreateContainer(ref GameObject container, string name)
    {
        if (container != null)
        {
            return;
        }

        GameObject newContainer = new GameObject(name);
        newContainer.transform.parent = transform;
        container = newContainer;
    }

    protected virtual void OnDestroy()
    {
        if (aircraft != null)
        {
            aircraft.InputHandlerChanged -= InputHandlerChange;
        }
        StopListeningToInputHandlerEvents();
    }
}
