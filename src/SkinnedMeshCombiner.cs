using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Merges every child skinned mesh into one SkinnedMeshRenderer on this object, destroying the
/// child objects.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
    void Start()
    {
        SkinnedMeshRenderer[] partRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> bones = new List<Transform>();
        List<BoneWeight> weights = new List<BoneWeight>();
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Texture2D> textures = new List<Texture2D>();
        int numSubMeshes = 0;
        foreach (SkinnedMeshRenderer partRenderer in partRenderers) numSubMeshes += partRenderer.sharedMesh.subMeshCount;
        int[] vertexCounts = new int[numSubMeshes];
        int boneOffset = 0;
        for (int s = 0; s < partRenderers.Length; s++)
        {
            SkinnedMeshRenderer partRenderer = partRenderers[s];
            BoneWeight[] meshBoneweight = partRenderer.sharedMesh.boneWeights;
            // Bonenumber to DTO 
            foreach (BoneWeight boneWeight in meshBoneweight)
            {
                BoneWeight shiftedWeight = boneWeight;
                // Bone indices are shifted by the count of bones already collected, so they index
                // the merged list. For example, after a 20-bone mesh, the next mesh's bone 3
                // becomes 23.
                shiftedWeight.boneIndex0 += boneOffset;
                shiftedWeight.boneIndex1 += boneOffset;
                shiftedWeight.boneIndex2 += boneOffset;
                shiftedWeight.boneIndex3 += boneOffset;
                weights.Add(shiftedWeight);
            }
            boneOffset += partRenderer.bones.Length;

            // combine bones
            Transform[] meshBones = partRenderer.bones;
            foreach (Transform bone in meshBones)
            {
                bones.Add(bone);
            }

            // combine texture (a part without one takes a white rect, so each part keeps its own rect)
            if (partRenderer.material.mainTexture != null)
                textures.Add(partRenderer.GetComponent<Renderer>().material.mainTexture as Texture2D);
            else
                textures.Add(Texture2D.whiteTexture);

            // combine meshes
            CombineInstance combineInstance = new CombineInstance();
            combineInstance.mesh = partRenderer.sharedMesh;
            vertexCounts[s] = combineInstance.mesh.vertexCount;
            combineInstance.transform = transform.worldToLocalMatrix * partRenderer.transform.localToWorldMatrix;
            combineInstances.Add(combineInstance);
            // Destroy is deferred to the end of the frame, so partRenderer and its mesh stay readable for
            // the rest of this pass.
            Destroy(partRenderer.gameObject);
        }
        List<Matrix4x4> bindposes = new List<Matrix4x4>();
        for (int b = 0; b < bones.Count; b++)
        {
            // Bind poses are taken from the bones' current pose, relative to this object.
            bindposes.Add(bones[b].worldToLocalMatrix * transform.localToWorldMatrix);
        }
        SkinnedMeshRenderer combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
        combinedRenderer.sharedMesh = new Mesh();
        // With both flags true, all parts merge into one submesh with each part's transform,
        // relative to this object, baked into the vertices.
        combinedRenderer.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        // Combine textures to texture atlas
        Texture2D newTex = new Texture2D(128, 128);
        // PackTextures resizes the 128x128 texture to fit its inputs and returns one 0-1 UV rect
        // per texture, in input order.
        Rect[] atlasRects = newTex.PackTextures(textures.ToArray(), 0);

        // Create new array of uv's
        Vector2[] meshUvs = combinedRenderer.sharedMesh.uv;
        Vector2[] atlasUvs = new Vector2[meshUvs.Length];
        int offset = 0;
        int atlasIndex = 0;
        for (int j = 0; j < atlasUvs.Length; j++)
        {
            // Each vertex UV is remapped into its source texture's atlas rect, and atlasIndex moves to
            // the next rect after the current mesh's last vertex.
            atlasUvs[j].x = Mathf.Lerp(atlasRects[atlasIndex].xMin, atlasRects[atlasIndex].xMax, meshUvs[j].x);
            atlasUvs[j].y = Mathf.Lerp(atlasRects[atlasIndex].yMin, atlasRects[atlasIndex].yMax, meshUvs[j].y);
            if (j + 1 >= (vertexCounts[atlasIndex] + offset))
            {
                offset += vertexCounts[atlasIndex];
                atlasIndex++;
            }
        }

        // Shader.Find only succeeds if the "Diffuse" shader is included in the build.
        Material newMaterial = new Material(Shader.Find("Diffuse"));
        newMaterial.mainTexture = newTex;

        combinedRenderer.sharedMesh.uv = atlasUvs; //Apply uv's to the mesh
        combinedRenderer.sharedMaterial = newMaterial;
        combinedRenderer.bones = bones.ToArray();
        combinedRenderer.sharedMesh.boneWeights = weights.ToArray();
        combinedRenderer.sharedMesh.bindposes = bindposes.ToArray();
        combinedRenderer.sharedMesh.RecalculateBounds();
    }
}
