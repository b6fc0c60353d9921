using System.ComponentModel;
using DynamicData.Binding;
using CYTEREN.Localization;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Contact.Models;

/// <summary>
/// Base class for a contact within the OneHub Contact Service.
/// The contact is maintained in generic blocks containing
/// attributes defined in scheme instead of having fixed
/// properties. Therefore it is versatile and can represent multiple
/// sources.
/// </summary>
public sealed class OneHubContact : AbstractNotifyPropertyChanged, IDisposable
{
    #region Constructors

    /// <summary>
    /// Internal constructor, only other OneHubContactServices should create contacts.
    /// </summary>
    /// <param name="internalNumber">Id maintained by OneHubContactService</param>
    /// <param name="externalNumber">Id for external service provider</param>
    /// <param name="contactBlocks">Generic blocks profiling a contact</param>
    internal OneHubContact(string id, string userId, string internalNumber, string externalNumber, bool isEditable, bool isDeletable, List<OneHubContactBlock> contactBlocks, OneHubContactFolder? contactFolder)
    {
        Id = id;
        UserId = userId;
        InternalNumber = internalNumber;
        ExternalNumber = externalNumber;
        IsEditable = isEditable;
        IsDeletable = isDeletable;
        ContactBlocks = contactBlocks;
        ContactFolder = contactFolder;

        // Blocks are classified before the error subscription, so names, numbers and addresses are
        // fixed at construction and never recomputed if an attribute value changes later.
        ClassifyBlocks();
        // Subscribes to every block and then computes HasErrors once, so a contact built from
        // already invalid attributes starts in the error state.
        SubscribeContactAttributeErrorsChanged(contactBlocks);
    }

    /// <summary>
    /// Alternative constructor to create a contact without
    /// the need to pass a OneHubContactService.
    /// Is also used in sub-components implementing
    /// different information sources.
    /// </summary>
    /// <param name="contactBlocks">Generic blocks profiling a contact</param>
    public OneHubContact(List<OneHubContactBlock> contactBlocks)
    {
        // Id, UserId and the numbers stay unset here; DefaultPhoneNumber then falls back to an
        // unset InternalNumber when no phone number exists.
        ContactBlocks = contactBlocks;

        ClassifyBlocks();
        SubscribeContactAttributeErrorsChanged(contactBlocks);
    }

    #endregion

    #region Properties

    private bool _hasErrors;
    
    public string? Id { get; }
    
    public string? UserId { get; }

    public string InternalNumber { get; }

    public string ExternalNumber { get; }

    public bool IsEditable { get; }

    public bool IsDeletable { get; }

    // All contacts should have a DisplayName
    public string? DisplayName { get; private set; }

    public string? FirstName { get; private set; }

    public string? LastName { get; private set; }

    public string? Company { get; private set; }

    /// <summary>
    /// Sets drop duplicates across blocks, so the same number listed under two display types
    /// appears once.
    /// </summary>
    public HashSet<string> PhoneNumbers { get; } = new();

    public HashSet<string> FaxNumbers { get; } = new();

    public HashSet<string> EmailAddresses { get; } = new();
    
    // Linq First() with fallback to internaNumber ensures a default number.
    public string DefaultPhoneNumber => PhoneNumbers.Count != 0 ? PhoneNumbers.First() : InternalNumber;
    
    public string? DefaultEmailAddress => EmailAddresses.FirstOrDefault();

    public List<OneHubContactBlock> ContactBlocks { get; }

    public OneHubContactFolder? ContactFolder { get; set; }

