/*
 * Displays text in which matches of UrlOrPhoneNumberMatch become clickable hyperlinks. Setting
 * Text fires the change callback registered in the static constructor, which rebuilds Inlines from
 * scratch. The rebuild adds plain runs between matches, a Hyperlink for each match that forms a
 * valid Uri, and plain text for any match that does not. Clicking a link opens its absolute URI
 * through ProcessUtils.OpenUrl.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using CYTEREN.Utils;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.UI.Controls;

public class HyperlinkTextBlock : TextBlock
{
    private static readonly DependencyPropertyDescriptor TextPropertyDescriptor;
    public static readonly DependencyProperty TextProperty;


    /// <summary>
    /// Registers a separate Text property on this type, then overrides its metadata so that every
    /// change reaches OnTextChanged. The callback ignores objects that are not a
    /// HyperlinkTextBlock.
    /// </summary>
    static HyperlinkTextBlock()
    {
        TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(HyperlinkTextBlock));
        TextPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(HyperlinkTextBlock));

        TextProperty.OverrideMetadata(typeof(HyperlinkTextBlock),
                                      new FrameworkPropertyMetadata(TextProperty.GetMetadata(typeof(TextBlock))
                                                                                .DefaultValue,
                                                                    (o,
                                                                     e) =>
                                                                    {
                                                                        (o as HyperlinkTextBlock)?.OnTextChanged(
                                                                          e.NewValue as string);
                                                                    }));
    }

    /// <summary>
    /// Reads and writes go through the descriptor of this type's own TextProperty.
    /// </summary>
    public string? Text
    {
        get => TextPropertyDescriptor.GetValue(this) as string;
        set => TextPropertyDescriptor.SetValue(this, value);
    }

    private void OnTextChanged(string? text) => RecomputeInlines(text);

    private void RecomputeInlines(string? text)
    {
        // Clearing first means null or empty text leaves the block blank.
        Inlines.Clear();
        if (string.IsNullOrEmpty(text)) return;

        var startPosition = 0;

        var match = text!.UrlOrPhoneNumberMatch(startPosition);

        // Each pass adds the text between the previous match's end and this match, then the match
        // itself, then searches again from just past it. Example: for "Call 123 now" with a match
        // "123" at index 5, the block gets "Call ", a link "123", and finally " now".
        while (match.Success)
        {
            Inlines.Add(new Run(text.Substring(startPosition, match.Index - startPosition)));

            if (TryCreateHyperlink(match.Value, out var link))
                Inlines.Add(link!);
            else
                Inlines.Add(match.Value);

            startPosition = match.Index + match.Length;
            match         = text.UrlOrPhoneNumberMatch(startPosition);
        }

        // The tail after the last match is always added, even when it is an empty run.
        Inlines.Add(new Run(text.Substring(startPosition)));
    }

    private static bool TryCreateHyperlink(string text, out Hyperlink? hyperlink)
    {
        hyperlink = null;
        try
        {
            // Text without a protocol prefix is given the tel: scheme. If the Uri constructor
            // rejects it, the UriFormatException is caught and the caller shows the text unlinked.
            Uri uri                 = new(text.HasProtocolPrefix() ? text : "tel:" + text);
            hyperlink               = new Hyperlink {NavigateUri = uri};
            hyperlink.Inlines.Add(text);
            hyperlink.RequestNavigate += (object _,
                                          RequestNavigateEventArgs e) =>
                                         {
                                             ProcessUtils.OpenUrl(e.Uri!.AbsoluteUri);
                                             // Setting Handled stops the routed event from
                                             // reaching further handlers once the URL has been
                                             // opened.
                                             e.Handled = true;
                                         };

            return true;
        }
        catch (UriFormatException) { return false; }
    }
}
