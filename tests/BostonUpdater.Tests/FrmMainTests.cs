/*
 * Opens FrmMain and drives it the way a user would: PerformClick on its buttons, with
 * Aiuto.RispondiMessaggi closing and counting the message boxes each action shows. The checks then
 * read what the board saved in flash.bin and serial.txt, the form's labels, the Modello setting
 * and whether ComPort was closed again.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace BostonUpdater.Tests
{
    public class FrmMainTests
    {
        static FrmMain ApriFinestra()
        {
            var frm = new FrmMain();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        [Fact]
        public void Start_MostraTitoloInfoEStato()
        {
            using (FrmMain frm = ApriFinestra())
            {
                // The title must end in a dotted version with at least two parts, for example
                // "Boston Updater - V1.2".
                Assert.Matches(@"^Boston Updater - V\d+(\.\d+)+$", frm.Text);
                // The expected text comes from the form's resources, so the label must show that
                // text unchanged.
                string info = new ComponentResourceManager(typeof(FrmMain)).GetString("LblInfo.Text");
                Assert.Contains("Start update", info);
                Assert.Equal(info, frm.Controls["LblInfo"].Text);
                Assert.Equal("Ready", frm.StatoLabel.Text);
            }
        }

        [Fact]
        public void StartUpdate_SenzaFileAvvisa_ConFileScaricaLaFlash()
        {
            // Deleting flash.bin first means its absence later proves no download ran.
            File.Delete(Aiuto.FileBoston("flash.bin"));
            string errato = Aiuto.ScriviHex(Aiuto.Record(0, 0, 1).Substring(1)); // no ':'
            using (FrmMain frm = ApriFinestra())
            {
                // Without Load file, a .hex in the program's folder that does not read starts nothing.
                string nelProgramma = Path.Combine(Application.StartupPath, Path.GetFileName(errato));
                File.Copy(errato, nelProgramma);
                try
                {
                    frm.BtnLoadFile.Visible = false;
                    // The unreadable file gives one message and no update, so the button is still
                    // enabled.
                    Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnStartUpdate.PerformClick));
                    Assert.True(frm.BtnStartUpdate.Enabled);
                }
                finally
                {
                    File.Delete(nelProgramma);
                    frm.BtnLoadFile.Visible = true;
                }

                // A file that does not read clears the one loaded before it: "No file loaded".
                string hex = Aiuto.HexDiProva();
                frm.ApriFile.FileName = hex;
                Aiuto.RispondiMessaggi(frm.BtnLoadFile.PerformClick);
                frm.ApriFile.FileName = errato;
                // Two messages: one when the load fails and one when Start update finds no file
                // left.
                Assert.Equal(2, Aiuto.RispondiMessaggi(() => { frm.BtnLoadFile.PerformClick(); frm.BtnStartUpdate.PerformClick(); }));
                Assert.Equal("", frm.LblNomeFile.Text);
                Assert.False(File.Exists(Aiuto.FileBoston("flash.bin")));

                frm.ApriFile.FileName = hex;
                Aiuto.RispondiMessaggi(frm.BtnLoadFile.PerformClick);
                Assert.Equal(hex, frm.LblNomeFile.Text);
                // Clicked without RispondiMessaggi because a successful start shows no message.
                // The button stays disabled while the download runs, and Attendi pumps messages
                // for up to two minutes until it is enabled again.
                frm.BtnStartUpdate.PerformClick();
                Assert.False(frm.BtnStartUpdate.Enabled);
                Assert.True(Aiuto.Attendi(() => frm.BtnStartUpdate.Enabled));
                Assert.Equal("Ready", frm.StatoLabel.Text);
                // The port must be closed again after the update, as it must after each SetSerial
                // test.
                Assert.False(frm.ComPort.IsOpen);
                Aiuto.FlashUgualeAlBuffer();
            }
        }

        [Fact]
        public void SetSerial_ScriveMatricolaEModello()
        {
            using (FrmMain frm = ApriFinestra())
            {
                frm.Controls["TxtMatricola"].Text = "123456789";
                frm.Controls["TxtModello"].Text = "BOSTON-X";
                // One message box is expected, and the board saves the serial number and model as
                // "SERIAL MODEL".
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));
                Assert.Equal("123456789 BOSTON-X", File.ReadAllText(Aiuto.FileBoston("serial.txt")));
                Assert.Equal("BOSTON-X", Properties.Settings.Default.Modello);
                Assert.False(frm.ComPort.IsOpen);
            }
        }

        [Fact]
        public void SetSerial_RifiutaMatricolaNegativaEModelloVuoto()
        {
            // Deleting serial.txt first means its absence at the end shows that neither rejected
            // input reached the board.
            File.Delete(Aiuto.FileBoston("serial.txt"));
            using (FrmMain frm = ApriFinestra())
            {
                frm.Controls["TxtMatricola"].Text = "-5";
                frm.Controls["TxtModello"].Text = "BOSTON-X";
                // A negative serial number is refused with one message.
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));

                frm.Controls["TxtMatricola"].Text = "5";
                frm.Controls["TxtModello"].Text = "";
                // An empty model is refused with one message as well.
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));

                Assert.False(File.Exists(Aiuto.FileBoston("serial.txt")));
                Assert.False(frm.ComPort.IsOpen);
            }
        }
    }
}
