/*
 * Defers destroying a projectile holder until its children are gone. Each frame it destroys the
 * last child once that child is inactive, then destroys itself when none remain.
 */
using System.Collections;
using UnityEngine;

public class ProjectilesContainer : MonoBehaviour
{
    public void RequireDestruction()
    {
        StartCoroutine(WaitAndDestroy());
    }

    private IEnumerator WaitAndDestroy()
    {
        while(transform.childCount > 0)
        {
            GameObject projectile = transform.GetChild(transform.childCount - 1).gameObject;
            
            if( ! projectile.activeSelf)
            {
                Destroy(transform.GetChild(transform.childCount - 1).gameObject);
            }

            // Destroy takes effect at frame end, so the child count drops on the next pass; an
            // active last child holds the loop.
            yield return null;
        }

        Destroy(gameObject);
    }
}
