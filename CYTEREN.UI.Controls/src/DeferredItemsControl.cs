using System.Windows;
using System.Windows.Controls;

namespace CYTEREN.UI.Controls;

/// <summary>
/// ItemsControl that isolates layout and avoids parent row expansion with visual jarring from placeholder to actual content during materialization.
/// <br/>
/// <code>
/// <local:DeferredItemsControl Placeholder="{StaticResource PlaceholderTemplate}" ItemHeight="25">
///		<local:DeferredItemsControl.ItemTemplate>
///			<DataTemplate>
///				<TextBlock Text="{Binding}" Style="{StaticResource AvoidWordwrapOnContent}"/>
///			</DataTemplate>
///		</local:DeferredItemsControl.ItemTemplate>
/// </local:DeferredItemsControl>
/// </code>
/// </summary>
public class DeferredItemsControl : ItemsControl
{
	public static readonly DependencyProperty PlaceholderProperty =
		DependencyProperty.Register(nameof(Placeholder), typeof(UIElement), typeof(DeferredItemsControl));

	public static readonly DependencyProperty MaxPerTickProperty =
		DependencyProperty.Register(nameof(MaxPerTick), typeof(int), typeof(DeferredItemsControl),
			new PropertyMetadata(4, OnThroughputChanged));

	/// <summary>
	/// Uses a single shared queue across all DeferredItemsControl instances on the same thread.
	/// Concurrent instances are merged and throttled together.
	/// </summary>
	public static readonly DependencyProperty UseGlobalQueueProperty =
		DependencyProperty.Register(nameof(UseGlobalQueue), typeof(bool), typeof(DeferredItemsControl),
			new PropertyMetadata(true, OnThroughputChanged));

	/// <summary>
	/// Default AnimateOnMaterialize value injected into each DeferredItemPresenter.
	/// </summary>
	public static readonly DependencyProperty AnimateOnMaterializeProperty =
		DependencyProperty.Register(nameof(AnimateOnMaterialize), typeof(bool), typeof(DeferredItemsControl),
			new PropertyMetadata(true));

