using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A table of rows read by row number and column name. The rows are JSON objects
/// ([{"id":1,"name":"a"}, ...]); a table may also come as a header row of column names followed
/// by rows of values ([["id","name"],[1,"a"], ...]). A null list is an empty table.
/// </summary>
public class JsonTable
{
	List<CJsonValue> m_Rows = new List<CJsonValue>();

	public JsonTable(List<object> table)
	{
		if (table == null || table.Count == 0)
			return;
		IList header = table[0] as IList;
		if (header != null && IsHeader(header))
		{
			for (int i = 1; i < table.Count; ++i)
			{
				IList values = table[i] as IList;
				Dictionary<string, object> row = new Dictionary<string, object>();
				for (int c = 0; c < header.Count; ++c)
					row[header[c] as string] = (values != null && c < values.Count) ? values[c] : null;
				m_Rows.Add(new CJsonValue(row));
			}
		}
		else
		{
			foreach (object row in table)
				m_Rows.Add(new CJsonValue(row));
		}
	}

	public JsonTable(string json)
		: this(CJsonValue.GetList(json))
	{
	}

	public int Count
	{
		get { return m_Rows.Count; }
	}

	public bool Contains(int row, string column)
	{
		return row >= 0 && row < m_Rows.Count && m_Rows[row].Contains(column);
	}

	public T Get<T>(int row, string column)
	{
		if (row < 0 || row >= m_Rows.Count)
			return default(T);
		return m_Rows[row].Get<T>(column);
	}

	static bool IsHeader(IList header)
	{
		foreach (object name in header)
		{
			if (!(name is string))
				return false;
		}
		return true;
	}
}
