/*
 * Fills the growth-fund info panel's labels from translated strings and GameSettings values, and
 * sends its button to the top frame's buy-gold message.
 */
using UnityEngine;

public class GrowthFundContent : MonoBehaviour
{
    public UIButton GotoBuyGoldBtn;
    public UILabel BuyGoldLabel;
    public UILabel[] InfoArray;


    // Use this for initialization
    void Start()
    {
        // Replaces the "<$t>" placeholder with GrowthFund4.
        InfoArray[0].text = CommonData.Instance.TranslatedString(5012023).Replace("<$t>", CommonData.Instance.GameSettings.GrowthFund4.ToString());
        // The loop bound depends on the array length. With 12 labels, i runs from 1 to 8 with IDs
        // 5012024 to 5012031, and the assignments below then set entries 6 to 11. The array needs
        // at least 12 entries.
        for (int i=1; i<InfoArray.Length -3; i++)
        {
            InfoArray[i].text = CommonData.Instance.TranslatedString(5012023 + i);
        }
        InfoArray[6].text = CommonData.Instance.GameSettings.GrowthFund1.ToString();
        InfoArray[7].text = CommonData.Instance.GameSettings.GrowthFund2.ToString();
        InfoArray[8].text = CommonData.Instance.GameSettings.GrowthFund3.ToString();
        InfoArray[9].text = CommonData.Instance.TranslatedString(5012029);
        InfoArray[10].text = CommonData.Instance.TranslatedString(5012032);
        InfoArray[11].text = CommonData.Instance.GameSettings.GrowthFund5.ToString();
        BuyGoldLabel.text = CommonData.Instance.TranslatedString(5012022);

        EventDelegate.Add(GotoBuyGoldBtn.onClick,BuyGold);
    }
    private void BuyGold()
    {
        Main.Instance.topFrame.BuyGoldMessage(null);
    }
}
