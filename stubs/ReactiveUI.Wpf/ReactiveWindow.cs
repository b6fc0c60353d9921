// Stand-in for ReactiveUI.Wpf's ReactiveWindow<TViewModel> (the ReactiveUI.Wpf package is not served here):
// a WPF window that is the view of one view model, written from 003's use of it.
using System.Windows;

namespace ReactiveUI;

/// <summary>
/// A window that is the <see cref="IViewFor{T}" /> of a <typeparamref name="TViewModel" />.
/// </summary>
public class ReactiveWindow<TViewModel> : Window, IViewFor<TViewModel> where TViewModel : class
{
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        nameof(ViewModel), typeof(TViewModel), typeof(ReactiveWindow<TViewModel>));

    public TViewModel? ViewModel
    {
        get => (TViewModel?)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (TViewModel?)value;
    }
}
