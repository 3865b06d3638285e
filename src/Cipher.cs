/*
 * Encrypts and decrypts strings as UTF-8 bytes with AES in CBC mode and PKCS7 padding. It uses one
 * shared AesManaged that is built on first use from constant key and IV strings. Each call creates
 * a fresh encryptor or decryptor from that instance.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class Cipher
{
    // 128bit固定
    private const int AES_KEY_SIZE = 128;
    private const int AES_BLOCK_SIZE = 128;
    /// <summary>
    /// The UTF-8 bytes of the IV and of the key must come to 16 bytes each to match the 128-bit
    /// sizes set below.
    /// </summary>
    private const string AES_IV = "PLACEHOLDER_IV00";
    private const string AES_KEY = "PLACEHOLDER_KEY0";
    private static AesManaged aes;

    private static AesManaged Get()
    {
        // The instance is configured once and then reused by every later call.
        if (aes == null)
        {
            SetAesConfig();
        }

        return aes;
    }

    private static void SetAesConfig()
    {
        aes = new AesManaged();

        // 128 bit で固定（他は128bit以上に設定する際指定する必要あり・・・）
        aes.KeySize = AES_KEY_SIZE;
        aes.BlockSize = AES_BLOCK_SIZE;

        // CBCにしておく。
        aes.Mode = CipherMode.CBC;

        // ivとkeyを設定する
        aes.IV = Encoding.UTF8.GetBytes(AES_IV);
        aes.Key = Encoding.UTF8.GetBytes(AES_KEY);

        // byte配列の長さが合わずに暗号化する必要があるときの詰め方の指定
        aes.Padding = PaddingMode.PKCS7;
    }

    public static byte[] Encrypt(string text)
    {
        // 渡された文字列をAESで暗号化してbyte配列にする
        byte[] encrypt = Encoding.UTF8.GetBytes(text);

        // 暗号化された結果が出力される
        return Cipher.Get().CreateEncryptor().TransformFinalBlock(encrypt, 0, encrypt.Length);
    }

    public static string Decrypt(byte[] encrypted)
    {
        // 結果受け取り先
        byte[] decrypted = Cipher.Get().CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);

        // byteからstringに戻して返却する
        return Encoding.UTF8.GetString(decrypted);
    }
}
