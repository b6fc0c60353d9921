// The local API's namespace, which ImProviderService imports; its types come with the WCF API (011).
namespace CYTEREN.Domain.WCF { }
