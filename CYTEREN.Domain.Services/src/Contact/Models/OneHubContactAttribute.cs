/*
 * Holds one contact attribute value and checks it on every assignment. An Email-typed value that
 * is non-empty and fails IsMailAddressValid gets an error. Each assignment raises ErrorsChanged
 * exactly once, so a block listening to it can recompute its error state.
 */
using System.ComponentModel;
using DynamicData.Binding;
using CYTEREN.Localization;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Contact.Models;

public class OneHubContactAttribute : AbstractNotifyPropertyChanged
{
    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    private readonly List<string> _errorMessages = new();
    private string _value;

    #region Constructors

    public OneHubContactAttribute(OneHubContactDisplayType contactDisplayType, string name, string value,
        string i18NDisplayName, Dictionary<string, string>? additionalValues)
    {
        // Assigned before Value because the Value setter validates against ContactDisplayType; the
        // other order would check the first value against the default display type.
        ContactDisplayType = contactDisplayType;
        Name = name;
        Value = value;
        I18NDisplayName = i18NDisplayName;
        AdditionalValues = additionalValues;
    }

    #endregion

    #region Properties

    public OneHubContactDisplayType ContactDisplayType { get; }

    public string Name { get; }

    public string I18NDisplayName { get; }

    public Dictionary<string, string>? AdditionalValues { get; }

    public string Value
    {
        get => _value;
        set
        {
            ValidateValue(value);
            SetAndRaise(ref _value, value);
        }
    }

    public bool HasErrors => _errorMessages.Count != 0;

    #endregion

    private void ValidateValue(string value)
    {
        // Errors from the previous value are dropped first, so HasErrors reflects only the value
        // now being set.
        ClearErrors();

        if (ContactDisplayType == OneHubContactDisplayType.Email && !String.IsNullOrEmpty(value) &&
            !value.IsMailAddressValid())
        {
            AddError(nameof(Value), LocalizationResource.ValidationInvalidEmail);
        }

        // A valid value never reached AddError, so the event is raised here; this lets listeners
        // see a prior error cleared.
        if (!HasErrors)
        {
            OnErrorsChanged(nameof(Value));
        }
    }

    private void AddError(string propertyName, string errorMessage)
    {
        _errorMessages.Add(errorMessage);

        OnErrorsChanged(propertyName);
    }

    private void ClearErrors()
    {
        _errorMessages.Clear();
    }

    private void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }
}
