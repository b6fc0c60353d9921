/*
 * Resolves a view for a view model through ReactiveUI, assigns the view model to that view, and
 * returns defaultContent when nothing resolves.
 */
using System.Windows;
using ReactiveUI;

namespace CYTEREN.UI.Controls;

public static class ViewLocatorEx
{
	/// <summary>
	/// View locator used in preference to ViewLocator.Current when set.
	/// </summary>
	public static IViewLocator? Current { get; set; }

	public static UIElement? ResolveViewForViewModel(this object? viewModel, IViewLocator? customViewLocator = null,
		UIElement? defaultContent = null)
	{
		if (viewModel is null)
			return defaultContent;

		// An explicit argument beats Current, which beats ReactiveUI's global locator.
		var viewLocator = customViewLocator ?? Current ?? ViewLocator.Current;

		if (viewLocator.ResolveView<object>(viewModel) is not IViewFor view)
			return defaultContent;

		view.ViewModel = viewModel;
		return (UIElement)view;
	}
}
