/*
 * Shares one window through Current, created on demand. OnClosed clears the reference, because a
 * closed WPF window cannot be shown again.
 */
using System;
using System.Windows;

namespace Common.Windows
{
    public partial class AutoupgradeWindow : Window
    {
        private static AutoupgradeWindow current;

        public AutoupgradeWindow()
        {
            this.InitializeComponent();
        }

        public static AutoupgradeWindow Current => current ?? (current = new AutoupgradeWindow());

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            current = null;
        }
    }
}
