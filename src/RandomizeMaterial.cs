/*
 * On Start, gives each chosen MeshRenderer a material picked at random from the list. The
 * renderers are either every one in its children or only the listed ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomizeMaterial : MonoBehaviour
{
    [SerializeField] private List<Material> materials = new List<Material>();
    [SerializeField] private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
    [SerializeField] private bool randomizeAllChildren;

    private void Start()
    {
        if (randomizeAllChildren == true)
        {
            foreach (MeshRenderer meshRenderer in (this.GetComponentsInChildren<MeshRenderer>()))
            {
                Randomize(meshRenderer);
            }
        }
        else
        {
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                Randomize(meshRenderer);
            }
        }
    }

    private void Randomize(MeshRenderer meshRenderer)
    {
        // The int overload excludes the maximum, so with 3 materials the index is 0, 1 or 2; each
        // renderer draws on its own.
        int RandomMat = Random.Range(0, materials.Count);

        meshRenderer.material = materials[RandomMat];
    }
}