    public bool HasErrors
    {
        get => _hasErrors;
        private set => SetAndRaise(ref _hasErrors, value);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Classifies the contact blocks. Select the attributes from the contact blocks
    /// and cluster them with display type.
    /// Classifies contact details separately from other details due to
    /// filtering reasons.
    /// </summary>
    private void ClassifyBlocks()
    {
        // Values are grouped per display type in block order, so FirstOrDefault below picks the
        // value from the earliest block.
        var contactAttributes = new Dictionary<OneHubContactDisplayType, List<string>>();

        // Cluster the attributes of the blocks.
        var attributes = ContactBlocks.SelectMany(contactBlock => contactBlock.ContactAttributes);
        foreach (var contactAttribute in attributes)
        {
            if (!contactAttributes.TryGetValue(contactAttribute.ContactDisplayType, out var values))
            {
                values = new List<string>();
                contactAttributes[contactAttribute.ContactDisplayType] = values;
            }

            values.Add(contactAttribute.Value);
        }

        SetContactDetails(contactAttributes);
        // Runs after SetContactDetails; the name fields and the number sets are filled
        // independently from the same grouping.
        SetOtherDetails(contactAttributes);
    }

    /// <summary>
    /// Set basic and mandatory information
    /// </summary>
    /// <param name="contactAttributes">Scheme (key) and value (value) attributes of a 
    /// contact for faster access</param>
    private void SetContactDetails(Dictionary<OneHubContactDisplayType, List<string>> contactAttributes)
    {
        // Set first name and last name according to display type. WARNING: The display type
        // can be set arbitrarily. But misuse should be prevented by some validation.
        var firstName = contactAttributes.TryGetValue(OneHubContactDisplayType.Name, out var nameValues)
            ? nameValues?.FirstOrDefault()
            : null;
        var lastName = contactAttributes.TryGetValue(OneHubContactDisplayType.Surname, out var surnameValues)
            ? surnameValues?.FirstOrDefault()
            : null;
        var company = contactAttributes.TryGetValue(OneHubContactDisplayType.Company, out var companyValues)
            ? companyValues?.FirstOrDefault()
            : null;

        FirstName = firstName;
        LastName = lastName;
        Company = company;
        DisplayName = GenerateDisplayName(firstName, lastName, company);
    }

    /// <summary>
    /// Set more detailed information if available. The data layout of
    /// the returned scheme holds a mapping in the details area.
    /// </summary>
    /// <param name="contactAttributes">The attributes returned by the Contact backend, grouped by scheme
    /// for easier access.</param>
    private void SetOtherDetails(Dictionary<OneHubContactDisplayType, List<string>> contactAttributes)
    {
        foreach (var attribute in contactAttributes)
        {
            switch (attribute.Key)
            {
                case OneHubContactDisplayType.Email:
                    // Empty values are skipped, so an empty attribute never becomes a default
                    // number or address.
                    EmailAddresses.UnionWith(attribute.Value.Where(value => !String.IsNullOrEmpty(value)));
                    break;
                case OneHubContactDisplayType.FaxNumber:
                    FaxNumbers.UnionWith(attribute.Value.Where(value => !String.IsNullOrEmpty(value)));
                    break;
                default:
                    // FaxNumber is handled by the case above, so its branch in IsPhoneNumberType
                    // is never reached from here.
                    if (IsPhoneNumberType(attribute.Key))
                        PhoneNumbers.UnionWith(attribute.Value.Where(value => !String.IsNullOrEmpty(value)));
                    break;
            }
        }
    }

    private bool IsPhoneNumberType(OneHubContactDisplayType type)
    {
        return type switch
        {
            OneHubContactDisplayType.FaxNumber or OneHubContactDisplayType.PrivatePhoneNumber
                or OneHubContactDisplayType.MobilePhoneNumber
                or OneHubContactDisplayType.OfficePhoneNumber => true,
            _ => false
        };
    }

    /// <summary>
    /// Generates display name according to attributes first name, last name and
    /// company.
    /// </summary>
    /// <param name="firstName">First name</param>
    /// <param name="lastName">Last name</param>
    /// <param name="company">Company</param>
    /// <returns>Display name</returns>
    private string GenerateDisplayName(string? firstName, string? lastName, string? company)
    {
        // Empty strings count as missing, so an empty first name does not leave a leading space in
        // the display name.
        var isFirstNameMissing = string.IsNullOrEmpty(firstName);
        var isLastNameMissing = string.IsNullOrEmpty(lastName);

        string name = string.Empty;
        if (!isFirstNameMissing && !isLastNameMissing)
        {
            name = $"{firstName} {lastName}";
        }
        else if (!isFirstNameMissing)
        {
            name = firstName!;
        }
        else if (!isLastNameMissing)
        {
            name = lastName!;
        }

        // Example: "Ada", "Lovelace", "Acme" gives "Ada Lovelace (Acme)"; with no names it gives
        // "Acme"; with nothing at all it gives an empty string.
        if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(company))
        {
            name += $" ({company})";
        }
        else if (String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(company))
        {
            name = company;
        }

        return name;
    }

    private void SubscribeContactAttributeErrorsChanged(List<OneHubContactBlock> contactBlocks)
    {
        foreach (var contactBlock in contactBlocks)
            contactBlock.ContactAttributeErrorsChanged += OnContactAttributeErrorsChanged;

        UpdateErrorState();
    }

    private void OnContactAttributeErrorsChanged(object? sender, EventArgs e) => UpdateErrorState();

    private void UpdateErrorState()
    {
        // The contact is in error if any block is; re-evaluated on every block notification rather
        // than tracked incrementally.
        HasErrors = ContactBlocks.Any(block => block.HasErrors);
    }

    #endregion

    #region IDispose

    public void Dispose()
    {
        // Only detaches this contact's handlers; the blocks themselves are not disposed here.
        foreach (var contactBlock in ContactBlocks)
            contactBlock.ContactAttributeErrorsChanged -= OnContactAttributeErrorsChanged;
    }

    #endregion
}
