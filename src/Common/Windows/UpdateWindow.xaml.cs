/*
 * Lazy single-window pattern for the update window. UpdateViewModelBase opens and closes it
 * through Current, and closing clears the cached reference.
 */
using System;
using System.Windows;

namespace Common.Windows
{
    public partial class UpdateWindow : Window
    {
        private static UpdateWindow current;

        public UpdateWindow()
        {
            this.InitializeComponent();
        }

        public static UpdateWindow Current => current ?? (current = new UpdateWindow());

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            current = null;
        }
    }
}
