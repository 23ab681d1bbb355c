/*
 * Options window that edits a ConfigurationAddIn. It loads the cache folder and trace level into
 * its controls and lets the user browse for a folder. On Save it copies the controls back and
 * writes the settings file through ConfigurationManager. Cancel closes without touching the
 * object.
 */
using System;
using System.Windows;
using System.Linq;
using MetaVideoEditorEvolved.Helper;

namespace SaverDvdLibrary
{
    /// <summary>
    /// Interaction logic for Option.xaml
    /// </summary>
    public partial class Option : Window
    {
        private ConfigurationAddIn configurationAddIn;

        public Option(ConfigurationAddIn configurationAddIn)
        {
            this.configurationAddIn = configurationAddIn;
            this.InitializeComponent();

            // The list holds every TracerLevel name, which is what Enum.Parse in DvdLibrary
            // accepts when reading the level back.
            comboBoxTraceLevel.ItemsSource = Enum.GetNames(typeof(TracerLevel)).ToList();
            if (this.configurationAddIn != null)
            {
                this.InfoCacheFolder.Text = this.configurationAddIn.InfoCacheFolder;
                comboBoxTraceLevel.Text = this.configurationAddIn.TraceLevel;
            }
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.configurationAddIn == null)
            {
                this.configurationAddIn = new ConfigurationAddIn();
            }
            // The combo box text is stored as shown. The tracer level itself is applied only in
            // the DvdLibrary constructor, so a new level takes effect the next time the add-in is
            // created.
            this.configurationAddIn.TraceLevel = comboBoxTraceLevel.Text;
            this.configurationAddIn.InfoCacheFolder = InfoCacheFolder.Text;
            ConfigurationManager.Serialize(this.configurationAddIn);
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.InfoCacheFolder.Text = folderDlg.SelectedPath;
            }
        }
    }
}
