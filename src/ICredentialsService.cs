namespace AgricultureApp
{
    /// <summary>
    /// Platform projects implement this to keep the signed-in user's e-mail and password in the
    /// device's secure store.
    /// </summary>
    public interface ICredentialsService
    {
        /// <summary>
        /// Stored password, or empty when nothing is stored.
        /// </summary>
        string Password { get; }

        void SaveCredentials(string email, string password);

        void DeleteCredentials();
    }
}
