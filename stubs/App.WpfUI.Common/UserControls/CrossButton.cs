// Stand-in for the shell's cross button (Brimerel.MIP.UI.App.WpfUI.Common.UserControls):
// a button showing its content and a small cross; the cross raises CrossClick instead of Click.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brimerel.MIP.UI.App.WpfUI.Common.UserControls
{
    public class CrossButton : Button
    {
        public static readonly RoutedEvent CrossClickEvent = EventManager.RegisterRoutedEvent(
            "CrossClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CrossButton));

        public CrossButton()
        {
            var cross = new FrameworkElementFactory(typeof(Button));
            cross.SetValue(ContentProperty, "\u00D7");
            cross.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
            cross.AddHandler(ClickEvent, new RoutedEventHandler((s, e) =>
            {
                e.Handled = true;
                var owner = (CrossButton)((FrameworkElement)s).TemplatedParent;
                owner.RaiseEvent(new RoutedEventArgs(CrossClickEvent, owner));
            }));

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            panel.AppendChild(cross);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.WhiteSmoke);
            border.SetValue(Border.PaddingProperty, new Thickness(4, 2, 4, 2));
            border.SetValue(Border.MarginProperty, new Thickness(2));
            border.AppendChild(panel);

            Template = new ControlTemplate(typeof(CrossButton)) { VisualTree = border };
        }

        public event RoutedEventHandler CrossClick
        {
            add { AddHandler(CrossClickEvent, value); }
            remove { RemoveHandler(CrossClickEvent, value); }
        }
    }
}
