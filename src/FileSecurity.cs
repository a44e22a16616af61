/*
 * Writes an ASCII string to a file encrypted with DES, and reads such a file back as text. Both
 * directions turn the same key string into ASCII bytes and use them as both key and IV, so a file
 * only decrypts with the key string it was written with.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class FileSecurity
{
    public FileSecurity ()
    {
    }

    public static void EncryptTextToFile( string text, string sOutputFilename, string sKey)
    {
        FileStream fStream = new FileStream(sOutputFilename, FileMode.Create, FileAccess.Write);
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();

        // DES needs exactly 8 bytes here, so the key string must be 8 ASCII characters; the same
        // bytes also serve as the IV.
        desProvider.Key = Encoding.ASCII.GetBytes(sKey);
        desProvider.IV = Encoding.ASCII.GetBytes(sKey);

        ICryptoTransform encryterService = desProvider.CreateEncryptor();
        CryptoStream cStream     = new CryptoStream(fStream, encryterService, CryptoStreamMode.Write);

        byte[] ascArray = Encoding.ASCII.GetBytes(text);
        cStream.Write(ascArray, 0, ascArray.Length);

        cStream.Close();
        fStream.Close();
    }

    public static string DecryptTextFromFile(string fileName, string sKey)
    {
        string text = string.Empty;

        // A missing file yields an empty string rather than an exception.
        if (File.Exists(fileName)) {
            DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
            desProvider.Key = Encoding.ASCII.GetBytes(sKey);
            desProvider.IV = Encoding.ASCII.GetBytes(sKey);

            FileStream fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            ICryptoTransform encryptorService = desProvider.CreateDecryptor();
            CryptoStream cStream = new CryptoStream(fStream, encryptorService, CryptoStreamMode.Read);

            StreamReader sr = new StreamReader(cStream, Encoding.ASCII);
            text = sr.ReadToEnd();
            sr.Close();
            cStream.Close();

            fStream.Close();
        }

        return text;
    }
}
