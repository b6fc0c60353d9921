using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.UI.Controls;

/// <summary>
/// ListBox implementation that uses <see cref="DeferredItemPresenter"/> to apply a paced materialization strategy:
/// items begin as cheap placeholders and are materialized over successive dispatcher ticks, respecting throughput limits.
/// The control can either share a global queue (balancing work across multiple deferred list boxes) or maintain its own.
/// </summary>
public class DeferredListBox : ListBox
{
    /// <summary>
    /// Placeholder visual used until a container materializes.
    /// </summary>
    public static readonly DependencyProperty PlaceholderProperty =
        DependencyProperty.Register(nameof(Placeholder), typeof(UIElement), typeof(DeferredListBox), new PropertyMetadata(null));

    /// <summary>
    /// Maximum number of containers materialized per dispatcher tick.
    /// </summary>
    public static readonly DependencyProperty MaxPerTickProperty =
        DependencyProperty.Register(nameof(MaxPerTick), typeof(int), typeof(DeferredListBox), new PropertyMetadata(4, OnThroughputChanged));

    /// <summary>
    /// When true, materialization work is scheduled through the shared global manager instead of a local queue.
    /// </summary>
    public static readonly DependencyProperty UseGlobalQueueProperty =
        DependencyProperty.Register(nameof(UseGlobalQueue), typeof(bool), typeof(DeferredListBox), new PropertyMetadata(true, OnThroughputChanged));

    /// <summary>
    /// Enables fade-in animation after a container materializes.
    /// </summary>
    public static readonly DependencyProperty AnimateOnMaterializeProperty =
        DependencyProperty.Register(nameof(AnimateOnMaterialize), typeof(bool), typeof(DeferredListBox), new PropertyMetadata(true));

