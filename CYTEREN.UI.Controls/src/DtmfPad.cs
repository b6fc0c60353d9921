/*
 * Turns digit, asterisk and hash input into a bubbling DtmfKeyClick routed event from a templated
 * WPF keypad. OnApplyTemplate hooks the template's text box for typed and pasted input and each
 * button it finds for clicks. Every path passes the symbol through GetDtmfKey and IsValidDtmfKey,
 * and then OnDtmfKeyClicked raises the event with a DtmfEventArgs. Button clicks append the key to
 * the editor themselves, while for typed text the code only blocks invalid input and leaves
 * insertion to the text box. Template parts are optional: a missing editor or button is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CYTEREN.UI.Controls
{
    [TemplatePart(Name = PartEditor, Type = typeof(TextBox))]
    [TemplatePart(Name = PartButton0, Type = typeof(Button))]
    [TemplatePart(Name = PartButton1, Type = typeof(Button))]
    [TemplatePart(Name = PartButton2, Type = typeof(Button))]
    [TemplatePart(Name = PartButton3, Type = typeof(Button))]
    [TemplatePart(Name = PartButton4, Type = typeof(Button))]
    [TemplatePart(Name = PartButton5, Type = typeof(Button))]
    [TemplatePart(Name = PartButton6, Type = typeof(Button))]
    [TemplatePart(Name = PartButton7, Type = typeof(Button))]
    [TemplatePart(Name = PartButton8, Type = typeof(Button))]
    [TemplatePart(Name = PartButton9, Type = typeof(Button))]
    [TemplatePart(Name = PartButtonAsterisk, Type = typeof(Button))]
    [TemplatePart(Name = PartButtonHash, Type = typeof(Button))]
    public class DtmfPad : Control
    {
        private const string PartEditor = "PART_Editor";
        private const string PartButton0 = "PART_Button0";
        private const string PartButton1 = "PART_Button1";
        private const string PartButton2 = "PART_Button2";
        private const string PartButton3 = "PART_Button3";
        private const string PartButton4 = "PART_Button4";
        private const string PartButton5 = "PART_Button5";
        private const string PartButton6 = "PART_Button6";
        private const string PartButton7 = "PART_Button7";
        private const string PartButton8 = "PART_Button8";
        private const string PartButton9 = "PART_Button9";
        private const string PartButtonAsterisk = "PART_ButtonAsterisk";
        private const string PartButtonHash = "PART_ButtonHash";

        /// <summary>
        /// Declared non-null, but it stays null until OnApplyTemplate runs, and it is null after
        /// that if the template has no PART_Editor text box, so every use checks it first.
        /// </summary>
        private TextBox Editor { get; set; } = null!;
        /// <summary>
        /// The twelve one-character symbols accepted from any input path; IsValidDtmfKey tests
        /// membership in this array.
        /// </summary>
        private static readonly string[] AllowedDtmfKeys = new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "*", "#" };

        static DtmfPad()
        {
            // Makes the control look up its default style, and with it the template supplying the
            // PART_ parts, under the DtmfPad type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DtmfPad), new FrameworkPropertyMetadata(typeof(DtmfPad)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The `as` cast yields null rather than throwing when the part is absent or is not a
            // TextBox.
            Editor = GetTemplateChild(PartEditor) as TextBox;
            if (Editor is not null)
            {
                DataObject.AddPastingHandler(Editor, OnPasteText);
                Editor.PreviewTextInput += OnTextBoxPreviewTextInput;
            }

            Button? button;

            button = GetTemplateChild(PartButton0) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton1) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton2) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton3) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton4) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton5) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton6) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton7) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton8) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButton9) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButtonAsterisk) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;

            button = GetTemplateChild(PartButtonHash) as Button;
            if (button is not null)
                button.Click += OnButtonClicked;
        }

        /// <summary>
        /// Detaches the paste handler during finalization, only when a template supplied the
        /// editor.
        /// </summary>
        ~DtmfPad()
        {
            if (Editor is not null)
                DataObject.RemovePastingHandler(Editor, OnPasteText);
        }

        /// <summary>
        /// Keeps only allowed characters of pasted text, raising the event once per kept character
        /// before the paste is applied. For example, "12-3a#" becomes "123#" and raises four
        /// events.
        /// </summary>
        private void OnPasteText(object sender, DataObjectPastingEventArgs e)
        {
            if (e.SourceDataObject.GetDataPresent(DataFormats.Text) == false)
                return;

            if (e.SourceDataObject.GetData(DataFormats.Text) is not string text ||
                string.IsNullOrEmpty(text))
                return;

            string filtered = string.Empty;
            foreach (char value in text.ToCharArray())
            {
                string symbol = value.ToString();
                if (IsValidDtmfKey(symbol))
                {
                    filtered += symbol;
                    OnDtmfKeyClicked(symbol);
                }
            }

            // When nothing survives filtering, the paste is cancelled; otherwise the text box
            // receives only the filtered text.
            if (filtered.Length == 0)
                e.CancelCommand();
            else
                e.DataObject = new DataObject(DataFormats.Text, filtered);
        }

        /// <summary>
        /// A valid key is left unhandled so the text box inserts it itself; only the event is
        /// raised here. Input that is not exactly one allowed character is marked handled, which
        /// stops the text box from inserting it.
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string? dtmfKey;
            string textInput = e.Text;

            dtmfKey = GetDtmfKey(textInput);

            if (!IsValidDtmfKey(dtmfKey))
            {
                e.Handled = true;
                return;
            }

            OnDtmfKeyClicked(dtmfKey!);
        }

        /// <summary>
        /// Returns the text only when it is exactly one character, and otherwise null, so
        /// IsValidDtmfKey rejects it. For example, "7" passes through, while "12" and "" give null.
        /// </summary>
        private string? GetDtmfKey(string buttonContent)
        {
            if (buttonContent.Length == 1)
                return buttonContent;

            return null;
        }

        /// <summary>
        /// Ignores buttons whose Content is not a string, such as content that is an image or a
        /// panel.
        /// </summary>
        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button ||
                button.Content is not string buttonContent)
                return;

            string? dtmfKey = GetDtmfKey(buttonContent);
            if (!IsValidDtmfKey(dtmfKey))
                return;

            // Setting Text directly does not go through PreviewTextInput, so the event is raised
            // only once, on the next line.
            if (Editor is not null)
                Editor.Text += dtmfKey;
            OnDtmfKeyClicked(dtmfKey!);
        }

        private bool IsValidDtmfKey(string? dtmfKey)
        {
            // The null check comes first, so a null result from GetDtmfKey is rejected without
            // searching the array.
            return dtmfKey is not null && AllowedDtmfKeys.Contains(dtmfKey);
        }

        public delegate void DtmfKeyClickEventHandler(object sender, DtmfEventArgs e);

        public event DtmfKeyClickEventHandler DtmfKeyClick
        {
            add => AddHandler(DtmfKeyClickEvent, value);
            remove => RemoveHandler(DtmfKeyClickEvent, value);
        }

        /// <summary>
        /// Bubble routing lets ancestors of the pad handle key presses without a reference to the
        /// control.
        /// </summary>
        public static readonly RoutedEvent DtmfKeyClickEvent =
            EventManager.RegisterRoutedEvent(
                nameof(DtmfKeyClick),
                RoutingStrategy.Bubble,
                typeof(DtmfKeyClickEventHandler),
                typeof(DtmfPad)
            );

        /// <summary>
        /// Virtual so that derived pads can change or add to how a key press is reported; Source is
        /// set to this pad.
        /// </summary>
        protected virtual void OnDtmfKeyClicked(string dtmfKey)
        {
            DtmfEventArgs eventArgs = new(dtmfKey)
            {
                    Source = this
            };
            RaiseEvent(eventArgs);
        }
    }

    /// <summary>
    /// Routed event payload reporting the pressed DTMF key.
    /// </summary>
    public class DtmfEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Gets the DTMF key symbol that triggered the event.
        /// </summary>
        /// <value>The single-character DTMF identifier.</value>
        public string DtmfKey { get; }

        /// <summary>
        /// Initializes a new <see cref="DtmfEventArgs"/> for the supplied key.
        /// </summary>
        /// <param name="dtmfKey">The DTMF symbol returned by the pad.</param>
        public DtmfEventArgs(string dtmfKey)
        {
            DtmfKey = dtmfKey;
            // Setting RoutedEvent here lets RaiseEvent route these args without the caller naming
            // the event.
            RoutedEvent = DtmfPad.DtmfKeyClickEvent;
        }
    }
}
