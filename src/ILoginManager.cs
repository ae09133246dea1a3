namespace namespaceapp.cloud
{
    /// <summary>
    /// Called from LoginPage to main UI part of the app.
    /// </summary>
    public interface ILoginManager
    {
        /// <summary>
        /// LoginPage calls this only after both fields are non-empty.
        /// </summary>
        void ShowMainPage();
        void Logout();
    }
}
