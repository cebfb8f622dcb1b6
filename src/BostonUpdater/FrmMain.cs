/*
 * Drives a Windows Forms tool that rewrites a device's flash over a serial port through
 * BostonProtocol, and can also write a serial number and model to the device. A hex image is first
 * loaded into BostonProtocol.FlashBuffer, either through the Load file button or from the startup
 * folder. SearchBostonPort then leaves ComPort open on the first port that answers, and a
 * BackgroundWorker erases and writes the flash page by page. ComPort is shared state: whoever
 * leaves it open must close it, as Worker_RunWorkerCompleted and BtnMatricola_Click do.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using OBDAVIO;
using System.IO.Ports;

namespace BostonUpdater
{
    public partial class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the number of command-line arguments matters, never their values. Index 0 is the
        /// program path, so one extra argument shows manual file loading. Two or more also show the
        /// serial and model fields, with the model pre-filled from the value BtnMatricola_Click
        /// last saved.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            this.Text = this.Text + " - V" + Application.ProductVersion;

            if (Environment.GetCommandLineArgs().Length > 1)
            {
                BtnLoadFile.Visible = true;
                LblNomeFile.Visible = true;
            }

            if (Environment.GetCommandLineArgs().Length > 2)
            {
                BtnMatricola.Visible = true;
                TxtMatricola.Visible = true;
                TxtModello.Visible = true;
                TxtModello.Text = Properties.Settings.Default.Modello;
            }
        }

        private void BtnLoadFile_Click(object sender, EventArgs e)
        {
            if (ApriFile.ShowDialog() != DialogResult.OK)
                return;
            // The file name is shown only when loading returns 1, and a failed load clears it, so
            // an empty label means no file has been loaded.
            if (BostonProtocol.ReadHexFile(ApriFile.FileName) == 1)
                LblNomeFile.Text = ApriFile.FileName;
            else
                LblNomeFile.Text = "";
        }

        /// <summary>
        /// Tries each port name in turn at 57600 baud, replacing the designer's 38400, and keeps
        /// the first port whose run-mode query to address 99 returns zero or more. Ports that
        /// answer negatively are closed, and ports that throw, for example because they are in use,
        /// are skipped. The result is read from ComPort.IsOpen, so on success the port stays open
        /// for the caller.
        /// </summary>
        private bool SearchBostonPort()
        {
            string[] nomi_porte = SerialPort.GetPortNames();
            BostonProtocol boston;
            foreach (string s in nomi_porte)
            {
                try
                {
                    ComPort.PortName = s;
                    ComPort.BaudRate = 57600;
                    ComPort.Open();
                    boston = new BostonProtocol();
                    if (boston.DGAskRunMode(ComPort, 99) < 0)
                    {
                        ComPort.Close();
                        continue;
                    }
                    break;

                }
                catch
                {
                    continue;
                }
            }

            if (ComPort.IsOpen == false)
            {
                MessageBox.Show("No Boston found", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Without the Load file button, the image comes from the .hex files in the startup folder.
        /// No files stops with a warning, several are offered in FrmScegliFile, and a single file
        /// loads directly. A ReadHexFile result other than 1 stops without a message. With the
        /// button, a non-empty file label stands for a loaded image.
        /// </summary>
        private void BtnStartUpdate_Click(object sender, EventArgs e)
        {
            if (BtnLoadFile.Visible == false)
            {
                string[] files = System.IO.Directory.GetFiles(Application.StartupPath, "*.hex");
                if (files.Length == 0)
                {
                    MessageBox.Show(string.Format("No suitable HEX file in {0}", Application.StartupPath), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (files.Length > 1)
                {
                    using (FrmScegliFile frm = new FrmScegliFile())
                    {
                        foreach (string SingolaStringa in files)
                        {
                            frm.ListaFiles.Items.Add(SingolaStringa);
                        }
                        if (frm.ShowDialog() != DialogResult.OK)
                            return;
                        if (BostonProtocol.ReadHexFile((string)frm.ListaFiles.SelectedItem) == 1)
                            LblNomeFile.Text = ApriFile.FileName;
                        else
                            return;
                    }
                }
                else
                    if (BostonProtocol.ReadHexFile(files[0]) == 1)
                        LblNomeFile.Text = ApriFile.FileName;
                    else
                        return;
            }
            else if (LblNomeFile.Text == "")
            {
                MessageBox.Show("No file loaded", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (SearchBostonPort() == false)
                return;

            // Disabling every control that can start a transfer keeps a second update or a serial
            // write off ComPort until Worker_RunWorkerCompleted turns them back on.
            BtnLoadFile.Enabled = false;
            BtnStartUpdate.Enabled = false;
            BtnMatricola.Enabled = false;
            TxtMatricola.Enabled = false;
            TxtModello.Enabled = false;

            StatoProgresso.Visible = true;
            // The bar counts bytes, not percent: DoWork reports each page offset, which must stay
            // within 0 to FLASHSIZE.
            StatoProgresso.Maximum = BostonProtocol.FLASHSIZE;

            StatoLabel.Text = "Downloading...";
            Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread, so label updates go through Invoke. ComPort must already be
        /// open from SearchBostonPort. An early return skips the final DGSetProgramMode call, but
        /// Worker_RunWorkerCompleted still restores the form.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BostonProtocol boston = new BostonProtocol();
            BackgroundWorker bgw = sender as BackgroundWorker;
            int i;

            int retry = 0;

            // Only an answer of program mode ends the loop early. Negative answers wait one
            // second, and other answers retry at once. Five attempts without it leave retry at 5.
            for (retry = 0; retry < 5; retry++)
            {
                Invoke((MethodInvoker)delegate { StatoLabel.Text = "Asking run mode..."; });
                if ((i = boston.DGAskRunMode(ComPort, 99)) < 0)
                    Thread.Sleep(1000);
                else if (i == BostonProtocol.DG_MODE_PROGRAM)
                    break;
            }
            if (retry >= 5)
            {
                MessageBox.Show("Failed to ask run mode.", "CRITICAL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            bgw.ReportProgress(0);

            Invoke((MethodInvoker)delegate { StatoLabel.Text = "Flash downloading..."; });

            int byte_number;

            // 0x3E000 bytes in 0x100-byte pages make 992 pages, from offset 0x0 to 0x3DF00. This
            // loop never touches flash at or above 0x3E000.
            for (byte_number = 0x0; byte_number < 0x3E000; byte_number += 0x100) /* 256 bytes at a time */
            {
                bgw.ReportProgress(byte_number);

                if (bgw.CancellationPending)
                {
                    return;
                }
                
                // Each page gets up to five attempts, 1200 ms apart. Any failed step restarts the
                // page from its erase, and a fifth failure ends the download with a message.
                for (retry = 0; retry < 5; retry++)
                {
                    if (boston.DGEraseFlashPage(ComPort, 99, (UInt32)byte_number) != 0)
                    {
                        if (retry < 4)
                            Thread.Sleep(1200);
                        else
                        {
                            MessageBox.Show("Failed to erase page", "CRITICAL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        continue;
                    }

                    // A page that is all 0xFF is left as the erase made it, so its writes are
                    // skipped and the retry loop ends.
                    for (i = 0; i < 256; i++)
                        if (BostonProtocol.FlashBuffer[byte_number + i] != 0xFF)
                            break;

                    if (i >= 256)
                        break;

                    // Each half is 128 bytes, sent at the same offset in the device and in
                    // FlashBuffer, and DGWriteFlashPage follows. For the page at 0x100, the halves
                    // go to 0x100 and 0x180.
                    if (boston.DGWriteFlashBuffer(ComPort, 99, (UInt32)byte_number, BostonProtocol.FlashBuffer, byte_number, 128) != 0)
                    {
                        if (retry < 4)
                            Thread.Sleep(1200);
                        else
                        {
                            MessageBox.Show("Failed to write first half page", "CRITICAL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        continue;
                    }

                    if (boston.DGWriteFlashBuffer(ComPort, 99, (UInt32)(byte_number + 128), BostonProtocol.FlashBuffer, byte_number + 128, 128) != 0)
                    {
                        if (retry < 4)
                            Thread.Sleep(1200);
                        else
                        {
                            MessageBox.Show("Failed to write second half page !", "CRITICAL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        continue;
                    }

                    if (boston.DGWriteFlashPage(ComPort, 99, (UInt32)byte_number) == 0)
                        break;

                    if (retry < 4)
                        Thread.Sleep(1200);
                    else
                    {
                        MessageBox.Show("Failed to write flash page !", "CRITICAL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            // Reached only after every page succeeds.
            boston.DGSetProgramMode(ComPort, 99, 0);
        }

        /// <summary>
        /// Runs on the UI thread. ProgressPercentage carries a byte offset here.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            StatoProgresso.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs after every exit from DoWork, whether it succeeds or fails, so it closes ComPort
        /// and re-enables the controls.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StatoLabel.Text = "Ready";
            StatoProgresso.Visible = false;
            BtnLoadFile.Enabled = true;
            BtnStartUpdate.Enabled = true;
            BtnMatricola.Enabled = true;
            TxtMatricola.Enabled = true;
            TxtModello.Enabled = true;
            ComPort.Close();
        }

        private bool CheckMatricola()
        {
            uint i;
            // Only what Convert.ToUInt32 takes passes this check: SetMatricola sends a uint.
            if (uint.TryParse(TxtMatricola.Text, out i) == false)
            {
                MessageBox.Show("Invalid serial number!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only emptiness is checked. The text box's MaxLength of 15 caps the length.
        /// </summary>
        private bool CheckModello()
        {
            if (TxtModello.Text.Length == 0)
            {
                MessageBox.Show("Model cannot be empty!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread and blocks it during the serial exchange. The uint conversion is
        /// expected to succeed because CheckMatricola parsed the same text.
        /// </summary>
        private void BtnMatricola_Click(object sender, EventArgs e)
        {
            if (CheckMatricola() == false)
                return;
            if (CheckModello() == false)
                return;

            if (SearchBostonPort() == false)
                return;

            int res;

            BostonProtocol boston = new BostonProtocol();

            res = boston.SetMatricola(ComPort, 99, Convert.ToUInt32(TxtMatricola.Text), TxtModello.Text);
            // After a 300 ms pause, program mode is set to 0 whether or not the write succeeded.
            Thread.Sleep(300);
            boston.DGSetProgramMode(ComPort, 99, 0);

            if (res != 0)
                MessageBox.Show("Failed to set serial number!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show("Serial number written successfully!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The model is saved even after a failure, so FrmMain_Load pre-fills it on the next
            // launch.
            Properties.Settings.Default.Modello = TxtModello.Text;
            Properties.Settings.Default.Save();

            ComPort.Close();
        }
    }
}
