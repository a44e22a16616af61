/*
 * Splits a character's skinned meshes into separate skinned parts, one for each named cut bone,
 * and binds each part to a stripped copy of the skeleton. CuttingModel runs the whole pass. It
 * resolves the cut bones, clones the skeleton, then builds one combined renderer per cut bone from
 * vertex and triangle lists loaded through SkinnedMeshTool. The vertex caches and the index map
 * are shared instance state, so CreateCacheFromFile, GenerateMeshFromFile and ClearCache must run
 * in that order for each source mesh. Setting then drops cut bones that gave no mesh and hides the
 * result.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutModel : MonoBehaviour 
{
    #region Variable
    /// <summary>
    /// Meshes that get cut. Each one's sharedMesh, bones and materials are read but never changed.
    /// </summary>
    public List<SkinnedMeshRenderer> SourceSkinMeshes = new List<SkinnedMeshRenderer>();
    
    //切割空间下的骨头
    public List<Transform> CutBone = new List<Transform>();

    /// <summary>
    /// Names that Setting removes from CutBone. CombineMeshes appends the name of any cut bone that
    /// produced no part mesh.
    /// </summary>
    public List<string> sDelCutBones = new List<string>();
    /// <summary>
    /// Names matched exactly against every transform under this object. A name that matches several
    /// transforms adds each of them to CutBone.
    /// </summary>
    public List<string> sCutBones = new List<string>();

    /// <summary>
    /// One combined renderer per cut bone that produced geometry, in cut order. BindNewBones is
    /// always given the last index.
    /// </summary>
    private List<SkinnedMeshRenderer> TargetSkinMeshes = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Part renderers for the cut bone being processed, one per source mesh that yielded triangles.
    /// CombineMeshes empties it.
    /// </summary>
    private List<SkinnedMeshRenderer> PartSkinMeshes = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Bone names that CreateCache tests vertex influences against.
    /// </summary>
    private List<string> boneNames = new List<string>();
    /// <summary>
    /// Per-vertex channel caches. Each holds one entry per kept vertex, but only for channels the
    /// source mesh actually has.
    /// </summary>
    private List<BoneWeight> boneWeights = new List<BoneWeight>();
    private List<Vector3> vertices = new List<Vector3>();
    private List<Vector3> normals = new List<Vector3>();
    private List<Vector4> tangents = new List<Vector4>();
    private List<Vector2> uv = new List<Vector2>();
    private List<Vector2> uv1 = new List<Vector2>();
    private List<Vector2> uv2 = new List<Vector2>();
    private List<Color> colors = new List<Color>();
    private List<Color32> colors32 = new List<Color32>();
    /// <summary>
    /// Maps a source vertex index to its position in the caches. For example, caching source
    /// vertices 5, 2 and 9 in that order gives 5→0, 2→1 and 9→2.
    /// </summary>
    private Dictionary<int, int> indices = new Dictionary<int, int>();
    /// <summary>
    /// Root of the output. CreateNewBones creates it when it isn't preassigned, and both the
    /// skeleton copy and the combined parts sit under it.
    /// </summary>
    public GameObject PartObj;
    public int MaxGameObjPreCached;
    /// <summary>
    /// Root of the cloned "Reference" hierarchy that the cut parts are rebound to.
    /// </summary>
    private Transform NewBone;
    /// <summary>
    /// Holds the intermediate part objects until Setting destroys it.
    /// </summary>
    private GameObject DestroyObj;
    #endregion

    #region Unity Defalut
    // Use this for initialization
    void Start () 
    {
	
	}
    #endregion

    #region Custom Function
    public void CuttingModel()
    {
        // Includes this object's own transform as well as every descendant, active or not.
        Transform[] objs = this.GetComponentsInChildren<Transform>();

        for (int i = 0; i < objs.Length; i++)
        {
            for (int j = 0; j < this.sCutBones.Count; j++)
            {
                if (objs[i].name == this.sCutBones[j])
                {
                    this.CutBone.Add(objs[i]);
                }
            }
        }

        // CutBone is appended to, not reset, so calling this method twice adds the bones again.
        if (this.SourceSkinMeshes.Count == 0 || this.CutBone.Count == 0)
            return;

        // Must run before the loop, because BindNewBones needs NewBone.
        this.CreateNewBones();

        for (int i = 0; i < this.CutBone.Count; i++) //创建切割空间
        {
            int targetCount = this.TargetSkinMeshes.Count;
            // "Hips" takes every source mesh whole instead of loading vertex and triangle lists,
            // and always adds a target.
            if (this.CutBone[i].name == "Hips")
            {
                this.CopyMesh(this.CutBone[i].name);
            }
            else
            {
                for (int s = 0; s < this.SourceSkinMeshes.Count; s++)
                {
                    // Vertex indices are loaded per source mesh and per cut bone, so the cache
                    // holds only this mesh's share of the part.
                    this.CreateCacheFromFile(this.SourceSkinMeshes[s], this.CutBone[i].name);
                    this.GenerateMeshFromFile(this.SourceSkinMeshes[s], this.CutBone[i].name);
                    // Clearing here lets the next source mesh start again at cache index 0.
                    // Without it, indices from different meshes would mix.
                    this.ClearCache();
                }               
                // Merges the parts built for this cut bone across all source meshes.
                this.CombineMeshes(this.CutBone[i].name);
            }

            // BindNewBones takes the index of the target just added. When CombineMeshes skips an
            // empty part, no target is added and nothing is bound for that cut bone.
            if (this.TargetSkinMeshes.Count > targetCount)
                this.BindNewBones(this.TargetSkinMeshes.Count - 1);
        }

        this.Setting();
    }

    /// <summary>
    /// Runs once after every cut bone is processed.
    /// </summary>
    private void Setting()
    {
        for (int i = 0; i < this.TargetSkinMeshes.Count; i++)
        {
            // These switches apply only to the combined part renderers, not to the source meshes.
            this.TargetSkinMeshes[i].castShadows = false;
            this.TargetSkinMeshes[i].receiveShadows = false;
            this.TargetSkinMeshes[i].useLightProbes = true;
        }

        // The removal runs only after binding has finished, because removing earlier would shift
        // the CutBone indices that the cutting loop relies on.
        for (int i = 0; i < this.sDelCutBones.Count; i++)
        {
            for (int j = 0; j < this.CutBone.Count; j++)
            {
                if (this.CutBone[j].name == this.sDelCutBones[i])
                {
                    this.CutBone.RemoveAt(j);
                    break;
                }
            }
        }

        // Destroying the holder also removes the leftover part GameObjects, whose renderers
        // CombineMeshes already destroyed.
        Object.Destroy(this.DestroyObj);
        this.PartObj.transform.localScale = this.transform.localScale;
        this.PartObj.SetActive(false);
        this.gameObject.AddComponent<GhostTrail>();
    }

    private void ClearCache()
    {
        this.boneWeights.Clear();
        this.vertices.Clear();
        this.normals.Clear();
        this.tangents.Clear();
        this.uv.Clear();
        this.uv1.Clear();
        this.uv2.Clear();
        this.colors.Clear();
        this.colors32.Clear();
        this.indices.Clear();
        // Resetting the counter keeps the index map and the caches aligned for the next mesh.
        this.vertexCount = 0;
    }

    /// <summary>
    /// Fills the caches with exactly the vertices listed for this mesh and bone, in the listed
    /// order. Repeated indices are skipped by AddVertex.
    /// </summary>
    private void CreateCacheFromFile(SkinnedMeshRenderer sourceSkinMesh, string boneName)
    {
        Mesh sourceMesh = sourceSkinMesh.sharedMesh;
        // Drops the object's last character to form the model name; for example, "Hero1" becomes
        // "Hero". An empty name makes Remove throw.
        string sModelName = this.name.Remove(this.name.Length - 1);
        int[] indices = SkinnedMeshTool.LoadVerticesFile(sModelName, sourceSkinMesh.name, boneName);

        for (int i = 0; i < indices.Length; i++)
        {
            this.AddVertex(indices[i], sourceMesh);
        }
    }

    /// <summary>
    /// Keeps every vertex that has a nonzero weight on any bone named in boneNames. The four
    /// influences are checked in order, and the first hit adds the vertex.
    /// </summary>
    private void CreateCache(SkinnedMeshRenderer sourceSkinMesh)
    {
        Mesh sourceMesh = sourceSkinMesh.sharedMesh;

        for (int i = 0; i < sourceMesh.vertexCount; i++)
        {
            if (sourceMesh.boneWeights[i].weight0 != 0 && this.boneNames.Contains(sourceSkinMesh.bones[sourceMesh.boneWeights[i].boneIndex0].name))
            {
                this.AddVertex(i, sourceMesh);
            }
            else if (sourceMesh.boneWeights[i].weight1 != 0 && this.boneNames.Contains(sourceSkinMesh.bones[sourceMesh.boneWeights[i].boneIndex1].name))
            {
                this.AddVertex(i, sourceMesh);
            }
            else if (sourceMesh.boneWeights[i].weight2 != 0 && this.boneNames.Contains(sourceSkinMesh.bones[sourceMesh.boneWeights[i].boneIndex2].name))
            {
                this.AddVertex(i, sourceMesh);
            }
            else if (sourceMesh.boneWeights[i].weight3 != 0 && this.boneNames.Contains(sourceSkinMesh.bones[sourceMesh.boneWeights[i].boneIndex3].name))
            {
                this.AddVertex(i, sourceMesh);
            }
        }
    }

    private int vertexCount = 0;
    /// <summary>
    /// Copies source vertex i into the caches once and records its new compact index.
    /// </summary>
    private void AddVertex(int i, Mesh sourceMesh)
    {
        // A vertex seen before keeps its first index, so shared vertices aren't duplicated.
        if (this.indices.ContainsKey(i))
            return;

        // Each channel is copied only when the source mesh has it, so an absent channel leaves its
        // cache empty instead of the wrong length.
        if (sourceMesh.boneWeights.Length > 0)
            this.boneWeights.Add(sourceMesh.boneWeights[i]);

        if (sourceMesh.vertices.Length > 0)
            this.vertices.Add(sourceMesh.vertices[i]);

        if (sourceMesh.normals.Length > 0)
            this.normals.Add(sourceMesh.normals[i]);

        if (sourceMesh.tangents.Length > 0)
            this.tangents.Add(sourceMesh.tangents[i]);

        if (sourceMesh.uv.Length > 0)
            this.uv.Add(sourceMesh.uv[i]);

        if (sourceMesh.uv1.Length > 0)
            this.uv1.Add(sourceMesh.uv1[i]);

        if (sourceMesh.uv2.Length > 0)
            this.uv2.Add(sourceMesh.uv2[i]);

        if (sourceMesh.colors.Length > 0)
            this.colors.Add(sourceMesh.colors[i]);

        if (sourceMesh.colors32.Length > 0)
            this.colors32.Add(sourceMesh.colors32[i]);

        // The new index is the cache position just written. For example, after 3 vertices, the
        // next one is mapped to 3.
        this.indices.Add(i, this.vertexCount);
        this.vertexCount++;
    }

    /// <summary>
    /// Builds one part mesh from the cached vertices and the triangle list loaded for this mesh and
    /// bone. It adds nothing when either is empty.
    /// </summary>
    private void GenerateMeshFromFile(SkinnedMeshRenderer sourceSkinMesh, string boneName)
    {
        if (this.vertexCount == 0)
            return;

        Mesh sourceMesh = sourceSkinMesh.sharedMesh;
        List<int> triangles = new List<int>();
        string sModelName = this.name.Remove(this.name.Length - 1);
        // The loaded triangles are used as they are, without remapping through indices, so they
        // must already refer to the cached vertex order.
        triangles.AddRange(SkinnedMeshTool.LoadTrianglesFile(sModelName, sourceSkinMesh.name, boneName));

        if (triangles.Count == 0)
            return;

        Mesh partSkinMesh = new Mesh();
        partSkinMesh.vertices = vertices.ToArray();
        partSkinMesh.normals = normals.ToArray();
        partSkinMesh.tangents = tangents.ToArray();
        partSkinMesh.uv = uv.ToArray();
        partSkinMesh.colors = colors.ToArray();
        partSkinMesh.colors32 = colors32.ToArray();
        partSkinMesh.triangles = triangles.ToArray();
        partSkinMesh.boneWeights = boneWeights.ToArray();
        // Bindposes and the bone array come unchanged from the source, so the copied bone weights
        // still point at the same bones.
        partSkinMesh.bindposes = sourceMesh.bindposes;
        partSkinMesh.Optimize();

        // All parts share one holder, created on first use.
        if (this.DestroyObj == null)
            this.DestroyObj = new GameObject("DestroyObj");

        GameObject partSkinMeshObj = new GameObject("PartSkinMesh");
        partSkinMeshObj.transform.parent = this.DestroyObj.transform;
        SkinnedMeshRenderer partSkinMeshRenderer = partSkinMeshObj.AddComponent<SkinnedMeshRenderer>();
        partSkinMeshRenderer.sharedMesh = partSkinMesh;
        partSkinMeshRenderer.bones = sourceSkinMesh.bones;
        partSkinMeshRenderer.materials = sourceSkinMesh.materials;

        this.PartSkinMeshes.Add(partSkinMeshRenderer);
    }

    /// <summary>
    /// Builds a part mesh from cached vertices by keeping only the source triangles whose three
    /// corners were all cached, then remapping their indices.
    /// </summary>
    private void GenerateMesh(SkinnedMeshRenderer sourceSkinMesh)
    {
        if (this.vertexCount == 0)
            return;

        Mesh sourceMesh = sourceSkinMesh.sharedMesh;
        List<int> triangles = new List<int>();

        for (int i = 0; i < sourceMesh.triangles.Length / 3f; i++)
        {
            // With the map 5→0, 2→1, 9→2, triangle (5,2,9) becomes (0,1,2), while (5,2,7) is
            // dropped because 7 was never cached.
            if (this.indices.ContainsKey(sourceMesh.triangles[i * 3]) && this.indices.ContainsKey(sourceMesh.triangles[i * 3 + 1]) && this.indices.ContainsKey(sourceMesh.triangles[i * 3 + 2]))
            {
                for (int j = 0; j < 3; j++)
                {
                    triangles.Add(this.indices[sourceMesh.triangles[i * 3 + j]]);
                }
            }
        }

        Mesh partSkinMesh = new Mesh();
        partSkinMesh.vertices = vertices.ToArray();
        partSkinMesh.normals = normals.ToArray();
        partSkinMesh.tangents = tangents.ToArray();
        partSkinMesh.uv = uv.ToArray();
        partSkinMesh.colors = colors.ToArray();
        partSkinMesh.colors32 = colors32.ToArray();
        partSkinMesh.triangles = triangles.ToArray();
        partSkinMesh.boneWeights = boneWeights.ToArray();
        partSkinMesh.bindposes = sourceMesh.bindposes;
        partSkinMesh.Optimize();

        if (this.DestroyObj == null)
            this.DestroyObj = new GameObject("DestroyObj");

        GameObject partSkinMeshObj = new GameObject("PartSkinMesh");
        partSkinMeshObj.transform.parent = this.DestroyObj.transform;
        SkinnedMeshRenderer partSkinMeshRenderer = partSkinMeshObj.AddComponent<SkinnedMeshRenderer>();
        partSkinMeshRenderer.sharedMesh = partSkinMesh;
        partSkinMeshRenderer.bones = sourceSkinMesh.bones;
        partSkinMeshRenderer.materials = sourceSkinMesh.materials;

        this.PartSkinMeshes.Add(partSkinMeshRenderer);
    }

    /// <summary>
    /// Merges this cut bone's part meshes into one renderer named after the bone and parented under
    /// PartObj.
    /// </summary>
    private void CombineMeshes(string meshName)
    {
        // With no parts, the name is queued for removal from CutBone, and no target is added.
        if (this.PartSkinMeshes.Count == 0)
        {
            this.sDelCutBones.Add(meshName);
            return;
        }

        // In the CuttingModel path, CreateNewBones has already set PartObj, so this fallback
        // doesn't run there.
        if (this.PartObj == null)
            this.PartObj = new GameObject("TargetObj");

        GameObject partSkinMeshObj = new GameObject(meshName);
        partSkinMeshObj.transform.parent = this.PartObj.transform;
        List<CombineInstance> meshCombiners = new List<CombineInstance>();
        List<Transform> partSkinMeshBones = new List<Transform>();
        List<Material> partSkinMeshMaterials = new List<Material>();
                
        for (int i = 0; i < this.PartSkinMeshes.Count; i++)
        {
            CombineInstance meshCombine = new CombineInstance();
            meshCombine.mesh = this.PartSkinMeshes[i].sharedMesh;
            meshCombiners.Add(meshCombine);
            partSkinMeshBones.AddRange(this.PartSkinMeshes[i].bones);
            partSkinMeshMaterials.AddRange(this.PartSkinMeshes[i].materials);
        }

        SkinnedMeshRenderer partSkinMeshRenderer = partSkinMeshObj.AddComponent<SkinnedMeshRenderer>();
        partSkinMeshRenderer.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps one submesh per part, matching the materials list built in
        // the same order. useMatrices false leaves vertices untransformed.
        partSkinMeshRenderer.sharedMesh.CombineMeshes(meshCombiners.ToArray(), false, false);
        // Bones are concatenated in mesh order, so the array repeats the full source bone list
        // once per part.
        partSkinMeshRenderer.bones = partSkinMeshBones.ToArray();
        partSkinMeshRenderer.materials = partSkinMeshMaterials.ToArray();

        this.TargetSkinMeshes.Add(partSkinMeshRenderer);

        // Only the renderer components are destroyed here. Their GameObjects stay under DestroyObj
        // until Setting.
        for (int i = 0; i < this.PartSkinMeshes.Count; i++)
        {
            DestroyImmediate(this.PartSkinMeshes[i]);
        }
        this.PartSkinMeshes.Clear();
    }

    /// <summary>
    /// Same merge as CombineMeshes, but it uses each source mesh whole and always adds a target.
    /// </summary>
    private void CopyMesh(string meshName)
    {
        if (this.PartObj == null)
            this.PartObj = new GameObject("TargetObj");

        GameObject partSkinMeshObj = new GameObject(meshName);
        partSkinMeshObj.transform.parent = this.PartObj.transform;
        List<CombineInstance> meshCombiners = new List<CombineInstance>();
        List<Transform> partSkinMeshBones = new List<Transform>();
        List<Material> partSkinMeshMaterials = new List<Material>();

        for (int i = 0; i < this.SourceSkinMeshes.Count; i++)
        {
            CombineInstance meshCombine = new CombineInstance();
            meshCombine.mesh = this.SourceSkinMeshes[i].sharedMesh;
            meshCombiners.Add(meshCombine);
            partSkinMeshBones.AddRange(this.SourceSkinMeshes[i].bones);
            partSkinMeshMaterials.AddRange(this.SourceSkinMeshes[i].materials);
        }

        SkinnedMeshRenderer partSkinMeshRenderer = partSkinMeshObj.AddComponent<SkinnedMeshRenderer>();
        partSkinMeshRenderer.sharedMesh = new Mesh();
        partSkinMeshRenderer.sharedMesh.CombineMeshes(meshCombiners.ToArray(), false, false);
        partSkinMeshRenderer.bones = partSkinMeshBones.ToArray();
        partSkinMeshRenderer.materials = partSkinMeshMaterials.ToArray();

        this.TargetSkinMeshes.Add(partSkinMeshRenderer);
    }

    /// <summary>
    /// Clones this object's "Reference" child under PartObj and strips the copy down to bare
    /// transforms for the parts to bind to.
    /// </summary>
    private void CreateNewBones()
    {
        // A missing "Reference" child leaves hipBone null, and Instantiate then fails.
        Transform hipBone = this.transform.FindChild("Reference");
        GameObject newCreateBone = Instantiate(hipBone.gameObject) as GameObject;
        newCreateBone.name = "Reference";

        if (this.PartObj == null)
            this.PartObj = new GameObject("PartObj");

        newCreateBone.transform.parent = this.PartObj.transform;
        this.NewBone = newCreateBone.transform;

        // DestroyImmediate removes components at once, so the copy is already bare before binding.
        var Renderers = newCreateBone.GetComponentsInChildren<MeshRenderer>();
        foreach (var Renderer in Renderers)
        {
            DestroyImmediate(Renderer);
        }

        var SkinRenderers = newCreateBone.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var SkinRenderer in SkinRenderers)
        {
            DestroyImmediate(SkinRenderer);
        }

        // Joints go before Rigidbodies because a Joint requires a Rigidbody, and Unity won't
        // remove a required component while its dependent exists.
        var Joints = newCreateBone.GetComponentsInChildren<Joint>();
        foreach (var Joint in Joints)
        {
            DestroyImmediate(Joint);
        }

        var Rigidbodies = newCreateBone.GetComponentsInChildren<Rigidbody>();
        foreach (var Rigidbody in Rigidbodies)
        {
            DestroyImmediate(Rigidbody);
        }

        var Colliders = newCreateBone.GetComponentsInChildren<Collider>();
        foreach (var Collider in Colliders)
        {
            DestroyImmediate(Collider);
        }

        var Dbones = newCreateBone.GetComponentsInChildren<DynamicBone>();
        foreach (var Dbone in Dbones)
        {
            DestroyImmediate(Dbone);
        }

        var CollDbones = newCreateBone.GetComponentsInChildren<DynamicBoneCollider>();
        foreach (var CollDbone in CollDbones)
        {
            DestroyImmediate(CollDbone);
        }
    }

    /// <summary>
    /// Replaces a target's bones with the same-named transforms from the cloned skeleton, and sets
    /// its root bone.
    /// </summary>
    private void BindNewBones(int index) //切割信息重新绑定新的骨头
    {
        if (index >= this.TargetSkinMeshes.Count)
            return;

        // Does nothing if no clone exists or the target renderer is gone.
        if (this.NewBone == null || this.TargetSkinMeshes[index] == null)
            return;

        Transform rootBone = null;
        Transform[] newBones = this.NewBone.GetComponentsInChildren<Transform>();
        List<Transform> bones = new List<Transform>();

        for (int i = 0; i < this.TargetSkinMeshes[index].bones.Length; i++)
        {
            for (int j = 0; j < newBones.Length; j++)
            {
                // The renderer's name is its GameObject's name, which is the cut bone's name, so
                // the root becomes the clone of that bone.
                if (newBones[j].name == this.TargetSkinMeshes[index].name)
                {
                    rootBone = newBones[j];
                }

                // The first same-named clone wins. A bone with no match is left out, so every name
                // must exist in the clone to keep array positions aligned with the bone weights.
                if (this.TargetSkinMeshes[index].bones[i].name == newBones[j].name)
                {
                    bones.Add(newBones[j]);
                    break;
                }
            }
        }

        this.TargetSkinMeshes[index].bones = bones.ToArray();

        // Without a matching clone, the renderer keeps its previous root bone.
        if(rootBone != null)
            this.TargetSkinMeshes[index].rootBone = rootBone;
    }
    #endregion
}
