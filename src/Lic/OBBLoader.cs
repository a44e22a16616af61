/*
 * Gates the first scene load on the Android main expansion (OBB) file. On other platforms it loads
 * nextScene at once; on Android it either fetches the file straight away or, when
 * downloadWithoutAsk is false, offers a download button in OnGUI. Both paths start the loadLevel
 * coroutine, which polls every half second for the main OBB path, loads it through WWW and then
 * switches to nextScene. alreadyLogged and downloadStarted keep the path logging and the load from
 * repeating across calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;


namespace Lic
{
    public class OBBLoader : MonoBehaviour
    {
        [SerializeField]
        public Texture2D background;

        [SerializeField]
        public GUISkin mySkin;
        /// <summary>
        /// Expansion directory, reused by loadLevel when polling for the main OBB.
        /// </summary>
        string expPath;
        string logtxt;
        bool alreadyLogged;
        /// <summary>
        /// Guards loadLevel so only the first of possibly several running coroutines loads the file
        /// and changes scene.
        /// </summary>
        bool downloadStarted;

        [SerializeField]
        private string nextScene = string.Empty;
        [SerializeField]
        private bool downloadWithoutAsk = true;
        [SerializeField]
        private string CheckObjectInResource = "WebService";
        void Awake()
        {
        }

        void Start()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (downloadWithoutAsk)
                {
                    _downlaodOBB();
                }
            }
            else
            {
                log("Skip Obb Download..");
                Application.LoadLevel(nextScene);
            }
        }

        /// <summary>
        /// Compiled in only for editor builds through ConditionalAttribute; calls to it are removed
        /// elsewhere.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void ValidatePublicKey()
        {
            Assert.Test(!string.IsNullOrEmpty(GooglePlay.PublicKey), "OBBLoader : GooglePlay Public Key error");
        }

        /// <summary>
        /// Keeps a running text log in logtxt and echoes each line to the console with a "MYLOG"
        /// prefix.
        /// </summary>
        void log(string t)
        {
            logtxt += t + "\n";
            print("MYLOG " + t);
        }

        /// <summary>
        /// Draws the background every frame; with downloadWithoutAsk the rest is skipped because
        /// Start already began the download.
        /// </summary>
        void OnGUI()
        {
            GUI.skin = mySkin;

            if (background != null)
            {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
            }

            if (downloadWithoutAsk)
            {
                return;
            }

            if (!GooglePlayDownloader.RunningOnAndroid())
            {
                GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
                return;
            }

            expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (expPath == null)
            {
                GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
            }
            else
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

                if (!alreadyLogged)
                {	//now we don't use patch OBB
                    alreadyLogged = true;
                    log("expPath = " + expPath);
                    if (mainPath != null)
                    {
                        log("Main = " + mainPath);
                        // Logs the main path relative to the expansion directory.
                        log("Main = " + mainPath.Substring(expPath.Length));

                        StartCoroutine(loadLevel());
                    }
                }

                if (mainPath == null)
                {
                    GUI.Label(new Rect(Screen.width - 600, Screen.height - 230, 430, 60), "The game needs to download 200MB of game content. It's recommanded to use WIFI connexion.");
                    if (GUI.Button(new Rect(Screen.width - 500, Screen.height - 170, 250, 60), "Start Download !"))
                    {
                        log("Start Obb Download..");
                        GooglePlayDownloader.FetchOBB();
                        StartCoroutine(loadLevel());
                    }
                }
            }
        }

        /// <summary>
        /// Same decision as OnGUI without asking: an existing main OBB goes straight to loadLevel,
        /// and a missing one is fetched first. With no external storage it only clears
        /// downloadStarted, so no scene is loaded.
        /// </summary>
        void _downlaodOBB()
        {
            expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (expPath == null)
            {
                this.downloadStarted = false;
            }
            else
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

                if (!alreadyLogged)
                {	//now we don't use patch OBB
                    alreadyLogged = true;
                    log("expPath = " + expPath);
                    if (mainPath != null)
                    {
                        log("Main = " + mainPath);
                        log("Main = " + mainPath.Substring(expPath.Length));

                        StartCoroutine(loadLevel());
                    }
                }
                if (mainPath == null)
                {
                    log("Start Obb Download..");
                    GooglePlayDownloader.FetchOBB();
                    StartCoroutine(loadLevel());
                }
            }
        }

        /// <summary>
        /// Polls with no timeout until the main OBB exists, then loads it once through the WWW
        /// cache with version 0 and changes to nextScene; a WWW error is only logged and the
        /// current scene stays.
        /// </summary>
        protected IEnumerator loadLevel()
        {
            string mainPath;
            // Wait to download the OBB
            do
            {
                yield return new WaitForSeconds(.5f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                log("waiting mainPath " + mainPath);
            } while (mainPath == null);

            if (!downloadStarted)
            {
                downloadStarted = true;

                // Load the main OBB
                string uri = "file://" + mainPath;
                log("downloading " + uri);

                WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
                yield return www;

                if (www.error != null)
                {
                    log("wwww error " + www.error);
                }
                else
                {
                    Application.LoadLevel(nextScene);
                }

            }
        }
    }
}
