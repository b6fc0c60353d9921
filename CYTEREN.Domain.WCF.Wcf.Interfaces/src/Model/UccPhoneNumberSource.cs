namespace CYTEREN.Domain.WCF.Model
{
    /// <summary>
    /// Where a number the client is asked to dial came from; the values are those of the domain services'
    /// PhoneNumberSource, in the same order.
    /// </summary>
    public enum UccPhoneNumberSource
    {
        IsUciCallerId,
        IsUciCallList,
        IsUserInput,
        IsFromTapi,
        IsFromOffice,
        IsFromAddressbook,
        IsFromCRM,
        IsFromUnknownSource,
    }
}
