/*
 * Hashes files to hex MD5 and encrypts or decrypts bytes and XML documents. The byte methods are
 * AES-CBC with PKCS7 padding in two pairs. One pair uses the UTF-8 bytes of a literal as its key,
 * and the other uses the MD5 digest of a literal string; both share one literal IV. Each Encrypt
 * method is reversed only by the Decrypt method that builds the same key. Encrypt and Decrypt wrap
 * the MD5-keyed pair with UTF-8 text and Base64. AESEncryptSystemConfig and AESDecryptSystemConfig
 * use XML Encryption to swap a document's whole root element for an EncryptedData element and
 * back, which Config.Open relies on.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Bribebex.Engine.AIRobot
{
    public class LicenseHelper
    {
        #region ***** visa验证相关 *****

        /// <summary>
        /// Hashes the whole file and returns 32 lowercase hex characters, two per digest byte via
        /// "x2". FileShare.Read lets other readers open the file meanwhile.
        /// </summary>
        public static string MD5(string fileName)
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            md5.Dispose();
            file.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        #endregion

        #region ***** AES加解密相关 *****

        /// <summary>
        /// AES方法内部实现的加密方法,密钥可以逆向，只能用于系统生成的加密数据解密
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] AESEncrypt(byte[] input)
        {
            // With CBC and PKCS7, the output is the input rounded up to the next 16-byte block,
            // plus a full block when the input is already aligned. For example, 20 bytes give 32,
            // and 32 bytes give 48.
            var myRijndael = new AesCryptoServiceProvider()
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
            };
            // Key and IV come from fixed literals, so AESDecrypt must build the identical arrays
            // to reverse this output.
            byte[] keyArray = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            var decryptor = myRijndael.CreateEncryptor(keyArray, ivArray);
            // The whole input is processed in one call. An empty input still yields one 16-byte
            // padding block.
            var sEncrypted = decryptor.TransformFinalBlock(input, 0, input.Length);
            decryptor.Dispose();
            myRijndael.Dispose();
            return sEncrypted;
        }

        /// <summary>
        /// 修改原AES方法的加密实现方式  密钥由私钥字符串的MD5值生成
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] AESEncryptUseSSLKey(byte[] input)
        {
            var myRijndael = new AesCryptoServiceProvider()
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
            };
            var md5 = new MD5CryptoServiceProvider();
            // The key is the 16-byte MD5 digest of a fixed string, which makes this AES-128
            // whatever that string's length. The IV literal is the same one AESEncrypt uses.
            byte[] keyArray = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("PRIVATE_KEY_PLACEHOLDER"));
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            var decryptor = myRijndael.CreateEncryptor(keyArray, ivArray);
            var sEncrypted = decryptor.TransformFinalBlock(input, 0, input.Length);
            decryptor.Dispose();
            myRijndael.Dispose();
            return sEncrypted;
        }

        /// <summary>
        /// AES方法内部实现的解密方法,密钥可以逆向，只能解密系统生成的加密数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] AESDecrypt(byte[] input)
        {
            var myRijndael = new AesCryptoServiceProvider()
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
            };
            byte[] keyArray = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            // Input that was not produced with this key and IV usually fails the PKCS7 padding
            // check here and throws CryptographicException.
            var decryptor = myRijndael.CreateDecryptor(keyArray, ivArray);
            var sEncrypted = decryptor.TransformFinalBlock(input, 0, input.Length);
            decryptor.Dispose();
            myRijndael.Dispose();
            return sEncrypted;
        }

        /// <summary>
        /// 修改原AES方法的解密实现方式  密钥由私钥字符串的MD5值生成
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] AESDecryptUserSSLKey(byte[] input)
        {
            var myRijndael = new AesCryptoServiceProvider()
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
            };
            var md5 = new MD5CryptoServiceProvider();
            // Must hash the same string as AESEncryptUseSSLKey; otherwise the derived key differs
            // and decryption fails or yields garbage.
            byte[] keyArray = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("PRIVATE_KEY_PLACEHOLDER"));
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            var decryptor = myRijndael.CreateDecryptor(keyArray, ivArray);
            var sEncrypted = decryptor.TransformFinalBlock(input, 0, input.Length);
            decryptor.Dispose();
            myRijndael.Dispose();
            return sEncrypted;
        }

        /// <summary>
        /// XML框架自带的AES加密方式
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static XmlDocument AESEncryptSystemConfig(string path)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            byte[] keyArray = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            // Assigning Key sets KeySize to the key's bit length, and that KeySize chooses the
            // EncryptionMethod URL below.
            SymmetricAlgorithm tdes = new RijndaelManaged() { Key = keyArray, IV = ivArray };
            var encryptXml = new EncryptedXml(doc);
            XmlElement elementToEncrypt = doc.DocumentElement;
            // Passing false encrypts the whole root element, not just its content, so the root
            // itself is what gets replaced.
            var data = encryptXml.EncryptData(elementToEncrypt, tdes, false);
            var encryptedData = new EncryptedData();
            encryptedData.Type = EncryptedXml.XmlEncElementUrl;
            //特定的类可以写入到CYPHER中    
            if (tdes is TripleDES)
            {
                encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncTripleDESUrl);
            }
            else if (tdes is DES)
            {
                encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncDESUrl);
            }
            else if (tdes is Rijndael)
            {
                if (tdes.KeySize == 128)
                {
                    encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES128Url);
                }
                else if (tdes.KeySize == 192)
                {
                    encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES128Url);
                }
                else if (tdes.KeySize == 256)
                {
                    encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);
                }
            }
            //数据放入到CypherValue中  完成数据填充    
            encryptedData.CipherData.CipherValue = data;
            // The root element is replaced by an EncryptedData element, which Config.Open detects
            // by name. Only the returned document changes; the caller must save it to update the
            // file.
            EncryptedXml.ReplaceElement(elementToEncrypt, encryptedData, false);
            return doc;
        }


        /// <summary>
        ///  XML框架自带的AES解密方式
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static XmlDocument AESDecryptSystemConfig(XmlDocument doc)
        {
            // Must match the literals in AESEncryptSystemConfig, or DecryptData cannot recover the
            // plaintext.
            byte[] keyArray = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
            byte[] ivArray = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            SymmetricAlgorithm tdes = new RijndaelManaged() { Key = keyArray, IV = ivArray };
            XmlElement encryType = doc.DocumentElement;
            EncryptedData data = new EncryptedData();
            // Reads the encryption method and cipher value from the root, so the document's root
            // must be the EncryptedData element written by AESEncryptSystemConfig.
            data.LoadXml(encryType);
            EncryptedXml xml = new EncryptedXml();
            var r = xml.DecryptData(data, tdes);
            // The decrypted bytes are parsed as XML and put in place of the EncryptedData root.
            // The passed document is modified in place and then returned.
            xml.ReplaceData(encryType, r);
            return doc;
        }

        #endregion

        public static string Decrypt(string cipher)
        {
            // Reverses Encrypt in three steps: Base64 decoding (a malformed string throws
            // FormatException), the MD5-keyed AES decryption, then UTF-8 decoding.
            byte[] baseCiper = System.Convert.FromBase64String(cipher);
            byte[] plain = LicenseHelper.AESDecryptUserSSLKey(baseCiper);
            string str = System.Text.Encoding.UTF8.GetString(plain);
            return str;
        }

        public static string Encrypt(string plain)
        {
            // UTF-8 encoding, then the MD5-keyed AES encryption, then Base64, so
            // Decrypt(Encrypt(s)) returns s.
            var baseCiper = LicenseHelper.AESEncryptUseSSLKey(Encoding.UTF8.GetBytes(plain));
            return Convert.ToBase64String(baseCiper);
        }
    }
}
