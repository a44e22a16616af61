using System.Collections.Generic;

/// <summary>
/// A TStore receipt check result, as TStoreReceiptParse reads it from the receipt JSON.
/// </summary>
public class TStoreReceipt
{
	public class Product
	{
		public string log_time;
		public string appid;
		public string product_id;
		public int charge_amount;
		public string tid;
		public string detail_pname;
		public string bp_info;
	}

	public int status;
	public string detail;
	public string message;
	public int count;
	public List<Product> product = new List<Product>();
}
