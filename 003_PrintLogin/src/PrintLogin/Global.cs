/*
 * Reads and writes single keys in an INI-style text file made of [Section] headers and key=value
 * lines, and each write rewrites the whole file. It also turns a password into the Base64 form of
 * its DES encryption under a fixed key and IV, so the same text always gives the same string.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Encrypt;

namespace PrintLogin
{
    /// <summary>
    /// argument.config 讀寫（[Section] 與 key=value 行）及密碼加密。
    /// </summary>
    internal static class Global
    {
        /// <summary>
        /// The key and the IV are eight ASCII bytes each, which matches the DES key and block size.
        /// </summary>
        private static readonly byte[] EncryptKey = Encoding.ASCII.GetBytes("PrLogin8");
        private static readonly byte[] EncryptIV = Encoding.ASCII.GetBytes("PrLoginV");

        public static string GetArgumentConfig(string file, string section, string key)
        {
            if (!File.Exists(file)) return "";
            string current = null;
            // Section names and keys compare exactly and case-sensitively, and lines before the
            // first header belong to no section. The value is everything after the first '=',
            // trimmed, so "a = b=c" gives "b=c".
            foreach (string line in File.ReadAllLines(file))
            {
                string row = line.Trim();
                if (row.StartsWith("[") && row.EndsWith("]"))
                    current = row.Substring(1, row.Length - 2);
                else if (current == section && row.IndexOf('=') > 0 && row.Substring(0, row.IndexOf('=')).Trim() == key)
                    return row.Substring(row.IndexOf('=') + 1).Trim();
            }
            // A missing file, section or key all give an empty string.
            return "";
        }

        public static void SetArgumentConfig(string file, string section, string key, string value)
        {
            List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
            string current = null;
            int insertAt = -1;
            // insertAt tracks the line after the section's last non-empty line. With lines [A],
            // x=1, a blank line and [B], setting y in A inserts at index 2, before the blank line.
            for (int i = 0; i < lines.Count; i++)
            {
                string row = lines[i].Trim();
                if (row.StartsWith("[") && row.EndsWith("]"))
                {
                    current = row.Substring(1, row.Length - 2);
                    if (current == section) insertAt = i + 1;
                }
                else if (current == section && row.IndexOf('=') > 0 && row.Substring(0, row.IndexOf('=')).Trim() == key)
                {
                    // Only the first match is rewritten, as key=value without its old spacing.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(file, lines.ToArray());
                    return;
                }
                else if (current == section && row != "")
                    insertAt = i + 1;
            }
            // If the section is absent, the header and then the key are appended at the end of the
            // file.
            if (insertAt < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(file, lines.ToArray());
        }

        public static string EncryptText(string text)
        {
            Encryptor enc = new Encryptor(EncryptionAlgorithm.Des);
            // A preset IV keeps Encryptor from generating a random one. With the default PKCS7
            // padding, "abc" fills one 8-byte block, which becomes 12 Base64 characters.
            enc.IV = EncryptIV;
            return Convert.ToBase64String(enc.Encrypt(Encoding.UTF8.GetBytes(text), EncryptKey));
        }
    }
}
