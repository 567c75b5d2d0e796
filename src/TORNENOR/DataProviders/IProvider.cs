namespace TORNENOR.DataProviders
{
    /// <summary>
    /// A request BackendManager polls each frame until it has finished, then disposes.
    /// </summary>
    public interface IProvider
    {
        /// <summary>
        /// Returns true once the request is done and its result or error has been reported.
        /// </summary>
        bool CheckProgress();

        void Dispose();
    }
}
