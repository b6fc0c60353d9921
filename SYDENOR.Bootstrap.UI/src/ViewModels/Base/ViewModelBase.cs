using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SYDENOR.Bootstrap.UI.ViewModels.Base;

/// <summary>
/// Raises PropertyChanged for the bindings of the views.
/// </summary>
public abstract class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores the value and notifies only when it changed.
    /// </summary>
    protected void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        OnPropertyChanged(propertyName);
    }
}
