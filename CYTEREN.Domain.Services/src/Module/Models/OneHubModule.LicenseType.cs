/*
 * One module with its name, activation flag, license type and expiry DateTime, all set from the
 * primary constructor and writable afterwards.
 */
using CYTEREN.Domain.Services.License.Models;

namespace CYTEREN.Domain.Services.Module.Models
{
    public class OneHubModule(string name, bool activated, OneHubLicenseType type, DateTime validUntil)
    {
        public string Name { get; set; } = name;

        public bool Activated { get; set; } = activated;

        public OneHubLicenseType Type { get; set; } = type;

        public DateTime ValidUntil { get; set; } = validUntil;
    }
}
