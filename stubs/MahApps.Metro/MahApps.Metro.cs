// Stands in for MahApps.Metro (not served here): the controls and dialogs the gateway's window uses
// (MetroWindow with Flyouts, FlyoutsControl, Flyout, TransitioningContentControl, and
// DialogManager.ShowMessageAsync), as plain WPF controls under the same XAML namespace.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    /// <summary>A window that shows its flyouts over its content.</summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        /// <summary>Puts the content and the flyouts in one grid, the flyouts on top.</summary>
        protected override void OnInitialized(EventArgs e)
        {
            if (Flyouts != null && Content is UIElement content)
            {
                Content = null;
                var grid = new Grid();
                grid.Children.Add(content);
                grid.Children.Add(Flyouts);
                Content = grid;
            }

            base.OnInitialized(e);
        }
    }

    public class FlyoutsControl : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item) => item is Flyout;

        protected override DependencyObject GetContainerForItemOverride() => new Flyout();

        /// <summary>The flyouts lie over one another, each on its own side.</summary>
        static FlyoutsControl()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(FlyoutsControl),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)))));
        }
    }

    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>A panel at one side of the window, shown while IsOpen.</summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout),
                new PropertyMetadata(Position.Left, (d, e) => ((Flyout)d).Place((Position)e.NewValue)));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            Place(Position.Left);
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private void Place(Position position)
        {
            HorizontalAlignment = position == Position.Left ? HorizontalAlignment.Left
                : position == Position.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch;
            VerticalAlignment = position == Position.Top ? VerticalAlignment.Top
                : position == Position.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch;
        }
    }

    /// <summary>Shows its content; the real one animates each change.</summary>
    public class TransitioningContentControl : ContentControl
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public bool AnimateShow { get; set; } = true;

        public bool AnimateHide { get; set; } = true;
    }

    public static class DialogManager
    {
        /// <summary>
        /// Asks through a message box owned by the window, shown once the caller has returned to
        /// the dispatcher (as the real dialog completes later): OK, or OK / Cancel for
        /// AffirmativeAndNegative (the box's own button captions stand for the settings' texts).
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var result = new TaskCompletionSource<MessageDialogResult>();
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            window.Dispatcher.BeginInvoke(new Action(() =>
                result.SetResult(MessageBox.Show(window, message, title, buttons) == MessageBoxResult.OK
                    ? MessageDialogResult.Affirmative
                    : MessageDialogResult.Negative)));
            return result.Task;
        }
    }
}
