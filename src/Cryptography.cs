using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace UploaderConsole
{
    class Cryptography
    {
        //Hybride Verschlüsselung für den Server mit dem privaten Schlüssel des Zertifikats:
        //RSA-verschlüsselter AES-256-Schlüssel, IV (16 Bytes), dann die Daten (AES-256-CBC, PKCS7).
        //Ist symKey leer, wird ein neuer Schlüssel erzeugt und base64 in symKey zurückgegeben.
        public byte[] Encrypt(byte[] data, X509Certificate2 cert, ref string symKey)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = 256;
            if (symKey == "") symKey = Convert.ToBase64String(aes.Key);
            else aes.Key = Convert.FromBase64String(symKey);
            aes.GenerateIV();

            byte[] key = ((RSACryptoServiceProvider)cert.PublicKey.Key).Encrypt(aes.Key, false);
            MemoryStream ms = new MemoryStream();
            ms.Write(key, 0, key.Length);
            ms.Write(aes.IV, 0, aes.IV.Length);
            using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }
    }
}
