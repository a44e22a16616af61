using System;
using System.Security.Cryptography;
using System.Text;

namespace GLib
{
    /// <summary>
    /// MD5 工具
    /// </summary>
    public static class GUtMd5
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes as 32 lowercase hex digits.
        /// </summary>
        public static string GetMD5Hash(string sText)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sText ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                for (int i = 0; i < hash.Length; ++i)
                {
                    sb.Append(hash[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}
