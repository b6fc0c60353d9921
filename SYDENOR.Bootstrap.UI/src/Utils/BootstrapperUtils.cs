/*
 * Treats a status code as success when it is zero or positive.
 */
namespace SYDENOR.Bootstrap.UI.Utils;

public static class BootstrapperUtils
{
    public static bool ActionSucceeded(int status)
    {
        return status >= 0;
    }
}
