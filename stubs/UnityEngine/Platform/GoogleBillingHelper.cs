// Stands in for Google Play billing as the game's Java billing helper (iabWrapper) reaches it: the helper answers
// through UnitySendMessage to the object named at its creation, on the next frame. The billing service sets up and
// owns no earlier purchase; a product asked about is listed with no price of its own ("-1": the game keeps its server's);
// no purchase is paid (the helper reports it failed, nothing charged).
using System;
using System.Text;

namespace UnityEngine
{
	internal sealed class GoogleBillingHelper
	{
		// Google's billing response code for a failed purchase (BILLING_RESPONSE_RESULT_ERROR)
		const int PurchaseError = 6;

		readonly string m_Receiver;

		public GoogleBillingHelper(string receiver)
		{
			m_Receiver = receiver;
			Send("jcbOnIabSetupFinishedListener", "{\"ret\":\"true\"}");
		}

		public void Call(string method, object[] args)
		{
			switch (method)
			{
				case "queryInventory":
					Send("jcbOnQueryInventoryFinished", "{\"ret\":true,\"inventory\":{\"sku\":[],\"purchase\":[]}}");
					break;
				case "queryProducts":
					string sku = "{\"productId\":\"" + args[0] + "\",\"price\":\"-1\"}";
					Send("jcbOnQueryProductFinished", "{\"ret\":true,\"inventory\":{\"sku\":[{\"JsData\":\""
						+ Convert.ToBase64String(Encoding.UTF8.GetBytes(sku)) + "\"}],\"purchase\":[]}}");
					break;
				case "purchase":
					Send("jcbOnIabPurchaseFinished", "{\"ret\":false,\"productID\":\"" + args[0] + "\",\"purchaseJs\":\"\",\"sign\":\"\",\"responseCode\":" + PurchaseError + "}");
					break;
			}
		}

		void Send(string method, string message)
		{
			EngineLoop.Post(() =>
			{
				GameObject receiver = GameObject.Find(m_Receiver);
				if (receiver != null)
					receiver.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
			});
		}
	}
}
