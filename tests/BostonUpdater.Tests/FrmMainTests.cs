using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using OBDAVIO;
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
                Assert.Matches(@"^Boston Updater - V\d+(\.\d+)+$", frm.Text);
                string info = new ComponentResourceManager(typeof(FrmMain)).GetString("LblInfo.Text");
                Assert.Contains("Start update", info);
                Assert.Equal(info, frm.Controls["LblInfo"].Text);
                Assert.Equal("Ready", frm.StatoLabel.Text);
            }
        }

        [Fact]
        public void StartUpdate_SenzaFileAvvisa_ConFileScaricaLaFlash()
        {
            File.Delete(Aiuto.FileBoston("flash.bin"));
            using (FrmMain frm = ApriFinestra())
            {
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnStartUpdate.PerformClick));
                Assert.False(File.Exists(Aiuto.FileBoston("flash.bin")));

                string hex = Aiuto.HexDiProva();
                Assert.Equal(1, BostonProtocol.ReadHexFile(hex));
                frm.LblNomeFile.Text = hex;
                frm.BtnStartUpdate.PerformClick();
                Assert.False(frm.BtnStartUpdate.Enabled);
                Assert.True(Aiuto.Attendi(() => frm.BtnStartUpdate.Enabled));
                Assert.Equal("Ready", frm.StatoLabel.Text);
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
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));
                Assert.Equal("123456789 BOSTON-X", File.ReadAllText(Aiuto.FileBoston("serial.txt")));
                Assert.Equal("BOSTON-X", Properties.Settings.Default.Modello);
                Assert.False(frm.ComPort.IsOpen);
            }
        }

        [Fact]
        public void SetSerial_RifiutaMatricolaNegativaEModelloVuoto()
        {
            File.Delete(Aiuto.FileBoston("serial.txt"));
            using (FrmMain frm = ApriFinestra())
            {
                frm.Controls["TxtMatricola"].Text = "-5";
                frm.Controls["TxtModello"].Text = "BOSTON-X";
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));

                frm.Controls["TxtMatricola"].Text = "5";
                frm.Controls["TxtModello"].Text = "";
                Assert.Equal(1, Aiuto.RispondiMessaggi(frm.BtnMatricola.PerformClick));

                Assert.False(File.Exists(Aiuto.FileBoston("serial.txt")));
                Assert.False(frm.ComPort.IsOpen);
            }
        }
    }
}
