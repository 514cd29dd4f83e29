/// <summary>
/// Builds a dotted version string from three integer constants; with the current values it reads
/// 0.0.1.
/// </summary>
public class GameClientVersion
{
    private const int MAJOR_VERSION = 0;
    private const int MINOR_VERSION = 0;
    private const int BUILD_VERSION = 1;

    public static string Version
    {
        get
        {
            return MAJOR_VERSION.ToString() + "." + MINOR_VERSION.ToString() + "." + BUILD_VERSION.ToString();
        }
    }
}
