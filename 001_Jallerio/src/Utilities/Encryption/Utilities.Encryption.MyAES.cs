/*
 * Symmetric encryption helpers that use RijndaelManaged with one built-in key and IV. The string
 * pair encodes text as UTF-8, pads with PKCS7 and exchanges Base64 text. The byte pair pads with
 * zeros and works on raw arrays. Data must go back through the matching pair, because the two
 * padding modes differ.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Utilities.Encryption
{
    public static class MyAES
    {
        /// <summary>
        /// With KeySize and BlockSize both 256, the key and IV must each encode to exactly 32
        /// bytes, or setting Key or IV, or creating the transform, throws. The string methods
        /// encode them as ASCII and the byte methods as UTF-8; the two agree only while the
        /// constants hold ASCII characters alone.
        /// </summary>
        private const string sKy = "PLACEHOLDER_AES_KEY_32_BYTES_XXX";
        private const string sIV = "PLACEHOLDER_AES_IV_32_BYTES_XXXX";

        // Key size. Can be 128, 192, or 256
        // 共有鍵長
        private const int KeySize = 256;

        // Block size. Can be 128, 192, or 256
        // ブロックサイズ
        private const int BlockSize = 256;

        /// <summary>Encrypt </summary>
        /// <param name="Input">入力したデータ</param>
        public static string Encrypt( string Input )
        {
            // A 256-bit block makes this Rijndael with 32-byte blocks instead of 16-byte AES
            // blocks, so only a decryptor set to the same block size can read the ciphertext. Mode
            // stays at its default, CBC.
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = KeySize;
            aes.BlockSize = BlockSize;
            // possible: https://msdn.microsoft.com/ja-jp/library/system.security.cryptography.paddingmode.aspx
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.ASCII.GetBytes( sKy );
            aes.IV = Encoding.ASCII.GetBytes( sIV );

            var encrypt = aes.CreateEncryptor( aes.Key, aes.IV );
            byte[] encrypted = null;
            using( MemoryStream mStream = new MemoryStream() )
            {
                using( CryptoStream ctStream = new CryptoStream( mStream, encrypt, CryptoStreamMode.Write ) )
                {
                    byte[] toEncrypt = Encoding.UTF8.GetBytes( Input );
                    ctStream.Write( toEncrypt, 0, toEncrypt.Length );
                }
                // ToArray runs after the inner using has disposed the CryptoStream, which writes
                // the final padded block; reading any earlier would miss that block. Ten UTF-8
                // bytes pad to one 32-byte block, which Base64 turns into 44 characters.
                encrypted = mStream.ToArray();
            }

            var enc = Convert.ToBase64String( encrypted );

            return enc;
        }
        
        /// <summary>Encrypt </summary>
        /// <param name="binData">入力したデータ</param>
        public static byte[] Encrypt(byte[] binData)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.Padding = PaddingMode.Zeros;
            aes.Mode = CipherMode.CBC;            
            aes.KeySize = KeySize;
            aes.BlockSize = BlockSize;
            byte[] symKyByte = new Byte[0];
            byte[] symAlgIVByte = new Byte[0];
            symKyByte = Encoding.UTF8.GetBytes(sKy);
            symAlgIVByte = Encoding.UTF8.GetBytes(sIV);
            ICryptoTransform encryptor = aes.CreateEncryptor(symKyByte, symAlgIVByte);
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);                           
            byte[] toEncrypt = binData;
            csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
            // FlushFinalBlock writes the zero-padded last block before ToArray runs. A 40-byte
            // input comes out as 64 bytes.
            csEncrypt.FlushFinalBlock();//後処理用
            byte[] encrypted = msEncrypt.ToArray();
            return encrypted;
        }

        /// <summary>Decrypt </summary>
        /// <param name="Input">入力したデータ</param>
        public static string Decrypt( string Input )
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = KeySize;
            aes.BlockSize = BlockSize;
            aes.Mode = CipherMode.CBC;
            // possible: https://msdn.microsoft.com/ja-jp/library/system.security.cryptography.paddingmode.aspx
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.ASCII.GetBytes( sKy );
            aes.IV = Encoding.ASCII.GetBytes( sIV );

            var decrypt = aes.CreateDecryptor();
            byte[] decrypted = null;
            using( MemoryStream mStream = new MemoryStream() )
            {
                using( CryptoStream ctStream = new CryptoStream( mStream, decrypt, CryptoStreamMode.Write ) )
                {
                    // Invalid Base64 throws FormatException here. A wrong key or damaged data
                    // fails the PKCS7 check when the CryptoStream is disposed.
                    byte[] toDecrypt = Convert.FromBase64String( Input );
                    ctStream.Write( toDecrypt, 0, toDecrypt.Length );
                }
                decrypted = mStream.ToArray();
            }

            var cleartext = Encoding.UTF8.GetString( decrypted );

            return cleartext;
        }
        
        /// <summary>Decrypt</summary>
        /// <returns>The decrypt.</returns>
        /// <param name="binData">Bin data.</param>
        public static byte[] Decrypt(byte[] binData)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.Padding = PaddingMode.Zeros;
            aes.Mode = CipherMode.CBC;            
            aes.KeySize = KeySize;
            aes.BlockSize = BlockSize;
            byte[] symKyByte = new Byte[0];
            byte[] symAlgIVByte = new Byte[0];
            symKyByte = Encoding.UTF8.GetBytes(sKy);
            symAlgIVByte = Encoding.UTF8.GetBytes(sIV);
            ICryptoTransform encryptor = aes.CreateDecryptor(symKyByte, symAlgIVByte);
            byte[] decrypted = binData;
            // The buffer has the ciphertext's length, which is the plaintext rounded up to whole
            // 32-byte blocks. Zero padding therefore stays at the end of the result and cannot be
            // told apart from trailing zeros in the original data.
            byte[] byteData = new Byte[decrypted.Length];
            MemoryStream msEncrypt = new MemoryStream(decrypted);
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Read);
            csEncrypt.Read(byteData, 0, byteData.Length);
            return byteData;
        }
    }
}
