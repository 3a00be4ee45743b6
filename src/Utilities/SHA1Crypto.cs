using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FENLEVIA.App.Utilities
{
    /// <summary>
    /// Klasa służy do haszowania danych w formacie 'SHA-1'
    /// Należy uważać na kolejność parametrów
    /// </summary>
    public static class SHA1Crypto
    {
        /// <summary>
        /// Zwraca zhaszowany tekst w formacie 'SHA-1'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GenerateHash(string value)
        {
            using (var sha1 = SHA1.Create())
            {
                var encoding = new UTF8Encoding();
                // Input is hashed as UTF-8 bytes, and a null value throws here.
                var hash = sha1.ComputeHash(encoding.GetBytes(value));

                var hashBuilder = new StringBuilder();
                // Each of the 20 hash bytes becomes two lowercase hex digits, giving 40
                // characters; for example, byte 0x0A becomes "0a".
                foreach (var b in hash)
                    hashBuilder.Append(b.ToString("x2"));

                return hashBuilder.ToString();
            }
        }
    }
}
