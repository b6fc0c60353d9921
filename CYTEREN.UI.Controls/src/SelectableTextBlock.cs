/*
 * Makes a HyperlinkTextBlock focusable without a focus rectangle and attaches TextEditorWrapper to
 * it. Command handlers are registered once per type as read-only with rich content, and each
 * instance gets its own wrapper in the constructor.
 */
using System.Windows;

namespace CYTEREN.UI.Controls;

public class SelectableTextBlock : HyperlinkTextBlock
{
    static SelectableTextBlock()
    {
        FocusableProperty.OverrideMetadata(
            typeof(SelectableTextBlock),
            new FrameworkPropertyMetadata(
                true));

        FocusVisualStyleProperty.OverrideMetadata(
            typeof(SelectableTextBlock),
            new FrameworkPropertyMetadata(
                defaultValue: null));

        TextEditorWrapper.RegisterCommandHandlers(
            typeof(SelectableTextBlock),
            acceptsRichContent: true,
            readOnly: true,
            registerEventListeners: true);
    }

    public SelectableTextBlock() : base()
    {
        TextEditorWrapper.CreateFor(this);
    }
}
