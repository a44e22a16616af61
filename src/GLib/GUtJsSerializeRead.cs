/*
 * Reads typed values from a JSONObject by field name. Each Serialize overload first fetches the
 * field through _Field, which turns a missing field or a JSON null into null. The integer reads
 * share _ReadLong, which accepts numbers, numeric text and booleans, while the float, bool and
 * string reads convert between kinds case by case. The Read helpers wrap Serialize with a default
 * that is kept when the read fails. The static hex helpers convert text to and from the hex of its
 * UTF-8 bytes.
 */
using System;
using System.Globalization;
using System.Text;

namespace GLib
{
    /// <summary>
    /// JSON 读取: Serialize copies the named field of JsonData into the value and returns true; a
    /// field that is missing, null or of a kind that can't be read as that type leaves the value
    /// as it was and returns false. Numbers may arrive as text and text as numbers.
    /// </summary>
    public class GUtJsSerializeRead : GUtJsSerializer
    {
        public GUtJsSerializeRead()
            : base(null)
        {
        }

        public GUtJsSerializeRead(JSONObject jsonData)
            : base(jsonData)
        {
        }

        public override bool WriteMode
        {
            get { return false; }
        }

        public override bool Serialize(string sName, ref int iValue)
        {
            long lValue;
            if (!_ReadLong(_Field(sName), out lValue))
            {
                return false;
            }

            // In the default unchecked context only the low 32 bits are kept, so 4294967297 reads
            // as 1 and 2147483648 reads as -2147483648.
            iValue = (int)lValue;
            return true;
        }

        public override bool Serialize(string sName, ref long lValue)
        {
            long lRead;
            if (!_ReadLong(_Field(sName), out lRead))
            {
                return false;
            }

            lValue = lRead;
            return true;
        }

        public override bool Serialize(string sName, ref float fValue)
        {
            JSONObject field = _Field(sName);
            if (field == null)
            {
                return false;
            }

            float fRead;
            switch (field.type)
            {
                case JSONObject.Type.NUMBER:
                    fValue = field.n;
                    return true;

                case JSONObject.Type.STRING:
                    // Text is parsed with the invariant culture, so "1.5" reads as 1.5 on any
                    // device locale, and "1,5" fails.
                    if (float.TryParse(field.str, NumberStyles.Float, CultureInfo.InvariantCulture, out fRead))
                    {
                        fValue = fRead;
                        return true;
                    }
                    return false;

                case JSONObject.Type.BOOL:
                    // true reads as 1 and false as 0; objects and arrays fall through and fail.
                    fValue = field.b ? 1.0f : 0.0f;
                    return true;
            }

            return false;
        }

        public override bool Serialize(string sName, ref bool bValue)
        {
            JSONObject field = _Field(sName);
            if (field == null)
            {
                return false;
            }

            switch (field.type)
            {
                case JSONObject.Type.BOOL:
                    bValue = field.b;
                    return true;

                case JSONObject.Type.NUMBER:
                    // Any nonzero number is true, for example 0.5 or -1.
                    bValue = (field.n != 0.0f);
                    return true;

                case JSONObject.Type.STRING:
                    // The text is trimmed and lowercased first, so " TRUE " reads as true and "0"
                    // as false; other text such as "yes" fails and leaves the value as it was.
                    string sText = (field.str ?? string.Empty).Trim().ToLowerInvariant();
                    if (sText == "true" || sText == "1")
                    {
                        bValue = true;
                        return true;
                    }
                    if (sText == "false" || sText == "0")
                    {
                        bValue = false;
                        return true;
                    }
                    return false;
            }

            return false;
        }

