using System.Collections.Generic;

namespace CYTEREN.Domain.WCF.Model
{
    /// <summary>
    /// A contact as a client's resolver knows it (e.g. from its mail program's address book).
    /// </summary>
    public class UccResolvedContact
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Name { get; set; }
        public string? Company { get; set; }
        public List<string> EMailAddresses { get; set; } = [];
        public List<UccPhoneNumber> PhoneNumbers { get; set; } = [];
        public List<UccPhoneNumber> FaxNumbers { get; set; } = [];
    }

    public class UccPhoneNumber
    {
        public string Number { get; set; } = string.Empty;
    }
}
