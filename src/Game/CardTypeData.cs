/*
 * Holds one row of the card type table, linking an item usage code to a group type.
 */
namespace Game
{
    public sealed class CardTypeData : GUtEntry
    {
    	int itemUsage;
		int groupType;
		 	
        public CardTypeData() : base()
        {
        	this.itemUsage = 0;
		 	this.groupType = 0;
        }

        public int ItemUsage
        {
            get { return itemUsage; }
            set { itemUsage = value; }
        }
        public int GroupType
        {
            get { return groupType; }
            set { groupType = value; }
        }

        public override void Serialize(string[] row)
        {                
            // Starting at -1 and pre-incrementing reads column 0 and then column 1, so the order
            // of these lines must match the column order.
            int i = -1;
		 	this.itemUsage = this._ToInt32(row, ++i, 0);
		 	this.groupType = this._ToInt32(row, ++i, 0);
        }
    }
}
