/*
 * Subscription notice bound to an ActivationBase, which supplies its texts and commands.
 */
using System.Windows;
using Common.Core;

namespace Common.Windows
{
    public partial class SubscriptionWindow : Window
    {
        private readonly ActivationBase activation;

        public SubscriptionWindow(ActivationBase activation)
        {
            this.activation = activation;
            this.DataContext = activation;
            this.InitializeComponent();
        }

        private void OnEnterKeyClick(object sender, RoutedEventArgs e)
        {
            // Closes this notice first, then has the activation object open its activation window
            // so a key can be entered.
            this.Close();
            this.activation.ShowActivationWindow();
        }
    }
}
