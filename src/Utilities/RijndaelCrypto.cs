using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace FENLEVIA.App.Utilities
{
    /// <summary>
    /// Klasa służy do szyfrowania danych w formacie 'RijndaelManaged (AES256)'
    /// Należy uważać z modyfikacją kluczy w 'CreateRijndael'. (tylko wewnętrzna komunikacja)
    /// </summary>
    public class RijndaelCrypto
    {
        #region Construct
        public RijndaelCrypto()
        {
        }

        public RijndaelCrypto(string key, string iv) : this()
        {
            Key = key;
            IV = iv;
        }

        #endregion

        public string Key { get; set; }
        public string IV { get; set; }

        /// <summary>
        /// Tworzenie instancji klasy szyfrującej z kluczami
        /// UWAGA: Nie zaleca sie modyfikacji kluczy. W przypadku modyfikacji należy zaktualizować klucze również w pliku 'psPresenter'!!!
        /// </summary>
        /// <returns></returns>
        private Rijndael CreateRijndael()
        {
            var rijndael = Rijndael.Create();
            // A null or empty Key or IV falls back to the built-in Base64 value. Each must decode
            // to a length Rijndael accepts, or the assignment throws.
            rijndael.Key = Convert.FromBase64String(!string.IsNullOrEmpty(Key) ? Key :  "<AES_KEY_BASE64>");
            rijndael.IV = Convert.FromBase64String(!string.IsNullOrEmpty(IV) ? IV : "<AES_IV_BASE64>");
            return rijndael;
        }

        /// <summary>
        /// Szyfrowanie tekstu
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Encrypt(string value)
        {
            byte[] results;

            using (Rijndael rijndael = CreateRijndael())
            {
                // The same text with the same Key and IV always yields the same Base64 string.
                ICryptoTransform transform = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (var stream = new MemoryStream())
                {
                    using (var writer = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    {
                        // Disposing the StreamWriter also disposes the CryptoStream, which writes
                        // the final padded block. ToArray must come after that point, and it still
                        // works on the closed MemoryStream.
                        using (var sWriter = new StreamWriter(writer))
                            sWriter.Write(value);

                        results = stream.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(results);
        }

        /// <summary>
        /// Odszyfrowanie tekstu
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Decrypt(string value)
        {
            string results = null;

            using (Rijndael rijndael = CreateRijndael())
            {
                ICryptoTransform transform = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                // value must be Base64 produced by Encrypt with the same Key and IV. Malformed
                // Base64 throws FormatException, and a different key usually fails on padding with
                // CryptographicException.
                using (var stream = new MemoryStream(Convert.FromBase64String(value)))
                {
                    using (var reader = new CryptoStream(stream, transform, CryptoStreamMode.Read))
                    {
                        // StreamReader defaults to UTF-8 here, matching the StreamWriter default
                        // used in Encrypt, so both sides must change together.
                        using (var sReader = new StreamReader(reader))
                            results = sReader.ReadToEnd();
                    }
                }
            }

            return results;
        }
    }
}
