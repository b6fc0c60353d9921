// Stand-in for CoreWCF (not served here): the attributes that mark a service contract and its operations, and
// the session requirement a contract states. They carry what they are given; no transport reads them here.
namespace CoreWCF;

public enum SessionMode
{
    Allowed,
    Required,
    NotAllowed
}

[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
public sealed class ServiceContractAttribute : Attribute
{
    public string? Name { get; set; }
    public string? Namespace { get; set; }
    public SessionMode SessionMode { get; set; }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class OperationContractAttribute : Attribute
{
    public bool IsOneWay { get; set; }
}