        public override bool Serialize(string sName, ref string sValue)
        {
            JSONObject field = _Field(sName);
            if (field == null)
            {
                return false;
            }

            switch (field.type)
            {
                case JSONObject.Type.STRING:
                    sValue = field.str;
                    return true;

                case JSONObject.Type.NUMBER:
                    // A whole number prints without a fraction when the long l equals the float n:
                    // 3 gives "3", and 2.5 gives "2.5" through the round-trip R format.
                    sValue = (field.l == field.n) ? field.l.ToString(CultureInfo.InvariantCulture) : field.n.ToString("R", CultureInfo.InvariantCulture);
                    return true;

                case JSONObject.Type.BOOL:
                    sValue = field.b ? "true" : "false";
                    return true;

                case JSONObject.Type.OBJECT:
                case JSONObject.Type.ARRAY:
                    // Objects and arrays come back as their printed JSON text.
                    sValue = field.print();
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any field that is present, a null one too, is handed over as it is.
        /// </summary>
        public override bool Serialize(string sName, ref JSONObject jsValue)
        {
            // Here HasField alone decides success; the null filter in _Field is not used.
            if (JsonData == null || !JsonData.HasField(sName))
            {
                return false;
            }

            jsValue = JsonData.GetField(sName);
            return true;
        }

        public string ReadString(string sName, string sDefault)
        {
            // A failed read leaves the default in place, so ReadString(name, "x") on a missing
            // field returns "x".
            string sValue = sDefault;
            Serialize(sName, ref sValue);
            return sValue;
        }

        public int ReadInteger(string sName, int iDefault)
        {
            int iValue = iDefault;
            Serialize(sName, ref iValue);
            return iValue;
        }

        public long ReadLong(string sName, long lDefault)
        {
            long lValue = lDefault;
            Serialize(sName, ref lValue);
            return lValue;
        }

        public float ReadFloat(string sName, float fDefault)
        {
            float fValue = fDefault;
            Serialize(sName, ref fValue);
            return fValue;
        }

        // 不存在时返回null
        public JSONObject ReadObject(string sName)
        {
            // A field that holds a JSON null comes back as its JSONObject, not as null.
            JSONObject jsValue = null;
            Serialize(sName, ref jsValue);
            return jsValue;
        }

        /// <summary>
        /// Names travel as the hex digits of their UTF-8 bytes ("e4bda0" is 你). Text that is not
        /// such hex (odd length or other characters) comes back unchanged; null stays null.
        /// </summary>
        public static string HexUTF8Decode(string sHex)
        {
            if (string.IsNullOrEmpty(sHex) || (sHex.Length % 2) != 0)
            {
                return sHex;
            }

            byte[] bytes = new byte[sHex.Length / 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each byte is built from two digits, high digit first, in either case: "4A" and
                // "4a" both give 74.
                int iHigh = _HexDigit(sHex[i * 2]);
                int iLow = _HexDigit(sHex[i * 2 + 1]);
                if (iHigh < 0 || iLow < 0)
                {
                    // One bad digit anywhere makes the whole input come back unchanged, with no
                    // partial decode.
                    return sHex;
                }

                bytes[i] = (byte)((iHigh << 4) | iLow);
            }

            // Bytes that are not valid UTF-8 decode to the replacement character.
            return Encoding.UTF8.GetString(bytes);
        }

        // UTF-8 字节的十六进制 (小写)
        public static string UTF8HexEncode(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return sText;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(sText);
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each byte becomes two lowercase digits, so "AB" encodes as "4142", and
                // HexUTF8Decode turns that back into "AB".
                sb.Append(bytes[i].ToString("x2"));
            }

            return sb.ToString();
        }

        private static int _HexDigit(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        // 取字段, 不存在或为null时返回null
        private JSONObject _Field(string sName)
        {
            if (JsonData == null)
            {
                return null;
            }

            JSONObject field = JsonData.GetField(sName);
            // A missing field and a JSON null both become null, and every typed read treats null
            // as a failure.
            return (field == null || field.type == JSONObject.Type.NULL) ? null : field;
        }

        private static bool _ReadLong(JSONObject field, out long lValue)
        {
            lValue = 0;
            if (field == null)
            {
                return false;
            }

            switch (field.type)
            {
                case JSONObject.Type.NUMBER:
                    lValue = field.l;
                    return true;

                case JSONObject.Type.STRING:
                    double dValue;
                    string sText = (field.str ?? string.Empty).Trim();
                    // Integer text is tried first so the full long precision is kept; text such as
                    // "12.9" or "1e3" then goes through double and is truncated toward zero,
                    // giving 12 and 1000.
                    if (long.TryParse(sText, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
                    {
                        return true;
                    }
                    if (double.TryParse(sText, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                    {
                        lValue = (long)dValue;
                        return true;
                    }
                    return false;

                case JSONObject.Type.BOOL:
                    lValue = field.b ? 1 : 0;
                    return true;
            }

            return false;
        }
    }
}
