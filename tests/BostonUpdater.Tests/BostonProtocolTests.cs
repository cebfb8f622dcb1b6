/*
 * Drives OBDAVIO.BostonProtocol on a real serial port against the board answering at address 99: a
 * full flash download, the error codes Selecting returns, and the Intel HEX parser with its CRC
 * pages. Every test that downloads first loads Aiuto.HexDiProva through ReadHexFile, because
 * DGUpdate sends the static FlashBuffer that ReadHexFile fills.
 */
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using OBDAVIO;
using Xunit;

namespace BostonUpdater.Tests
{
    public class BostonProtocolTests
    {
        static SerialPort ApriPorta()
        {
            // The 500 ms read timeout bounds how long a silent address takes to report an error in
            // Selecting_NakESilenzioSonoErrori.
            var porta = new SerialPort("/dev/ttyUSB0", 57600) { ReadTimeout = 500 };
            porta.Open();
            return porta;
        }

        [Fact]
        public void DGUpdate_ScaricaTuttaLaFlash()
        {
            Assert.Equal(1, BostonProtocol.ReadHexFile(Aiuto.HexDiProva()));
            using (SerialPort porta = ApriPorta())
            {
                var boston = new BostonProtocol();
                int buone = 0;
                boston.GoodComEvent += (s, a) => buone++;
                var etichetta = new Label();
                var barra = new ToolStripProgressBar { Maximum = 0x40000 };

                // The bar's last value is 0x3DF00, the start of the last 256-byte page sent, so
                // the download covers 0x3E000 bytes, the span FlashUgualeAlBuffer compares.
                Assert.Equal(0, boston.DGUpdate(porta, 99, etichetta, barra));
                Assert.True(buone > 0);
                Assert.Equal("Downloading completed.", etichetta.Text);
                Assert.Equal(0x3DF00, barra.Value);
                // Leaving program mode (0) is what makes the board save flash.bin, which the check
                // below reads.
                Assert.Equal(0, boston.DGSetProgramMode(porta, 99, 0));
            }
            Aiuto.FlashUgualeAlBuffer();
        }

        [Fact]
        public void Selecting_NakESilenzioSonoErrori()
        {
            using (SerialPort porta = ApriPorta())
            {
                var boston = new BostonProtocol();
                int cattive = 0;
                boston.BadComEvent += (s, a) => cattive++;
                byte[] buf = new byte[30];
                buf[0] = 0x99; // no command of the board's
                int len = 1;
                // The board answers an unknown command with a NAK, which Selecting reports as -10.
                Assert.Equal(-10, boston.Selecting(porta, 99, buf, ref len, 29));

                buf[0] = BostonProtocol.DG_RUN_MODE;
                len = 1;
                // No reply at all gives -3; both failures raise BadComEvent, hence the count of 2.
                Assert.Equal(-3, boston.Selecting(porta, 98, buf, ref len, 29)); // nobody at 98
                Assert.Equal(2, cattive);

                // Asking the run mode afterwards shows the port still works after the two errors.
                Assert.Equal(BostonProtocol.DG_MODE_PROGRAM, boston.DGAskRunMode(porta, 99));
            }
        }

        [Fact]
        public void ReadHexFile_ErroriRestituiscono0ConUnMessaggio()
        {
            string dati = Aiuto.Record(0, 0, 1, 2), fine = Aiuto.Record(1, 0);
            string[][] errati =
            {
                new[] { dati.Substring(0, dati.Length - 2) + "00", fine },              // bad checksum
                new[] { dati.Substring(1), fine },                                       // no ':'
                new[] { Aiuto.Record(2, 0, 0x3F, 0xFF), Aiuto.Record(0, 0x20, 1), fine }, // past the buffer
                new[] { Aiuto.Record(4, 0, 0x00, 0x01), fine },                          // extended linear address
                new[] { dati },                                                          // no EOF record
                new[] { "", dati, fine },                                                // an empty line
            };
            foreach (string[] righe in errati)
            {
                string hex = Aiuto.ScriviHex(righe);
                int r = -1;
                // Each bad file must yield 0 and exactly one message box. In the "past the buffer"
                // case the segment 0x3FFF gives base 0x3FFF0, and offset 0x20 puts the byte at
                // 0x40010.
                Assert.Equal(1, Aiuto.RispondiMessaggi(() => r = BostonProtocol.ReadHexFile(hex)));
                Assert.Equal(0, r);
            }
        }

        [Fact]
        public void ReadHexFile_SegmentoPiuOffsetECrcInTrePagine()
        {
            Assert.Equal(1, BostonProtocol.ReadHexFile(Aiuto.HexDiProva()));
            byte[] flash = BostonProtocol.FlashBuffer;
            // The segment record 0x3000 makes base 0x30000, so offset 0x1234 lands at 0x31234; the
            // 0xFF on either side shows only those two bytes changed.
            Assert.Equal(new byte[] { 0xFF, 0x55, 0x66, 0xFF }, flash.Skip(0x31233).Take(4));
            Assert.Equal(0xFF, flash[0x1234]);

            ushort crc = 0;
            for (int i = 0; i < 0x3DD00; i++)
                crc = BostonProtocol.CRC16(crc, flash[i]);
            // The CRC over the first 0x3DD00 bytes is stored low byte first in the last two bytes
            // of each of the pages 0x3DD00, 0x3DE00 and 0x3DF00.
            foreach (int a in new[] { 0x3DDFE, 0x3DEFE, 0x3DFFE })
                Assert.Equal(crc, flash[a] | flash[a + 1] << 8);

            // CRC-16 with polynomial 0x8005, fed MSB first: "123456789" and two zero bytes give 0xFEE8.
            crc = 0;
            foreach (byte b in Encoding.ASCII.GetBytes("123456789\0\0"))
                crc = BostonProtocol.CRC16(crc, b);
            Assert.Equal(0xFEE8, crc);
        }
    }
}
