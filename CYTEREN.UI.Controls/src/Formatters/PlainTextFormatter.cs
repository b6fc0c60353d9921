/*
 * Plain-text ITextFormatter: both methods span a TextRange over the whole document, so reading
 * drops all formatting and writing replaces all content.
 */
using CYTEREN.UI.Controls.Formatters;
using System.Windows.Documents;

namespace CYTEREN.UI.Controls.Formatters;

public class PlainTextFormatter : ITextFormatter
{
    public string GetText(FlowDocument document)
    {
        TextRange textRange = new TextRange(document.ContentStart, document.ContentEnd);
        return textRange.Text;
    }

    public void SetText(FlowDocument document, string text)
    {
        TextRange textRange = new TextRange(document.ContentStart, document.ContentEnd);
        textRange.Text = text;
    }
}
