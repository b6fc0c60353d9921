// Program.cs imports SYDENOR.Bootstrap.Shared.Model but uses none of its types, and no other file
// names one: the namespace is declared here, empty, so that the import resolves. (A namespace
// without types is not seen from another assembly, so 012 cannot hold it.)
namespace SYDENOR.Bootstrap.Shared.Model
{
}
