using System;
using System.Linq;
using System.Text;
using SOLLATRA.Communication;

namespace SOLLATRA.SeaTag.SeaLib.Docks
{
    /// <summary>
    /// Dest and Src stay null for commands built from the two-argument constructor, as boot-loader
    /// replies are.
    /// </summary>
    public class ProtocolCmd
    {
        public string Dest;
        public string Src;
        public string Cmd;
        public string Data;

        public ProtocolCmd(string dest, string src, string cmd, string data)
        {
            this.Dest = dest;
            this.Src = src;
            this.Cmd = cmd;
            this.Data = data;
        }

        public ProtocolCmd(string cmd, string data)
        {
            this.Cmd = cmd;
            this.Data = data;
        }
        public ProtocolCmd Clone()
        {
            return new ProtocolCmd(this.Dest, this.Src, this.Cmd, this.Data);
        }
    }

    /*
     *Sea-Dock Comm Protocol Format:
     *      $ - indicates start of command, no spaces may be present between this and dest (binary byte value 0x24)
     * dest - destination ID of the Sea-Dock device (0 - add 3 of request originator)
     *   , - field delimiter (binary byte value 0x2C)
     *  src - source ID of the Sea-Dock device (0 - note: add 3 of response originator)
     *   , - field delimiter (binary byte value 0x2c)
     *  cmd - the command string, see list below (set of 2-3 byte abbreviated strings)
     * data - for some commands; data "fields" (separated by ,) list according to command:
     *      n - number of additional serial data or command bytes
     *      serial data - indicates that it contains n serial port bytes intended for the pass-through port
     *      fmt - requests a formatted string of registers/values, also enables factory access to registers
     *      reg - register enumeration associated with specific command
     *      val - value associated with specific command
     *      time - clock value data supports absolute time output
     *  LN, LP. LR, LS - Refer to EEPmem and SRAM buffer sections, may all only be accessed by ADC record/playback commands.
     *  * - indicates start of checksum (binary byte value 0x2A)
     *checksum - decimal ASCII-encoded CRC16 of bytes from $...*
     *\r\n - end of line (0x0D 0x0A) 
    */

    public class Protocol  {
        public enum Command  { ST, SP, GT, RT, GI, ID, OK, NO, ON, OFF, NTR,
                              AD, RB, PAUSE, RESUME, P, E, L, R, ACK, NAK, TM, TS, STANDBY, CONNECT, HB, NT
                            };
        public enum DataField  { MODEL, REV, FIRMWARE, UID, SRATE, LOGSIZE, LOGTOTAL, //Tag/Dock configuration
                                    DPSIZE, SPSIZE, CLOCK, SN, E, //Dock-specific setup
                                    LR, LN, LP, LS, //ADC buffer registers (SRAM/SEEPROM)
                                    M, S, ON, OFF, INVALID, // modem state machine states
                                    DTM, MST, RT, //radio timers
                                    AID, ADDC, ATXPWR, AVTXS, AVTXE, AVTXD, ATXREP, //modem configuration
                                    SDET_MD, HD, HST, HS, SDET,
                                    CDR_DAYS, CDR_DR, CESR, PT_LOOPS, PT_DAYS,
                                    HRA_CTL, HRA_COMP
                                };

         public const string SPCode = "1776";
        public const string ERASECODE = "3D";
	    // Protocol Addressing
        public const string ADR_BROADCAST = "B";
	    // Special Chars
        public const char START = '$';
        public const char STARTBOOT = '#';
        public const char FD = ',';
        public const char CHKSUM_START = '*';
        public const string EOL = "\r\n";
	    // Buffer Sizes
        public const int MAXLEN = 100;
        public const int MAXCHKSUM_FIELDLEN = 6;

        public string MyID = "0";
        private Parser parser = new Parser();

        public Protocol()
        {
            parser = new Parser();
        }

        /// <summary>
        /// Returns '*' followed by the CRC16 in decimal. For example, a CRC of 4660 gives "*4660".
        /// </summary>
        public string CheckSum(string str)
        {
            return CHKSUM_START + Checksum.crc16(Encoding.ASCII.GetBytes(str)).ToString();
        }

        public string BuildCommand(string dest, string src, string partialCmd)
        {
            // The trailing delimiter before '*' is part of the checksummed text, so the receiver
            // must count it as well.
            string str = START + dest + FD + src + FD + partialCmd + FD;
            str += CheckSum(str) + EOL;
            return str;
        }

        /// <summary>
        /// Sends the partial command without address fields or checksum. Parser.Parse accepts this
        /// because an empty checksum field is not verified.
        /// </summary>
        public string BuildCommand(string partialCmd)
        {
            return START + partialCmd + EOL;
        }

        public bool Parse(byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            return parser.Parse(MyID, buf, commandHandler);
        }

        public bool ParseBoot(byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            return parser.ParseBoot(buf, commandHandler);
        }
        public bool ParseSerialNet(byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            return parser.ParseSerialNet(MyID, buf, commandHandler);
        }

        public string cmd_RB(string address)
        {
            return BuildCommand(address, MyID, Command.RB.ToString());
        }

