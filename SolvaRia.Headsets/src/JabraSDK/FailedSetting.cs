/*
 * Carries only the name of a setting, as a plain settable string.
 */
namespace JabraSDK
{
    internal class FailedSetting : IFailedSetting
    {
	    public string Name { get; set; }
    }
}