    /// <summary>
    /// Duration of the fade-in animation when <see cref="AnimateOnMaterializeProperty"/> is enabled.
    /// </summary>
    public static readonly DependencyProperty AnimationDurationProperty =
        DependencyProperty.Register(nameof(AnimationDuration), typeof(Duration), typeof(DeferredListBox), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(150))));

    /// <summary>
    /// Placeholder height hint per item. A value less or equal to 0 indicates the hint is unavailable.
    /// </summary>
    public static readonly DependencyProperty ItemPlaceholderHeightProperty =
        DependencyProperty.Register(nameof(ItemPlaceholderHeight), typeof(double), typeof(DeferredListBox), new PropertyMetadata(0.0, OnThroughputChanged));

    /// <summary>
    /// Time budget (ms) available to the materialization manager per dispatcher tick.
    /// </summary>
    public static readonly DependencyProperty TimeBudgetPerTickMsProperty =
        DependencyProperty.Register(nameof(TimeBudgetPerTickMs), typeof(int), typeof(DeferredListBox), new PropertyMetadata(8, OnThroughputChanged));

    /// <summary>
    /// One template instance is shared by every container; the reference comparison in
    /// PrepareContainerForItemOverride relies on this being a single static object.
    /// </summary>
    private static readonly DataTemplate PresenterTemplate = CreatePresenterTemplate();
    private DeferredMaterializationManager? _localManager;

    /// <summary>
    /// Gets or sets the placeholder element rendered while items are deferred.
    /// </summary>
    public UIElement? Placeholder
    {
        get => (UIElement?)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum number of items to materialize per dispatcher tick.
    /// </summary>
    public int MaxPerTick
    {
        get => (int)GetValue(MaxPerTickProperty);
        set => SetValue(MaxPerTickProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the global queue should be used for materialization.
    /// </summary>
    public bool UseGlobalQueue
    {
        get => (bool)GetValue(UseGlobalQueueProperty);
        set => SetValue(UseGlobalQueueProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether items animate after materializing.
    /// </summary>
    public bool AnimateOnMaterialize
    {
        get => (bool)GetValue(AnimateOnMaterializeProperty);
        set => SetValue(AnimateOnMaterializeProperty, value);
    }

    /// <summary>
    /// Gets or sets the animation duration used when items materialize.
    /// </summary>
    public Duration AnimationDuration
    {
        get => (Duration)GetValue(AnimationDurationProperty);
        set => SetValue(AnimationDurationProperty, value);
    }

    /// <summary>
    /// Gets or sets the placeholder height hint supplied to each deferred container.
    /// </summary>
    public double ItemPlaceholderHeight
    {
        get => (double)GetValue(ItemPlaceholderHeightProperty);
        set => SetValue(ItemPlaceholderHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets the time budget (in milliseconds) used by the deferred materialization manager.
    /// </summary>
    public int TimeBudgetPerTickMs
    {
        get => (int)GetValue(TimeBudgetPerTickMsProperty);
        set => SetValue(TimeBudgetPerTickMsProperty, value);
    }

    /// <summary>
    /// Initializes a new <see cref="DeferredListBox"/>.
    /// </summary>
    public DeferredListBox()
    {
        // Only the local manager is disposed here; the shared global manager keeps running for
        // other lists on the same dispatcher.
        Unloaded += (_, _) =>
        {
            _localManager?.Dispose();
            _localManager = null;
        };
    }

    /// <summary>
    /// Registered for MaxPerTick, UseGlobalQueue, ItemPlaceholderHeight and TimeBudgetPerTickMs;
    /// calling EnsureManager also switches between local and global queues when UseGlobalQueue
    /// flips.
    /// </summary>
    private static void OnThroughputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Materialization parameters changed; ensure subsequent work uses the updated settings.
        ((DeferredListBox)d).EnsureManager();
    }

    private DeferredMaterializationManager EnsureManager()
    {
        // Switching to the global queue lets the local manager run the actions still waiting in
        // its queue and then dispose itself.
        if (UseGlobalQueue)
        {
            // Shared manager coordinates work across multiple deferred lists.
            if (_localManager != null)
            {
                var previous = _localManager;
                previous.Enqueue(previous.Dispose);
                _localManager = null;
            }

            // Passing this control's values also overwrites MaxPerTick and TimeBudgetPerTickMs for
            // every other list sharing the global manager; the last caller wins.
            return DeferredMaterializationManager.GetOrCreateGlobal(Dispatcher, MaxPerTick, TimeBudgetPerTickMs);
        }

        // Per-control queue ensures isolated behavior when the shared queue is disabled.
        if (_localManager == null)
        {
            // The constructor clamps MaxPerTick to at least 1, and the else branch clamps it the
            // same way.
            _localManager = new DeferredMaterializationManager(Dispatcher, MaxPerTick) { TimeBudgetPerTickMs = TimeBudgetPerTickMs };
        }
        else
        {
            _localManager.MaxPerTick = Math.Max(1, MaxPerTick);
            _localManager.TimeBudgetPerTickMs = TimeBudgetPerTickMs;
        }
        return _localManager;
    }

    private static DataTemplate CreatePresenterTemplate()
    {
        var factory = new FrameworkElementFactory(typeof(DeferredItemPresenter));
        // An empty binding passes the item's DataContext itself to the presenter as its view
        // model.
        factory.SetBinding(DeferredItemPresenter.ViewModelProperty, new Binding());
        // FindAncestor at level 1 resolves to the nearest enclosing DeferredListBox, so these four
        // properties follow the list's own settings.
        factory.SetBinding(DeferredItemPresenter.PlaceholderProperty,
            new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DeferredListBox), 1),
                Path = new PropertyPath(nameof(Placeholder))
            });
        factory.SetBinding(DeferredItemPresenter.PlaceholderHeightProperty,
            new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DeferredListBox), 1),
                Path = new PropertyPath(nameof(ItemPlaceholderHeight))
            });
        factory.SetBinding(DeferredItemPresenter.AnimateOnMaterializeProperty,
            new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DeferredListBox), 1),
                Path = new PropertyPath(nameof(AnimateOnMaterialize))
            });
        factory.SetBinding(DeferredItemPresenter.AnimationDurationProperty,
            new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DeferredListBox), 1),
                Path = new PropertyPath(nameof(AnimationDuration))
            });

        return new DataTemplate { VisualTree = factory };
    }

    /// <summary>
    /// Ensures each <see cref="ListBoxItem"/> uses the deferred presenter and hooks materialization callbacks once the
    /// container is loaded.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);

        if (element is not ListBoxItem listBoxItem)
        {
            return;
        }

        // The presenter template replaces any ContentTemplate already on the container; an
        // ItemTemplate set on the list is not used for these items.
        if (listBoxItem.ContentTemplate != PresenterTemplate)
        {
            listBoxItem.ContentTemplate = PresenterTemplate;
        }

        if (listBoxItem.IsLoaded)
        {
            WireUpPresenter(listBoxItem);
            return;
        }

        // WPF may reuse prepared containers before they are fully materialized; defer wire-up until the item surfaces.
        listBoxItem.Loaded -= OnContainerLoaded;
        listBoxItem.Loaded += OnContainerLoaded;
    }

    /// <summary>
    /// Detaches deferred materialization callbacks before the container is recycled.
    /// </summary>
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
        if (element is ListBoxItem listBoxItem)
        {
            listBoxItem.Loaded -= OnContainerLoaded;

            // The presenter is found by walking the visual tree, so a container whose template has
            // not been applied yet is skipped.
            if (listBoxItem.GetVisualDescendent<DeferredItemPresenter>() is { } presenter)
            {
                // Reset presenter state before the container is reused to avoid stale callbacks.
                presenter.InvalidateForRecycle();
                presenter.EnqueueMaterialization = null;
            }
        }

        base.ClearContainerForItemOverride(element, item);
    }

    private void OnContainerLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not ListBoxItem item)
        {
            return;
        }

        WireUpPresenter(item);
    }

    private void WireUpPresenter(ListBoxItem listBoxItem)
    {
        if (listBoxItem.GetVisualDescendent<DeferredItemPresenter>() is not { } presenter)
        {
            return;
        }

        // The manager is resolved at enqueue time rather than at wire-up, so each action goes to
        // whichever queue the current settings select.
        presenter.EnqueueMaterialization = action =>
        {
            EnsureManager().Enqueue(action);
        };
    }
}

