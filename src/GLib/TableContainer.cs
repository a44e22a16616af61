using System;
using System.Collections.Generic;

/// <summary>
/// 表数据容器
/// 
/// A keyed store of a table's entries that can also hold rows not built yet. In fast-load mode a
/// table only registers where each key's row lies in its text (RegLine); the first lookup of such
/// a key calls MakeEntryFun with the key and the registered {line, start, end} and keeps what it
/// returns. Lookups see built and registered keys alike.
/// </summary>
public class TableContainer<TKey, TValue>
{
    public delegate TValue FnMakeEntry(TKey key, int[] lineno);

    // 行号到实例的生成函数
    public FnMakeEntry MakeEntryFun;

    private Dictionary<TKey, TValue> m_Data = new Dictionary<TKey, TValue>();
    private Dictionary<TKey, int[]> m_Lines = new Dictionary<TKey, int[]>();
    // 所有键, 按第一次出现的顺序
    private List<TKey> m_Keys = new List<TKey>();

    /// <summary>
    /// Registers the line of a key that is built later. The first registration of a key wins,
    /// and a key that already has an entry is left alone.
    /// </summary>
    public void RegLine(TKey key, int iLine, int iStart, int iEnd)
    {
        if (m_Data.ContainsKey(key) || m_Lines.ContainsKey(key))
        {
            return;
        }

        m_Lines.Add(key, new int[] { iLine, iStart, iEnd });
        m_Keys.Add(key);
    }

    public void Add(TKey key, TValue value)
    {
        if (m_Lines.ContainsKey(key))
        {
            throw new ArgumentException("An item with the same key has already been added: " + key);
        }

        m_Data.Add(key, value);
        m_Keys.Add(key);
    }

    public bool ContainsKey(TKey key)
    {
        return m_Data.ContainsKey(key) || m_Lines.ContainsKey(key);
    }

    /// <summary>
    /// Builds a registered entry on first use. Without MakeEntryFun a registered key reads as
    /// missing.
    /// </summary>
    public bool TryGetValue(TKey key, out TValue value)
    {
        if (m_Data.TryGetValue(key, out value))
        {
            return true;
        }

        int[] lineno;
        if (m_Lines.TryGetValue(key, out lineno) && MakeEntryFun != null)
        {
            value = MakeEntryFun(key, lineno);
            m_Lines.Remove(key);
            m_Data[key] = value;
            return true;
        }

        value = default(TValue);
        return false;
    }

    public TValue this[TKey key]
    {
        get
        {
            TValue value;
            if (!TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("The key is not in the table: " + key);
            }

            return value;
        }
        set
        {
            if (!m_Data.ContainsKey(key) && !m_Lines.ContainsKey(key))
            {
                m_Keys.Add(key);
            }

            m_Lines.Remove(key);
            m_Data[key] = value;
        }
    }

    public int Count
    {
        get { return m_Keys.Count; }
    }

    public List<TKey> Keys
    {
        get { return new List<TKey>(m_Keys); }
    }

    /// <summary>
    /// Builds every entry that is still only registered.
    /// </summary>
    public List<TValue> Values
    {
        get
        {
            List<TValue> values = new List<TValue>(m_Keys.Count);
            for (int i = 0; i < m_Keys.Count; ++i)
            {
                TValue value;
                if (TryGetValue(m_Keys[i], out value))
                {
                    values.Add(value);
                }
            }

            return values;
        }
    }
}
