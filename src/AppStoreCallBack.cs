/*
 * Holds the delegate slots for store results; AndroidStoreManger calls its purchase and query
 * slots once, then clears them.
 */
using UnityEngine;
using System.Collections.Generic;


public class AppStoreCallBack
{
  public delegate void PurchaseHanlder(Dictionary<string, string> param, string error);

  public PurchaseHanlder PurchaseCallback;

  public delegate void VerifyHanlder(Dictionary<string, string> param);

  public VerifyHanlder VerifyCallback;

  public delegate void QueryHanlder(string error);

  public QueryHanlder QueryCallback;
}
