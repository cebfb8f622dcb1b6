// Stand-in for a Boston board, started by stubs/with-boston: no board exists on this machine, so
// this plain replacement answers on the serial line the way OBDAVIO.BostonProtocol expects, so
// that the updater's own code runs unchanged. It is not the board's firmware.
// It reads the frames on the pseudo terminal named by its argument (0xFF, destination, length,
// payload, XOR of destination, length and payload), answers destination 99 only, and replies
// 0xFF, 0, length, payload, XOR; a wrong XOR or an unknown command gets a NAK. It keeps a
// 0x40000-byte flash and a 256-byte page buffer; leaving program mode writes the flash to
// $BOSTON_DIR/flash.bin and "SERIAL MODEL" to $BOSTON_DIR/serial.txt.
using System;
using System.IO;

class Boston
{
    const byte MioIndirizzo = 99;
    const byte ACK = 6;
    const byte NAK = 21;

    static byte[] Flash = new byte[0x40000];
    static byte[] Pagina = new byte[256];
    static uint Matricola;
    static string Modello = "";
    static int PagineScritte;
    static Stream Ingresso;
    static Stream Uscita;

    static void Main(string[] args)
    {
        string cartella = Environment.GetEnvironmentVariable("BOSTON_DIR");
        for (int i = 0; i < Flash.Length; i++)
            Flash[i] = 0xFF;
        // Two streams: Mono's FileStream shares one buffer between reads and writes.
        Ingresso = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        Uscita = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);

        for (; ; )
        {
            if (Leggi() != 0xFF)
                continue;
            int to = Leggi();
            int len = Leggi();
            byte[] p = new byte[len];
            byte xor = (byte)(to ^ len);
            for (int i = 0; i < len; i++)
                xor ^= p[i] = (byte)Leggi();
            bool buono = Leggi() == xor;
            if (to != MioIndirizzo)
                continue;
            if (!buono || len == 0)
            {
                Rispondi(NAK);
                continue;
            }

            switch (p[0])
            {
                case 52: // run mode: always in program mode
                    Rispondi(52, 80);
                    break;
                case 50: // erase page
                    for (int i = 0; i < 256; i++)
                        Flash[Indirizzo32(p) + i] = 0xFF;
                    Rispondi(ACK);
                    break;
                case 51: // write buffer
                    for (int i = 5; i < len; i++)
                        Pagina[(Indirizzo32(p) & 0xFF) + i - 5] = p[i];
                    Rispondi(ACK);
                    break;
                case 49: // write page
                    Array.Copy(Pagina, 0, Flash, Indirizzo32(p), 256);
                    PagineScritte++;
                    Rispondi(ACK);
                    break;
                case 0x4D: // serial number and model
                    Matricola = Indirizzo32(p);
                    Modello = "";
                    for (int i = 5; i < len && p[i] != 0xFF; i++)
                        Modello += (char)p[i];
                    Rispondi(ACK);
                    break;
                case 53: // set program mode; 0 leaves it
                    if (p[1] == 0)
                    {
                        File.WriteAllBytes(Path.Combine(cartella, "flash.bin"), Flash);
                        File.WriteAllText(Path.Combine(cartella, "serial.txt"), Matricola + " " + Modello);
                        Console.WriteLine("Boston: program mode left, {0} pages written, flash.bin and serial.txt saved in {1}", PagineScritte, cartella);
                        PagineScritte = 0;
                    }
                    Rispondi(ACK);
                    break;
                default:
                    Rispondi(NAK);
                    break;
            }
        }
    }

    static int Leggi()
    {
        int c = Ingresso.ReadByte();
        if (c < 0)
            throw new EndOfStreamException();
        return c;
    }

    static uint Indirizzo32(byte[] p)
    {
        return (uint)(p[1] | p[2] << 8 | p[3] << 16 | p[4] << 24);
    }

    static void Rispondi(params byte[] payload)
    {
        byte[] frame = new byte[payload.Length + 4];
        frame[0] = 0xFF;
        frame[1] = 0;
        frame[2] = (byte)payload.Length;
        byte xor = (byte)payload.Length;
        for (int i = 0; i < payload.Length; i++)
            xor ^= frame[3 + i] = payload[i];
        frame[frame.Length - 1] = xor;
        Uscita.Write(frame, 0, frame.Length);
        Uscita.Flush();
    }
}
