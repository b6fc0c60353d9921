namespace CYTEREN.Domain.Services.Me.Extensions;

public static class OneHubMeServiceExtensions
{
    /// <summary>
    /// Call transfer is granted by its own permission or by the deprecated redirection permission.
    /// </summary>
    public static bool IsCallTransferPermissionGranted(this IOneHubMeService oneHubMeService) =>
        oneHubMeService.IsPermissionGranted("call_transfer") || oneHubMeService.IsPermissionGranted("redirection");
}
