/*
 * Groups contact attributes under a name and resource key and gathers their error state. It
 * listens to each attribute's ErrorsChanged and sets HasErrors to true when any attribute has
 * errors. It then passes the change on to its owner through ContactAttributeErrorsChanged.
 */
using System.ComponentModel;
using DynamicData.Binding;

namespace CYTEREN.Domain.Services.Contact.Models;

public sealed class OneHubContactBlock : AbstractNotifyPropertyChanged, IDisposable
{
    #region Events
    
    public event EventHandler? ContactAttributeErrorsChanged;
    
    #endregion
    private bool _hasErrors;

    #region Properties

    public string Name { get; set; }

    public string ResourceKey { get; set; }

    // The display type of an attribute is defined by the key.
    // Sometimes values can be clustered, like the name of a person with first name and  
    // last name.
    public List<OneHubContactAttribute> ContactAttributes { get; set; }

    public bool HasErrors
    {
        get => _hasErrors;
        private set => SetAndRaise(ref _hasErrors, value);
    }

    #endregion

    #region Constructors

    public OneHubContactBlock(
        string name,
        string resourceKey,
        List<OneHubContactAttribute> contactAttributes)
    {
        Name = name;
        ResourceKey = resourceKey;
        ContactAttributes = contactAttributes;

        SubscribeErrorsChanged(contactAttributes);
    }

    #endregion

    private void SubscribeErrorsChanged(List<OneHubContactAttribute> contactAttributes)
    {
        foreach (var contactAttribute in contactAttributes)
            contactAttribute.ErrorsChanged += OnErrorsChanged;

        UpdateErrorState();
    }

    private void OnErrorsChanged(object? sender, DataErrorsChangedEventArgs e) => UpdateErrorState();

    /// <summary>
    /// Raised on every recompute, even when HasErrors stays the same. In the constructor no handler
    /// is attached yet, so only the first HasErrors is set. An empty attribute list gives false.
    /// </summary>
    private void UpdateErrorState()
    {
        HasErrors = ContactAttributes.Any(contactAttribute => contactAttribute.HasErrors);
        ContactAttributeErrorsChanged?.Invoke(this, EventArgs.Empty);
    }

    #region IDispose

    /// <summary>
    /// Detaches from the attributes held in ContactAttributes at the time of disposal.
    /// </summary>
    public void Dispose()
    {
        foreach (var contactAttribute in ContactAttributes)
            contactAttribute.ErrorsChanged -= OnErrorsChanged;
    }

    #endregion
}
