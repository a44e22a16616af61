using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Purchase orders still waiting for the server's verification, kept in PlayerPrefs so that they
/// can be resumed after a restart, plus one shared retry counter.
/// </summary>
public static class OrderDataCache
{
    private const string OrdersKey = "OrderDataCache";
    private const string CountKey = "OrderDataCacheCount";
    private const int MaxCount = 15;

    /// <summary>
    /// Seconds to wait before verifying an order (debug builds only); 0 verifies at once.
    /// </summary>
    public static float DelayTime = 0f;

    /// <summary>
    /// The cached orders, key to value, oldest first.
    /// </summary>
    public static Dictionary<string, string> GetOrders()
    {
        var orders = new Dictionary<string, string>();
        string saved = PlayerPrefs.GetString(OrdersKey, string.Empty);
        foreach (string line in saved.Split('\n'))
        {
            int sep = line.IndexOf('=');
            if (sep <= 0)
                continue;
            orders[line.Substring(0, sep)] = line.Substring(sep + 1);
        }
        return orders;
    }

    /// <summary>
    /// Keys and values must hold no '=' before the value nor line breaks (a hex key and a base64
    /// value do not).
    /// </summary>
    public static void AddOrder(string key, string value)
    {
        var orders = GetOrders();
        orders.Remove(key);
        orders[key] = value;
        _Save(orders);
    }

    public static void RemoveOrder(string key)
    {
        var orders = GetOrders();
        if (orders.Remove(key))
            _Save(orders);
    }

    public static void ResetCount()
    {
        PlayerPrefs.SetInt(CountKey, MaxCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses up one retry; true once none is left.
    /// </summary>
    public static bool MinusCountAndTestZero()
    {
        int count = PlayerPrefs.GetInt(CountKey, MaxCount) - 1;
        PlayerPrefs.SetInt(CountKey, count);
        PlayerPrefs.Save();
        return count <= 0;
    }

    private static void _Save(Dictionary<string, string> orders)
    {
        var sb = new StringBuilder();
        foreach (var pair in orders)
            sb.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
        PlayerPrefs.SetString(OrdersKey, sb.ToString());
        PlayerPrefs.Save();
    }
}
