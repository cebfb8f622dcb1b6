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
    }
}
