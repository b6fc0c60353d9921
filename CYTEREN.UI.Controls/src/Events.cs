using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CYTEREN.UI.Controls;

public class PreSelectionFinishedArgs
{
	public EventCause EventCause { get; set; }

	public bool IsCancel { get; set; }

	public bool Handled { get; set; }
}

/// <summary>
/// Class for simple selection help provided by a Selector-Control like ListBox, ListView, ComboBox etc. 
/// <br/>
/// <br/>With help of an object of this class it is easy to handle user interaction within a Selector-Control. 
/// <br/>
/// <br/>Use the callback methods to execute your logic according to the user interaction.
/// </summary>
public class SelectionHelper : IDisposable
{
	public delegate void SubmitEventHandler(EventCause eventCause, bool closePopup);

	public delegate void CancelEventHandler(EventCause eventCause);

	public delegate void SelectionChangedEventHandler();

	private readonly Selector _selector;

	/// <summary>
	/// Callback when user accepts his selection from a user list.
	/// </summary>
	public event SubmitEventHandler? Submit;

	/// <summary>
	/// Callback when user aborted his request.
	/// </summary>
	public event CancelEventHandler? Cancel;

	/// <summary>
	/// Callback when selection has changed by the user.
	/// </summary>
	public event SelectionChangedEventHandler? SelectionChanged;

	/// <param name="selector">Instance of Selector derivation</param>
	public SelectionHelper(Selector selector)
	{
		// Subscribes to the preview (tunneling) mouse events so the helper sees clicks before the
		// item containers and child controls can mark them handled. Dispose removes exactly these
		// three handlers.
		_selector = selector;

		_selector.PreviewMouseDown += OnSelectorPreviewMouseDown;
		_selector.PreviewMouseUp += OnSelectorPreviewMouseUp;
		_selector.PreviewMouseDoubleClick += OnSelectorPreviewMouseDoubleClick;
	}

	/// <summary>
	/// Called by the owner from its own key handler. Enter, Tab, Up, Down and Escape are marked
	/// handled; every other key leaves e.Handled untouched so normal text input keeps working.
	/// </summary>
	public void HandleKeyDown(KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Enter:
				Submit?.Invoke(EventCause.EnterPressed, true); // Standard ist: close PreSelectionPopup
				break;
			case Key.Tab:
				Submit?.Invoke(EventCause.TabPressed, true); // Standard ist: close PreSelectionPopup
				break;
			case Key.Up:
				DecrementSelection();
				break;
			case Key.Down:
				IncrementSelection();
				break;
			case Key.Escape:
				Cancel?.Invoke(EventCause.EscapePressed);
				break;
			default:
				return;
		}

		e.Handled = true;
	}

	private void OnSelectorPreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		// Clicks on the padding or the scrollbar of an empty list carry no DataContext, so they
		// produce no submit.
		if ((e.OriginalSource as FrameworkElement)?.DataContext == null)
			return; // no valid ItemsSource object detected (possibly empty listbox)

		if (!_selector.Items.Contains(((FrameworkElement)e.OriginalSource).DataContext))
			return; // Item of the selected data object is not at the current displayed list (possibly List is empty)

		// Computed before SelectedItem is set, so it reflects only the button and the clicked
		// element.
		var isEventHandled = IsEventHandled(e.OriginalSource, e.ChangedButton);
		// Selects the clicked item first, so Submit handlers already read the new SelectedItem.
		_selector.SelectedItem = ((FrameworkElement)e.OriginalSource).DataContext;
		Submit?.Invoke(EventCause.ItemClicked, isEventHandled);
		e.Handled = isEventHandled;
	}

	private void OnSelectorPreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		// Fires for every mouse-up over the selector, including ones outside any item. Handlers
		// must tolerate a MouseUp with no item or an unchanged selection.
		var isEventHandled = IsEventHandled(e.OriginalSource, e.ChangedButton);
		Submit?.Invoke(EventCause.MouseUp, isEventHandled);
		e.Handled = isEventHandled;
	}

	private void OnSelectorPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		if ((e.OriginalSource as FrameworkElement)?.DataContext == null)
			return; // no valid ItemsSource object detected (possibly empty listbox)

		// The same membership check as on mouse-down, so a double-click whose DataContext is not
		// among the current items gives no submit.
		if (!_selector.Items.Contains(((FrameworkElement)e.OriginalSource).DataContext))
			return; // Item of the selected data object is not at the current displayed list
		// this check is necessary, because the WpfConsultingListBox may fire a MouseDoubleclick event
		// if the MouseDoubleclick event is fired from the search box and by chance the mouse is already at the choosen list

		var isEventHandled = IsEventHandled(e.OriginalSource, e.ChangedButton);
		Submit?.Invoke(EventCause.ItemDoubleClicked, isEventHandled);
		e.Handled = isEventHandled;
	}

	/// <summary>
	/// Returns whether the mouse event should be marked handled, and that same flag is passed to
	/// Submit as closePopup. Only a left click can be handled, and not when it lands on a Button or
	/// RepeatButton of the item's template.
	/// </summary>
	private bool IsEventHandled(object source, MouseButton mouseButton)
	{
		// is right button
		if (mouseButton == MouseButton.Right)
			return false;
		//--------------------

		// is not left button
		if (mouseButton != MouseButton.Left)
			return false;
		//--------------------

		// do not handle RepeatButton events, so Repeat Buttons does work as they should work
		if (source.GetType() == typeof(RepeatButton))
			return false;
		//--------------------

		// do not interpret Button pressing
		// if buttons used within the datatemplate, then a Submit event is created,
		// when the user click the button inside the datatemplate
		if (source.GetType() == typeof(Button))
			return false;
		//--------------------

		if (VisualTreeHelper.GetParent((DependencyObject)source) is Button)
			return false;
		//--------------------

		return true;
	}

	/// <summary>
	/// Wraps past the last item to -1 (no selection). With 3 items the order is 0, 1, 2, -1, 0.
	/// </summary>
	private void IncrementSelection()
	{
		if (_selector.SelectedIndex == _selector.Items.Count - 1)
			_selector.SelectedIndex = -1;
		else
			_selector.SelectedIndex++;
		SelectionChanged?.Invoke();
	}

	private void DecrementSelection()
	{
		// The reverse of IncrementSelection: from no selection, Up jumps to the last item. With an
		// empty list this sets -1 again.
		if (_selector.SelectedIndex == -1)
			_selector.SelectedIndex = _selector.Items.Count - 1;
		else
			_selector.SelectedIndex--;
		SelectionChanged?.Invoke();
	}

	public void Dispose()
	{
		_selector.PreviewMouseDown -= OnSelectorPreviewMouseDown;
		_selector.PreviewMouseUp -= OnSelectorPreviewMouseUp;
		_selector.PreviewMouseDoubleClick -= OnSelectorPreviewMouseDoubleClick;
	}
}
