/*
 * Drives DockControl's state machine through DeviceDock, a subclass whose CmdOut records each
 * command and answers GI and GT queries from a field table by queuing framed replies. A background
 * thread feeds those replies to the dock port's receive handler. Tests set opState and call the
 * timer handlers doConnect and doIdle directly, then poll WaitFor until the controller settles in
 * a state. Other tests call Protocol's framing and parsing methods directly, and two open a real
 * Port on a linked serial device so that TxData captures the bytes written.
 * IOConnections.dockController is shared static state: each new DeviceDock takes it over, and from
 * then on older instances stop delivering replies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using SOLLATRA.Communication.Serial;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Tags;
using Xunit;
using DataField = SOLLATRA.SeaTag.SeaLib.Docks.Protocol.DataField;

namespace Tests.SeaLib
{
    /// <summary>
    /// Mono cannot open the dock's serial port, so what this controller sends goes to a stand-in
    /// tag; the tag's replies come back through the port's receive handler (IOConnections).
    /// </summary>
    class DeviceDock : DockControl
    {
        /// <summary>
        /// Every command passed to CmdOut, in order. The list is locked while adding because CmdOut
        /// can also be called from the read-config worker's thread.
        /// </summary>
        public readonly List<string> Sent = new List<string>();
        /// <summary>
        /// A copy per instance, since TagFields builds a new dictionary on each call, so a test can
        /// change one answer (ADDC, UID, MODEL) without touching other docks.
        /// </summary>
        public readonly Dictionary<string, string> Fields = TagFields();

        // What an SMOD tag answers to GT, field by field.
        public static Dictionary<string, string> TagFields() => new Dictionary<string, string>
        {
            {"MODEL","101"},{"REV","1.5"},{"FIRMWARE","205"},{"UID","77"},{"SRATE","300"},{"LOGSIZE","3"},
            {"LOGTOTAL","65000"},{"DPSIZE","1"},{"SPSIZE","1"},{"CLOCK","1800000000"},{"MST","1799900000"},
            {"RT","1802600000"},{"DTM","2"},{"HD","43200"},{"HST","21600"},{"HS","1"},{"ADDC","120"},
            {"AID","12ab3cd"},{"ATXPWR","255"},{"AVTXS","3550"},{"AVTXE","3300"},{"AVTXD","300"},{"ATXREP","45"},
            {"SDET","0"},{"CDR_DAYS","10"},{"CESR","400"},{"PT_LOOPS","7"},{"PT_DAYS","3"},{"HRA_CTL","0"},{"HRA_COMP","1"},
        };

        /// <summary>
        /// Each instance starts its own delivery thread, so replies reach the controller
        /// asynchronously, as a serial port's would.
        /// </summary>
        public DeviceDock()
        {
            // Taking over dockController silences any earlier DeviceDock, whose Deliver checks
            // this field before every delivery.
            IOConnections.dockController = this;
            // DockControl's own completion handler shows WPF message boxes, which Mono cannot
            // load; this worker runs the same tag.doReadConfig as its DoWork handler.
            readConfigWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // The lambda reads tag when the work starts, not when it is attached, so the worker
            // reads whichever tag the controller has identified by then.
            readConfigWorker.DoWork += (s, e) => tag.doReadConfig(this, (BackgroundWorker)s, e);
            // Background, so a delivery thread still blocked on its queue does not keep the test
            // process alive.
            new Thread(Deliver) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Splits the command on commas after dropping '$': "$123,0,GT,MODEL,*9456\r\n" gives f[2]
        /// = "GT" and f[3] = "MODEL", which is answered "RT,MODEL,101". "$B,0,CONNECT\r\n" has only
        /// three fields, so it is recorded and not answered, and a GT for a field missing from
        /// Fields gets no reply either.
        /// </summary>
        public override void CmdOut(string cmd)
        {
            // Recorded before any reply is queued, so Sent already holds a command by the time its
            // answer is delivered.
            lock (Sent) Sent.Add(cmd);
            string[] f = cmd.TrimStart('$').Split(',');
            if (f.Length > 3 && f[2] == "GI")
                Receive(Reply("ID,123"));
            else if (f.Length > 3 && f[2] == "GT" && Fields.ContainsKey(f[3]))
                Receive(Reply("RT," + f[3] + "," + Fields[f[3]]));
        }

        /// <summary>
        /// Frames partial addressed to "0" and sent from "123", the tag ID that GI answers. The
        /// parser test shows such a frame's Src is "123", while a frame built for address "7" is
        /// rejected.
        /// </summary>
        public static string Reply(string partial)
        {
            return new Protocol().BuildCommand("0", "123", partial);
        }

        // As SerialPort.DataReceived: one delivery thread, replies in order, each a little after
        // the previous handler returned. Only the controller in use hears its tag.
        readonly BlockingCollection<string> replies = new BlockingCollection<string>();

        /// <summary>
        /// Only queues the text and returns, so a reply raised inside CmdOut is delivered later on
        /// Deliver's thread, not re-entrantly while the controller is still sending.
        /// </summary>
        public void Receive(string text)
        {
            replies.Add(text);
        }

        void Deliver()
        {
            // The handler delegate is taken once, when the thread starts, so later deliveries do
            // not look up the port's handlers again.
            Port.RXDataHandler rx = IOConnections.dockPort.GetRxDataInvocationList();
            // Blocks until a reply is queued. Nothing ever completes the collection, so the loop
            // runs for the life of the process.
            foreach (string text in replies.GetConsumingEnumerable())
            {
                // The pause comes before each delivery, so two queued replies never reach the
                // handler back to back.
                Thread.Sleep(5);
                // A reply queued for a controller that has been replaced is dropped here, not
                // delivered to the new one.
                if (IOConnections.dockController == this)
                    rx(IOConnections.dockPort, new Port.RXEventArgs(Encoding.ASCII.GetBytes(text)));
            }
        }

        /// <summary>
        /// Polls every 20 ms for up to 20 s until opState equals state and the read-config worker
        /// is no longer busy. The busy check keeps a test from going on while a settings read is
        /// still running. On timeout the assertion reports the state actually reached.
        /// </summary>
        public void WaitFor(OperationState state)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while ((opState != state || readConfigWorker.IsBusy) && DateTime.Now < end) Thread.Sleep(20);
            Assert.Equal(state, opState);
        }
    }

    public class DockTests
    {
        static DeviceDock Identified()
        {
            var dock = new DeviceDock();
            dock.opState = DockControl.OperationState.DetectTag;
            dock.doConnect(null, EventArgs.Empty);  // a tick of the connect timer
            dock.WaitFor(DockControl.OperationState.Idle);
            return dock;
        }

        // L12, P9/P10: detection, identification from the MODEL reply, and the settings read.
        [Fact]
        public void TagIsDetectedIdentifiedAndItsSettingsRead()
        {
            Tag changed = null;
            var dock = new DeviceDock();
            // Keeps the tag carried by the last tagChanged event, so the test can check it is the
            // object the controller now holds.
            dock.tagChanged += (s, e) => changed = e.tag;
            dock.opState = DockControl.OperationState.DetectTag;
            dock.doConnect(null, EventArgs.Empty);
            dock.WaitFor(DockControl.OperationState.Idle);

            var mod = Assert.IsType<Mod>(changed);
            Assert.Same(mod, dock.tag);
            Assert.Equal(123, mod.ID);
            Assert.Equal(Tag.TagModel.SMOD, mod._Model);
            // The identifying query is addressed to the ID 123 taken from the GI reply.
            Assert.Contains("$123,0,GT,MODEL,*9456\r\n", dock.Sent);
            Assert.True(mod.validConfigFlag);
            Assert.Equal(77, mod.basicConfig.UID);
            Assert.Equal(300, mod.basicConfig.Srate);
            Assert.Equal(205, mod.basicConfig.SWRev);
            // ExpectedPacketCount comes from LOGSIZE "3" in the field table.
            Assert.Equal(3, mod.basicConfig.ExpectedPacketCount);
            // The AID answer "12ab3cd" ends up in upper case.
            Assert.Equal("12AB3CD", mod.tagConfig.Argos_ID);
            Assert.Equal(120, mod.tagConfig.TXDays);
            Assert.True(mod.tagConfig.HistLocalTime);
        }

        // P11: the verification after a write compares the user's values with the read-back.
        [Fact]
        public void VerifyComparesUserSettingsWithTheReadBack()
        {
            var dock = Identified();
            var mod = (Mod)dock.tag;
            // Only the user copies change; the next two asserts show the read-back copies are
            // separate objects and still hold 120 and 77.
            mod.userConfig.TXDays = 200;
            mod.basicConfigUser.UID = 88;
            Assert.Equal(120, mod.tagConfig.TXDays);
            Assert.Equal(77, mod.basicConfig.UID);

            // With verifyingConfig set, entering ReadConfig makes the controller read every field
            // again before returning to Idle.
            dock.verifyingConfig = true;
            dock.opState = DockControl.OperationState.ReadConfig;
            dock.WaitFor(DockControl.OperationState.Idle);
            Assert.False(mod.verifyConfig(dock));

            dock.Fields["ADDC"] = "200";
            dock.Fields["UID"] = "88";
            dock.opState = DockControl.OperationState.ReadConfig;
            dock.WaitFor(DockControl.OperationState.Idle);
            Assert.True(mod.verifyConfig(dock));
        }

        // M43: the release test sets the release time (RT) ten minutes ahead, not CDR_DAYS.
        [Fact]
        public void ReleaseTestSetsTheReleaseTime()
        {
            var dock = Identified();
            // Port opens COMn as ./COMn, so this link gives port 251 a real device to open.
            Process.Start("ln", "-sf /dev/ttyS0 COM251").WaitForExit();
            dock.port = new Port(251, 115200);
            var written = new List<string>();
            // Every write is captured as ASCII text and answered "OK" through the delivery thread,
            // so each handshake gets a reply.
            dock.port.TxData += (s, e) =>
            {
                written.Add(Encoding.ASCII.GetString(((Port.TXEventArgs)e).buf));
                dock.Receive(DeviceDock.Reply("OK"));
            };
            Assert.True(dock.port.Open());
            // Seconds since Packet.start, the epoch that tag times count from. It is taken before
            // the call, so RT minus now is 600 plus any delay; the range 595 to 610 allows for
            // rounding and slow runs.
            long now = (long)(DateTime.UtcNow - SOLLATRA.SeaTag.SeaLib.Tags.Packet.start).TotalSeconds;
            // Called directly with no sender or event args. The finally closes the port even when
            // the call throws.
            try { ((Mod)dock.tag).doReleaseTestW(null, null); }
            finally { dock.port.Close(); }
            Assert.DoesNotContain(written, c => c.Contains("CDR_DAYS"));
            // Split on commas, "$123,0,ST,RT,<value>,*crc" has the value at index 4.
            string rt = Assert.Single(written, c => c.Contains(",ST,RT,")).Split(',')[4];
            Assert.InRange(long.Parse(rt) - now, 595, 610);
        }

        // P18/P14: over a ZDock the handshake commands carry the prefix, as CmdOut's do. Mono opens
        // COMn as ./COMn: here the machine's serial line, which takes writes with nothing on it.
        [Fact]
        public void ZDockHandshakeCommandsCarryThePrefix()
        {
            Process.Start("ln", "-sf /dev/ttyS0 COM250").WaitForExit();
            // Port 250 is separate from the 251 used by the release test.
            var dock = new DeviceDock { dockType = DockControl.DockTypes.ZDOCK, port = new Port(250, 115200) };
            var written = new List<string>();
            dock.port.TxData += (s, e) => written.Add(Encoding.ASCII.GetString(((Port.TXEventArgs)e).buf));
            Assert.True(dock.port.Open());
            try
            {
                dock.CmdOut_handshake("#P\r\n", 1, 10);
                dock.CmdOut_handshake(dock.tag, "$0,0,RB,*1\r\n", 1, 10);
            }
            finally { dock.port.Close(); }
            // Each command is preceded by "ATDU" plus its length and a CR: "#P\r\n" is 4
            // characters and "$0,0,RB,*1\r\n" is 12.
            Assert.Equal(new[] { "ATDU4\r#P\r\n", "ATDU12\r$0,0,RB,*1\r\n" }, written);
        }

        // P18: Main.DockChanged (WPF) sets the replaced controller Disconnected; the next ticks of
        // its timers then neither send nor change its state.
        [Fact]
        public void ADisconnectedControllerStaysStill()
        {
            var old = new DeviceDock();
            // The controller goes through Idle before being set Disconnected, the state a replaced
            // controller is left in.
            old.opState = DockControl.OperationState.Idle;
            old.opState = DockControl.OperationState.Disconnected;
            old.doIdle(null, EventArgs.Empty);  // a tag silent this long takes Idle back to DetectTag
            old.doConnect(null, EventArgs.Empty);
            Assert.Equal(DockControl.OperationState.Disconnected, old.opState);
            // An empty Sent shows that neither tick sent a command.
            Assert.Empty(old.Sent);
        }

        // P8: choosing Closed in the Port menu is saved, so the next start leaves the port shut.
        [Fact]
        public void ClosedPortChoiceIsSaved()
        {
            // A different port is saved first, so reading back "Closed" proves UpdatePort saved
            // the new choice.
            DockConfig.data.DockCommPort = "COM3";
            DockConfig.Save();
            Assert.Equal(DockControl.OperationState.Disconnected, IOConnections.UpdatePort(new Port(), "Closed", 0));
            // Cleared in memory, so the final assert can only pass if Load read the value back
            // from the saved file.
            DockConfig.data.DockCommPort = null;
            Assert.True(DockConfig.Load());
            Assert.Equal("Closed", DockConfig.data.DockCommPort);
        }

        [Fact]
        public void CommandsAreFramedWithTheirCrc()
        {
            var p = new Protocol();
            // Tag commands are framed "$address,source,command,fields...,*checksum\r\n"; the "#"
            // commands below carry no checksum.
            Assert.Equal("$B,0,GI,1,*8721\r\n", p.cmd_Detect());
            Assert.Equal("$123,0,ST,UID,77,*4565\r\n", p.cmd_Set("123", DataField.UID, "77"));
            Assert.Equal("$123,0,SP,1776,ATXPWR,255,*17683\r\n", p.cmd_SetProtected("123", DataField.ATXPWR, "255"));
            Assert.Equal("$B,0,AD,LS,100,*30168\r\n", p.cmd_LS("B", 100));
            Assert.Equal("#E3D\r\n", p.cmd_Erase());
            Assert.Equal("#LS1130000\r\n", p.cmd_Load("S1130000"));
        }

        [Fact]
        public void ParserDeliversEachGoodFrameOfABuffer()
        {
            var p = new Protocol();
            var got = new List<ProtocolCmd>();
            // Of the five frames in the buffer only the Reply frame is good: a wrong checksum, a
            // frame for address 7, one with no fields and one whose five-digit checksum is out of
            // range are all dropped. The trailing "$0,12" is incomplete.
            string badCrc = "$0,123,OK,*1\r\n";
            string otherAddress = new Protocol().BuildCommand("7", "123", "OK");
            string noFields = "$0,123*\r\n";
            string crcTooBig = "$0,123,OK,*99999\r\n";  // five digits, above 65535
            bool err = p.Parse(Encoding.ASCII.GetBytes(badCrc + otherAddress + noFields + crcTooBig + DeviceDock.Reply("RT,LOGSIZE,0") + "$0,12"), got.Add);
            // Parse returns true because the buffer held bad frames.
            Assert.True(err);
            // The tail joins the "$0,12" kept from the previous call into "$0,123,OK,*\r\n", which
            // is delivered and flags no error, so incomplete bytes carry over between calls.
            Assert.False(p.Parse(Encoding.ASCII.GetBytes("3,OK,*\r\n"), got.Add));  // split frame, empty checksum
            Assert.Equal(new[] { "RT", "OK" }, got.Select(c => c.Cmd));
            // Data keeps the trailing comma that comes before the checksum field.
            Assert.Equal("LOGSIZE,0,", got[0].Data);
            Assert.Equal("123", got[0].Src);
        }

        [Fact]
        public void BootAndZDockRepliesAreUnwrapped()
        {
            var p = new Protocol();
            var got = new List<ProtocolCmd>();
            // "#AC" and the next buffer's "K\r\n" join into "#ACK\r\n", so a boot reply split
            // across reads is rebuilt.
            p.ParseBoot(Encoding.ASCII.GetBytes("#AC"), got.Add);
            p.ParseBoot(Encoding.ASCII.GetBytes("K\r\n#NAK\r\n#PAUSE\r\n"), got.Add);
            Assert.Equal(new[] { "ACK", "NAK", "PAUSE" }, got.Select(c => c.Cmd));
            p.ParseBoot(Encoding.ASCII.GetBytes("#NAK,12,S113\r\n"), got.Add);  // a reply with data fields
            Assert.Equal("NAK", got[3].Cmd);
            // Text after the first comma is the reply's data.
            Assert.Equal("12,S113", got[3].Data);

            got.Clear();
            string frame = DeviceDock.Reply("ID,123");
            string a = frame.Substring(0, 10), b = frame.Substring(10);
            // The noise before ATDU is skipped. The header "ATDU<n>\r" gives the length of the
            // wrapped piece, and the trailing "AT" is kept for the next buffer's "DU". The first
            // half alone completes no frame, so nothing is delivered yet.
            p.ParseSerialNet(Encoding.ASCII.GetBytes("noise ATDU" + a.Length + "\r" + a + "AT"), got.Add);
            Assert.Empty(got);
            p.ParseSerialNet(Encoding.ASCII.GetBytes("DU" + b.Length + "\r" + b), got.Add);
            // The two halves, each in its own ATDU wrapper, join into one complete frame.
            Assert.Equal("ID", Assert.Single(got).Cmd);
            Assert.Equal("123", got[0].Data);
        }

        [Fact]
        public void RepliesDriveTheControllerState()
        {
            var dock = new DeviceDock();
            dock.opState = DockControl.OperationState.DetectTag;
            // A heartbeat reporting ON takes DetectTag to Charging; the 2100 is stored as a
            // capacitor voltage of 2.1.
            dock.Receive(DeviceDock.Reply("HB,ON,2100"));
            dock.WaitFor(DockControl.OperationState.Charging);
            Assert.Equal(2.1, dock.tag.Heart.CapacitorVoltage);
            // OFF moves the controller on to ConnectToTag.
            dock.Receive(DeviceDock.Reply("HB,OFF,2500"));
            dock.WaitFor(DockControl.OperationState.ConnectToTag);
            Thread.Sleep(800);  // CONNECT goes out twice, 300 ms apart
            Assert.Equal(3, dock.Sent.Count(c => c == "$B,0,CONNECT\r\n"));

            // Unknown commands are not contact; a model with no tag class goes back to detection.
            Assert.Equal(DateTime.MinValue, dock.tag.LastDetected);
            dock.opState = DockControl.OperationState.DetectTag;
            // SR is not a reply the controller acts on; 300 ms later the state is still DetectTag.
            dock.Receive(DeviceDock.Reply("SR,1"));
            Thread.Sleep(300);
            Assert.Equal(DockControl.OperationState.DetectTag, dock.opState);
            bool changed = false;
            var states = new List<DockControl.OperationState>();
            dock.tagChanged += (s, e) => changed = true;
            // The list is locked because state changes are raised from the controller's threads,
            // not the test's.
            dock.opStateChanged += (s, e) => { lock (states) states.Add(e.newState); };
            dock.Fields["MODEL"] = "93";
            dock.doConnect(null, EventArgs.Empty);
            DateTime end = DateTime.Now.AddSeconds(10);
            while (states.Count < 2 && DateTime.Now < end) Thread.Sleep(20);
            Assert.Equal(new[] { DockControl.OperationState.Connected, DockControl.OperationState.DetectTag }, states.Take(2).ToArray());
            Assert.False(changed);
            // The tag stays a base Tag carrying the ID from the GI reply, and tagChanged never
            // fires.
            Assert.IsType<Tag>(dock.tag);
            Assert.Equal(123, dock.tag.ID);
        }
    }
}
