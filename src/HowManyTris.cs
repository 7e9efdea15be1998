/*
 * Logs once at Start the length of this object's mesh triangle index array, read from the skinned
 * renderer's shared mesh when skinnedMesh is set and from the MeshFilter otherwise.
 */
using UnityEngine;

public class HowManyTris : MonoBehaviour
{
    public bool skinnedMesh;

    // Use this for initialization
    void Start()
    {
        Mesh mesh;
        

        if (skinnedMesh)
        {
            mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        }
        else
        {
            mesh = GetComponent<MeshFilter>().mesh;
        }

        Debug.Log("TRI COUNT FOR " + gameObject.name + ": " + mesh.triangles.Length);
    }
}