        public string cmd_AD(string address, DataField field)
        {
            return BuildCommand(address, MyID, Command.AD.ToString() + FD + field.ToString());
        }
        public string cmd_LS(string address, UInt32 start)
        {
            return BuildCommand(address, MyID, Command.AD.ToString() + FD + DataField.LS.ToString() + FD + start.ToString());
        }
        public string cmd_GetID(string address, int delay)
        {
            return BuildCommand(address, MyID, Command.GI.ToString() + FD + delay.ToString());
        }

        public string cmd_Detect()
        {
            // Broadcast "B" lets any tag on the dock answer, whatever its own ID.
            int SeaTag_RETRY_DELAY = 1;
            return cmd_GetID(ADR_BROADCAST, SeaTag_RETRY_DELAY);
        }

        public string cmd_Set(string address, DataField field, string value)
        {
            return BuildCommand(address, MyID, Command.ST.ToString() + FD + field.ToString() + FD + value);
        }

        /// <summary>
        /// The fixed code travels as the first data field, ahead of the register name.
        /// </summary>
        public string cmd_SetProtected(string address, DataField field, string value)
        {
            return BuildCommand(address, MyID, Command.SP.ToString() + FD + SPCode + FD + field.ToString() + FD + value);
        }

        public string cmd_Get(string address, DataField field)
        {
            return BuildCommand(address, MyID, Command.GT.ToString() + FD + field.ToString());
        }

        /// <summary>
        /// Boot-loader commands use '#' and carry no addresses or checksum.
        /// </summary>
        public string cmd_Ping()
        {
            return STARTBOOT + Command.P.ToString() + EOL;
        }

        public string cmd_Erase()
        {
            return STARTBOOT + Command.E.ToString() + ERASECODE + EOL;
        }

        public string cmd_Load(string data)
        {
            return STARTBOOT + Command.L.ToString() + data + EOL;
        }

        public string cmd_Reset()
        {
            return STARTBOOT + Command.R.ToString() + EOL;
        }
                                                                                                      
        public string cmd_TurboMode(string address, bool on)
        {
            if (on) return BuildCommand(address, MyID, Command.TM.ToString() + FD + Command.ON.ToString());
            else return BuildCommand(address, MyID, Command.TM.ToString() + FD + Command.OFF.ToString());
        }


    }

    /// <summary>
    /// This is a byte-level state machine, UNSYNC to CMD to CKSUM to EOL. It keeps state between
    /// calls, so a command may arrive split over several buffers. The enum order matters, because
    /// the code moves between states with state++.
    /// </summary>
    public class Parser
    {
        enum State { UNSYNC, CMD, CKSUM, EOL }

        private State state = State.UNSYNC;
        private byte[] cmdBuf;
        private int bi = 0;
        private int cmdEnd;
        private byte[] cksumBuf;
        private int cki = 0;
        char[] FieldDelimiters;

        public Parser()
        {
            cmdBuf = new byte[Protocol.MAXLEN];
            cksumBuf = new byte[Protocol.MAXCHKSUM_FIELDLEN];
            FieldDelimiters = new char[] { ',' };
            Reset();
        }

        public void Reset()
        {
            state = State.UNSYNC;
            bi = 0;
            cmdEnd = 0;
            cki = 0;
        }
        public bool ParseBoot(byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            bool commError = false;

            foreach (byte b in buf)
            {
                // A start byte always starts a fresh frame. If the previous frame was unfinished,
                // it is dropped and reported as an error.
                if (b == ((byte)'#'))
                {
                    if (state != State.UNSYNC) commError = true;  //never detected eol of preceding command
                    Reset();
                    state++; // state = State.CMD;
                    cmdBuf[bi] = b;
                    cmdEnd++;
                    bi++;
                    continue;
                }
                switch (state)
                {
                    case State.CMD:
                        // In boot mode the first CR or LF ends the command text. The next CR or LF
                        // ends the frame, so "#P\r\n" is one frame and its checksum field stays
                        // empty.
                        if ((b == (byte)Protocol.EOL[0]) || (b == (byte)Protocol.EOL[1]))
                        {
                            state++; // = State.CKSUM;
                        }
                        else
                        {
                            cmdBuf[bi] = b;
                            cmdEnd++;
                        }
                        break;

                    case State.CKSUM:
                        if ((b == (byte)Protocol.EOL[0]) || (b == (byte)Protocol.EOL[1]))
                            state++; // = State.EOL;
                        else
                            cksumBuf[cki++] = b;
                        break;
                }
                // The length check runs after each byte is stored. A frame that reaches MAXLEN
                // (100) bytes, or 6 checksum characters, is discarded and flagged.
                bi++;
                if ((bi >= Protocol.MAXLEN) || (cki >= Protocol.MAXCHKSUM_FIELDLEN))
                {
                    Reset();
                    commError = true;
                }

                if (state == State.EOL)
                {
                    string cmdStr = Encoding.ASCII.GetString(cmdBuf, 0, cmdEnd);

                        // An error earlier in the buffer does not drop this complete frame.
                        if (commandHandler != null)
                        {
                            string[] args = cmdStr.Split(FieldDelimiters);

                            args[0] = args[0].Trim(new char[] { '#' });  //remove protocol start character
                            // Boot data is every field after the command name, joined back with
                            // commas: "#NAK,12,S113" gives "12,S113", and "#ACK" gives "".
                            string data = String.Join(",", args, 1, args.Length - 1);
                            ProtocolCmd pCmd = new ProtocolCmd(args[0], data);
                            commandHandler(pCmd);
                        }

                        Reset();
                }
            }
            return commError;
 
        }