	/// <summary>
	/// Default AnimationDuration value injected into each DeferredItemPresenter.
	/// </summary>
	public static readonly DependencyProperty AnimationDurationProperty =
		DependencyProperty.Register(nameof(AnimationDuration), typeof(Duration), typeof(DeferredItemsControl),
			new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(125))));

	/// <summary>
	/// Fixed height for placeholders injected into each DeferredItemPresenter.
	/// Prevents row height variation during scroll recycling. Default: 0 (no fixed height).
	/// </summary>
	public static readonly DependencyProperty ItemPlaceholderHeightProperty =
		DependencyProperty.Register(nameof(ItemPlaceholderHeight), typeof(double), typeof(DeferredItemsControl),
			new PropertyMetadata(0.0, OnThroughputChanged));

	/// <summary>
	/// Fixed height injected into every DeferredItemPresenter after materialization.
	/// StackPanel then sees uniform row heights and can predict scroll extent.
	/// Set once here instead of on every row's template.
	/// </summary>
	public static readonly DependencyProperty ItemHeightProperty =
		DependencyProperty.Register(nameof(ItemHeight), typeof(double), typeof(DeferredItemsControl),
			new PropertyMetadata(0.0, OnThroughputChanged));

	/// <summary>
	/// Maximum milliseconds of animation preparation per timer tick (default: 8ms).
	/// Caps UI thread time during window activation so the first frame is not starved.
	/// The remaining budget of the 16ms tick is used by the animation engine directly.
	/// </summary>
	public static readonly DependencyProperty TimeBudgetPerTickMsProperty =
		DependencyProperty.Register(nameof(TimeBudgetPerTickMs), typeof(int), typeof(DeferredItemsControl),
			new PropertyMetadata(8, OnThroughputChanged));

	public UIElement? Placeholder
	{
		get => (UIElement?)GetValue(PlaceholderProperty);
		set => SetValue(PlaceholderProperty, value);
	}

	public int MaxPerTick
	{
		get => (int)GetValue(MaxPerTickProperty);
		set => SetValue(MaxPerTickProperty, value);
	}

	public bool UseGlobalQueue
	{
		get => (bool)GetValue(UseGlobalQueueProperty);
		set => SetValue(UseGlobalQueueProperty, value);
	}

	public bool AnimateOnMaterialize
	{
		get => (bool)GetValue(AnimateOnMaterializeProperty);
		set => SetValue(AnimateOnMaterializeProperty, value);
	}

	public Duration AnimationDuration
	{
		get => (Duration)GetValue(AnimationDurationProperty);
		set => SetValue(AnimationDurationProperty, value);
	}

	public double ItemPlaceholderHeight
	{
		get => (double)GetValue(ItemPlaceholderHeightProperty);
		set => SetValue(ItemPlaceholderHeightProperty, value);
	}

	public double ItemHeight
	{
		get => (double)GetValue(ItemHeightProperty);
		set => SetValue(ItemHeightProperty, value);
	}

	public int TimeBudgetPerTickMs
	{
		get => (int)GetValue(TimeBudgetPerTickMsProperty);
		set => SetValue(TimeBudgetPerTickMsProperty, value);
	}

	private DeferredMaterializationManager? _localManager;

	public DeferredItemsControl()
	{
		Unloaded += (_, _) =>
		{
			_localManager?.Dispose();
			_localManager = null;
		};
	}

	/// <summary>
	/// Values are copied once at creation. PrepareContainerForItemOverride copies them again, so
	/// changes to these properties reach recycled containers too.
	/// </summary>
	protected override DependencyObject GetContainerForItemOverride() =>
		new DeferredItemPresenter
		{
			ItemHeight = ItemHeight,
			Placeholder = Placeholder,
			AnimateOnMaterialize = AnimateOnMaterialize,
            AnimationDuration = AnimationDuration,
			PlaceholderHeight = ItemPlaceholderHeight,
            EnqueueMaterialization = action => EnsureManager().Enqueue(action)
		};

	protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
	{
		base.PrepareContainerForItemOverride(element, item);
		if (element is not DeferredItemPresenter presenter)
			return;
		// Re-injected on every prepare because ClearContainerForItemOverride nulls it. This
		// assignment also runs EnsureQueued before ViewModel is set, so the queueing that counts
		// happens when ViewModel is assigned last.
		presenter.EnqueueMaterialization = action => EnsureManager().Enqueue(action);
		presenter.ItemHeight = ItemHeight;
		presenter.Placeholder = Placeholder;
		presenter.AnimateOnMaterialize = AnimateOnMaterialize;
		presenter.AnimationDuration = AnimationDuration;
		presenter.PlaceholderHeight = ItemPlaceholderHeight;
		// Set last, so its change handler sees the final height, placeholder and animation
		// settings.
		presenter.ViewModel = item;
	}

	protected override bool IsItemItsOwnContainerOverride(object item) =>
		item is DeferredItemPresenter || base.IsItemItsOwnContainerOverride(item);

	protected override void ClearContainerForItemOverride(DependencyObject element, object item)
	{
		if (element is DeferredItemPresenter presenter)
		{
			// Must run before the callback is removed, so pending work is invalidated while the
			// container still belongs to the old item.
			presenter.InvalidateForRecycle();
			presenter.EnqueueMaterialization = null; // must be injected again by PrepareContainerForItemOverride
		}
		base.ClearContainerForItemOverride(element, item);
	}

	private DeferredMaterializationManager EnsureManager()
	{
		// Switching to the global queue lets any local manager run the actions still waiting in its
		// queue and then dispose itself, so a control never feeds two queues.
		if (UseGlobalQueue)
		{
			var previous = _localManager;
			previous?.Enqueue(previous.Dispose);
			_localManager = null;
			// The global manager is shared per dispatcher. MaxPerTick and the time budget passed
			// here come from whichever control calls it.
			return DeferredMaterializationManager.GetOrCreateGlobal(Dispatcher, MaxPerTick, TimeBudgetPerTickMs);
		}
		if (_localManager is null)
			_localManager = new DeferredMaterializationManager(Dispatcher, MaxPerTick)
			{ TimeBudgetPerTickMs = TimeBudgetPerTickMs };
		else
		{
			_localManager.MaxPerTick = Math.Max(1, MaxPerTick);
			_localManager.TimeBudgetPerTickMs = TimeBudgetPerTickMs;
		}
		return _localManager;
	}


	/// <summary>
	/// Any throughput-related change rebuilds or updates the manager at once, instead of waiting
	/// for the next enqueue.
	/// </summary>
	private static void OnThroughputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		((DeferredItemsControl)d).EnsureManager();
}
