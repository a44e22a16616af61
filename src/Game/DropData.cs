/*
 * Holds one row of the drop table, read from six integer columns in a fixed order.
 */
namespace Game
{
    public sealed class DropData : GUtEntry
    {
    	int dropGeneralId;
		int generalId;
		int lv;
		int dropRate;
		int addRate;
		int mustDrop;
		 	
        public DropData() : base()
        {
        	this.dropGeneralId = 0;
		 	// Going through the properties has the same effect as writing the fields, since these
		 	// setters only store the value.
		 	this.GeneralId = 0;
		 	this.lv = 0;
		 	this.dropRate = 0;
		 	this.AddRate = 0;
		 	this.mustDrop = 0;
        }

        /// <summary>
        /// 掉落组ID
        /// </summary>
        public int DropGeneralID
        {
            get { return dropGeneralId; }
            set { dropGeneralId = value; }
        }
        /// <summary>
        /// 掉落内容Id
        /// </summary>
        public int GeneralId
        {
            get { return generalId; }
            set { generalId = value; }
        }
        /// <summary>
        /// 掉落类型
        /// </summary>
        public int LV
        {
            get { return lv; }
            set { lv = value; }
        }
        /// <summary>
        /// 掉落权重
        /// </summary>
        public int DropRate
        {
            get { return dropRate; }
            set { dropRate = value; }
        }
        /// <summary>
        /// 掉落权重增长
        /// </summary>
        public int AddRate
        {
            get { return addRate; }
            set { addRate = value; }
        }

        /// <summary>
        /// 必掉品阶
        /// </summary>
        public int MustDrop
        {
            get { return mustDrop; }
            set { mustDrop = value; }
        }

        public override void Serialize(string[] row)
        {                
            // Columns 0 to 5 fill, in order, the group ID, content ID, LV, DropRate, AddRate and
            // MustDrop. Reordering these lines changes which column lands in which field.
            int i = -1;
		 	this.dropGeneralId = this._ToInt32(row, ++i, 0);
		 	this.GeneralId = this._ToInt32(row, ++i, 0);
		 	this.lv = this._ToInt32(row, ++i, 0);
		 	this.dropRate = this._ToInt32(row, ++i, 0);
		 	this.AddRate = this._ToInt32(row, ++i, 0);
		 	this.mustDrop = this._ToInt32(row, ++i, 0);
        }
    }
}
