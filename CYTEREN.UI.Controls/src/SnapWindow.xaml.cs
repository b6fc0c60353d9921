/*
 * Provides one shared borderless, transparent, topmost window that ReactiveDockWindow shows as the
 * snap preview while dragging. Instance creates it on first use; Destroy closes it and clears the
 * field, so the next Instance call builds a new one. ChangePosition moves and sizes it from
 * ScreenHelper.GetScaledTopLeftRect with SnapHeight for the Top edge. For any other edge it gets
 * the default Rect, which puts it at 0,0 with zero size.
 */
using CYTEREN.Utils.Helper;
using System.Windows;
using System.Windows.Media;

namespace CYTEREN.UI.Controls
{
    public partial class SnapWindow : Window
    {
        private static SnapWindow _instance;
        public static SnapWindow Instance => _instance ??= new SnapWindow();

        public static double SnapHeight { get; set; } = 100;
        public static double SnapWidth { get; set; } = 100;

        public static Brush SnapBrush { get; set; } = Brushes.Orange;

        static SnapWindow()
        {
        }

        private SnapWindow()
        {
            InitializeComponent();

            // Bindings in the window's markup resolve against the window itself.
            DataContext = this;

            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            Topmost = true;
            Background = Brushes.Transparent;
        }

        internal static void ChangePosition(ScreenHelper screen, SnapEdge snapEdge)
        {
            Rect snapPosition = default;

            var dpi = VisualTreeHelper.GetDpi(Instance);
            var pixelsPerDip = dpi.PixelsPerDip;

            if (snapEdge is SnapEdge.Top)
            {
                snapPosition = ScreenHelper.GetScaledTopLeftRect(screen, pixelsPerDip, SnapHeight);
            }

            Instance.Left = snapPosition.Left;
            Instance.Top = snapPosition.Top;
            Instance.Height = snapPosition.Height;
            Instance.Width = snapPosition.Width;
        }
        internal static void Destroy()
        {
            _instance?.Close();
            _instance = null;
        }
    }
}
