using System;
using System.Windows;

namespace Fi2NG.View
{
    /// <summary>
    /// Interaction logic for Fi2NG_ExportSelection_View.xaml
    /// </summary>
    public partial class Fi2NG_ExportSelection_View : Window, IDisposable
    {
        // Only Dispose, called by the model's Close and Export buttons, ends the dialog: the
        // title-bar X and Alt+F4 are refused, as they would leave every level selected.
        private bool closeRequested;

        public Fi2NG_ExportSelection_View()
        {
            InitializeComponent();
            Closing += (s, e) => e.Cancel = !closeRequested;
        }

        public void Dispose()
        {
            closeRequested = true;
            Close();
        }
    }
}
