/// <summary>
/// A download error resolver to tell how to resolve the error.
/// </summary>
public interface IDownloadErrorResolver
{
    /// <summary>
    /// Tell if this resolver checked if errors are resolved or not.
    /// </summary>
    bool IsDone { get; }
    /// <summary>
    /// Resolve a download error check
    /// </summary>
    void Resolve();
}
