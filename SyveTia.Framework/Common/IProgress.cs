namespace SyveTia.Common
{
    /// <summary>
    /// Progress of a long running request, handed in by the application.
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// True once the user has asked to abort the request.
        /// </summary>
        bool Abort { get; }
    }
}
