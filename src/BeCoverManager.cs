/*
 * Decides, once per LateUpdate, whether each registered BeCoverDisplay is hidden behind level
 * geometry, and calls its hide() or show(). Each test casts three rays toward the object's anchor
 * on layer mask 512. A hit is checked against a 32x32 one-bit alpha mask loaded from Resources for
 * the hit sub-mesh's main texture, so transparent texels do not count as cover. PERFRAME displays
 * are tested every frame, while BYTURNS displays share a round-robin budget of countPerFrame per
 * frame. turnOn() and turnOff() swap the delegate that LateUpdate calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BeCoverManager : MonoBehaviour  {
    private const string outputFolderPath = "Scene/AlphaTest";
    /*不同类 硬编码*/
    private const int countPerFrame = 2;
    private const int rayDistance = 100;
    private const float baseY = 0.25f;
    private const float offsetY = 0.01f;
    private const float offsetX = 0.01f;
    private const int addCount = 64;
    public Material[] coverMat;

    public enum TESTTYPE {
        UNKNOWN,
        BYTURNS,
        PERFRAME
    }
    public static BeCoverManager Instance = null;
    private int count = 0;
    private int nowAt = 0;
    private System.Action myUpdate;
    private List<BeCoverDisplay> perFrame = new List<BeCoverDisplay>();
    /// <summary>
    /// Growable array holding count live entries; nowAt is the round-robin cursor into it.
    /// </summary>
    private BeCoverDisplay[] byTurns = new BeCoverDisplay[addCount];
    /// <summary>
    /// CameraForward and countPos are scratch state: on() sets the first and hideOrShow sets the
    /// second before each beCoverRayCastWithAlpha call, which reads both.
    /// </summary>
    private Vector3 CameraForward;
    private int beCover;
    private Vector3 countPos, viewPos;
    private RaycastHit hit;
    private meshStruct meshData;
    private int matIdx;
    private Mesh mesh;
    private int triIdx;
    private float p0;
    private float p1;
    private float p2;
    private int[] tr;
    private Vector2 pixelUV;
    private int uvX, uvY;
    private byte b;
    
    class meshStruct{
        public Mesh mesh;
        public int []triangles;
        public int[][] subTriArr;
        public byte[][] subTriTxt;
    }
    /// <summary>
    /// Cache keyed by collider GameObject instance ID, so triangle arrays and mask bytes are read
    /// or loaded only once per object.
    /// </summary>
    private Dictionary<int, meshStruct> meshDataMap = new Dictionary<int, meshStruct>();

    void OnDestroy() {
        MRelease.ClearAllObjectPoint( this );
    }
	//--------------------------------------
    void Awake() {
        Instance = this;
        myUpdate = off;
    }
    
    //---------------------------------------------
    void LateUpdate() {
        myUpdate();
    }
    
	//---------------------------------------------
    public bool beCoverRayCastWithAlpha() {
        viewPos = Camera.main.WorldToViewportPoint(countPos);
        // Sample points outside the viewport never count as covered.
        if (viewPos.x > 1 || viewPos.x < 0 || viewPos.y > 1 || viewPos.y < 0)
        {
            return false;
        }
        // The ray starts rayDistance behind the point, back toward the camera, and runs forward to
        // the point. It can only hit layer-9 colliders between the camera side and the object.
        if (Physics.Raycast(countPos - rayDistance * CameraForward, CameraForward, out hit, rayDistance, 512))
        {
			// Colliders without a MeshFilter have no mask to test and count as solid cover.
			if (hit.collider.gameObject.GetComponent<MeshFilter>() == null) {
				return true;
			}
			matIdx = 0;
			//----伪哈希表---//
			if (!meshDataMap.TryGetValue(hit.collider.gameObject.GetInstanceID(), out meshData)) {
				meshData = new meshStruct();
				meshData.mesh = hit.collider.gameObject.GetComponent<MeshFilter>().mesh;
				meshData.triangles = meshData.mesh.triangles;
				meshData.subTriArr = new int[ meshData.mesh.subMeshCount ][];
				meshData.subTriTxt = new byte[ meshData.mesh.subMeshCount ][];
				for (int i = 0; i < meshData.mesh.subMeshCount; i++) {
					meshData.subTriArr[i] = meshData.mesh.GetTriangles( i );
					// Each sub-mesh's mask is looked up by its material's main texture name plus
					// "Txt". A missing asset leaves a null entry, which later makes that sub-mesh
					// never count as cover.
					TextAsset ta = Resources.Load( outputFolderPath + "/" + hit.collider.renderer.materials[i].mainTexture.name + "Txt" ) as TextAsset;
					if (ta) {
						meshData.subTriTxt[i] = ta.bytes;
					} else {
						Debug.LogWarning( outputFolderPath + "/" + hit.collider.renderer.materials[i].mainTexture.name + "Txt is NULL" );
					}
				}

				meshDataMap.Add( hit.collider.gameObject.GetInstanceID(), meshData );
			}

            // With several sub-meshes, the hit triangle's three vertex indices are searched for in
            // each sub-mesh's triangle list, in the same order, to find which material was hit.
            // With one sub-mesh, matIdx stays 0.
            if (meshData.mesh.subMeshCount > 1) {
                matIdx = -1;
                triIdx = hit.triangleIndex;
                p0 = meshData.triangles[triIdx * 3];
                p1 = meshData.triangles[triIdx * 3 + 1];
                p2 = meshData.triangles[triIdx * 3 + 2];
                if (matIdx == -1) {
                    for (int i = 0; i < meshData.mesh.subMeshCount; i++) {
                        for (int j = 0; j < meshData.subTriArr[i].Length; j += 3) {
                            if (meshData.subTriArr[i][j] == p0 && meshData.subTriArr[i][j + 1] == p1 && meshData.subTriArr[i][j + 2] == p2) {
                                matIdx = i;
                                break;
                            }
                        }
                        if (matIdx != -1) {
                            break;
                        }
                    }
				}
			}

            pixelUV = hit.textureCoord;
            // The UV is scaled to a 32x32 grid, and % 32 wraps it, so u = 1.0 maps to column 0.
            uvX = (int)(pixelUV.x * 32 % 32);
            uvY = (int)(pixelUV.y * 32 % 32);
            if (meshData.subTriTxt[matIdx] == null) return false;
            // Each row takes 4 bytes and each byte holds 8 columns, most significant bit first.
            // For example, uv (0.5, 0.25) gives uvX 16 and uvY 8, which reads byte 8*4+2 = 34 at
            // bit 7; a set bit means an opaque texel.
            b = meshData.subTriTxt[matIdx][uvY * (32 >> 3) + uvX / 8];
            if ((b >> (7-uvX % 8) & 1) == 1)
            {
                return true;
            }else{
				return false;
			}
        }
        return false;
    }

    private void hideOrShow(BeCoverDisplay bcd) {
        // Three samples are taken: the anchor raised by baseY, then one step up and left, then
        // another step up and right. Only all three blocked hides, and none blocked shows; one or
        // two leave the state unchanged, which avoids flicker at edges.
        beCover = 0;
        countPos = bcd.APControl.position;
        countPos.y += baseY;
        if (beCoverRayCastWithAlpha()) {
            beCover++;
        }
        countPos.y += offsetY;
        countPos.x -= offsetX;
        if (beCoverRayCastWithAlpha()) {
            beCover++;
        }
        countPos.y += offsetY;
        countPos.x += offsetX + offsetX;
        if (beCoverRayCastWithAlpha()) {
            beCover++;
        }
        if (beCover == 3) {
            bcd.hide();
        } else if (beCover == 0) {
            bcd.show();
        }
    }
    //--------------------------------------
    void off() {
    }
    //--------------------------------------
    void on() {
        // The forward vector is read once per frame, before any ray test uses it.
        CameraForward = Camera.main.transform.forward;
        foreach (BeCoverDisplay v in perFrame) {
            hideOrShow(v);
        }
        // Example with count 3: nowAt goes 0 then 1 in one frame, then 2 then 0 in the next. When
        // nowAt is not below count, for instance after removals, it resets to 0.
        for (int i = 0; i < countPerFrame; i++) {
            if (nowAt < count) {
                hideOrShow(byTurns[nowAt]);
                nowAt = nowAt + 1 != count ? nowAt+1 : 0;
            } else {
                nowAt = 0;
            }
        }
    }
    //--------------------------------------
    public void turnOff() {
        // Every registered display is shown first, so nothing stays covered once testing stops.
        foreach (BeCoverDisplay v in perFrame) {
            v.show();
        }
        for (int i = 0; i < count; i++) {
            byTurns[i].show();
        }
        myUpdate = off;
    }
    //--------------------------------------
    public void turnOn() {
        myUpdate = on;
    }
    //--------------------------------------
    public void register(BeCoverDisplay bcd) {
        switch (bcd.type) {
            case TESTTYPE.UNKNOWN:
                bcd.type = TESTTYPE.BYTURNS;
                // An unset type is fixed to BYTURNS, so unRegister finds the object in the same
                // array.
                goto case TESTTYPE.BYTURNS;
            case TESTTYPE.BYTURNS:
                // When the array is full it grows by addCount, and the existing entries are copied
                // across.
                if (count == byTurns.Length) {
                    BeCoverDisplay[] temp = new BeCoverDisplay[count + addCount];
                    for (int i = 0; i < count; i++) {
                        temp[i] = byTurns[i];
                    }
                    byTurns = temp;
                }
                byTurns[count] = bcd;
                ++count;
                break;
            case TESTTYPE.PERFRAME:
                perFrame.Add(bcd);
                break;
            default:
                break;
        }
    }
    //--------------------------------------
    public void unRegister(BeCoverDisplay bcd) {
        switch (bcd.type) {
            case TESTTYPE.UNKNOWN:
                Debug.LogWarning(bcd.name + " TESTTYPE UNKNOWN.");
                break;
            case TESTTYPE.BYTURNS:
                for (int i = 0; i < count; i++) {
                    if (byTurns[i] == bcd) {
                        // Removing an entry before the cursor shifts the later entries down by
                        // one, so nowAt is decremented to keep pointing at the same next display.
                        if (i < nowAt) --nowAt;
                        --count;
                        for (int j = i; j < count; j++) {
                            byTurns[j] = byTurns[j + 1];
                        }
                    break;
                    }
                }
                break;
            case TESTTYPE.PERFRAME:
                perFrame.Remove(bcd);
                break;
            default:
                break;
        }
    }
}
