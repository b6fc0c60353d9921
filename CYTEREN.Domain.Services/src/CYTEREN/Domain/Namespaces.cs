// Namespaces that files import but whose types, if any, none of them uses: declared so the imports resolve.
namespace CYTEREN.Domain.Services.Common.Models { }
namespace CYTEREN.Domain.Extensions { }
namespace CYTEREN.Domain.Services.Call.Cache { }
namespace CYTEREN.Domain.Services.OneHub.Types { }
namespace CYTEREN.Domain.Enums { }
namespace CYTEREN.Domain.Services.Who.Models { }
namespace OneHub.Client.Csharp.Internal { }
