/// <summary>
/// Post data of the untyped requests (MessageHandler.Send); each public field is sent under its
/// own name.
/// </summary>
public class MsgData
{
	public class GeneralIntMsg
	{
		/// <summary>
		/// Renaming any field in these classes changes the key the server receives.
		/// </summary>
		public int id;
		public GeneralIntMsg(int id) { this.id = id; }
	}

	public class bool_type
	{
		public bool result;
		public bool_type(bool result) { this.result = result; }
	}

	public class int_int_type
	{
		public int index;
		public int shopid;
		/// <summary>
		/// Constructors only copy their arguments; no range or validity checks are made.
		/// </summary>
		public int_int_type(int index, int shopid) { this.index = index; this.shopid = shopid; }
	}

	public class group_item_type
	{
		public int group;
		public int item;
		public group_item_type(int group, int item) { this.group = group; this.item = item; }
	}

	public class shop_itemid_type
	{
		public int shop;
		public int itemid;
		public shop_itemid_type(int shop, int itemid) { this.shop = shop; this.itemid = itemid; }
	}

	public class shop_itemid_num_type
	{
		public int shop;
		public int itemid;
		/// <summary>
		/// num is passed on as given; zero or negative counts are not rejected here.
		/// </summary>
		public int num;
		public shop_itemid_num_type(int shop, int itemid, int num) { this.shop = shop; this.itemid = itemid; this.num = num; }
	}
}
