/*
 * Loads each model prefab in a Resources folder at startup, skipping ignored names, and merges
 * each one's child meshes into a single SkinnedMeshRenderer that draws from one packed texture
 * atlas. Awake collects distinct file base names, LoadModel instantiates them, and
 * CombineMeshToSkinned turns rigid parts into one-bone-per-part skinning before the models are
 * laid out in a row. CombineSkinnedMesh does the same merge for existing skinned parts by
 * offsetting their bone indices. Both combiners remap UVs into the atlas rectangle of their
 * source, using per-source vertex counts in arrayRes to find where each source ends.
 * GameSettings.LowMemoryMode sets atlas size, mipmaps and compression. RepairBrokenObj replaces an
 * object reference with a hidden copy that carries a matching "_n" resource as a child.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class CombineMesh : MonoBehaviour
{
    /// <summary>
    /// Base file names that Awake skips; Awake appends the names of ignoreModelObj, so both lists
    /// count.
    /// </summary>
    public List<string> ignoreModel = new List<string>();
    public List<GameObject> ignoreModelObj = new List<GameObject>();

    void Awake()
    {
        List<string> listModel = new List<string>();
        // The path is relative to the process working directory, not to Resources.
        string[] files = Directory.GetFiles("Assets/Resources/Model/Temp");
        for (int i = 0; i < ignoreModelObj.Count; ++i)
        {
            ignoreModel.Add(ignoreModelObj[i].name);
        }
        if (files != null)
        {
            for (int i = 0; i < files.Length; ++i)
            {
                // The base name is the text after the last backslash and before the first dot, so
                // "Temp\hero.prefab" and "Temp\hero.prefab.meta" both give "hero", and the
                // Contains check keeps one entry.
                string[] temp = files[i].Split(new char[] { '\\' });
                string[] filename = temp[temp.Length - 1].Split(new char[] { '.' });
				if (ignoreModel.Contains(filename[0]))
					continue;
                if (!listModel.Contains(filename[0]))
                {
                    listModel.Add(filename[0]);
                }
            }
        }
        for (int i = 0; i < listModel.Count; ++i)
        {
            // Resources.Load wants the path below a Resources folder without extension, hence the
            // dropped prefix and suffix.
            GameObject model = LoadModel("Model/Temp/" + listModel[i]);
            if (model == null) continue;
            CombineMeshToSkinned(model);
            // Models sit 0.5 units apart on x by list index, so i = 2 lands at (1, 0, 0); a
            // skipped model still uses its index.
            Vector3 position = Vector3.zero + Vector3.right * 0.5f * i;
            model.transform.position = position;
        }
    }

    /// <summary>
    /// Returns a scene instance, or null when the resource is missing or is not a GameObject.
    /// </summary>
    private GameObject LoadModel(string path)
    {
        GameObject loadObj = Resources.Load(path) as GameObject;
        if (loadObj != null)
        {
            GameObject instantiateObj = Instantiate(loadObj) as GameObject;
            return instantiateObj;
        }
        return null;
    }


    #region combine skinned mesh into one

    /// <summary>
    /// Combine skinned mesh into one
    /// </summary>
    /// <param name="obj"></param>
    public static void CombineSkinnedMesh(GameObject obj)
    {
        // The position goes to the origin and the scale to one before baking; the scale is
        // restored near the end and the position is not.
        obj.transform.position = Vector3.zero;
        Vector3 scale = obj.transform.localScale;
        obj.transform.localScale = Vector3.one;
        // Rigid bodies become kinematic so physics cannot move the parts during and after the
        // merge.
        Rigidbody[] rigidBodies = obj.GetComponentsInChildren<Rigidbody>();
		if((bool)obj.animation)
			DestroyImmediate(obj.animation);		
        if (rigidBodies != null)
        {
            for (int i = 0; i < rigidBodies.Length; ++i)
            {
                rigidBodies[i].isKinematic = true;
            }
        }

        SkinnedMeshRenderer[] meshFilters = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> transformList = new List<Transform>();
        List<BoneWeight> boneWeightList = new List<BoneWeight>();
        List<CombineInstance> combineInstanceList = new List<CombineInstance>();
        List<Texture2D> meshTextures = new List<Texture2D>();
        List<Texture2D> alphaTextures = new List<Texture2D>();

        List<int> arrayList = new List<int>();
        int count = 0;

        // The count sums the submeshes of all renderers, but arrayRes is filled with one vertex
        // count per renderer at index i.
        for (int j = 0; j < meshFilters.Length; ++j)
        {

            count += meshFilters[j].sharedMesh.subMeshCount;
            meshFilters[j].transform.localScale = Vector3.one;
        }
        int[] arrayRes = new int[count];
        #region Skinned Mesh Renderer

        // bIndex offsets each renderer's bone indices past the bones already added: if the first
        // renderer has 20 bones, the second renderer's index 3 becomes 23, matching its place in
        // transformList.
        int bIndex = 0;
        for (int i = 0; i < meshFilters.Length; i++)
        {
            SkinnedMeshRenderer smr = meshFilters[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight bWeight = bw;
                bWeight.boneIndex0 += bIndex;
                bWeight.boneIndex1 += bIndex;
                bWeight.boneIndex2 += bIndex;
                bWeight.boneIndex3 += bIndex;

                boneWeightList.Add(bWeight);
            }
            bIndex += smr.bones.Length;

            Transform[] bones = smr.bones;
            foreach (Transform b in bones)
            {
                transformList.Add(b);
            }
            // Each renderer adds exactly one texture, a 1x1 placeholder if it has none, so atlas
            // rect i belongs to renderer i.
            if (smr.material.mainTexture != null)
            {
                meshTextures.Add(smr.renderer.material.mainTexture as Texture2D);
            }
            else
            {
                meshTextures.Add(new Texture2D(1, 1));
            }

            CombineInstance ci = new CombineInstance();
            Mesh mesh = new Mesh();
            // BakeMesh snapshots the current pose in the renderer's local space;
            // localToWorldMatrix below places that snapshot in world space.
            smr.BakeMesh(mesh);
            // An instance takes only the submesh at subMeshIndex, so all the submeshes'
            // triangles are put in one.
            mesh.triangles = mesh.triangles;
            ci.mesh = mesh;

            arrayRes[i] = ci.mesh.vertexCount;
            ci.transform = smr.transform.localToWorldMatrix;
            combineInstanceList.Add(ci);

        }

        #endregion

        List<Matrix4x4> bindPoseList = new List<Matrix4x4>();
        for (int i = 0; i < transformList.Count; ++i)
        {
            // Each bind pose is built from the bone's current pose, the same pose the baked
            // vertices were taken in.
            bindPoseList.Add(transformList[i].worldToLocalMatrix * obj.transform.worldToLocalMatrix);
        }



        // The new child has an identity local pose, so its space equals obj's space.
        GameObject newObj = new GameObject("MeshRenderer");
        newObj.transform.parent = obj.transform;
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localScale = Vector3.one;

        SkinnedMeshRenderer meshRenderer = newObj.AddComponent<SkinnedMeshRenderer>();
        meshRenderer.sharedMesh = new Mesh();
        // Passing true twice merges all instances into one submesh and applies each instance's
        // matrix.
        meshRenderer.sharedMesh.CombineMeshes(combineInstanceList.ToArray(), true, true);

        bool needMipmap = !GameSettings.LowMemoryMode;
        int textureSize = GameSettings.LowMemoryMode ? 64 : 512;
        Texture2D meshtexture = new Texture2D(textureSize, textureSize);
        // PackTextures uses no padding and returns one rect per input texture, in 0 to 1 atlas
        // space and in input order.
        Rect[] rects = meshtexture.PackTextures(meshTextures.ToArray(), 0, textureSize, needMipmap);
        
        Vector2[] uva = meshRenderer.sharedMesh.uv;
        Vector2[] uvb = meshRenderer.sharedMesh.uv1;
        Vector2[] uvc = meshRenderer.sharedMesh.uv2;

        Vector2[] uvsa = new Vector2[uva.Length];
        Vector2[] uvsb = new Vector2[uvb.Length];
        Vector2[] uvsc = new Vector2[uvc.Length];

        // The UV walk moves through sources in vertex order: with arrayRes {100, 50}, vertices 0
        // to 99 use rects[0]; at j = 99 the test 100 + 0 - 1 matches, uvIndex becomes 100 and
        // index 1, so vertices 100 to 149 use rects[1]. A u of 0.5 in a rect spanning 0 to 0.5
        // becomes 0.25.
        int index = 0;
        int uvIndex = 0;
        if (rects.Length != 0)
        {
            for (int j = 0; j < uvsa.Length; j++)
            {
                uvsa[j].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uva[j].x);
                uvsa[j].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uva[j].y);

                if (j == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                }

            }

            // The same walk runs again for each secondary UV set; when the mesh has none, the
            // array is empty and the loop is skipped.
            index = 0;
            uvIndex = 0;
            for (int j = 0; j < uvsb.Length; j++)
            {
                uvsb[j].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uvb[j].x);
                uvsb[j].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uvb[j].y);

                if (j == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                }
            }

            index = 0;
            uvIndex = 0;
            for (int j = 0; j < uvsc.Length; j++)
            {
                uvsc[j].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uvc[j].x);
                uvsc[j].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uvc[j].y);

                if (j == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                }
            }

        }

        // Compression happens after packing and applies only in low-memory mode.
        if (GameSettings.LowMemoryMode)
            meshtexture.Compress(false);

        // The new material copies the shader and properties of the first renderer's first material
        // and then swaps in the atlas.
        Material material = new Material(meshFilters[0].sharedMaterials[0].shader);
        material.CopyPropertiesFromMaterial(meshFilters[0].sharedMaterials[0]);
        material.mainTexture = meshtexture;
        meshRenderer.sharedMesh.uv = uvsa;
        meshRenderer.sharedMesh.uv1 = uvsb;
        meshRenderer.sharedMesh.uv2 = uvsc;
        meshRenderer.sharedMaterial = material;

        #region assign transforms ,bindposes and boneweights

        //Assign transforms
        meshRenderer.bones = transformList.ToArray();
		// The root bone is the child at path "Reference/Hips" under the root of the first bone's
		// hierarchy; FindChild gives null if there is none.
		meshRenderer.rootBone = transformList[0].root.FindChild("Reference/Hips");

        //Assign boneWeights

        meshRenderer.sharedMesh.boneWeights = boneWeightList.ToArray();

        //Assign bindPoses
        meshRenderer.sharedMesh.bindposes = bindPoseList.ToArray();


        // These calls run after UVs, weights and bind poses are set, and the bounds are recomputed
        // for the merged vertices.
        meshRenderer.sharedMesh.Optimize();
        meshRenderer.sharedMesh.RecalculateBounds();
        meshRenderer.useLightProbes = true;
        #endregion
        obj.transform.localScale = scale;

        // The source renderers' GameObjects are destroyed at once, and obj is then left inactive.
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            DestroyImmediate(meshFilters[i].gameObject);
        }
        obj.SetActive(false);
    }
    #endregion

    #region combine mesh into one

    /// <summary>
    /// Combine mesh filter into one
    /// </summary>
    /// <param name="obj"></param>
    public static void CombineMeshToSkinned(GameObject obj)
    {
		// This is the same physics and animation preparation as the skinned path; it runs before
		// the empty check below.
		Rigidbody[] rigidBodies = obj.GetComponentsInChildren<Rigidbody>();
		if((bool)obj.animation)
			DestroyImmediate(obj.animation);		
        if (rigidBodies != null)
        {
            for (int i = 0; i < rigidBodies.Length; ++i)
            {
                rigidBodies[i].isKinematic = true;
            }
        }

        MeshFilter[] meshFilters = obj.GetComponentsInChildren<MeshFilter>();
        List<Transform> transformList = new List<Transform>();
        List<BoneWeight> boneWeightList = new List<BoneWeight>();
        List<CombineInstance> combineInstanceList = new List<CombineInstance>();
        List<Texture2D> meshTextures = new List<Texture2D>();
		// With no MeshFilters the method returns before it creates any object.
		if (meshFilters.Length == 0) return;

        #region Count used texture
        // Only filters with a renderer are counted here; the loop below skips the same ones.
        int count=0;
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            if(meshFilters[i].renderer==null)
            {
                continue;
            }
	        count += meshFilters[i].sharedMesh.subMeshCount;
        }
        int[] arrayRes = new int[count];
        #endregion

        #region for combine Mesh


        // j is the bone index: each kept filter becomes one bone, its own transform, and every one
        // of its vertices has weight 1 on that bone, so the third kept part's vertices all get
        // boneIndex0 = 2.
        int j = 0;
        // missTextureNumber counts skipped filters so that arrayRes stays packed: filters A, B
        // with no renderer, then C give arrayRes[0] = A's count and arrayRes[1] = C's.
        int missTextureNumber = 0;
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            //check null object
            if(meshFilters[i].renderer==null)
            {
                missTextureNumber++;
                continue;
            }
            MeshFilter mf = meshFilters[i];
            BoneWeight[] boneW = new BoneWeight[mf.sharedMesh.vertexCount];
            for (int k = 0; k < boneW.Length; ++k)
            {
                boneW[k].boneIndex0 += j;
                boneW[k].boneIndex1 += j;
                boneW[k].boneIndex2 += j;
                boneW[k].boneIndex3 += j;
                boneW[k].weight0 = 1;
                boneW[k].weight1 = 0;
                boneW[k].weight2 = 0;
                boneW[k].weight3 = 0;

                boneWeightList.Add(boneW[k]);
            }
            j++;

            transformList.Add(mf.transform);
            if (mf.renderer != null)
            {
                if (mf.renderer.material.mainTexture != null)
                {
                    meshTextures.Add(mf.renderer.material.mainTexture as Texture2D);
                }
                else
                {
                    meshTextures.Add(new Texture2D(1, 1));
                }
            }         

            CombineInstance ci = new CombineInstance();
            ci.mesh = mf.sharedMesh;
            // The mesh is copied only when it has several submeshes, so the shared mesh asset is
            // not rewritten.
            if (ci.mesh.subMeshCount > 1)
            {
                // An instance takes only the submesh at subMeshIndex, so a copy holds all the
                // submeshes' triangles as one.
                ci.mesh = Instantiate(ci.mesh) as Mesh;
                ci.mesh.triangles = ci.mesh.triangles;
            }
            arrayRes[i-missTextureNumber] = ci.mesh.vertexCount;
            ci.transform = mf.transform.localToWorldMatrix;
            combineInstanceList.Add(ci);

        }

        #endregion


        #region combine BindPoses
        //Compute bindpose

        List<Matrix4x4> bindPoseList = new List<Matrix4x4>();
        for (int i = 0; i < transformList.Count; ++i)
        {
            // The vertices are combined in world space, so each bind pose returns a part's
            // vertices to its local space, and they then follow that part's transform.
            bindPoseList.Add(transformList[i].worldToLocalMatrix);
        }
        #endregion

        // newObj starts at the origin, and assigning a parent keeps its world pose, so the
        // renderer's space matches the world space of the baked vertices.
        GameObject newObj = new GameObject("MeshRenderer");
        newObj.transform.parent = obj.transform;

        SkinnedMeshRenderer meshRenderer = newObj.AddComponent<SkinnedMeshRenderer>();
        meshRenderer.sharedMesh = new Mesh();
        meshRenderer.sharedMesh.CombineMeshes(combineInstanceList.ToArray(),true,true);
                
        #region TEXTURE
        //combine new Texture
        bool needMipmap = !GameSettings.LowMemoryMode;
        // The atlas here is larger than in the skinned path: 1024, or 128 in low-memory mode.
        int textureSize = GameSettings.LowMemoryMode ? 128 : 1024;
        Texture2D meshtexture = new Texture2D(textureSize, textureSize);
        Rect[] rects = meshtexture.PackTextures(meshTextures.ToArray(), 0, textureSize, needMipmap);

        //re asign uv
        Vector2[] uva = meshRenderer.sharedMesh.uv;
        Vector2[] uvb = meshRenderer.sharedMesh.uv1;
        Vector2[] uvc = meshRenderer.sharedMesh.uv2;
        Vector2[] uvsa = new Vector2[uva.Length];
        Vector2[] uvsb = new Vector2[uvb.Length];
        Vector2[] uvsc = new Vector2[uvc.Length];
        int index = 0;
        int uvIndex = 0;
        // The remap is the same as in CombineSkinnedMesh: rect index advances when a source's
        // vertex count runs out.
        if (rects.Length != 0)
        {
            for (int i = 0; i < uvsa.Length; i++)
            {
                uvsa[i].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uva[i].x);
                uvsa[i].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uva[i].y);

                if (i == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                    
                }

            }

            index = 0;
            uvIndex = 0;
            for (int i = 0; i < uvsb.Length; i++)
            {
                uvsb[i].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uvb[i].x);
                uvsb[i].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uvb[i].y);

                if (i == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                }
            }

            index = 0;
            uvIndex = 0;
            for (int i = 0; i < uvsc.Length; i++)
            {
                uvsc[i].x = Mathf.Lerp(rects[index].xMin, rects[index].xMax, uvc[i].x);
                uvsc[i].y = Mathf.Lerp(rects[index].yMin, rects[index].yMax, uvc[i].y);

                if (i == arrayRes[index] + uvIndex - 1)
                {
                    uvIndex += arrayRes[index];
                    index++;
                }
            }
        }

        if (GameSettings.LowMemoryMode)
            meshtexture.Compress(false);

        // The material comes from the first filter's renderer.
        Material material = new Material(meshFilters[0].renderer.sharedMaterials[0].shader);
       
        material.CopyPropertiesFromMaterial(meshFilters[0].renderer.sharedMaterials[0]);
        material.mainTexture = meshtexture;
        meshRenderer.sharedMesh.uv = uvsa;
        meshRenderer.sharedMesh.uv1 = uvsb;
        meshRenderer.sharedMesh.uv2 = uvsc;

        meshRenderer.sharedMaterial = material;
        
        #endregion

        #region assign transforms ,bindposes and boneweights

        //Assign transforms

        meshRenderer.bones = transformList.ToArray();
        meshRenderer.rootBone = transformList[0].root.FindChild("Reference/Hips");
        //Assign boneWeights

        meshRenderer.sharedMesh.boneWeights = boneWeightList.ToArray();

        //Assign bindPoses

        meshRenderer.sharedMesh.bindposes = bindPoseList.ToArray();

        //Optimize mesh
        meshRenderer.sharedMesh.Optimize();
        meshRenderer.sharedMesh.RecalculateBounds();

        #endregion
        meshRenderer.useLightProbes = true;
        // One bone per vertex matches the weights above, where weight0 is always 1.
        meshRenderer.quality = SkinQuality.Bone1;
        // destroy unuse components
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            if (meshFilters[i].renderer)
                DestroyImmediate(meshFilters[i].renderer);

            DestroyImmediate(meshFilters[i]);
        }
    }
    #endregion

    /// <summary>
    /// If obj is null, or no resource "SceneDestroy/&lt;name&gt;_n" exists, the reference is left
    /// unchanged.
    /// </summary>
    public static void RepairBrokenObj(ref UnityEngine.Object obj)
    {
        if (obj == null)
            return;
        UnityEngine.Object fixedObj = Resources.Load("SceneDestroy/" + obj.name + "_n");
        if (fixedObj == null)
            return;
        GameObject newObj = Instantiate(obj) as GameObject;
        // The copy takes the source's name, dropping the suffix that Instantiate adds.
        newObj.name = obj.name;
        GameObject fixedGameObj = Instantiate(fixedObj) as GameObject;
        Dictionary<string, Material> listMat = new Dictionary<string, Material>();
        // The copy's renderers are hidden and given cloned materials, shared by name: two
        // renderers using "Wall" get the same clone, and only these clones get the shader swap.
        Renderer[] renderers = newObj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].enabled = false;
            Material[] mats = renderers[i].sharedMaterials;
            for (int j = 0; j < mats.Length; ++j)
            {
                if (!listMat.ContainsKey(mats[j].name))
                {
                    string matName = mats[j].name;
                    mats[j] = new Material(mats[j]);
                    listMat.Add(matName, mats[j]);
                    if (mats[j].shader.name == "Toon/Lighted Bumped Outline")
                    {
                        mats[j].shader = Shader.Find("Toon/Toon");
                    }
                }
                else
                {
                    mats[j] = listMat[mats[j].name];
                }
            }
            renderers[i].sharedMaterials = mats;
        }
        // The fixed object is attached at the copy's origin with no rotation and unit scale.
        fixedGameObj.transform.parent = newObj.transform;
        fixedGameObj.transform.localPosition = Vector3.zero;
        fixedGameObj.transform.localEulerAngles = new Vector3(0, 0, 0);
        fixedGameObj.transform.localScale = Vector3.one;
        // The caller gets the inactive copy in place of obj; the original object is not destroyed.
        newObj.SetActive(false);
        obj = newObj;
    }
}
