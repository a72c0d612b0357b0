/*
 * Encrypts and decrypts strings with DES using the provider's defaults, CBC mode with PKCS7
 * padding, and uses the ASCII bytes of the key string as both key and IV. Ciphertext is carried as
 * uppercase hex, two characters per byte, and DESDecrypt reverses DESEncrypt when given the same
 * key.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SecurityManager
{
    /// <summary>
    /// Passed by RegisterManager to every encryption; it must yield exactly 8 ASCII bytes for DES.
    /// </summary>
    public const string c_Pss = "CHANGEME";

    ///DES加密  
    public static string DESEncrypt(string pToEncrypt, string sKey)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // DESDecrypt uses the same encoding, so the decrypted bytes map back to the original text.
        byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
        // The key string must give exactly 8 bytes or setting Key throws; the same bytes are also
        // used as the IV.
        des.Key = ASCIIEncoding.ASCII.GetBytes(sKey); //设置密钥及密钥向量 
        des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        StringBuilder ret = new StringBuilder();
        foreach (byte b in ms.ToArray())
        {
            // Each byte becomes two uppercase hex digits; for example, 0x0A gives "0A".
            ret.AppendFormat("{0:X2}", b);
        }
        return ret.ToString();
    }
    ///DES解密  
    public static string DESDecrypt(string pToDecrypt, string sKey)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // Reads the hex back two characters at a time, and an odd trailing character is ignored.
        byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
        for (int x = 0; x < pToDecrypt.Length / 2; x++)
        {
            int i = (System.Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
            inputByteArray[x] = (byte)i;
        }
        des.Key = ASCIIEncoding.ASCII.GetBytes(sKey); //设置密钥及密钥向量 
        des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        // FlushFinalBlock strips the padding and throws if the data or key do not match what
        // DESEncrypt produced.
        cs.FlushFinalBlock();
        return System.Text.Encoding.Default.GetString(ms.ToArray());
    }
}
