using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Watches a floating window shown full screen: Escape asks for it to be restored, and leaving
    /// the maximized state by other means reports that it was restored. It stops listening once
    /// the window is restored or closed.
    /// </summary>
    internal sealed class FullScreenWindowListener
    {
        private readonly Form _form;

        public FullScreenWindowListener(Form form)
        {
            _form = form;
            _form.KeyDown += Form_KeyDown;
            _form.Resize += Form_Resize;
            _form.FormClosed += Form_FormClosed;
        }

        public event EventHandler RequestRestore;

        public event EventHandler Restored;

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                RequestRestore.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private void Form_Resize(object sender, EventArgs e)
        {
            if (_form.WindowState != FormWindowState.Maximized)
            {
                Detach();
                Restored.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            Detach();
        }

        private void Detach()
        {
            _form.KeyDown -= Form_KeyDown;
            _form.Resize -= Form_Resize;
            _form.FormClosed -= Form_FormClosed;
        }
    }
}
