using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RalleRex.Data.Setup;
using TORREROSetup.RES;

namespace TORREROSetup.GUI
{
    /// <summary>
    /// Логика взаимодействия для WndSetupDescription.xaml
    /// </summary>
    public partial class WndSetupDescription : Window
    {
        SetupDescription Description;
        public WndSetupDescription(SetupDescription oDescription)
        {
            InitializeComponent();
            Description = oDescription;
        }
        /// <summary>
        /// Loading here rather than in the constructor means the window is already shown, so it can
        /// own the error message box.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            try
            {
                // A null description and a null buffer give the same message, and the box stays
                // empty. Run can still be pressed.
                if (Description?.RTFBuffer == null) throw new Exception(Errors.SetupDescriptionEmpty);
                using (MemoryStream Stream = new MemoryStream(Description.RTFBuffer))
                {
                    // The range covers the whole document, so loading replaces any existing
                    // content instead of appending to it.
                    TextRange L = new TextRange(OutBox.Document.ContentStart, OutBox.Document.ContentEnd);
                    L.Load(Stream, DataFormats.Rtf);
                }
            }
            catch (Exception x) { MessageBox.Show(this, x.Message); }
        }

        private void OnRun(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window. This works only when the window was opened
            // with ShowDialog.
            DialogResult = true;
        }
        private void OnEnd(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
    /// <summary>
    /// Способы сохранения информации после работы программы
    /// </summary>
    public enum SaveOptions
    {
        /// <summary>
        /// Не сохранять анкету
        /// </summary>
        NotSave = 0,
        /// <summary>
        /// Сохранить анкету в устройство
        /// </summary>
        SaveInToDevice,
        /// <summary>
        /// Сохранить анкету в устройство и удалить данные из памяти
        /// </summary>
        DeleteAndSave
    }
}
