/*
 * Loads an Intel HEX image into a shared static flash buffer, stamps a CRC into it, and downloads
 * it over a serial port to a device using a framed request/reply protocol. ReadHexFile must
 * succeed first, since DGUpdate returns -1 while FlashBuffer is null. DGUpdate polls the device
 * until it reports program mode. It then erases each 256-byte page and, unless the page is all
 * 0xFF, sends two 128-byte halves followed by a page-write command, retrying each page up to five
 * times. Every command goes through Selecting, which holds a lock, sends with SendPacket, reads
 * the reply with WaitForPacket and raises GoodComEvent or BadComEvent.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace OBDAVIO
{
	public class BostonProtocol
	{
		public const byte SOH = 1;
		public const byte STX = 2;
		public const byte ETX = 3;
		public const byte EOT = 4;
		public const byte ENQ = 5;
		public const byte ACK = 6;
		public const byte NAK = 21;

		public const byte DG_WRITE_PAGE         = 49;
		public const byte DG_ERASE_PAGE         = 50;
		public const byte DG_WRITE_BUFFER       = 51;
		public const byte DG_RUN_MODE	        = 52;
		public const byte DG_SET_PROGRAM_MODE	= 53;
        public const byte DG_SET_PROGRAM_CRC = 54;
		
		public const byte DG_MODE_PROGRAM 		= 80;
		public const byte DG_MODE_APPLICATION	= 65;
		
		public const int  FLASHSIZE       = (0x40000);       // flash available application space
        public const ushort CRC_POLYNOME = 0x8005;

		/// <summary>
		/// Static and shared: allocated on the first ReadHexFile call, then reused by later reads
		/// and by DGUpdate.
		/// </summary>
		public static byte[] FlashBuffer=null;

		public delegate void DGProtoEvent(object sender,int addr);
		public event DGProtoEvent GoodComEvent;
		public event DGProtoEvent BadComEvent;

		/// <summary>
		/// 300 bytes covers the largest frame: 3 header bytes, up to 255 payload bytes and 1
		/// checksum byte.
		/// </summary>
		private byte[] SendBuf = new byte[300];
		/// <summary>
		/// Lets only one request/reply exchange run at a time on this instance, so replies are not
		/// mixed up.
		/// </summary>
		private object SyncObj = new object();
        
      
		/// <summary>
		/// Returns 1 on success and 0 on any failure, after showing a message box; the reader is
		/// closed on every exit once opened.
		/// </summary>
		public static int ReadHexFile(string nome)
		{
			StreamReader hex;
			string linea;
			int len,i;
			int NBytes=0;
			int NLinee=0;
			uint offset;
			uint baseSegmento=0;

			if(!File.Exists(nome))
			{
				MessageBox.Show("File '"+nome+"' not found","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return 0;
			}

			try
			{
				hex=File.OpenText(nome);
			}
			catch
			{
				MessageBox.Show("Cannot open file '"+nome+"' for reading","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return 0;
			}

			if(FlashBuffer==null)
				FlashBuffer=new byte[FLASHSIZE];
		
            // Pre-fills with 0xFF, the erased value, so gaps between records look blank to
            // DGUpdate's skip test.
            for (i = 0; i < FLASHSIZE - 1; i++)
                FlashBuffer[i] = 0xFF;

            for (; ; )
			{
				// End of stream becomes an empty string, which fails the length check below, so a
				// file with no EOF record is reported as a bad format.
				linea=hex.ReadLine() ?? "";
				while(linea.Length>0 && (linea[linea.Length-1]=='\n' || linea[linea.Length-1]=='\r'))
					linea=linea.Substring(0,linea.Length-1);
			
				NLinee++;

				if(linea.Length<11 || linea[0]!=':')
				{
					MessageBox.Show("Bad file format !","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
					hex.Close();
					return 0;
				}

				// len is the index of the two checksum digits. For ":0300300002337A1E" (17 chars),
				// len is 14. The pairs at 1..13 sum to 0xE2, whose two's complement low byte 0x1E
				// matches the digits at 15.
				len=linea.Length-3;

				NBytes=0;
				for(i=1;i<len;i+=2)
					NBytes+=Hex2Byte(linea.Substring(i,2));

				NBytes=(~NBytes+1);

				if((byte)NBytes!=Hex2Byte(linea.Substring(i,2)))
				{
					MessageBox.Show("Bad checksum at line "+NLinee.ToString(),"CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
					hex.Close();
					return 0;
				}
			
				// NBytes is reused here and now holds the record's data byte count.
				NBytes=Hex2Byte(linea.Substring(1,2));
				offset=Hex2Word(linea.Substring(3,4));

				switch(Hex2Byte(linea.Substring(7,2)))
				{
					case 0x00: //DATA
						// A zero-length data record ends parsing the same way as an EOF record.
						if(NBytes==0)
							goto FINE;
						if((offset+baseSegmento)+NBytes>=FLASHSIZE)
						{
							MessageBox.Show("UBuffer overflow !","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
							hex.Close();
							return 0;
						}
						for(i=0;i<NBytes;i++)
							FlashBuffer[(offset+baseSegmento)+i]=Hex2Byte(linea.Substring(9+i*2,2));
					
						break;

					case 0x01: //EOF
						goto FINE;
					
					case 0x02: //ESEGMENT ADDRESS,continue
						// The segment value times 16 becomes the base for later data offsets; for
						// example, 0x1000 gives 0x10000.
						baseSegmento=(Hex2Word(linea.Substring(9,4))<<4);
						break;

					case 0x03: //START SEGMENT ADDRESS, ignorato
						break;
				
					case 0x04: //EXTENDED LINEAR ADDRESS
						MessageBox.Show("Unsupported Extended linear address record !!!","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
						hex.Close();
						return 0;

					case 0x05: //START LINEAR ADDRESS
						MessageBox.Show("Unsupported Start linear address record !!!","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
						hex.Close();
						return 0;
					
					default:
						MessageBox.Show("Unrecognized record type !!!","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
						hex.Close();
						return 0;

				}			
			}
			
	FINE:
			hex.Close();
			// The CRC is written into the buffer only after all records are loaded.
			CalcolaCRCApplicazione(FlashBuffer);
        
            return 1;
        }

        /// <summary>
        /// Shifts the bits of bb into crc one at a time, MSB first, entering at bit 0. When the bit
        /// shifted out of crc's top was set, it XORs in CRC_POLYNOME.
        /// </summary>
        public static UInt16 CRC16(UInt16 crc,byte bb)
		{
			for (int i=0;i<8;i++)
			 {
				byte carry=(byte)(bb & 0x80);
				bb<<=1;
				if ((crc & 0x8000)!=0)
				 {
					 crc<<=1;
					 if (carry!=0) 
						 crc|=1;

					 crc^=CRC_POLYNOME;

				 }
				 else
				  {
					  crc<<=1;
					  if (carry!=0) 
							crc|=1;
				  }
			 }
			return (crc);
		}
		
		/// <summary>
		/// Covers bytes 0..0x3DCFF and stores the result low byte first in the last two bytes of
		/// each of the three 256-byte pages from 0x3DD00. Those slots lie outside the summed range,
		/// so writing them does not change the CRC.
		/// </summary>
		public static void CalcolaCRCApplicazione(byte[] buffer) // calcolo il CRC come fa la flash
		{
			int i=0;
            UInt16 crc = 0;
            for(i=0; i<0x3DD00; i++)
				crc=CRC16(crc, buffer[i]);

            buffer[0x3DFFE] = (byte)(crc & 0xFF);
            buffer[0x3DFFF] = (byte)(crc >> 8);
            buffer[0x3DEFE] = (byte)(crc & 0xFF);
            buffer[0x3DEFF] = (byte)(crc >> 8);
            buffer[0x3DDFE] = (byte)(crc & 0xFF);
            buffer[0x3DDFF] = (byte)(crc >> 8);
		}
		
		/// <summary>
		/// Any non-hex character yields 0, so malformed digits parse silently instead of raising an
		/// error.
		/// </summary>
		public static int Hex2Dec(char c)
		{
			if(c>='0' && c<='9')
				return c-'0';
			else if(c>='a' && c<='f')
				return c-'a'+10;
			else if(c>='A' && c<='F')
				return c-'A'+10;
			else
				return 0;
		}

		public static byte Hex2Byte(string s)
		{
			return (byte)(Hex2Dec(s[0])*16+Hex2Dec(s[1]));
		}

		public static uint Hex2Word(string s)
		{
			// Four digits are read big-endian: "1A2B" gives 0x1A2B.
			return (uint)((Hex2Byte(s.Substring(0,2))*256+Hex2Byte(s.Substring(2,2))));
		}

		private void FireGoodComEvent(object porta,int addr)
		{
			if(GoodComEvent!=null)
				GoodComEvent(porta,addr);
		}

		private void FireBadComEvent(object porta,int addr)
		{
			if(BadComEvent!=null)
				BadComEvent(porta,addr);
		}

		/// <summary>
		/// Frame layout: 0xFF, destination, length, payload, then a checksum that XORs destination,
		/// length and each payload byte. Returns -1 without sending if the payload exceeds 255
		/// bytes.
		/// </summary>
		private int SendPacket(SerialPort port,byte to,byte[] msg,int len)
		{
			int pos=0;
			
			if(len>255) return -1;
			
			SendBuf[pos++]=0xFF;
			SendBuf[pos++]=to;
			SendBuf[pos++]=(byte)len;
			byte ccsum=(byte)(to^len);
			int i;

			for(i=0;i<len;i++)
			{
				ccsum^=msg[i];
				SendBuf[pos++]=msg[i];
			}
			
			SendBuf[pos++]=ccsum;
			port.Write(SendBuf,0,pos);
			return 0;
		}

		/// <summary>
		/// Returns the byte as 0..255, or -1 on any exception such as a read timeout, so callers
		/// can tell the two apart by sign.
		/// </summary>
		private int ReadCom(SerialPort port)
		{
			byte c;

			try
			{
				c=(byte)port.ReadByte();
			}
			catch
			{
				return -1;
			}

			return c;
		}

		/// <summary>
		/// On entry len is the buffer capacity; on success it holds the payload length. Each
		/// failing step returns its own code from -2 to -10. A bare EOT byte before a start marker
		/// is returned as EOT (4), reported as a one-byte reply.
		/// </summary>
		private int WaitForPacket(SerialPort port,out int to,byte[] buf,ref int len)
		{
			int d;
			byte ccsum;

			to=0;

			int n=0;
			do
			{
				// Gives up with -2 after 51 bytes arrive with no 0xFF start marker.
				if(n++>50) return -2;

				if((d=ReadCom(port))<0)
					return -3;

				if(d==EOT)
				{
					len=1;
					buf[0]=EOT;
					return EOT;
				}
			}
			while(d!=0xFF);

			if((d=ReadCom(port))<0)
				return -4;
                

			to=(byte)d;
			ccsum=(byte)d;

			if((d=ReadCom(port))<0)
				return -5;

			// Rejects a reply longer than the capacity passed in through len.
			if(d>len)
				return -6;

			ccsum^=(byte)(len=d);

			for(n=0;n<len;n++)
			{
				if((d=ReadCom(port))<0)
					return -7;
				ccsum^=buf[n]=(byte)d;
			}
			if((d=ReadCom(port))<0)
				return -8;

			if(ccsum!=(byte)d)
				return -9;

            // A valid one-byte reply carrying NAK counts as a refusal.
            if (len == 1 && buf[0] == NAK)
				return -10;
			return 0;
		}

		/// <summary>
		/// Returns 0 only for a valid reply addressed to 0. An address mismatch gives -12, send and
		/// receive failures keep their codes, and an EOT reply gives 4 and counts as bad. An
		/// exception gives -99 without firing either event.
		/// </summary>
		public int Selecting(SerialPort port,byte address,byte[] buf,ref int len,int maxlen)
		{
			int r;
			int to;
			lock(SyncObj)
			{
				try
				{
                    // Drops stale input so that an earlier reply is not taken as the answer to
                    // this request.
                    port.DiscardInBuffer();
                    
					if((r=SendPacket(port,address,buf,len))<0)
					{
						FireBadComEvent(port,address);
						return r;
					}
					
					// len now switches from the request length to the reply capacity.
					len=maxlen;
					if((r=WaitForPacket(port,out to,buf,ref len))==0)
					{
						if(to!=0)
						{
							FireBadComEvent(port,address);
							return -12;
						}
						else
							FireGoodComEvent(port,address);
							
						return 0;
					}
					else
					{
						FireBadComEvent(port,address);
						return r;
					}
				}
				catch
				{
					return -99;
				}
			}
		}

		/// <summary>
		/// Returns the mode byte from a two-byte reply (e.g. DG_MODE_PROGRAM), -99 for any other
		/// reply length, or the Selecting error.
		/// </summary>
		public int DGAskRunMode(SerialPort port,byte dst)
		{
			byte[] Buf = new byte[30];
			Buf[0]=DG_RUN_MODE;

			int r;
			int len=1;
			
			r=Selecting(port,dst ,Buf, ref len,Buf.GetUpperBound(0));

			if(r==0)
			{
				if(len==2)
					return Buf[1];
				return -99;
			}
			
			return r;
		}

		public int DGSetProgramMode(SerialPort port,byte dst,int mode)
		{
			byte[] Buf = new byte[30];
			Buf[0]=DG_SET_PROGRAM_MODE;
			Buf[1]=(byte)mode;

			int len=2;

			return Selecting(port,dst,Buf,ref len,Buf.GetUpperBound(0));
		}
		
		/// <summary>
		/// The address goes low byte first in bytes 1-4: 0x3DF00 becomes 00 DF 03 00.
		/// </summary>
		public int DGWriteFlashPage(SerialPort port,byte dst,uint address)
		{
			byte[] Buf = new byte[30];

			Buf[0]=DG_WRITE_PAGE;
			Buf[1]=(byte)((address)&0xff);
			address>>=8;
			Buf[2]=(byte)((address)&0xff);
			address>>=8;
			Buf[3]=(byte)((address)&0xff);
			address>>=8;
			Buf[4]=(byte)((address)&0xff);
	
			int len=5;

			return Selecting(port,dst,Buf,ref len,10);
		}

		public int DGEraseFlashPage(SerialPort port,byte dst,uint address)
		{
			byte[] Buf = new byte[30];

			Buf[0]=DG_ERASE_PAGE;
			Buf[1]=(byte)((address)&0xff);
			address>>=8;
			Buf[2]=(byte)((address)&0xff);
			address>>=8;
			Buf[3]=(byte)((address)&0xff);
			address>>=8;
			Buf[4]=(byte)((address)&0xff);
	
			int len=5;

			return Selecting(port,dst,Buf,ref len,10);
		}
		
		/// <summary>
		/// Command byte 0x4D, then matri low byte first. Up to 16 characters of modello follow,
		/// padded with 0xFF, and only the low 8 bits of each char are kept.
		/// </summary>
		public int SetMatricola(SerialPort port,byte address,uint matri,string modello)
		{
			byte[] Buf = new byte[30];
			int len,n;

			Buf[0]=0x4D;
			Buf[1]=(byte)((matri)&0xff);
			Buf[2]=(byte)((matri>>8)&0xff);
			Buf[3]=(byte)((matri>>16)&0xff);
			Buf[4]=(byte)((matri>>24)&0xff);

			for(n=0;n<16;n++)
			{
				if(n<modello.Length)
					Buf[n+5]=(byte)modello[n];
				else
					Buf[n+5]=0xff;
			}

			len=21;

			return Selecting(port,address,Buf,ref len,30);
		}

		/// <summary>
		/// Appends sz bytes from buffer starting at offset after the 5-byte header; the frame limit
		/// allows sz up to 250.
		/// </summary>
		public int DGWriteFlashBuffer(SerialPort port,byte dst,uint address,byte[] buffer,int offset,int sz)
		{
			byte[] Buf = new byte[300];
			Buf[0]=DG_WRITE_BUFFER;
			Buf[1]=(byte)((address)&0xff);
			address>>=8;
			Buf[2]=(byte)((address)&0xff);
			address>>=8;
			Buf[3]=(byte)((address)&0xff);
			address>>=8;
			Buf[4]=(byte)((address)&0xff);
		
			int i;

			for(i=0;i<sz;i++)
				Buf[i+5]=buffer[i+offset];

			int len=sz+5;
		
			return Selecting(port,dst,Buf,ref len,10);
		}

		public int DGUpdate(SerialPort port,uint address,Label StatoLabel,ToolStripProgressBar progress)
		{
			int r;
        
           if(FlashBuffer==null)
				return -1;
			int n;

			// Tries up to five polls of device 99. After an error it waits 1 s; a reply in a mode
			// other than program retries at once.
			for(n=0;n<5;n++)
			{
				if(StatoLabel!=null)
				{
                    StatoLabel.Text = "Asking run mode...";
					StatoLabel.Refresh();
				}
				if((r=DGAskRunMode(port,99))<0)
				{
					Thread.Sleep(1000);
					continue;
				}

				if(r==DG_MODE_PROGRAM)
					break;
			}

			if(n>=5)
			{
				MessageBox.Show("Failed to ask run mode.","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return -2;
			}
            progress.Value=0;
           
       if(StatoLabel!=null)
			{
				StatoLabel.Text = "Flash downloading...";
				StatoLabel.Refresh();
			}

          // 0x3E000 / 256 = 992 pages, including the pages that hold the CRC copies.
          for(int addr=0x000000;addr<0x3E000;addr+=256)
			{
				progress.Value=addr;
				
				// Every retry restarts from the erase. On the fifth failed attempt, the step that
				// failed reports its message and returns a code from -3 to -6.
				for(n=0;n<5;n++)
				{
                    if (DGEraseFlashPage(port, 99, (uint)addr) != 0)
                    { 
                        if(n<4)
                        {
                            Thread.Sleep(1200);
                            continue;
                        }
                        MessageBox.Show("Failed to erase page","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
                        return -3;
                    }

					int i;

					for(i=0;i<256;i++)
					{
						if(FlashBuffer[addr+i]!=0xff)
							break;
					}

					// An all-0xFF page is left erased and not written.
					if(i>=256) // erased
                        break;

					// Each page goes as two 128-byte halves (133-byte payloads), then
					// DGWriteFlashPage is sent for the whole page.
					if(DGWriteFlashBuffer(port,99,(uint)(addr),FlashBuffer,addr,128)!=0)
					{
						if(n<4)
						{
							Thread.Sleep(1200);
							continue;
						}
						MessageBox.Show("Failed to write first half page","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return -4;
					}

					if(DGWriteFlashBuffer(port,99,(uint)(addr+128),FlashBuffer,addr+128,128)!=0)
					{
						if(n<4)
						{
							Thread.Sleep(1200);
							continue;
						}
						MessageBox.Show("Failed to write second half page !","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return -5;
					}

					if(DGWriteFlashPage(port,99,(uint)addr)==0)
						break;

					if(n<4)
					{
						Thread.Sleep(1200);
						continue;
					}
					MessageBox.Show("Failed to write flash page !","CRITICAL",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return -6;
				}
            }
            
            if (StatoLabel != null)
			{
				StatoLabel.Text = "Downloading completed.";
				StatoLabel.Refresh();
			}

            return 0;
        }
	}
}
