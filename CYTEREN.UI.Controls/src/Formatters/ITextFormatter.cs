/*
 * Contract for reading a FlowDocument's content as a string and for replacing it with one.
 */
using System.Windows.Documents;

namespace CYTEREN.UI.Controls.Formatters;

public interface ITextFormatter
{
    string GetText(FlowDocument document);

    void SetText(FlowDocument document, string text);
}