        public bool Parse(string addr, byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            bool commError = false;
            bool frameError = false;  // only the frame it is set for is dropped

            foreach (byte b in buf)
            {
                if (b == ((byte)'$'))
                {
                    if (state != State.UNSYNC) commError = true;  //never detected eol of preceding command
                    Reset();
                    frameError = false;
                    state++; // state = State.CMD;
                    cmdBuf[bi] = b;
                    bi++;
                    continue;
                }
                switch (state)
                {
                    case State.CMD:
                        if (b == ((byte)Protocol.CHKSUM_START))
                        {
                            state++; // = State.CKSUM;
                            // cmdEnd marks the '*' position, so the CRC covers '$' up to the last
                            // delimiter but not '*', the same range BuildCommand summed.
                            cmdEnd = bi;
                        }
                        else
                        {
                            cmdBuf[bi] = b;
                        }
                        break;

                    case State.CKSUM:
                        if ((b == (byte)Protocol.EOL[0]) || (b == (byte)Protocol.EOL[1]))
                            state++; // = State.EOL;
                        else
                            cksumBuf[cki++] = b;
                        break;
                }
                bi++;
                if ((bi >= Protocol.MAXLEN) || (cki >= Protocol.MAXCHKSUM_FIELDLEN))
                {
                    Reset();
                    commError = true;
                }

                if (state == State.EOL)
                {
                    string cmdStr = Encoding.ASCII.GetString(cmdBuf, 0, cmdEnd);

                    //Check Sum
                        if (cki > 0)  //zero length checksum not required
                        {
                            try
                            {
                                if (Checksum.crc16(cmdBuf, (uint)cmdEnd) != UInt16.Parse(Encoding.ASCII.GetString(cksumBuf, 0, cki)))
                                {
                                    frameError = true;
                                }
                            }
                            catch (FormatException)
                            {
                                frameError = true;
                            }
                            catch (OverflowException)
                            {
                                frameError = true;  // five digits above 65535
                            }
                        }

                        if ((!frameError) && (commandHandler != null))
        {
                            string[] args = cmdStr.Split(FieldDelimiters);

                            // Fewer than four fields cannot hold destination, source and command,
                            // so the frame is flagged rather than handed on.
                            if (args.Length < 4)
                            {
                                frameError = true;
                            }
                            else
                            {
                                args[0] = args[0].Trim(new char[] { '$' });  //remove protocol start character
                                // Data starts at args[3], which with the trailing delimiter is
                                // often empty. With more than five fields, the remaining fields
                                // are joined back with commas.
                                string data = args[3];
                                if (args.Length > 5)
                                {
                                    for (int i = 4; i < args.Length; i++) data += "," + args[i];
                                }
                                
                                ProtocolCmd pCmd = new ProtocolCmd(args[0], args[1], args[2], data);
                                // A frame that parses correctly but is addressed elsewhere is
                                // dropped quietly and does not set the error flag.
                                if ((args[0] == addr) || (args[0] == Protocol.ADR_BROADCAST)) commandHandler(pCmd);
                            }
                        }

                        Reset();
                        commError |= frameError;
                }
            }
            return commError;
 
        }

        private string netHead = "";
        private int netLeft = 0;

        /// <summary>
        /// Zigbee dock (ZDOCK): data units are framed the same way as the commands sent to it
        /// (ZDockControl.CmdOut, DockControl.CmdOut): "ATDU", the payload length in decimal, a CR,
        /// then the payload. The payloads are joined and handed to Parse, so a '$' frame may span
        /// several units. Bytes outside a unit are dropped.
        /// </summary>
        public bool ParseSerialNet(string addr, byte[] buf, Action<ProtocolCmd> commandHandler)
        {
            System.Collections.Generic.List<byte> payload = new System.Collections.Generic.List<byte>();
            foreach (byte b in buf)
            {
                if (netLeft > 0)
                {
                    payload.Add(b);
                    netLeft--;
                }
                else if ((b == (byte)Protocol.EOL[0]) && (netHead.Length > 4))
                {
                    netLeft = Int32.Parse(netHead.Substring(4));
                    netHead = "";
                }
                else
                {
                    netHead += (char)b;
                    // Keep only a started "ATDU<digits>" header.
                    if (!(netHead.Length <= 4 ? "ATDU".StartsWith(netHead) : (netHead.StartsWith("ATDU") && Char.IsDigit((char)b) && netHead.Length < 10)))
                        netHead = (b == (byte)'A') ? "A" : "";
                }
            }
            return Parse(addr, payload.ToArray(), commandHandler);
        }
    }

}
