/*
 * Splits a skinned mesh into per-bone vertex and triangle index sets, writes them out for a fixed
 * set of body bones, and reads such sets back from Resources as comma-separated integer text.
 * WriteFile first builds one CBoneMesh per skinned bone, then one per ancestor found by
 * AddParentBones. It then assigns each vertex to every bone that weights it and folds child bones'
 * indices into their parents. Only after that does it ask each CBoneMesh for triangles and files.
 * The load methods build their Resources path from the model, mesh and part names.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinnedMeshTool {
    
    /// <summary>
    /// Only bones whose names are in this list get files written by WriteFile; other bones still
    /// take part in merging indices.
    /// </summary>
    public static List<string> _boneNames = new List<string>() {
        "Hips",
        "Spine",
        "Spine1",
        "LeftUpLeg",
        "LeftLeg",
        "LeftFoot",
        "RightUpLeg",
        "RightLeg",
        "RightFoot",
        "LeftShoulder",
        "LeftArm",
        "LeftForeArm",
        "LeftHand",
        "RightShoulder",
        "RightArm",
        "RightForeArm",
        "RightHand"
    };

    public static void WriteFile(SkinnedMeshRenderer srcSkinnedMesh, string modelName)
    {
        List<CBoneMesh> boneMeshes = new List<CBoneMesh>();
        List<string> boneNames = new List<string>();
        List<Transform> parentBones = new List<Transform>();
        // The first entries of boneMeshes follow srcSkinnedMesh.bones order exactly, which the
        // vertex loop below depends on because boneWeights indices point into that bones array.
        for (int i = 0; i < srcSkinnedMesh.bones.Length; ++i) {
            CBoneMesh bm = new CBoneMesh();
            bm.m_sBoneName = srcSkinnedMesh.bones[i].name;
            bm.AddChildName(srcSkinnedMesh.bones[i]);
            boneMeshes.Add(bm);
            boneNames.Add(bm.m_sBoneName);

            AddParentBones(srcSkinnedMesh.bones[i], ref parentBones);
        }
        // Ancestors are appended after the skinned bones, so they receive no vertices directly and
        // gather indices only from children; a name already present is skipped, so each name
        // appears once.
        for (int i = 0; i < parentBones.Count; ++i)
        {
            if (boneNames.Contains(parentBones[i].name))
                continue;

            CBoneMesh bm = new CBoneMesh();
            bm.m_sBoneName = parentBones[i].name;
            bm.AddChildName(parentBones[i]);
            boneMeshes.Add(bm);
            boneNames.Add(bm.m_sBoneName);
        }

        Mesh srcMesh = srcSkinnedMesh.sharedMesh;
        // A vertex goes to every bone with a non-zero weight, so one vertex can land in up to four
        // bone lists.
        for (int i = 0; i < srcMesh.vertexCount; ++i)
        {
            if (srcMesh.boneWeights[i].weight0 != 0) {
                boneMeshes[srcMesh.boneWeights[i].boneIndex0].m_iIndices.Add(i);
            }
            if (srcMesh.boneWeights[i].weight1 != 0) {
                boneMeshes[srcMesh.boneWeights[i].boneIndex1].m_iIndices.Add(i);
            }
            if (srcMesh.boneWeights[i].weight2 != 0) {
                boneMeshes[srcMesh.boneWeights[i].boneIndex2].m_iIndices.Add(i);
            }
            if (srcMesh.boneWeights[i].weight3 != 0) {
                boneMeshes[srcMesh.boneWeights[i].boneIndex3].m_iIndices.Add(i);
            }
        }
        // Merging happens in place: a bone earlier in the list has already absorbed its own
        // children when a later bone pulls from it, while one later in the list has not yet.
        for (int i = 0; i < boneMeshes.Count; ++i)
        {
            for (int j = 0; j < boneMeshes.Count; ++j)
            {
                if (boneMeshes[i].m_sChildBoneName.Contains(boneMeshes[j].m_sBoneName))
                {
                    boneMeshes[i].AddIndices(boneMeshes[j].m_iIndices.ToArray());
                }
            }
            boneMeshes[i].CreateTriangles(srcMesh.triangles);
        }

        for (int i = 0; i < boneMeshes.Count; ++i)
        {
            if (!_boneNames.Contains(boneMeshes[i].m_sBoneName))
                continue;

            boneMeshes[i].WriteVerticesFile(srcSkinnedMesh.name, modelName);
            boneMeshes[i].WriteTrianglesFile(srcSkinnedMesh.name, modelName);
        }
    }

    /// <summary>
    /// Walks from the bone up through its parents, adding each transform not yet listed, the bone
    /// itself included, and stops before Hips or at the root; for example, LeftFoot under LeftLeg,
    /// LeftUpLeg and Hips adds LeftFoot, LeftLeg and LeftUpLeg.
    /// </summary>
    public static void AddParentBones(Transform bone, ref List<Transform> parentBones)
    {
        if (bone.name == "Hips")
            return;

        if (!parentBones.Contains(bone))
            parentBones.Add(bone);

        if (bone.parent != null)
        {
            AddParentBones(bone.parent, ref parentBones);
        }
    }

    /// <summary>
    /// Returns an empty array when the asset is missing; otherwise every comma-separated piece must
    /// parse as an int, so the text may not contain empty pieces such as one left by a trailing
    /// comma.
    /// </summary>
    public static int[] LoadVerticesFile(string modelName, string meshName, string partName)
    {
        List<int> arrIndices = new List<int>();

        TextAsset modelData = Resources.Load("PartMeshData/" + modelName + "/" + meshName + "/" + partName) as TextAsset;
        if (modelData != null)
        {
            string[] arrIndicesStr = modelData.text.Split(new char[]{','});
            for (int i = 0; i < arrIndicesStr.Length; ++i)
            {
                arrIndices.Add(int.Parse(arrIndicesStr[i]));
            }
        }

        return arrIndices.ToArray();
    }

    public static int[] LoadTrianglesFile(string modelName, string meshName, string partName) {
        List<int> arrIndices = new List<int>();

        // Same format as the vertex file, read from the asset named with a _Tri suffix.
        TextAsset modelData = Resources.Load("PartMeshData/" + modelName + "/" + meshName + "/" + partName + "_Tri") as TextAsset;
        if (modelData != null)
        {
            string[] arrIndicesStr = modelData.text.Split(new char[]{','});
            for (int i = 0; i < arrIndicesStr.Length; ++i)
            {
                arrIndices.Add(int.Parse(arrIndicesStr[i]));
            }
        }

        return arrIndices.ToArray();
    }

}
