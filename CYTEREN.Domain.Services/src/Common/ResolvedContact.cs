/*
 * Builds one contact view from a OneHubContact, a WCF resolved contact or a Microsoft Graph
 * contact. Each constructor fills the name parts, company, display name, email addresses and phone
 * and fax lists from its source, and Name joins these into one label. Only the WCF and Graph
 * constructors set IsOutlookContact.
 */
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Common;

public class ResolvedContact
{
    private readonly string? _displayName;
    private string? FirstName { get; set; } = null!;
    private string? LastName { get; set; } = null!;
    private string? Company { get; set; } = null!;

    public bool IsOutlookContact { get; set; }
    public HashSet<string> EmailAddresses { get; }
    public List<OneHubPhoneNumber> PhoneNumbers { get; }
    public List<OneHubPhoneNumber> FaxNumbers { get; }

    /// <summary>
    /// For example, first name "A", last name "B" and company "C" give "A B (C)", and the company
    /// alone gives "C". With none of the three set, the display name is returned, or an empty
    /// string if that is null or empty too, so the result is never null.
    /// </summary>
    public string? Name
    {
        get
        {
            var nameParts = new List<string>();
            if (!string.IsNullOrEmpty(FirstName))
                nameParts.Add(FirstName!);
            if (!string.IsNullOrEmpty(LastName))
                nameParts.Add(LastName!);

            var name = string.Join(" ", nameParts);
            if (!string.IsNullOrEmpty(Company))
                name = string.IsNullOrEmpty(name) ? Company! : name + " (" + Company + ")";

            if (string.IsNullOrEmpty(name))
                return string.IsNullOrEmpty(_displayName)
                    ? string.Empty
                    : _displayName;

            return name;
        }
    }

    /// <summary>
    /// Every constructor chains here, so the three collections are never null.
    /// </summary>
    private ResolvedContact()
    {
        EmailAddresses = [];
        PhoneNumbers = [];
        FaxNumbers = [];
    }

    /// <summary>
    /// Attributes are read in block order, so if one name kind appears several times, the last
    /// non-empty value wins. Empty values are skipped, and emails, phones and faxes are
    /// de-duplicated by exact, case-sensitive string match.
    /// </summary>
    internal ResolvedContact(OneHubContact contact) : this()
    {
        HashSet<string> phoneNumbers = [];
        HashSet<string> faxNumbers = [];
        HashSet<string> emailAddresses = [];

        _displayName = contact.DisplayName;

        foreach (var contactBlock in contact.ContactBlocks)
        {
            foreach (var attribute in contactBlock.ContactAttributes)
            {
                var attributeValue = attribute.Value;
                if (string.IsNullOrEmpty(attributeValue))
                    continue;

                switch (attribute.ContactDisplayType)
                {
                    case OneHubContactDisplayType.Name:
                        FirstName = attributeValue;
                        break;
                    case OneHubContactDisplayType.Surname:
                        LastName = attributeValue;
                        break;
                    case OneHubContactDisplayType.Company:
                        Company = attributeValue;
                        break;
                    case OneHubContactDisplayType.Email:
                        if (emailAddresses.Contains(attributeValue))
                            continue;

                        EmailAddresses.Add(attributeValue);
                        emailAddresses.Add(attributeValue);
                        break;
                    // All four phone kinds go into the same PhoneNumbers list, so the kind of
                    // number is not kept.
                    case OneHubContactDisplayType.PhoneNumber:
                    case OneHubContactDisplayType.PrivatePhoneNumber:
                    case OneHubContactDisplayType.OfficePhoneNumber:
                    case OneHubContactDisplayType.MobilePhoneNumber:
                        if (phoneNumbers.Contains(attributeValue))
                            continue;

                        PhoneNumbers.Add(new OneHubPhoneNumber("-1", "", "", attributeValue, false, false));
                        phoneNumbers.Add(attributeValue);
                        break;
                    case OneHubContactDisplayType.FaxNumber:
                        if (faxNumbers.Contains(attributeValue))
                            continue;

                        FaxNumbers.Add(new OneHubPhoneNumber("-1", "", "", attributeValue, true, false));
                        faxNumbers.Add(attributeValue);
                        break;
                }
            }
        }
    }

    internal ResolvedContact(WCF.Model.UccResolvedContact wcfContact) : this()
    {
        FirstName = wcfContact.FirstName;
        LastName = wcfContact.LastName;
        _displayName = wcfContact.Name;
        Company = wcfContact.Company;

        // Email addresses collapse into the set, but phone and fax numbers are added as they come,
        // duplicates included.
        EmailAddresses.UnionWith(wcfContact.EMailAddresses);

        PhoneNumbers.AddRange(
            wcfContact.PhoneNumbers.Select(
                wcfPhoneNumber => new OneHubPhoneNumber("-1", "", "", wcfPhoneNumber.Number, false, false)
            )
        );

        FaxNumbers.AddRange(
            wcfContact.FaxNumbers.Select(
                wcfPhoneNumber => new OneHubPhoneNumber("-1", "", "", wcfPhoneNumber.Number, true, false)
            )
        );

        IsOutlookContact = true;
    }

    internal ResolvedContact(Microsoft.Graph.Models.Contact contact) : this()
    {
        FirstName = contact.GivenName;
        LastName = contact.Surname;
        _displayName = contact.DisplayName;
        Company = contact.CompanyName;

        // When the contact has no email list, EmailAddresses stays empty.
        var emailAddresses = contact.EmailAddresses?.Select(email => email.Address);
        if (emailAddresses != null)
        {
            EmailAddresses.UnionWith(emailAddresses);
        }

        // Business, home and mobile numbers are appended in that order. A null or empty mobile
        // number is skipped, while business and home entries are taken as they are.
        var businessNumbers = contact.BusinessPhones;
        if (businessNumbers != null)
        {
            var businessNumber = businessNumbers.Select(
                phoneNumber => new OneHubPhoneNumber("-1", "", "", phoneNumber, false, false)
            );
            PhoneNumbers.AddRange(businessNumber);
        }

        var privateNumbers = contact.HomePhones;
        if (privateNumbers != null)
        {
            var privateNumber = privateNumbers.Select(
                phoneNumber => new OneHubPhoneNumber("-1", "", "", phoneNumber, false, false)
            );
            PhoneNumbers.AddRange(privateNumber);
        }

        var mobileNumber = contact.MobilePhone;
        if (!string.IsNullOrEmpty(mobileNumber))
        {
            PhoneNumbers.Add(new OneHubPhoneNumber("-1", "", "", mobileNumber, false, false));
        }

        // Fax entries are taken from the values of all single-value extended properties: null and
        // blank values are dropped and duplicates removed. When the property list itself is null,
        // no fax numbers are added.
        var faxNumbers = contact.SingleValueExtendedProperties
            ?.Select(p => p.Value)
            .WhereNotNull()
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .Distinct()
            .ToList();
        if (faxNumbers != null)
        {
            FaxNumbers.AddRange(
                faxNumbers
                    .Select(fax => new OneHubPhoneNumber("-1", "", "", fax, true, false))
            );
        }

        IsOutlookContact = true;
    }
}
