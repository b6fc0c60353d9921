using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Shared.Tests;

public class VersionUtilsTests
{
    // The build counter is 10.0.1.27: the installer's version packs build and revision into one
    // number (build × 1000 + revision), the friendly string keeps all four parts.
    [Fact]
    public void VersionsAreComputedFromTheBuildCounter()
    {
        Assert.Equal(new Version(10, 0, 1027), VersionUtils.AppVersion);
        Assert.Equal("v10.0.1.27", VersionUtils.FriendlyAppVersion);
    }
}
