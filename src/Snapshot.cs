/*
 * Takes a screenshot of the scene plus a player card and logo, shows it on a photo panel, and
 * writes it as a PNG under the persistent data path. Start creates a helper camera, hooks this
 * object's UIButton to Screenshot and draws the team power as digit sprites. Screenshot is guarded
 * by the shared IsClickBtn flag. It moves model names to the Default layer and hides delete
 * buttons, then uses CDaemon to run three steps on later frames: capture and show the photo, wire
 * Enter and Back to OnBtnClick, and capture again before restoring layers. renderTexture is shared
 * across these steps and released before each reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Game;

public class Snapshot : MonoBehaviour {

    /// <summary>
    /// 截图对象
    /// </summary>
    public Camera _pCamera;

    /// <summary>
    /// Sprite names indexed by a decimal digit 0 to 9; SetPowerLevel uses the digit value directly
    /// as the index.
    /// </summary>
    private string[] NumberID = new string[] { "kf_n1_t020_0", "kf_n1_t020_1", "kf_n1_t020_2", "kf_n1_t020_3", "kf_n1_t020_4", "kf_n1_t020_5", "kf_n1_t020_6", "kf_n1_t020_7", "kf_n1_t020_8", "kf_n1_t020_9" };

    /// <summary>
    /// Temporary render texture for the latest capture; each capture step releases the previous one
    /// with ReleaseTemporary before getting a new one.
    /// </summary>
    public RenderTexture renderTexture;

    public UITexture Texturetest;

    /// <summary>
    /// Only read, never changed here, so every capture writes to the same file name and replaces
    /// the previous file.
    /// </summary>
    int Name = 0;

    public ContingentPage contingentPage;
    public ModelLoad modelload;
    public BackPosition backpostion;

    public GameObject EnterBtn;
    public GameObject BackBtn;
    public UILabel EnterLabel;

    public UISprite pow_1;
    public UISprite pow_2;
    public UISprite pow_3;
    public UISprite pow_4;
    public UISprite pow_5;
    public UISprite pow_6;
    public UISprite PowerSprite;

    private void Screenshot()
    {
        // The shared flag is set before any work, so a second click while it is set does nothing;
        // OnBtnClick checks the same flag.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            SetPowerLevel();

            PowerSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
            PowerSprite.spriteName = "kf_n1_t018";

            if (renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = null;
            }

            if (modelload != null)
            {
                // Delete buttons are hidden, and name objects with all their children, inactive
                // ones included, move to the Default layer for the capture; the frame-3 step sets
                // them back to PCName.
                for (int i = 0; i < modelload.DeleteBtns.Count; i++)
                {
                    modelload.DeleteBtns[i].SetActive(false);
                }

                for (int i = 0; i < modelload.NameList.Count; i++)
                {
                    modelload.NameList[i].layer = LayerMask.NameToLayer("Default");
                    Transform[] childs = modelload.NameList[i].GetComponentsInChildren<Transform>(true);
                    foreach (Transform trans in childs)
                    {
                        trans.gameObject.layer = modelload.NameList[i].layer;
                    }
                }
            }

            CDaemon.CallAfterOneFrame(() =>
            {
                // Screen-sized target with a 16-bit depth buffer, taken one frame after the layer
                // changes above.
                renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderTexture.filterMode = FilterMode.Bilinear;

                var cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
                // If the cast gives null the step returns with the render texture already taken
                // and nothing drawn into it.
                if (cameras == null)
                {
                    return;
                }

                System.Collections.Generic.List<Camera> arrayCmaera = new System.Collections.Generic.List<Camera>();
                arrayCmaera.AddRange(cameras);
                // Ascending depth order makes lower-depth cameras draw first and higher ones paint
                // over them; depths 0, 1 and 5 render in that order.
                arrayCmaera.Sort(delegate (Camera cam1, Camera cam2)
                {
                    return cam1.depth.CompareTo(cam2.depth);
                });

                for (int i = 0; i < arrayCmaera.Count; ++i)
                {
                    // Disabled cameras and the ones named "Camera" and "NameCamera" are left out
                    // of the capture.
                    if (!arrayCmaera[i].enabled)
                    {
                        continue;
                    }

                    if (arrayCmaera[i].name == "Camera")
                    {
                        continue;
                    }

                    if (arrayCmaera[i].name == "NameCamera")
                    {
                        continue;
                    }

                    //将以前摄像机的设置复制过来  
                    _pCamera.CopyFrom(arrayCmaera[i]);
                    //将渲染目标设为targetTexture  

                    _pCamera.targetTexture = renderTexture;
                    //手动执行一次所有摄像机的Render，将渲染结果渲染到targetTexture  
                    _pCamera.Render();
                }
                // ReadPixels reads from the active render texture, so this must be set before the
                // read.
                RenderTexture.active = renderTexture;
                //创建一个和屏幕一样大小的Texture2D  
                Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                //读取屏幕像素信息并存储为纹理数据。  
                screenShotTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
                // Apply uploads the read pixels so Texturetest can show them; EncodeToPNG then
                // works on the uncompressed pixels, before Compress shrinks the in-memory texture.
                screenShotTexture.Apply();
                //将图片信息编码为字节信息  
                byte[] bytes = screenShotTexture.EncodeToPNG();
                //保存  
                screenShotTexture.Compress(false);
                // The file name is persistentDataPath with Name and ".png" appended directly; with
                // Name at 0 it ends in "0.png".
                File.WriteAllBytes(Application.persistentDataPath + Name + ".png", bytes);

                // The photo starts at 0.01 scale with blur on; the frame-2 step tweens it to full
                // size over 0.4 seconds.
                contingentPage.PhotoTexture.transform.localScale = Vector3.one * 0.01f;
                contingentPage.PhotoTexture.GetComponent<BlurObj>().enabled = true;

                // The photo and all its children, inactive ones included, go to the Default layer.
                contingentPage.PhotoTexture.layer = LayerMask.NameToLayer("Default");
                Transform[] childs2 = contingentPage.PhotoTexture.gameObject.GetComponentsInChildren<Transform>(true);
                foreach (Transform trans in childs2)
                {
                    trans.gameObject.layer = contingentPage.PhotoTexture.layer;
                }

                // Buttons sit at 85% of half the game screen size. For a 1280x720 size, Enter
                // lands at y = -(int)(360*0.85)+40 = -266 and Back at (541, 289).
                EnterBtn.transform.localPosition = new Vector3(0, -(int)(Main.Instance.GetGameeScreenSize().y / 2 * 0.85f) + 40, 0);
                BackBtn.transform.localPosition = new Vector3((int)(Main.Instance.GetGameeScreenSize().x / 2 * 0.85f) - 3, (int)(Main.Instance.GetGameeScreenSize().y / 2 * 0.85f) - 17, 0);

                EnterLabel.text = CommonData.Instance.TranslatedString(5000803);

                // The preview matches the game screen size and is drawn at 0.85 scale, the same
                // factor as the button offsets.
                Texturetest.width = (int)Main.Instance.GetGameeScreenSize().x;
                Texturetest.height = (int)Main.Instance.GetGameeScreenSize().y;
                Texturetest.gameObject.transform.localScale = Vector3.one * 0.85f;
                Texturetest.mainTexture = screenShotTexture;


                // Card and logo are active during the frame-3 capture; that step turns them off
                // again.
                backpostion.PlayerCard.SetActive(true);
                backpostion.logo.SetActive(true);
            });


            CDaemon.CallAfterFrames(2, () =>
            {
                EnterLabel.text = CommonData.Instance.TranslatedString(5000803);
                TweenScale.Begin(contingentPage.PhotoTexture, 0.4f, Vector3.one);

                UIButton Enterbutton = EnterBtn.GetComponent<UIButton>();
                // Existing handlers are cleared so OnBtnClick is the only handler on each button,
                // however many screenshots are taken.
                Enterbutton.onClick.Clear();
                EventDelegate.Add(Enterbutton.onClick, OnBtnClick);
                EnterBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5066420);

                UIButton Backbutton = BackBtn.GetComponent<UIButton>();
                Backbutton.onClick.Clear();
                EventDelegate.Add(Backbutton.onClick, OnBtnClick);

            });


            // Third frame: releases the first capture's render texture, renders and writes the
            // same PNG file again, then restores the name layers and delete buttons and hides the
            // card and logo. Texturetest keeps showing the frame-1 Texture2D.
            CDaemon.CallAfterFrames(3, () =>
            {
                if (renderTexture != null)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                }
                renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderTexture.filterMode = FilterMode.Bilinear;
                var cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
                if (cameras == null)
                {
                    return;
                }

                System.Collections.Generic.List<Camera> arrayCmaera = new System.Collections.Generic.List<Camera>();
                arrayCmaera.AddRange(cameras);
                arrayCmaera.Sort(delegate (Camera cam1, Camera cam2)
                {
                    return cam1.depth.CompareTo(cam2.depth);
                });

                for (int i = 0; i < arrayCmaera.Count; ++i)
                {
                    if (!arrayCmaera[i].enabled)
                    {
                        continue;
                    }

                    if (arrayCmaera[i].name == "Camera")
                    {
                        continue;
                    }

                    if (arrayCmaera[i].name == "NameCamera")
                    {
                        continue;
                    }

                    //将以前摄像机的设置复制过来  
                    _pCamera.CopyFrom(arrayCmaera[i]);
                    //将渲染目标设为targetTexture  
                    _pCamera.targetTexture = renderTexture;
                    //手动执行一次所有摄像机的Render，将渲染结果渲染到targetTexture  
                    _pCamera.Render();
                }
                RenderTexture.active = renderTexture;
                //创建一个和屏幕一样大小的Texture2D  
                Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                //读取屏幕像素信息并存储为纹理数据。  
                screenShotTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
                screenShotTexture.Apply();
                //将图片信息编码为字节信息  
                byte[] bytes = screenShotTexture.EncodeToPNG();
                //保存  
                screenShotTexture.Compress(false);
                File.WriteAllBytes(Application.persistentDataPath + Name + ".png", bytes);

                if (modelload != null)
                {
                    for (int i = 0; i < modelload.DeleteBtns.Count; i++)
                    {
                        modelload.DeleteBtns[i].SetActive(true);
                    }

                    for (int i = 0; i < modelload.NameList.Count; i++)
                    {
                        // Name objects and all their children go to the PCName layer.
                        modelload.NameList[i].layer = LayerMask.NameToLayer("PCName");
                        Transform[] childs = modelload.NameList[i].GetComponentsInChildren<Transform>(true);
                        foreach (Transform trans in childs)
                        {
                            trans.gameObject.layer = modelload.NameList[i].layer;
                        }
                    }
                }

                backpostion.PlayerCard.SetActive(false);
                backpostion.logo.SetActive(false);

                if (modelload != null)
                {
                    for (int i = 0; i < modelload.DeleteBtns.Count; i++)
                    {
                        modelload.DeleteBtns[i].SetActive(true);
                    }

                    for (int i = 0; i < modelload.NameList.Count; i++)
                    {
                        modelload.NameList[i].layer = LayerMask.NameToLayer("PCName");
                        Transform[] childs = modelload.NameList[i].GetComponentsInChildren<Transform>(true);
                        foreach (Transform trans in childs)
                        {
                            trans.gameObject.layer = modelload.NameList[i].layer;
                        }
                    }
                }
            });
        }
    }

    public static string GetTextureTime
    {
        get
        {
            // Per-account key "<AccountID>_TextureTime"; returns an empty string when nothing is
            // stored.
            return PlayerPrefs.GetString(string.Format("{0}_TextureTime", GameApp.Instance.SelfData.AccountID), string.Empty);
        }

        set
        {
            // Writes only when LoginPage.portalAccountId is non-zero; otherwise the assignment is
            // dropped and the getter keeps returning the old value.
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_TextureTime", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    private void OnBtnClick()
    {
        // UIButton.current is the button whose onClick is running; that tells Enter from Back,
        // since both buttons share this handler.
        GameObject go = UIButton.current.gameObject;

        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            if (go == EnterBtn)
            {
                Debug.Log("Time : " + ServerTime.TimeStamp);
                // Stores 1800 past the current ServerTime.TimeStamp as a string; 1000 becomes
                // "2800".
                string time = (ServerTime.TimeStamp + 1800).ToString();
                GetTextureTime = time;
                long t = Convert.ToInt64(time);
                Debug.Log("TimeGGG : " + t);

            }
            else if (go == BackBtn)
            {
                // Back turns off the blur, shrinks the photo to zero over 0.2 seconds and hides
                // the card and logo.
                contingentPage.PhotoTexture.GetComponent<BlurObj>().enabled = false;
                TweenScale.Begin(contingentPage.PhotoTexture, 0.2f, Vector3.zero);

                backpostion.PlayerCard.SetActive(false);
                backpostion.logo.SetActive(false);
            }
        }
    }

    private void SetPowerLevel()
    {
        // All six digit sprites are hidden first, so a shorter value does not leave digits from a
        // longer one visible.
        pow_1.enabled = false;
        pow_2.enabled = false;
        pow_3.enabled = false;
        pow_4.enabled = false;
        pow_5.enabled = false;
        pow_6.enabled = false;

        int count = 0;
        // Power of the currently selected card group.
        int MoldPowerValue = FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID);

        // The length of the decimal string decides how many sprites show. 52347 has length 5, so
        // pow_1 to pow_5 show 7, 4, 3, 2 and 5, and pow_6 stays hidden.
        int Length = MoldPowerValue.ToString().Length;


        // Only the hundred-thousands digit goes to the sixth sprite; higher places are not shown.
        int hundredThousandsDigit = MoldPowerValue / 100000 % 10;
        int tenThousandsDigit = MoldPowerValue / 10000 % 10;
        int thousandsDigit = MoldPowerValue / 1000 % 10;
        int hundredsDigit = MoldPowerValue / 100 % 10;
        // For non-negative values this equals MoldPowerValue / 10 % 10.
        int tensDigit = MoldPowerValue % 100 / 10;
        int onesDigit = MoldPowerValue % 10;

        if (onesDigit >= 0 && Length >= 1)
        {
            pow_1.enabled = true;
            pow_1.spriteName = NumberID[onesDigit];
            count = 1;
        }

        if (tensDigit >= 0 && Length >= 2)
        {
            pow_2.enabled = true;
            pow_2.spriteName = NumberID[tensDigit];
            count = 2;
        }

        if (hundredsDigit >= 0 && Length >= 3)
        {
            pow_3.enabled = true;
            pow_3.spriteName = NumberID[hundredsDigit];
            count = 3;
        }

        if (thousandsDigit >= 0 && Length >= 4)
        {
            pow_4.enabled = true;
            pow_4.spriteName = NumberID[thousandsDigit];
            count = 4;
        }

        if (tenThousandsDigit >= 0 && Length >= 5)
        {
            pow_5.enabled = true;
            pow_5.spriteName = NumberID[tenThousandsDigit];
            count = 5;
        }

        if (hundredThousandsDigit >= 0 && Length >= 6)
        {
            pow_6.enabled = true;
            pow_6.spriteName = NumberID[hundredThousandsDigit];
            count = 6;
        }
    }
    private void Start()
    {
        // Helper camera on its own root GameObject; Screenshot copies each scene camera into it
        // and calls Render.
        GameObject go = new GameObject();
        go.transform.localPosition = Vector3.one * 999;

        _pCamera = go.AddComponent<Camera>();
        // CopyFrom in Screenshot replaces these settings with the copied camera's before each
        // render.
        _pCamera.clearFlags = CameraClearFlags.Depth;

        UIButton button = this.gameObject.GetComponent<UIButton>();
        button.onClick.Clear();
        // This object's own UIButton triggers Screenshot; clearing first leaves Screenshot as its
        // only handler.
        EventDelegate.Add(button.onClick, Screenshot);
        SetPowerLevel();

        PowerSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        PowerSprite.spriteName = "kf_n1_t018";
    }

    private void OnDestroy()
    {
        // The helper camera was created as a separate root object, so it is destroyed explicitly
        // together with this component.
        Destroy(_pCamera.gameObject);
    }
}