/// <summary>
/// Coordinates deferred materialization operations across one or more <see cref="DeferredListBox"/> instances to maintain
/// a steady UI frame rate regardless of list size.
/// </summary>
internal sealed class DeferredMaterializationManager : IDisposable
{
    /// <summary>
    /// A single shared instance per thread; requesting it with a different dispatcher disposes the
    /// existing one and replaces it.
    /// </summary>
    [ThreadStatic]
    private static DeferredMaterializationManager? _global;
    private readonly System.Collections.Concurrent.ConcurrentQueue<Action> _queue = new();
    private readonly DispatcherTimer _timer;
    private readonly Dispatcher _dispatcher;
    /// <summary>
    /// Started once and never reset; each slice measures elapsed time against its own start
    /// reading.
    /// </summary>
    private readonly System.Diagnostics.Stopwatch _stopwatch = System.Diagnostics.Stopwatch.StartNew();

    /// <summary>
    /// Maximum number of materializations processed per timer tick.
    /// </summary>
    public int MaxPerTick { get; set; }

    /// <summary>
    /// Gets or sets the maximum time (in milliseconds) a tick may spend processing work before yielding.
    /// </summary>
    public int TimeBudgetPerTickMs { get; set; } = 8;

    /// <summary>
    /// Builds a manager that owns its own dispatcher timer and queue.
    /// </summary>
    public DeferredMaterializationManager(Dispatcher dispatcher, int maxPerTick)
    {
        _dispatcher = dispatcher;
        MaxPerTick = Math.Max(1, maxPerTick);
        // Background priority with a 16 ms interval gives about one slice per frame at 60 Hz,
        // running after input and rendering work.
        _timer = new DispatcherTimer(DispatcherPriority.Background, _dispatcher)
        {
            Interval = TimeSpan.FromMilliseconds(16)
        };
        _timer.Tick += OnTick;
        _timer.Start();
    }

    /// <summary>
    /// Retrieves the shared manager for a dispatcher, creating one if necessary.
    /// </summary>
    public static DeferredMaterializationManager GetOrCreateGlobal(Dispatcher dispatcher, int maxPerTick, int timeBudgetPerTickMs = 8)
    {
        // Replacing the global manager on a dispatcher change drops any actions still queued on
        // the old one.
        if (_global is null || !ReferenceEquals(_global._dispatcher, dispatcher))
        {
            _global?.Dispose();
            _global = new DeferredMaterializationManager(dispatcher, maxPerTick)
            {
                TimeBudgetPerTickMs = Math.Max(0, timeBudgetPerTickMs)
            };
        }
        else
        {
            _global.MaxPerTick = Math.Max(1, maxPerTick);
            _global.TimeBudgetPerTickMs = Math.Max(0, timeBudgetPerTickMs);
        }

        return _global;
    }

    /// <summary>
    /// Enqueues work that should run at most <see cref="MaxPerTick"/> times per timer tick.
    /// </summary>
    public void Enqueue(Action action)
    {
        if (action is null)
        {
            return;
        }

        _queue.Enqueue(action);
    }

    private void OnTick(object? sender, EventArgs e)
    {
        ProcessQueueSlice();
    }

    private void ProcessQueueSlice()
    {
        int processed = 0;
        long startedAt = _stopwatch.ElapsedMilliseconds;

        // Both limits are checked after an action runs, so one slow action can overrun the budget.
        // Example: MaxPerTick 4 and budget 8 ms with 3 ms actions gives 3 actions, stopping at 9
        // ms.
        while (processed < MaxPerTick && _queue.TryDequeue(out Action? action))
        {
            try
            {
                action.Invoke();
            }
            catch
            {
                // A failing materialization must not stop the remaining queued work.
            }

            processed++;

            // With no time budget only the count limit ends the slice.
            if (TimeBudgetPerTickMs <= 0)
            {
                continue;
            }

            if (_stopwatch.ElapsedMilliseconds - startedAt >= TimeBudgetPerTickMs)
            {
                // Respect whichever ceiling is hit first: count (MaxPerTick) or time budget.
                break;
            }
        }

        // A follow-up slice is scheduled only when a limit stopped the loop with work remaining;
        // otherwise the next timer tick continues.
        if (!_queue.IsEmpty)
        {
            if (processed >= MaxPerTick || (TimeBudgetPerTickMs > 0 && _stopwatch.ElapsedMilliseconds - startedAt >= TimeBudgetPerTickMs))
            {
                // Yield back to the dispatcher to guarantee the UI remains responsive.
                _dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(ProcessQueueSlice));
            }
        }
    }

    /// <summary>
    /// Stops using the timer and detaches event handlers.
    /// </summary>
    public void Dispose()
    {
        // The timer is stopped but the queue is kept; actions still queued are never run.
        _timer.Tick -= OnTick;
        _timer.Stop();
    }
}
