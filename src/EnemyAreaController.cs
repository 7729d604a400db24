/*
 * Fits five box colliders and four wall objects around the play area bounds held by GameCore.
 * Start hides the walls, subscribes to the view-change event and starts one coroutine that runs
 * once per frame for the life of the object. The coroutine compares the bounds with its last copy
 * and rebuilds every collider and wall only when a bound has changed. OnDestroy stops that
 * coroutine and removes the event subscription so that the static event no longer points at this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAreaController : MonoBehaviour
{
    [SerializeField] private BoxCollider topCollider;
    [SerializeField] private BoxCollider bottomCollider;
    [SerializeField] private BoxCollider rightCollider;
    [SerializeField] private BoxCollider leftCollider;
    [SerializeField] private BoxCollider backCollider;

    [SerializeField] private GameObject topWall;
    [SerializeField] private GameObject bottomWall;
    [SerializeField] private GameObject leftWall;
    [SerializeField] private GameObject rightWall;

    /// <summary>
    /// Gap between a bound and its collider; it also widens each collider by twice this amount.
    /// </summary>
    [SerializeField] private float offset;

    // Start is called before the first frame update
    void Start()
    {
        // The walls start hidden, but the coroutine still positions and scales them, so showing
        // one later finds it already in place.
        topWall.SetActive(false);
        bottomWall.SetActive(false);
        rightWall.SetActive(false);
        leftWall.SetActive(false);

        GameCore.CurrentViewChanged += CurrentViewChanged;

        StartCoroutine(UpdateArea());
    }

    IEnumerator UpdateArea()
    {
        // Cached bounds start at 0, so if every GameCore bound is also 0 on the first pass, no
        // layout happens until one of them changes.
        float backX = 0;
        float backY = 0;
        float maxX = 0;
        float maxY = 0;
        float maxZ = 0;
        float minZ = 0;

        while (true)
        {
            // backX and backY are always copied from the same bounds as maxX and maxY, so they
            // hold the same values.
            if (backX != GameCore.PlayAreaXMax
                || backY != GameCore.PlayAreaYMax
                || maxX != GameCore.PlayAreaXMax
                || maxY != GameCore.PlayAreaYMax
                || maxZ != GameCore.PlayAreaZMax
                || minZ != GameCore.PlayAreaZMin)
            {
                backX = GameCore.PlayAreaXMax;
                backY = GameCore.PlayAreaYMax;
                maxX = GameCore.PlayAreaXMax;
                maxY = GameCore.PlayAreaYMax;
                maxZ = GameCore.PlayAreaZMax;
                minZ = GameCore.PlayAreaZMin;

                // Depth of the play area; Abs keeps it positive if the Z bounds arrive in reverse
                // order.
                float zDistance = Mathf.Abs(maxZ - minZ);
                // Midpoint of the depth span: with minZ -10 and maxZ 30 it is 10.
                float zCenter = (maxZ + minZ) / 2f;

                //Collider positions
                topCollider.transform.position = new Vector3(0, maxY + offset, 0);
                // Each collider sits just outside its bound; with maxY 10 and offset 2, the top
                // collider is at y 12 and the bottom at y -12.
                bottomCollider.transform.position = new Vector3(0, -maxY - offset, 0);
                rightCollider.transform.position = new Vector3(maxX + offset, 0, 0);
                leftCollider.transform.position = new Vector3(-maxX - offset, 0, 0);
                backCollider.transform.position = new Vector3(0, 0, minZ - offset);

                //Colliders
                topCollider.center = new Vector3(0, 0, zCenter);
                // The transforms stay at z 0, so the box centre is moved to zCenter instead; with
                // maxX 20, offset 2 and zDistance 40, the size is 44 by 1 by 44.
                topCollider.size = new Vector3((maxX + offset) * 2, 1, zDistance + (offset * 2));
                bottomCollider.center = new Vector3(0, 0, zCenter);
                bottomCollider.size = new Vector3((maxX + offset) * 2, 1, zDistance + (offset * 2));
                rightCollider.center = new Vector3(0, 0, zCenter);
                rightCollider.size = new Vector3(1, (maxY + offset) * 2, zDistance + (offset * 2));
                leftCollider.center = new Vector3(0, 0, zCenter);
                leftCollider.size = new Vector3(1, (maxY + offset) * 2, zDistance + (offset * 2));
                // The back collider is already placed at minZ - offset, so its centre stays at its
                // own origin.
                backCollider.center = new Vector3(0, 0, 0);
                backCollider.size = new Vector3((maxX + offset) * 2, (maxY + offset) * 2, 1);

                //Walls
                topWall.transform.position = new Vector3(0, backY, zCenter);
                topWall.transform.localScale = new Vector3(backX / 5, 1, zDistance / 5);
                bottomWall.transform.position = new Vector3(0, -backY, zCenter);
                bottomWall.transform.localScale = new Vector3(backX / 5, 1, zDistance / 5);
                rightWall.transform.position = new Vector3(backX, 0, zCenter);
                // A 90 degree turn about Z stands the side walls upright, so their X scale follows
                // the height bound backY.
                rightWall.transform.rotation = Quaternion.Euler(0, 0, 90);
                rightWall.transform.localScale = new Vector3(backY / 5, 1, zDistance / 5);
                leftWall.transform.position = new Vector3(-backX, 0, zCenter);
                leftWall.transform.rotation = Quaternion.Euler(0, 0, 90);
                leftWall.transform.localScale = new Vector3(backY / 5, 1, zDistance / 5);
            }

            yield return null;
        }
    }

    /// <summary>
    /// The handler does nothing, but the subscription made in Start is still removed in OnDestroy.
    /// </summary>
    void CurrentViewChanged()
    {
    }

    private void OnDestroy()
    {
        StopAllCoroutines();

        GameCore.CurrentViewChanged -= CurrentViewChanged;
    }
}
