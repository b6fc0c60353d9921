/*
 * Shows the view resolved for whatever object is assigned to ViewModel, replacing Content each
 * time the value changes. The stream of values is subscribed only while the control is activated
 * and is disposed on deactivation. Each value is turned into a view by ResolveViewForViewModel,
 * using the current ViewLocator and DefaultContent.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using ReactiveUI;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Content control that resolves and shows the view for its <see cref="ViewModel" />.
/// </summary>
public class ReactiveContentControl : ContentControl,
                                       IViewFor,
                                       IActivatableView
{
    public static readonly DependencyProperty DefaultContentProperty
      = DependencyProperty.Register(nameof(DefaultContent),
                                    typeof(UIElement),
                                    typeof(ReactiveContentControl));

    public static readonly DependencyProperty ViewModelProperty
      = DependencyProperty.Register(nameof(ViewModel), typeof(object), typeof(ReactiveContentControl));

    public UIElement DefaultContent
    {
        get => (UIElement)GetValue(DefaultContentProperty);
        set => SetValue(DefaultContentProperty, value);
    }

    public object? ViewModel
    {
        get => GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public IViewLocator? ViewLocator { get; set; }

    public ReactiveContentControl()
    {
        // WhenAnyValue already emits the current value when subscribed, and StartWith adds the
        // value read at construction, so DistinctUntilChanged below drops the resulting repeat.
        var viewModelObservable = this.WhenAnyValue(x => x.ViewModel)
                                      .StartWith(ViewModel);

        this.WhenActivated((CompositeDisposable disposable) =>
                           {
                               // ViewLocator and DefaultContent are read as each value arrives, so
                               // changing them later does not refresh the view until ViewModel
                               // changes.
                               viewModelObservable
                                 .DistinctUntilChanged()
                                 .Select((viewModel) => viewModel.ResolveViewForViewModel(ViewLocator,
                                                                                          DefaultContent))
                                 .Subscribe((view) => Content = view)
                                 .DisposeWith(disposable);
                           });
    }

    /// <summary>
    /// Simply returns ContentControl's own automation peer.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer() => base.OnCreateAutomationPeer();
}
