using System;
using System.Security.Cryptography;
using System.Text;

namespace SysaVia.Data
{
    /// <summary>
    /// One-way transformation of credentials before they are stored or sent. The same text always
    /// gives the same result, so stored credentials can be compared in encrypted form.
    /// </summary>
    public static class Security
    {
        const string salt = "SysaVia.Security";

        public static string Encrypt(string text)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(salt + text));
            return Convert.ToBase64String(hash);
        }
    }
}
