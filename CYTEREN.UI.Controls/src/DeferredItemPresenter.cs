/*
 * Shows a copy of a placeholder element until an injected scheduler runs a callback that swaps in
 * a view resolved for the ViewModel. A callback is queued only while the presenter is loaded and
 * visible, has a ViewModel and a scheduler, and is not yet materialized. A version counter is
 * raised on every ViewModel change, unload and recycle, so callbacks queued earlier return without
 * doing anything. Height follows PlaceholderHeight before materialization and ItemHeight after it,
 * and NaN means size to content.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace CYTEREN.UI.Controls;

/// <summary>
/// ContentControl that renders a placeholder until Enqueue is triggered.
/// </summary>
public class DeferredItemPresenter : ContentControl
{
	/// <summary>
	/// The backing ViewModel that drives materialization.
	/// </summary>
	public object ViewModel
	{
		get => GetValue(ViewModelProperty);
		set => SetValue(ViewModelProperty, value);
	}

	public static readonly DependencyProperty ViewModelProperty =
		DependencyProperty.Register(nameof(ViewModel), typeof(object), typeof(DeferredItemPresenter),
			new PropertyMetadata(null, OnViewModelChanged));

	private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var presenter = (DeferredItemPresenter)d;
		// Reassigning the same instance does nothing, so a view that is already materialized stays
		// in place.
		if (ReferenceEquals(e.NewValue, e.OldValue))
			return;
		// Raising the version makes any callback still queued for the old ViewModel return without
		// materializing.
		presenter._materializationVersion++;
		// The running fade is removed first, because an active animation would override the local
		// Opacity value.
		presenter.BeginAnimation(OpacityProperty, null);
		presenter.Opacity = 1;
		presenter.IsMaterialized = false;
		// Content is filled only when it is empty, so a view from the previous ViewModel stays
		// visible until the new one materializes.
		presenter.Content ??= presenter.CreatePlaceholder(presenter.Placeholder);
		// NaN clears any fixed height; for example, PlaceholderHeight 0 gives NaN, and the layout
		// then sizes the placeholder to its content.
		presenter.Height = presenter.PlaceholderHeight > 0 ? presenter.PlaceholderHeight : double.NaN;
		if (e.NewValue is not null && presenter.IsLoaded && presenter.EnqueueMaterialization is not null)
			presenter.EnsureQueued();
	}

	/// <summary>
	/// Fixed height applied after materialization.
	/// Prevents layout reflow when the real item replaces the placeholder.
	/// OPTIONAL: If ItemHeight is NOT specified(set to 0), then layout reflow will occur
	/// when the real item replaces the placeholder.
	/// </summary>
	public double ItemHeight
	{
		get => (double)GetValue(ItemHeightProperty);
		set => SetValue(ItemHeightProperty, value);
	}

	public static readonly DependencyProperty ItemHeightProperty =
		DependencyProperty.Register(nameof(ItemHeight), typeof(double), typeof(DeferredItemPresenter),
			new PropertyMetadata(0.0));

	/// <summary>
	/// Template shown until materialization.
	/// </summary>
	public UIElement? Placeholder
	{
		get => (UIElement?)GetValue(PlaceholderProperty);
		set => SetValue(PlaceholderProperty, value);
	}

	public static readonly DependencyProperty PlaceholderProperty =
		DependencyProperty.Register(nameof(Placeholder), typeof(UIElement), typeof(DeferredItemPresenter),
			new PropertyMetadata(null, OnPlaceholderChanged));

	private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var presenter = (DeferredItemPresenter)d;
		// Once the presenter is materialized, a placeholder change does not replace the real view.
		if (!presenter.IsMaterialized)
			presenter.Content = presenter.CreatePlaceholder(e.NewValue as UIElement);
	}

	/// <summary>
	/// Height of the placeholder shown before materialization.
	/// OPTIONAL: If not set (0), the placeholder adopts the height of its template.
	/// </summary>
	public double PlaceholderHeight
	{
		get => (double)GetValue(PlaceholderHeightProperty);
		set => SetValue(PlaceholderHeightProperty, value);
	}

	public static readonly DependencyProperty PlaceholderHeightProperty =
		DependencyProperty.Register(nameof(PlaceholderHeight), typeof(double), typeof(DeferredItemPresenter),
			new PropertyMetadata(0.0, OnPlaceholderHeightChanged));

	private static void OnPlaceholderHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var presenter = (DeferredItemPresenter)d;
		// After materialization, height is governed by ItemHeight instead.
		if (presenter.IsMaterialized)
			return;
		var height = (double)e.NewValue;
		presenter.Height = height > 0 ? height : double.NaN;
	}

	/// <summary>
	/// True when the view has been created.
	/// </summary>
	public bool IsMaterialized
	{
		get => (bool)GetValue(IsMaterializedProperty);
		private set => SetValue(IsMaterializedPropertyKey, value);
	}

	/// <summary>
	/// The property is read-only from outside, and only this class can set it through the key.
	/// </summary>
	private static readonly DependencyPropertyKey IsMaterializedPropertyKey =
		DependencyProperty.RegisterReadOnly(nameof(IsMaterialized), typeof(bool), typeof(DeferredItemPresenter),
			new PropertyMetadata(false));

	public static readonly DependencyProperty IsMaterializedProperty = IsMaterializedPropertyKey.DependencyProperty;

	/// <summary>
	/// Fade in when the view is inserted. Default: true.
	/// </summary>
	public bool AnimateOnMaterialize
	{
		get => (bool)GetValue(AnimateOnMaterializeProperty);
		set => SetValue(AnimateOnMaterializeProperty, value);
	}

	public static readonly DependencyProperty AnimateOnMaterializeProperty =
		DependencyProperty.Register(nameof(AnimateOnMaterialize), typeof(bool), typeof(DeferredItemPresenter),
			new PropertyMetadata(true));

	/// <summary>
	/// Duration of the fade-in animation. Default: 125ms.
	/// </summary>
	public Duration AnimationDuration
	{
		get => (Duration)GetValue(AnimationDurationProperty);
		set => SetValue(AnimationDurationProperty, value);
	}

	public static readonly DependencyProperty AnimationDurationProperty =
		DependencyProperty.Register(nameof(AnimationDuration), typeof(Duration), typeof(DeferredItemPresenter),
			new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(125))));

	/// <summary>
	/// Set by DeferredItemsControl. Injected directly
	/// </summary>
	internal Action<Action>? EnqueueMaterialization
	{
		get => _enqueue;
		set
		{
			_enqueue = value;
			// Setting the scheduler tries to queue at once; a null scheduler makes EnsureQueued
			// return early.
			EnsureQueued();
		}
	}

	private Action<Action>? _enqueue;
	private bool _isQueued;
	private long _materializationVersion;

	/// <summary>
	/// The cache is keyed weakly by the template element, so a cached XAML string does not keep its
	/// template alive.
	/// </summary>
	private static readonly ConditionalWeakTable<UIElement, string> XamlTemplateCache = new();

	public DeferredItemPresenter()
	{
		Loaded += (_, _) =>
		{
			if (!IsMaterialized && ViewModel is not null)
				EnsureQueued();
		};
		Unloaded += (_, _) =>
		{
			// This invalidates a pending callback and clears the flag, so the next Loaded event
			// can queue again.
			_materializationVersion++;
			_isQueued = false;
		};
		// Becoming visible retries queuing; becoming hidden is ignored by the IsVisible check.
		IsVisibleChanged += (_, _) => EnsureQueued();
		Content = CreatePlaceholder(Placeholder);
		if (PlaceholderHeight > 0)
			Height = PlaceholderHeight;
	}

	// Called by DeferredItemsControl when the container is recycled.
	internal void InvalidateForRecycle()
	{
		_materializationVersion++;
		_isQueued = false;
		BeginAnimation(OpacityProperty, null);
		Opacity = 1;
		IsMaterialized = false;
		Content = CreatePlaceholder(Placeholder);
		Height = PlaceholderHeight > 0 ? PlaceholderHeight : double.NaN;
	}

	private void EnsureQueued()
	{
		if (IsMaterialized)
			return;
		if (!IsLoaded || !IsVisible)
			return;
		if (EnqueueMaterialization is null)
			return;
		if (ViewModel is null)
			return;
		// _isQueued keeps a presenter from holding more than one pending callback at a time.
		if (_isQueued)
			return;
		_isQueued = true;
		var vm = ViewModel;
		// For example, if the callback is queued at version 3 and a recycle raises the version to
		// 4, the callback clears the flag and returns.
		var capturedVersion = _materializationVersion;
		EnqueueMaterialization(() =>
		{
			_isQueued = false;
			if (capturedVersion != _materializationVersion)
				return;
			MaterializeInternal(vm);
		});
	}

	private void MaterializeInternal(object vm)
	{
		if (IsMaterialized)
			return;
		// These are rechecked because the element may have unloaded or hidden after queuing; a
		// later Loaded or visibility change queues it again.
		if (!IsLoaded || !IsVisible)
			return;
		var view = ViewLocatorEx.ResolveViewForViewModel(vm, null, CreatePlaceholder(Placeholder));
		// A null view leaves the placeholder in place with IsMaterialized false.
		if (view is null)
			return;
		if (AnimateOnMaterialize)
		{
			// Opacity is set to zero before the view is inserted, so the view never appears at
			// full opacity before the fade starts.
			Opacity = 0;
			Content = view;
			var anim = new DoubleAnimation(0, 1, AnimationDuration)
			{
				EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
				FillBehavior = FillBehavior.Stop
			};
			// FillBehavior.Stop drops the animated value at the end, so the local Opacity is set
			// to 1 to keep the view shown.
			anim.Completed += (_, _) => Opacity = 1;
			BeginAnimation(OpacityProperty, anim);
		}
		else
			Content = view;

		IsMaterialized = true;
		Height = ItemHeight > 0 ? ItemHeight : double.NaN;
	}

	private UIElement? CreatePlaceholder(UIElement? template)
	{
		if (template is null)
			return null;
		// Any cloning failure yields an empty Border with the same height rule.
		try
		{
			var clone = CloneTemplate(template);
			if (PlaceholderHeight > 0 && clone is FrameworkElement fe)
				fe.Height = PlaceholderHeight;
			return clone;
		}
		catch
		{
			var fallback = new Border();
			if (PlaceholderHeight > 0)
				fallback.Height = PlaceholderHeight;
			return fallback;
		}
	}

	private static UIElement CloneTemplate(UIElement template)
	{
		if (!XamlTemplateCache.TryGetValue(template, out var xaml))
		{
			// The template is serialized once; each later call parses a new, independent tree,
			// since one UIElement can have only one visual parent.
			xaml = XamlWriter.Save(template);
			// Add throws if another call has already added the key; that is ignored because this
			// call's text is used anyway.
			try
			{ XamlTemplateCache.Add(template, xaml); }
			catch
			{
			}
		}
		return (UIElement)XamlReader.Parse(xaml);
	}
}
