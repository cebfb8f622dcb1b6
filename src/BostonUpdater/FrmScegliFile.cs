using System;
using System.Windows.Forms;

namespace BostonUpdater
{
    public partial class FrmScegliFile : Form
    {
        public FrmScegliFile()
        {
            InitializeComponent();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // OK closes the dialog only when a file is selected, so the update never starts
            // without one.
            if (ListaFiles.SelectedItem != null)
                DialogResult = DialogResult.OK;
        }
    }
}
