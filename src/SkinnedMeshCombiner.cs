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
        SkinnedMeshRenderer[] smr = GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> bones = new List<Transform>();
        List<BoneWeight> weights = new List<BoneWeight>();
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Texture2D> textures = new List<Texture2D>();
        int numSubMeshes = 0;
        foreach (SkinnedMeshRenderer smr2 in smr) numSubMeshes += smr2.sharedMesh.subMeshCount;
        int[] vertexCounts = new int[numSubMeshes];
        int teller = 0;
        for (int s = 0; s < smr.Length; s++)
        {
            SkinnedMeshRenderer smr2 = smr[s];
            BoneWeight[] meshBoneweight = smr2.sharedMesh.boneWeights;
            // Bonenumber to DTO 
            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight bWeight = bw;
                // Bone indices are shifted by the count of bones already collected, so they index
                // the merged list. For example, after a 20-bone mesh, the next mesh's bone 3
                // becomes 23.
                bWeight.boneIndex0 += teller;
                bWeight.boneIndex1 += teller;
                bWeight.boneIndex2 += teller;
                bWeight.boneIndex3 += teller;
                weights.Add(bWeight);
            }
            teller += smr2.bones.Length;

            // combine bones
            Transform[] meshBones = smr2.bones;
            foreach (Transform bone in meshBones)
            {
                bones.Add(bone);
            }

            // combine texture (a part without one takes a white rect, so each part keeps its own rect)
            if (smr2.material.mainTexture != null)
                textures.Add(smr2.GetComponent<Renderer>().material.mainTexture as Texture2D);
            else
                textures.Add(Texture2D.whiteTexture);

            // combine meshes
            CombineInstance ci = new CombineInstance();
            ci.mesh = smr2.sharedMesh;
            vertexCounts[s] = ci.mesh.vertexCount;
            ci.transform = transform.worldToLocalMatrix * smr2.transform.localToWorldMatrix;
            combineInstances.Add(ci);
            // Destroy is deferred to the end of the frame, so smr2 and its mesh stay readable for
            // the rest of this pass.
            Destroy(smr2.gameObject);
        }
        List<Matrix4x4> bindposes = new List<Matrix4x4>();
        for (int b = 0; b < bones.Count; b++)
        {
            // Bind poses are taken from the bones' current pose, relative to this object.
            bindposes.Add(bones[b].worldToLocalMatrix * transform.localToWorldMatrix);
        }
        SkinnedMeshRenderer r = gameObject.AddComponent<SkinnedMeshRenderer>();
        r.sharedMesh = new Mesh();
        // With both flags true, all parts merge into one submesh with each part's transform,
        // relative to this object, baked into the vertices.
        r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        // Combine textures to texture atlas
        Texture2D newTex = new Texture2D(128, 128);
        // PackTextures resizes the 128x128 texture to fit its inputs and returns one 0-1 UV rect
        // per texture, in input order.
        Rect[] uvs = newTex.PackTextures(textures.ToArray(), 0);

        // Create new array of uv's
        Vector2[] meshUvs = r.sharedMesh.uv;
        Vector2[] gemeshUvs = new Vector2[meshUvs.Length];
        int offset = 0;
        int tel = 0;
        for (int j = 0; j < gemeshUvs.Length; j++)
        {
            // Each vertex UV is remapped into its source texture's atlas rect, and tel moves to
            // the next rect after the current mesh's last vertex.
            gemeshUvs[j].x = Mathf.Lerp(uvs[tel].xMin, uvs[tel].xMax, meshUvs[j].x);
            gemeshUvs[j].y = Mathf.Lerp(uvs[tel].yMin, uvs[tel].yMax, meshUvs[j].y);
            if (j + 1 >= (vertexCounts[tel] + offset))
            {
                offset += vertexCounts[tel];
                tel++;
            }
        }

        // Shader.Find only succeeds if the "Diffuse" shader is included in the build.
        Material newMaterial = new Material(Shader.Find("Diffuse"));
        newMaterial.mainTexture = newTex;

        r.sharedMesh.uv = gemeshUvs; //Apply uv's to the mesh
        r.sharedMaterial = newMaterial;
        r.bones = bones.ToArray();
        r.sharedMesh.boneWeights = weights.ToArray();
        r.sharedMesh.bindposes = bindposes.ToArray();
        r.sharedMesh.RecalculateBounds();
    }
}
