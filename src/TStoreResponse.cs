using System.Collections.Generic;

/// <summary>
/// One answer of the TStore plugin, as TStoreResponseParser reads it from the plugin's JSON.
/// </summary>
public class TStoreResponse
{
	public class Product
	{
		public string id;
		public string name;
		public string kind;
		public double price;
		public string type;
	}

	public class Result
	{
		public string code;
		public string message;
		public int count;
		public string txid;
		public string receipt;
		public List<Product> product = new List<Product>();
	}

	public string api_version;
	public string identifier;
	public string method;
	public Result result = new Result();
}
