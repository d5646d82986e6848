using System;
using System.Security.Cryptography;

namespace Kursach
{
    /// <summary>
    /// The form DataUsers.UserPassword is stored in: a random salt and the PBKDF2 (SHA-256) hash
    /// of the password with it, each in Base64, joined by a colon.
    /// </summary>
    public static class PasswordHash
    {
        public static string Hash(string password)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
        }

        public static bool Verify(string password, string stored)
        {
            string[] parts = stored.Split(':');
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual = Derive(password, Convert.FromBase64String(parts[0]));
            // Every byte is compared, so the time taken does not tell how much of the hash matched.
            int difference = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
            {
                difference |= expected[i] ^ actual[i];
            }
            return difference == 0;
        }

        private static byte[] Derive(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(32);
            }
        }
    }
}
