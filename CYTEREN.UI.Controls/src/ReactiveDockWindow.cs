/*
 * Makes a ReactiveUI window that docks to the top edge of a screen, shrinks to a thin strip after
 * the mouse leaves and grows back when the mouse returns. While the user drags (DragAndSnap), the
 * shared SnapWindow preview follows the screen under the mouse. On release (DropAndDock) the
 * window takes the docked rectangle of that screen. Two dispatcher timers carry the delays:
 * leaving starts the shrink timer and stops the expand timer, entering does the reverse, and each
 * tick stops its own timer before calling Shrink or Expand.
 */
using ReactiveUI;
using Splat;
using CYTEREN.Utils.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CYTEREN.UI.Controls
{
    public class ReactiveDockWindow<TViewModel> : ReactiveWindow<TViewModel>, IEnableLogger where TViewModel : class
    {
        /// <summary>
        /// Each timer fires once per start: its tick handler stops it first. The mouse handlers
        /// reload Interval before every Start, so later changes to ShrinkInterval or ExpandInterval
        /// take effect on the next start.
        /// </summary>
        private readonly DispatcherTimer _shrinkTimer;
        private readonly DispatcherTimer _expandTimer;

        private SnapEdge _snapEdge;
        private DockEdge _dockEdge;

        /// <summary>
        /// Height before the last Shrink, which Expand writes back; it is only set when the dock
        /// edge is Top.
        /// </summary>
        private double _expandHeight;

        /// <summary>
        /// Screen under the mouse during the last drag; it stays null until ChangeSnapPosition has
        /// run.
        /// </summary>
        private ScreenHelper _snapScreen;
        private bool _isDragging;

        /// <summary>
        /// Height handed to ScreenHelper.GetScaledTopLeftRect when docking, default 58.
        /// </summary>
        public static readonly DependencyProperty DockHeightProperty = DependencyProperty.Register(
            name: "DockHeight",
            propertyType: typeof(int),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new FrameworkPropertyMetadata(58));

        public int DockHeight
        {
            get => (int)GetValue(DockHeightProperty);
            set => SetValue(DockHeightProperty, value);
        }

        public static readonly DependencyProperty ShrinkWidthProperty = DependencyProperty.Register(
            name: "ShrinkWidth",
            propertyType: typeof(int),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new PropertyMetadata(3));

        public int ShrinkWidth
        {
            get => (int)GetValue(ShrinkWidthProperty);
            set => SetValue(ShrinkWidthProperty, value);
        }

        /// <summary>
        /// Window height while shrunk, default 3. For example, a docked height of 58 becomes 3, and
        /// 58 is kept in _expandHeight for Expand.
        /// </summary>
        public static readonly DependencyProperty ShrinkHeightProperty = DependencyProperty.Register(
            name: "ShrinkHeight",
            propertyType: typeof(int),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new PropertyMetadata(3));

        public int ShrinkHeight
        {
            get => (int)GetValue(ShrinkHeightProperty);
            set => SetValue(ShrinkHeightProperty, value);
        }

        public static readonly DependencyProperty ShrinkIntervalProperty = DependencyProperty.Register(
            name: "ShrinkInterval",
            propertyType: typeof(TimeSpan),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new PropertyMetadata(TimeSpan.FromMilliseconds(1500)));

        public TimeSpan ShrinkInterval
        {
            get => (TimeSpan)GetValue(ShrinkIntervalProperty);
            set => SetValue(ShrinkIntervalProperty, value);
        }

        public static readonly DependencyProperty ExpandIntervalProperty = DependencyProperty.Register(
            name: "ExpandInterval",
            propertyType: typeof(TimeSpan),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new PropertyMetadata(TimeSpan.FromMilliseconds(500)));

        public TimeSpan ExpandInterval
        {
            get => (TimeSpan)GetValue(ExpandIntervalProperty);
            set => SetValue(ExpandIntervalProperty, value);
        }

        public static readonly DependencyProperty SnapBrushProperty = DependencyProperty.Register(
            name: "SnapBrush",
            propertyType: typeof(Brush),
            ownerType: typeof(ReactiveDockWindow<TViewModel>),
            new PropertyMetadata(Brushes.Orange));

        public Brush SnapBrush
        {
            get => (Brush)GetValue(SnapBrushProperty);
            set => SetValue(SnapBrushProperty, value);
        }

        protected ScreenHelper DockScreen { get; private set; }

        protected bool IsShrunk { get; private set; }

        protected ReactiveDockWindow()
        {
            // This DispatcherTimer constructor also starts the timer. It uses the interval the
            // property has at construction, which is 1500 ms for shrinking and 500 ms for
            // expanding by default.
            _shrinkTimer = new DispatcherTimer(
                interval: ShrinkInterval,
                priority: DispatcherPriority.Background,
                OnShrinkTimerTimeout,
                Dispatcher.CurrentDispatcher);

            _expandTimer = new DispatcherTimer(
                interval: ExpandInterval,
                priority: DispatcherPriority.Background,
                OnExpandTimerTimeout,
                Dispatcher.CurrentDispatcher);

            // Copies the brush once into the static SnapWindow.SnapBrush, which every dock window
            // shares.
            SnapWindow.SnapBrush = SnapBrush;
        }

        protected void OnButtonCloseClicked(object sender, RoutedEventArgs e)
        {
            if (e.Source is null)
            {
                return;
            }

            // Any exception from Close is discarded, so the click handler does not throw.
            try
            {
                Close();
            }
            catch
            {
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            // Location changes made from code, such as Dock setting Top and Left, don't move the
            // snap preview; only a drag under way does.
            if (!IsLoaded || !_isDragging)
            {
                return;
            }

            ChangeSnapPosition();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            _shrinkTimer.Stop();
            _expandTimer.Interval = ExpandInterval;
            _expandTimer.Start();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // While a drag is in progress the shrink timer is not started, so the window keeps its
            // size until DropAndDock.
            if (_isDragging)
            {
                return;
            }

            _expandTimer.Stop();
            _shrinkTimer.Interval = ShrinkInterval;
            _shrinkTimer.Start();
        }

        /// <summary>
        /// Must be called while the left mouse button is down, because DragMove throws
        /// InvalidOperationException otherwise. DragMove returns only once the button is released.
        /// Both timers are stopped first so the window doesn't shrink or expand mid-drag.
        /// </summary>
        protected void DragAndSnap()
        {
            _isDragging = true;

            _shrinkTimer.Stop();
            _expandTimer.Stop();

            PreventAeroSnap();

            ChangeSnapPosition();
            SnapWindow.Instance.Show();

            DragMove();
        }

        protected void DropAndDock()
        {
            _isDragging = false;

            // The resize mode is restored here, but Dock sets NoResize again once a dock position
            // is found, so a docked window stays non-resizable.
            ResolveAeroSnapPreventing();

            SnapWindow.Instance.Hide();

            // _snapScreen is null if no drag has moved the preview. Dock then stores null in
            // DockScreen, and TryGetDockPosition falls back to the screen under the mouse.
            Dock(_snapScreen);
        }

        protected virtual void Dock(ScreenHelper screen)
        {
            this.Log().Debug($"Dock on screen {screen}");

            DockScreen = screen;
            // Docking leaves the window marked as expanded, even when no dock position is found.
            IsShrunk = false;

            if (!TryGetDockPosition(out var dockEdge, out var dockPosition))
            {
                return;
            }

            this.Log().Debug($"Dock on position {dockPosition}");

            _dockEdge = dockEdge;

            // Only the Top edge changes geometry; TryGetDockPosition returns false for any other
            // edge.
            if (dockEdge is DockEdge.Top)
            {
                Top = dockPosition.Top;
                Height = dockPosition.Height;

                Left = dockPosition.Left;
                Width = dockPosition.Width;
            }

            PreventAeroSnap();
        }

        protected void Expand()
        {
            // Does nothing unless a Shrink actually happened, so repeated expand ticks can't
            // overwrite Height with a stale _expandHeight.
            if (!IsShrunk)
            {
                return;
            }

            this.Log().Debug($"Expand from {Height} to {_expandHeight}");
            IsShrunk = false;

            if (_dockEdge is DockEdge.Top)
            {
                Height = _expandHeight;
            }
        }

        protected void ShrinkDelayed()
        {
            _shrinkTimer.Interval = ShrinkInterval;
            _shrinkTimer.Start();
        }

        protected void DestroySnap() => SnapWindow.Destroy();

        /// <summary>
        /// Derived windows override this to veto a shrink. The check runs on each shrink tick, and
        /// a vetoed shrink is not retried until the timer is started again.
        /// </summary>
        protected virtual bool SuppressShrink() => false;

        private void Shrink()
        {
            if (IsShrunk)
            {
                return;
            }

            if (SuppressShrink())
            {
                return;
            }

            this.Log().Debug($"Shrink from {Height} to {ShrinkHeight}");
            // IsShrunk is set for every edge, but the height only changes for Top.
            IsShrunk = true;

            if (_dockEdge is DockEdge.Top)
            {
                _expandHeight = Height;
                Height = ShrinkHeight;
            }
        }

        private void OnShrinkTimerTimeout(object sender, EventArgs e)
        {
            _shrinkTimer.Stop();

            Shrink();
        }

        private void OnExpandTimerTimeout(object sender, EventArgs e)
        {
            _expandTimer.Stop();

            Expand();
        }

        private void PreventAeroSnap()
        {
            if (ResizeMode is ResizeMode.NoResize)
            {
                return;
            }

            ResizeMode = ResizeMode.NoResize;
            // Forces a layout pass so the new ResizeMode is applied at once.
            UpdateLayout();
        }

        private void ResolveAeroSnapPreventing()
        {
            if (ResizeMode is not ResizeMode.NoResize)
            {
                return;
            }

            ResizeMode = ResizeMode.CanResizeWithGrip;
            UpdateLayout();
        }

        private void ChangeSnapPosition()
        {
            _snapScreen = GetCurrentScreen();
            // The snap edge is always Top here, so TryGetDockPosition succeeds after any drag.
            _snapEdge = SnapEdge.Top;

            SnapWindow.ChangePosition(_snapScreen, _snapEdge);
        }
        private bool TryGetDockPosition(out DockEdge dockEdge, out Rect dockPosition)
        {
            dockEdge = DockEdge.None;
            dockPosition = default;

            // Prefers the screen from the last Dock and records the fallback, so later calls keep
            // using the same screen.
            var dockScreen = DockScreen ?? GetCurrentScreen();
            DockScreen ??= dockScreen;

            // The window's pixels-per-DIP factor is passed to ScreenHelper.GetScaledTopLeftRect
            // together with DockHeight.
            var dpi = VisualTreeHelper.GetDpi(this);
            var pixelsPerDip = dpi.PixelsPerDip;

            if (_snapEdge is SnapEdge.Top)
            {
                dockEdge = DockEdge.Top;
                dockPosition = ScreenHelper.GetScaledTopLeftRect(dockScreen, pixelsPerDip, DockHeight);
            }
            else
            {
                return false;
            }

            return true;
        }

        private ScreenHelper GetCurrentScreen()
        {
            // The mouse position relative to this window is converted to screen coordinates before
            // the screen is picked, so the cursor may lie outside the window.
            var mousePosition = Mouse.GetPosition(this);
            return ScreenHelper.FromPoint(PointToScreen(mousePosition));
        }
    }
}
