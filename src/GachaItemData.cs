/*
 * Holds one gacha entry: its ID, type, fee type name and a list of quantity-price pairs.
 */
using System.Collections.Generic;

public class GachaItemData
{
    public struct FeeData
    {
        public FeeData(int n, int p)
        {
            num = n;
            price = p;
        }

        public int num;
        public int price;
    }

    public int gachaID = 0;
    public Game.GachaType type;
    public string feeType = string.Empty;
    public List<FeeData> fees = new List<FeeData>();
}
