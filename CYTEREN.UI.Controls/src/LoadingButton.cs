/*
 * Button with a loading flag and a spinner brush exposed as dependency properties. Its static
 * constructor points the default style at the one keyed by LoadingButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CYTEREN.UI.Controls
{
    public class LoadingButton : Button
    {
        /// <summary>
        /// Defaults to false and has no change callback, so setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(LoadingButton), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to the shared white brush.
        /// </summary>
        public static readonly DependencyProperty SpinnerBrushProperty =
            DependencyProperty.Register("SpinnerBrush", typeof(Brush), typeof(LoadingButton), new PropertyMetadata(Brushes.White));

        static LoadingButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingButton), new FrameworkPropertyMetadata(typeof(LoadingButton)));
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public Brush SpinnerBrush
        {
            get => (Brush)GetValue(SpinnerBrushProperty);
            set => SetValue(SpinnerBrushProperty, value);
        }
    }
}
