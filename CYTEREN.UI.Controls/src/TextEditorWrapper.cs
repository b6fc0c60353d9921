using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Reaches WPF's internal text editor (the one TextBox and RichTextBox use) so that a TextBlock gets
/// selection, copy and the other read-only editing commands.
/// </summary>
internal static class TextEditorWrapper
{
    private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;

    private static readonly Type TextEditorType =
        typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.TextEditor", throwOnError: true)!;

    /// <summary>
    /// Registers the editor's command and input handlers on <paramref name="controlType" />; call once
    /// from its static constructor.
    /// </summary>
    public static void RegisterCommandHandlers(Type controlType, bool acceptsRichContent, bool readOnly,
                                               bool registerEventListeners) =>
        TextEditorType.GetMethod("RegisterCommandHandlers", BindingFlags.Static | BindingFlags.NonPublic, null,
                                 [typeof(Type), typeof(bool), typeof(bool), typeof(bool)], null)!
                      .Invoke(null, [controlType, acceptsRichContent, readOnly, registerEventListeners]);

    /// <summary>
    /// Attaches a read-only editor to the text block's own text, shown through the block's text view.
    /// </summary>
    public static void CreateFor(TextBlock textBlock)
    {
        var textContainer = typeof(TextBlock).GetProperty("TextContainer", Internal)!.GetValue(textBlock)!;
        var editor = Activator.CreateInstance(TextEditorType, Internal, null, [textContainer, textBlock, false], null)!;

        TextEditorType.GetProperty("IsReadOnly", Internal)!.SetValue(editor, true);
        TextEditorType.GetProperty("TextView", Internal)!
                      .SetValue(editor, textContainer.GetType().GetProperty("TextView", Internal)!.GetValue(textContainer));
    }
}
