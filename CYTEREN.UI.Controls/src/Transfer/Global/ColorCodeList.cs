using System.Windows.Media;

namespace Transfer.Global;

/// <summary>
/// Colours the controls share; <see cref="CYTEREN.UI.Controls.GridExCell" /> draws its border with
/// <see cref="backCell" />.
/// </summary>
public class ColorCodeList
{
    public static ColorCodeList Global { get; } = new();

    public Brush backCell { get; set; } = Brushes.DimGray;
}
