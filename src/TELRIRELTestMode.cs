/*
 * Holds Inspector-editable test settings as plain public fields for other components to read. No
 * logic runs here, and each field keeps its default until edited.
 */
using UnityEngine;

/// <summary>
/// 測試用類別
/// 
/// </summary>

public class TELRIRELTestMode : MonoBehaviour 
{
    //地圖模式
    //yes:使用編輯器設定
    //no :遊戲流程
    public bool UseEditorSetting = false;
    //場景名稱
    public string sSceneName = string.Empty;

    //關卡編號
    public int edLevelID = 10011;

    public bool edArtTest = false;

    public string edSceneFileName = string.Empty;

    //角色卡1~4
    public int[] edCharacterCard = new int[4];

    //功夫卡1~4
    public int[] edEquipCard = new int[4];


    public int edPCLv = 1;

    public int edRound = 1001101;

    public int edEnemyLimit = 20;

    public bool edZako = true;

    /// <summary>
    /// Scene reference that stays null unless it is assigned in the Inspector, since nothing here
    /// creates a default.
    /// </summary>
    public GameObject edArtBuildingScene;

    public bool edFullSP = false;
    public bool edWin = false;

    //是否為測試模式
    public bool TestMode = false;
}
