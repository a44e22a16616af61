/*
 * Debug screen that counts loaded objects by type and lists their names on one of six pages. Start
 * unloads unused assets and forces a garbage collection. Update turns function keys into page,
 * Count and next_count, and OnGUI queries all loaded objects on each call, prints the counts and
 * lists the current page from index Count. F5 skips 20 entries, F9 and F10 cycle pages, and F12
 * loads the FightingPage scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class MDetected : MonoBehaviour {
    int page;
    /// <summary>
    /// First index listed on the current page; it resets to 0 on a page change and once it passes
    /// the end of the list.
    /// </summary>
    int Count;
    /// <summary>
    /// Set on F5 and consumed by OnGUI, which adds 20 to Count once.
    /// </summary>
    bool next_count;
    List<Transform> _pAtlasParentList = new List<Transform>();

    void Start() {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.F5)) {
            next_count = true;
        }
        if (Input.GetKeyUp(KeyCode.F9)) {
            // Pages wrap: stepping back from 0 goes to 5, and forward from 5 goes to 0.
            if (--page < 0) page = 5;
            Count = 0;
        }
        if (Input.GetKeyUp(KeyCode.F10)) {
            if (++page > 5) page = 0;
            Count = 0;
        }
        if (Input.GetKeyUp(KeyCode.F12)) {
            Application.LoadLevel("FightingPage");
        }
    }

    void OnGUI() {
        GUI.backgroundColor = Color.black;
        // These lookups run on every OnGUI call, so the figures stay current each frame.
        var objs        = Resources.FindObjectsOfTypeAll(typeof (UnityEngine.Object));
        var gObjs       = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
        var texs        = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
        var coms        = Resources.FindObjectsOfTypeAll(typeof(Component)) as Component[];
        var audios      = Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
        var meshs       = Resources.FindObjectsOfTypeAll(typeof(Mesh)) as Mesh[];
        var materials   = Resources.FindObjectsOfTypeAll(typeof(Material)) as Material[];

        GUILayout.Label("All Objs = " + objs.Length);
        GUILayout.Label("All GameObjs = " + gObjs.Length);
        GUILayout.Label("All Material = " + materials.Length);
        GUILayout.Label("All Texs = " + texs.Length);
        GUILayout.Label("All Componets = " + coms.Length);
        GUILayout.Label("All Audio Clip = " + audios.Length);
        GUILayout.Label("All Mesh = " + meshs.Length);

        if (this.next_count) {
            Count += 20;
            next_count = false;
        }
        switch (page) {
        case 0:
            // Wrap to the start once Count reaches the end; for example, with 45 game objects,
            // three F5 presses give 60, which resets to 0.
            if (Count >= gObjs.Length) Count = 0;
            GUILayout.Label("[ All Game Objs ]");
            for (int i = Count; i < gObjs.Length; i++) {
                GUILayout.Label ("O" + i + ": " + gObjs [i].name);
            }
            break;
        case 1:
            if (Count >= materials.Length) Count = 0;
            GUILayout.Label("[ All Materials ]");
            for (int i = Count; i < materials.Length; i++) {
                GUILayout.Label ("O" + i + ": " + materials [i].name);
            }
            break;
        case 2:
            if (Count >= texs.Length) Count = 0;
            GUILayout.Label("[ All Textures ]");
            for (int i = Count; i < texs.Length; i++) {
                GUILayout.Label ("O" + i + ": " + texs [i].name);
            }
            break;
        case 3:
            if (Count >= coms.Length) Count = 0;
            // Each component's name is the name of its game object.
            GUILayout.Label("[ All Scripts ]");
            for (int i = Count; i < coms.Length; i++) {
                GUILayout.Label ("O" + i + ": " + coms [i].name);
            }
            break;
        case 4:
            if (Count >= audios.Length) Count = 0;
            GUILayout.Label("[ All Audio Clips ]");
            for (int i = Count; i < audios.Length; i++) {
                GUILayout.Label ("O" + i + ": " + audios [i].name);
            }
            break;
        case 5:
            if (Count >= _pAtlasParentList.Count) Count = 0;
            GUILayout.Label("[ All Atlas Parent ]");
            for (int i = Count; i < _pAtlasParentList.Count; i++)
            {
                GUILayout.Label("O" + i + ": " + _pAtlasParentList[i].name);
            }
            break;
        }
    }
}
