/*
 * Shows a cut-in overlay in front of the main camera while freezing every enabled Animation found
 * in the scene. Init pauses those animations and records them, and OnDestroy re-enables whichever
 * still exist, so the pause lasts exactly as long as this object lives.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutinSetting : MonoBehaviour {

    List<Animation> _vPauseAnimetions = new List<Animation>();

    public void Init( int mans )
    {
        GameObject oMainControl = GameObject.FindGameObjectWithTag( "main_control" );
        GameObject oMainCamera  = GameObject.FindGameObjectWithTag( "MainCamera" );
        // Without the controller or the camera, the cut-in is removed at once, before any
        // animation is paused.
        if ( oMainControl == null || oMainCamera == null )
        {
            DestroyObject( gameObject );
            return;
        }

        Animation[] AniArray = FindObjectsOfType( typeof(Animation) ) as Animation[];
        foreach( Animation pAnim in AniArray )
        {
            if ( pAnim != null && pAnim.enabled )
            {
                pAnim.enabled = false;
                _vPauseAnimetions.Add( pAnim );
            }
        }

        TELRIRELMainController main_controller = oMainControl.GetComponent<TELRIRELMainController>();
        Vector3 offset = new Vector3(0,-1.8f,0);
        // Places the object just past the near clip plane and 1.8 units lower, then parents it so
        // it follows the camera; with a near plane of 0.3 it sits 0.35 units ahead.
        gameObject.transform.position = oMainCamera.transform.position + offset + oMainCamera.transform.forward * (oMainCamera.camera.nearClipPlane+0.05f);
        gameObject.transform.parent = oMainCamera.transform;

        // Only the single-character case shows cut_in_01 with the main PC's body texture and
        // schedules its own destruction after 2 seconds, which ends the pause.
        if(mans == 1)
        {
            Texture BossTexture = main_controller.AssetModelObj.GetAsset( main_controller.MainPC.GetComponent<CharacterAttribute>()._sBody ) as Texture;
            GameObject BossCutin = transform.FindChild("cut_in_01").gameObject;
            transform.FindChild("cut_in_02").gameObject.SetActive(false);
            transform.FindChild("cut_in_03").gameObject.SetActive(false);

            MeshRenderer Bossmr = BossCutin.transform.FindChild("center").FindChild("char").GetComponent<MeshRenderer>();
            Bossmr.material.mainTexture = BossTexture;

            Destroy( gameObject, 2.0f );
        }
    }

    void OnDestroy()
    {
        foreach( Animation pAnim in _vPauseAnimetions )
        {
            if( pAnim )
            {
                pAnim.enabled = true;
            }
        }
        _vPauseAnimetions.Clear();
        MRelease.ClearAllObjectPoint( this );
    }
}
