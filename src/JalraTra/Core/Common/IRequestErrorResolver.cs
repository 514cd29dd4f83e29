using System.Collections;

namespace JalraTra.Core.Common
{
    /// <summary>
    /// Generic request product ierrorcode utility class to resolve request server generic errors
    /// ex: http timeout, server deal with, or request execution failure
    /// ierrorcode classes that implements this interface should handle all these errors
    /// via sending back messages to user or via warning him about the problem.
    /// </summary>
    public interface IRequestErrorResolver
    {
        /// <summary>
        /// Handles request generic failures to server like network timeout or server processing issues
        /// </summary>
        IEnumerator HandleRequestFailure(Request erroredRequest);
    }
}
