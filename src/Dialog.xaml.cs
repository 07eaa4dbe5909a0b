/*
 * A small window whose close label turns green while the pointer is over it and goes back to light
 * steel blue when the pointer leaves. Releasing a mouse button on the label closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace _9_patch
{
    /// <summary>
    /// Dialog.xaml 的交互逻辑
    /// </summary>
    public partial class Dialog : Window
    {
        public Dialog()
        {
                InitializeComponent();
        }
        private void lb_close_MouseEnter(object sender, MouseEventArgs e)
        {
            lb_close.Foreground = new SolidColorBrush(Colors.Green);
        }
        private void lb_close_MouseLeave(object sender, MouseEventArgs e)
        {
            lb_close.Foreground = new SolidColorBrush(Colors.LightSteelBlue);
        }
        private void lb_close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
