// Config text format (Resources "Config/Config", read by GameApp._LoadConfig):
//
//   # a comment line (also "; ..." or "// ..."); blank lines are skipped
//   Mode = Dev                     key = value, in the global part before any block
//   Flags = FlagA, FlagB           a list: items split at commas and blanks; repeated lines add up
//   [Dev]                          starts the block that SelectBlock("Dev") picks
//   GameUrl = http://127.0.0.1:8080/
//   Debug = true                   bool: true/false, yes/no, on/off or 1/0
//
// Only whole lines are comments, so values may hold '#' and "//" (URLs). Spaces around keys and
// values are trimmed; a value wrapped in double quotes keeps what is inside them. Keys and block
// names ignore case. A lookup searches the selected block first and then the global part; for a
// single value the last line wins.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GLib
{
    /// <summary>
    /// 配置文件读取
    /// </summary>
    public class GUtConfiguration
    {
        // 块名 -> (键 -> 所有取值), 全局部分的块名为空
        private Dictionary<string, Dictionary<string, List<string>>> m_Blocks = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.OrdinalIgnoreCase);

        // 当前块
        private string m_sBlock = string.Empty;

        /// <summary>
        /// Adds the lines of a config text; it may be called again with more text.
        /// </summary>
        public void AppendString(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return;
            }

            string sBlock = string.Empty;
            string[] lines = sText.Split('\n');

            for (int i = 0; i < lines.Length; ++i)
            {
                string sLine = lines[i].Trim().TrimStart('\uFEFF');

                if (sLine.Length == 0 || sLine[0] == '#' || sLine[0] == ';' || sLine.StartsWith("//"))
                {
                    continue;
                }

                if (sLine[0] == '[' && sLine[sLine.Length - 1] == ']')
                {
                    sBlock = sLine.Substring(1, sLine.Length - 2).Trim();
                    continue;
                }

                int iEqual = sLine.IndexOf('=');
                if (iEqual <= 0)
                {
                    continue;
                }

                string sKey = sLine.Substring(0, iEqual).Trim();
                string sValue = sLine.Substring(iEqual + 1).Trim();
                if (sValue.Length >= 2 && sValue[0] == '"' && sValue[sValue.Length - 1] == '"')
                {
                    sValue = sValue.Substring(1, sValue.Length - 2);
                }

                _Values(sBlock, sKey, true).Add(sValue);
            }
        }

        /// <summary>
        /// Picks the block later lookups search before the global part; an empty name picks none.
        /// </summary>
        public void SelectBlock(string sBlock)
        {
            m_sBlock = sBlock ?? string.Empty;
        }

        /// <summary>
        /// The items of every line of the key, in the selected block if it has the key, otherwise
        /// in the global part; an empty list when neither has it.
        /// </summary>
        public List<string> GetParams(string sKey)
        {
            List<string> result = new List<string>();
            List<string> values = _Find(sKey);

            if (values != null)
            {
                foreach (string sValue in values)
                {
                    foreach (string sItem in sValue.Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        result.Add(sItem);
                    }
                }
            }

            return result;
        }

        public string GetExt(string sKey, string sDefault)
        {
            List<string> values = _Find(sKey);
            return (values != null) ? values[values.Count - 1] : sDefault;
        }

        /// <summary>
        /// The value converted to T (bool, enum or any number type); the default when the key is
        /// missing or the text doesn't convert.
        /// </summary>
        public T GetExt<T>(string sKey, T defaultValue)
        {
            List<string> values = _Find(sKey);
            if (values == null)
            {
                return defaultValue;
            }

            string sValue = values[values.Count - 1];

            try
            {
                if (typeof(T) == typeof(bool))
                {
                    bool bValue;
                    return _ToBool(sValue, out bValue) ? (T)(object)bValue : defaultValue;
                }

                if (typeof(T).IsEnum)
                {
                    return (T)Enum.Parse(typeof(T), sValue, true);
                }

                return (T)Convert.ChangeType(sValue, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static bool _ToBool(string sValue, out bool bValue)
        {
            switch (sValue.Trim().ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "on":
                case "1":
                    bValue = true;
                    return true;

                case "false":
                case "no":
                case "off":
                case "0":
                    bValue = false;
                    return true;
            }

            bValue = false;
            return false;
        }

        // 先查当前块, 再查全局
        private List<string> _Find(string sKey)
        {
            List<string> values = null;
            if (m_sBlock.Length > 0)
            {
                values = _Values(m_sBlock, sKey, false);
            }

            return values ?? _Values(string.Empty, sKey, false);
        }

        private List<string> _Values(string sBlock, string sKey, bool bCreate)
        {
            Dictionary<string, List<string>> block;
            if (!m_Blocks.TryGetValue(sBlock, out block))
            {
                if (!bCreate)
                {
                    return null;
                }

                block = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                m_Blocks.Add(sBlock, block);
            }

            List<string> values;
            if (!block.TryGetValue(sKey, out values) && bCreate)
            {
                values = new List<string>();
                block.Add(sKey, values);
            }

            return values;
        }
    }
}
