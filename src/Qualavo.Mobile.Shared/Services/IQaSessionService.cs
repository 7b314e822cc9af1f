namespace Qualavo.Mobile.Shared.Services
{
    /// <summary>
    /// SetupQaSession can be called without arguments because envName defaults to null, so a named
    /// environment is not required.
    /// </summary>
    public interface IQaSessionService
    {
        /// <summary>
        /// Checks whether the device is in QA Session mode or we should use the app version
        /// </summary>
        bool IsQaSessionEnvironmentSet();

        /// <summary>
        /// Retrieves the environment where the device is using the QA Session
        /// </summary>
        string GetCurrentQaSessionEnvironment();

        /// <summary>
        /// Sets up the device to run in QA Session mode (cached)
        /// </summary>
        void SetupQaSession(string envName = null);

        /// <summary>
        /// Clears the current QA Session for a device (cached)
        /// </summary>
        void ClearQaSession();
    }
}
