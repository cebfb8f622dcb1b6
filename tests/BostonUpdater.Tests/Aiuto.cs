using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the stand-in Boston, its files and the forms' static state: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BostonUpdater.Tests
{
    static class Aiuto
    {
        public static string FileBoston(string nome)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("BOSTON_DIR"), nome);
        }

        /// <summary>
        /// Runs azione, closing every message box it shows as a user would and opening the file a file
        /// dialog was given; returns how many message boxes.
        /// </summary>
        public static int RispondiMessaggi(Action azione)
        {
            int chiusi = 0;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f.GetType().Name == "MessageBoxForm")
                        {
                            f.Close();
                            chiusi++;
                        }
                        else if (f.GetType().Name == "DialogForm")
                            f.AcceptButton.PerformClick();
                };
                timer.Start();
                azione();
                Application.DoEvents();
            }
            return chiusi;
        }

        /// <summary>Pumps messages until condizione holds, for two minutes at most.</summary>
        public static bool Attendi(Func<bool> condizione)
        {
            DateTime fine = DateTime.Now.AddMinutes(2);
            while (!condizione() && DateTime.Now < fine)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condizione();
        }

        /// <summary>One Intel HEX record with its checksum.</summary>
        public static string Record(int tipo, int offset, params byte[] dati)
        {
            byte[] r = new byte[] { (byte)dati.Length, (byte)(offset >> 8), (byte)offset, (byte)tipo }.Concat(dati).ToArray();
            return ":" + string.Concat(r.Select(b => b.ToString("X2"))) + ((byte)-r.Sum(b => b)).ToString("X2");
        }

        public static string ScriviHex(params string[] righe)
        {
            string nome = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hex");
            File.WriteAllLines(nome, righe);
            return nome;
        }

        /// <summary>A few data records and a segment record: data at 0, 0x100 and 0x30000 + 0x1234.</summary>
        public static string HexDiProva()
        {
            return ScriviHex(
                Record(0, 0x0000, 0x01, 0x02, 0x03, 0x04),
                Record(0, 0x0100, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0x00, 0x11, 0x22),
                Record(2, 0x0000, 0x30, 0x00),
                Record(0, 0x1234, 0x55, 0x66),
                Record(1, 0x0000));
        }

        /// <summary>The stand-in's flash.bin equals the flash buffer over the downloaded 0x3E000 bytes.</summary>
        public static void FlashUgualeAlBuffer()
        {
            byte[] flash = File.ReadAllBytes(FileBoston("flash.bin"));
            Assert.Equal(OBDAVIO.BostonProtocol.FlashBuffer.Take(0x3E000), flash.Take(0x3E000));
        }
    }
}
