namespace CR.DataService
{
    public interface IEncryptionService
    {
        /// <summary>
        /// Encrypts with the given IV, or with a new one when none is given; returns the IV used.
        /// </summary>
        (string encrypted, string iv) Encrypt(string plainText, string iv);

        string Decrypt(string encrypted, string iv);
    }
}
