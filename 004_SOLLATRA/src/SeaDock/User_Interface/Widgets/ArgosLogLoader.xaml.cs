/*
 * Converts an exported Argos CSV log into a processed CSV with a summary header, decoded packet
 * lines and per-tag reception statistics. ProcessButton_Click first runs LoadLog on the UI thread,
 * which fills the shared data rows and the index of header name to column position. It then starts
 * a BackgroundWorker running ProcessLogW, which decodes each row's sensor columns into a Packet
 * through parsePacket and records which row each packet came from. The worker then computes the
 * median signal and the per-tag statistics, and saveLog writes everything to the destination path.
 * The SN and AID fields are set while rows are decoded and are read later when the header is
 * built, so the header must be written after decoding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;
using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SeaDock.User_Interface.Widgets
{
    /// <summary>
    /// Interaction logic for ArgosLogLoader.xaml
    /// </summary>
    public partial class ArgosLogLoader : Window
    {
        /// <summary>
        /// Created again on every Process click. Its progress and completion events update the
        /// status bar and re-enable the Process button.
        /// </summary>
        private BackgroundWorker processLogWorker;
        /// <summary>
        /// Chosen in LoadLog by counting lines that contain each delimiter, and used to split both
        /// the header line and the data rows.
        /// </summary>
        private char logDelim = ',';
        private StreamReader reader;

        private string sourceFileName = "";
        private string destFileName = "";

        /// <summary>
        /// Each entry is one log line after the header row, split on logDelim, with quotes and
        /// backslashes trimmed from the ends of every cell.
        /// </summary>
        private List<string[]> data = new List<string[]>();
        /// <summary>
        /// Maps each trimmed header name to its column position in the rows of data. ProcessLogW
        /// looks up its columns here, and saveLog writes the key names back out as the SDPT_ARGOS
        /// definition line.
        /// </summary>
        private Dictionary<string, int> index = new Dictionary<string, int>();
        private Dictionary<string, string> labels = new Dictionary<string, string>();
        /// <summary>
        /// SN is taken from the last ModDaily packet whose checksum is OK. AID is parsed from the
        /// platform column of every row that reaches that step, so it ends up holding the value
        /// from the last such row, or 0 if that row's cell did not parse.
        /// </summary>
        private int SN, AID;
        /// <summary>
        /// The data row of each decoded packet, in the order of the packets.
        /// </summary>
        private List<int> packetRows = new List<int>();

        /// <summary>
        /// Set by the checkbox handler and read by saveLog, so its value at save time decides
        /// whether packets with a bad checksum are written.
        /// </summary>
        private bool includeBadChecksumPackets;

        public ArgosLogLoader()
        {
            InitializeComponent();

            // The radio buttons only mirror the stored format when the window opens. Later,
            // parsePacket can switch the stored format to hex by itself.
            if (ApplicationConfig.data.argosSensorFormat == sensorPacketFormat.hex)
            {
                HexadecimalRadio.IsChecked = true;
            }
            else
            {
                DecimalRadio.IsChecked = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread and decodes every row of data into a Packet. A row that throws
        /// anywhere in its decoding is written to the console and skipped, so it adds nothing to
        /// packets or packetRows. Throwing at the end, when saving fails or no packet was decoded,
        /// reaches processLogWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        public void ProcessLogW(object sender, DoWorkEventArgs e)
        {
            var instance = sender as BackgroundWorker;
            List<Packet> packets = new List<Packet>();
            List<int> medSigNumbers = new List<int>();
            int medianSig = 0;
            string mfgStats = "";
            int sensorCount = 0;

            int sPos = 0;
            int ePos = 0;

            int plat, SIG2;

            // Counts every header key that contains "SENSOR". The sensor columns are assumed to
            // run contiguously from "SENSOR #01" to "SENSOR #<count>", numbered with at least two
            // digits, so 12 such keys give "SENSOR #12" and 9 give "SENSOR #09" as the last column.
            sensorCount = index.Where(entry => entry.Key.Contains("SENSOR")).Count();

            // A missing header key leaves its position at 0, so column 0 would be read for that
            // value.
            index.TryGetValue("Platform ID No.", out plat);
            index.TryGetValue("SENSOR #01", out sPos);
            index.TryGetValue(string.Format("SENSOR #{0:00}", sensorCount), out ePos);
            index.TryGetValue("Best level", out SIG2);
            // Cleared so packetRows stays index-aligned with the new packets list. saveLog relies
            // on position p in packetRows matching packets[p].
            packetRows.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                // For example, row 50 of 200 reports (50 / 200) * 100 = 25 percent.
                instance.ReportProgress((int)((double)i / (double)data.Count * 100.0));

                try
                {
                    int SignalStr = -9999;
                    // -9999 marks a missing or non-numeric signal. It keeps the row out of the
                    // median, but the same value is still passed to the engineering packet
                    // constructors below.
                    if (!int.TryParse(data[i][SIG2], out SignalStr)) SignalStr = -9999;
                    int.TryParse(data[i][plat], out AID);

                    if (SignalStr != -9999)
                    {
                        medSigNumbers.Add(SignalStr);
                    }

                    // The first byte of the decoded sensor bytes selects the packet class. If the
                    // column range is empty, packet[0] throws and the row is skipped.
                    byte[] packet = parsePacket(data[i], sPos, ePos);

                    switch (packet[0])
                    {
                        case ((byte)Packet.Types.unknown):
                            packets.Add(new Undefined(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_MODDAILY):
                            packets.Add(new ModDaily(packet));

                            // Only a checksum-valid ModDaily updates SN, so a corrupted daily
                            // packet cannot overwrite the serial number shown in the header.
                            try
                            {
                                if (packets[packets.Count - 1].CheckSumOK)
                                    this.SN = ((ModDaily)packets[packets.Count - 1]).SN;
                            }

                            catch { }

                            break;

                        case ((byte)Packet.Types.SDPT_MODSNS):
                            packets.Add(new ModSNS(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_MODSN2):
                            packets.Add(new ModSN2(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_HST_DEPTH):
                            packets.Add(new Hst_Depth(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_MODENG):
                            packets.Add(new ModEng(packet, SignalStr));
                            break;

                        case ((byte)Packet.Types.SDPT_POSDPT):
                            packets.Add(new ArgosPosDepth(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_HRA_GS):
                            packets.Add(new AccelGforceTS(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_HRA_TS):
                            packets.Add(new Accel3AxisTS(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_HRA_3XMS):
                            packets.Add(new AccelMeanStdTS(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_MODEN3):
                            packets.Add(new ModEn3(packet, SignalStr));
                            break;

                        case ((byte)Packet.Types.SDPT_GEO2DAILY):
                            packets.Add(new Geo2Daily(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_GEO2ENG):
                            packets.Add(new Geo2Eng(packet, SignalStr));
                            break;

                        case ((byte)Packet.Types.SDPT_GEO2SNS):
                            packets.Add(new Geo2Sns(packet));
                            break;

                        case ((byte)Packet.Types.SDPT_POSMAG):
                            packets.Add(new PosMag(packet));
                            break;

                        default:
                            packets.Add(new Undefined(packet));
                            break;
                    }
                    // Recorded only after a packet was added, so rows that threw are absent.
                    // Because i rises, packetRows stays in ascending order.
                    packetRows.Add(i);
                }

                catch (Exception ex)
                {

                    Console.WriteLine(ex.Message);
                }
            }

            if (packets.Count > 0)
            {
                // Takes the upper middle value of the sorted signals. For example, -120, -110,
                // -105, -100 sorts as shown, and 4 / 2 = 2 selects -105.
                int[] signalArray = medSigNumbers.ToArray();
                Array.Sort(signalArray);
                medianSig = signalArray[signalArray.Length / 2];
                mfgStats = calculateMfgStatistics(packets);

                if (!saveLog(packets, medianSig, mfgStats))
                {
                    throw new Exception("File save failed");
                }
            }

            else
            {
                throw new Exception("No valid packets found(check settings)");
            }
        }

        private void processLogWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.StatusBarText.Content = "Progress: " + e.ProgressPercentage + "%";
        }

        private void processLogWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ProcessButton.IsEnabled = true;
            if (e.Error == null)
            {
                StatusBarText.Content = "Processed log successfully at " + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second;
            }

            else
            {
                StatusBarText.Content = "Failed to process/save log: " + e.Error.Message;
            }
        }

        /// <summary>
        /// Joins the cells from column start to end into one string, padding each one-character
        /// cell with a leading 0, so the cells "A", "1F", "3" become "0A1F03". In hex mode that
        /// text is passed to Packet.hexStrToBytes. In decimal mode each cell is parsed as a byte on
        /// its own, and a cell that fails to parse stays 0.
        /// </summary>
        private byte[] parsePacket(string[] s, int start, int end)
        {
            byte[] cs = new byte[end - start + 1];
            string test = "";

            for (int i = 0; i < cs.Length; i++)
            {
                if (s[start + i].Length == 1)
                {
                    test += "0" + s[start + i];
                }
                else
                {
                    test += s[start + i];
                }
            }

            // In decimal mode, any uppercase A to F in the joined text switches the stored format
            // to hex and saves the configuration. This row and every later one are then decoded as
            // hex, including in later runs.
            if (ApplicationConfig.data.argosSensorFormat == sensorPacketFormat.dec)
            {
                if (test.Contains("A") || test.Contains("B") || test.Contains("C") || test.Contains("D") || test.Contains("E") || test.Contains("F"))
                {
                    ApplicationConfig.data.argosSensorFormat = sensorPacketFormat.hex;
                    ApplicationConfig.Save();
                }
            }
            if (ApplicationConfig.data.argosSensorFormat == sensorPacketFormat.hex)
            {
                // Replaces the array allocated above, so in hex mode the returned length comes
                // from hexStrToBytes and not from the column count.
                cs = Packet.hexStrToBytes(test.ToCharArray());
            }
            else
            {
                for (int i = 0; i <= (end - start); i++)
                {
                    byte.TryParse(s[start + i], out cs[i]);
                }
            }

            return cs;
        }

        /// <summary>
        /// Builds a CSV block with a quoted column-name row and one row per tag from
        /// statisticsCalc. There is no line break after the last row, because header() appends one.
        /// </summary>
        private string calculateMfgStatistics(List<Packet> packets)
        {
            string mfgStatistics = "\"Tag Type\", \"tag SN\",\"packets received\",\"good packets\",\"percent good\",\"avg signal strength(dB)\",\"packets transmitted\",\"percent received\"\r\n";
            List<ModEngStatistics> stats;
            List<List<Packet>> packetsPerTag = mfgSortPackets(packets);

            statisticsCalc(packetsPerTag, out stats);

            for (int i = 0; i < stats.Count; i++)
            {
                mfgStatistics += " " + stats[i].tagType + ",";
                mfgStatistics += " " + stats[i].tagSN + ",";
                mfgStatistics += stats[i].packetsReceived + ",";
                mfgStatistics += stats[i].goodPackets + ",";
                mfgStatistics += stats[i].percentGood.ToString("F2") + ",";
                mfgStatistics += stats[i].avgSignalStr + ",";
                mfgStatistics += stats[i].packetsTransmitted + ",";
                mfgStatistics += stats[i].percentReceived.ToString("F2");
                if (i < stats.Count - 1)
                    mfgStatistics += "\r\n";
            }

            return mfgStatistics;
        }

        /// <summary>
        /// Groups engineering packets (ModEng, ModEn3, Geo2Eng) by packet type plus serial number.
        /// The first packet in each group is the key for later matches, so a ModEng and a ModEn3
        /// with the same serial land in separate groups. Packets of every other type are dropped.
        /// </summary>
        private List<List<Packet>> mfgSortPackets(List<Packet> packets)
        {
            List<List<Packet>> packetsPerTag = new List<List<Packet>>();
            int index;

            for (int i = 0; i < packets.Count; i++)
            {
                if (packets[i].type == ((int)Packet.Types.SDPT_MODENG))
                {
                    if (packetsPerTag.Count == 0)
                    {
                        packetsPerTag.Add(new List<Packet>());
                        packetsPerTag[0].Add(packets[i]);
                    }

                    else
                    {
                        index = -1;

                        for (int k = 0; k < packetsPerTag.Count; k++)
                        {
                            if (packetsPerTag[k][0].type == ((int)Packet.Types.SDPT_MODENG))
                            {
                                if (((ModEng)packetsPerTag[k][0]).sn == ((ModEng)packets[i]).sn)
                                {
                                    index = k;
                                    // Setting k past the end leaves the search loop after the
                                    // first match.
                                    k = packetsPerTag.Count + 1;
                                }
                            }
                        }

                        if (index == -1)
                        {
                            packetsPerTag.Add(new List<Packet>());
                            packetsPerTag[packetsPerTag.Count - 1].Add(packets[i]);
                        }

                        else
                        {
                            packetsPerTag[index].Add(packets[i]);
                        }
                    }
                }

                else if (packets[i].type == ((int)Packet.Types.SDPT_MODEN3))
                {
                    if (packetsPerTag.Count == 0)
                    {
                        packetsPerTag.Add(new List<Packet>());
                        packetsPerTag[0].Add(packets[i]);
                    }

                    else
                    {
                        index = -1;

                        for (int k = 0; k < packetsPerTag.Count; k++)
                        {
                            if (packetsPerTag[k][0].type == ((int)Packet.Types.SDPT_MODEN3))
                            {
                                if (((ModEn3)packetsPerTag[k][0]).sn == ((ModEn3)packets[i]).sn)
                                {
                                    index = k;
                                    k = packetsPerTag.Count + 1;
                                }
                            }
                        }

                        if (index == -1)
                        {
                            packetsPerTag.Add(new List<Packet>());
                            packetsPerTag[packetsPerTag.Count - 1].Add(packets[i]);
                        }

                        else
                        {
                            packetsPerTag[index].Add(packets[i]);
                        }
                    }
                }

                else if (packets[i].type == ((int)Packet.Types.SDPT_GEO2ENG))
                {
                    if (packetsPerTag.Count == 0)
                    {
                        packetsPerTag.Add(new List<Packet>());
                        packetsPerTag[0].Add(packets[i]);
                    }

                    else
                    {
                        index = -1;

                        for (int k = 0; k < packetsPerTag.Count; k++)
                        {
                            if (packetsPerTag[k][0].type == ((int)Packet.Types.SDPT_GEO2ENG))
                            {
                                if (((Geo2Eng)packetsPerTag[k][0]).serialNumber == ((Geo2Eng)packets[i]).serialNumber)
                                {
                                    index = k;
                                    k = packetsPerTag.Count + 1;
                                }
                            }
                        }

                        if (index == -1)
                        {
                            packetsPerTag.Add(new List<Packet>());
                            packetsPerTag[packetsPerTag.Count - 1].Add(packets[i]);
                        }

                        else
                        {
                            packetsPerTag[index].Add(packets[i]);
                        }
                    }
                }
            }

            // Removes groups with only one packet or with serial 0. The i-- step re-checks the
            // group that moves into the removed slot. For example, ModEng sn 5 twice, Geo2Eng sn 5
            // once and ModEn3 sn 7 once leave only the ModEng sn 5 group.
            for (int i = 0; i < packetsPerTag.Count; i++)
            {
                if (packetsPerTag[i][0].type == ((int)Packet.Types.SDPT_MODENG))
                {
                    if (packetsPerTag[i].Count == 1 || ((ModEng)packetsPerTag[i][0]).sn == 0)
                    {
                        packetsPerTag.RemoveAt(i);
                        i--;
                    }
                }

                else if (packetsPerTag[i][0].type == ((int)Packet.Types.SDPT_MODEN3))
                {
                    if (packetsPerTag[i].Count == 1 || ((ModEn3)packetsPerTag[i][0]).sn == 0)
                    {
                        packetsPerTag.RemoveAt(i);
                        i--;
                    }
                }

                else if (packetsPerTag[i][0].type == ((int)Packet.Types.SDPT_GEO2ENG))
                {
                    if (packetsPerTag[i].Count == 1 || ((Geo2Eng)packetsPerTag[i][0]).serialNumber == 0)
                    {
                        packetsPerTag.RemoveAt(i);
                        i--;
                    }
                }
            }

            return packetsPerTag;
        }
        /// <param name="packets">packets is a list of lists of packets sorted by Tag SN</param>
        private void statisticsCalc(List<List<Packet>> packets, out List<ModEngStatistics> stats)
        {
            // For each tag group, it computes the count received, the count with a good checksum,
            // the mean signal and an estimate of packets transmitted. The estimate is the span
            // between the lowest and highest Argos transmit counter seen in checksum-valid
            // packets.
            stats = new List<ModEngStatistics>();
            ModEngStatistics statistic;
            statistic.avgSignalStr = 0;
            int lowArgosDeviceTxSN_temp = 0, highArgosDeviceTxSN_temp = 0;

            for (int i = 0; i < packets.Count; i++)
            {
                lowArgosDeviceTxSN_temp = 0;
                highArgosDeviceTxSN_temp = 0;

                // A fresh struct for each group, so the signal sum and the good count start again
                // from zero for every tag.
                statistic = new ModEngStatistics();
                if (packets[i][0].type == ((int)Packet.Types.SDPT_MODENG))
                {
                    statistic.tagType = "MOD";
                    statistic.tagSN = ((ModEng)packets[i][0]).sn;
                }

                else if (packets[i][0].type == ((int)Packet.Types.SDPT_MODEN3))
                {
                    statistic.tagType = "MOD";
                    statistic.tagSN = ((ModEn3)packets[i][0]).sn;
                }

                else if (packets[i][0].type == ((int)Packet.Types.SDPT_GEO2ENG))
                {
                    statistic.tagType = "GEO2";
                    statistic.tagSN = ((Geo2Eng)packets[i][0]).serialNumber;
                }

                else
                {
                    statistic.tagType = "UNKNOWN";
                }
                statistic.packetsReceived = packets[i].Count;
                statistic.goodPackets = 0;

                for (int j = 0; j < packets[i].Count; j++)
                {
                    if (packets[i][j].type == ((int)Packet.Types.SDPT_MODENG))
                    {
                        // The first checksum-valid packet, while both bounds are still 0, seeds
                        // low and high together. Later valid packets widen only the side they
                        // exceed. For example, counters 10, 14, 12 give low 10 and high 14.
                        if (lowArgosDeviceTxSN_temp == 0 && highArgosDeviceTxSN_temp == 0 && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = highArgosDeviceTxSN_temp = ((ModEng)packets[i][j]).argosTxSn;
                        }

                        else if (lowArgosDeviceTxSN_temp > ((ModEng)packets[i][j]).argosTxSn && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = ((ModEng)packets[i][j]).argosTxSn;
                        }
                        else if (highArgosDeviceTxSN_temp < ((ModEng)packets[i][j]).argosTxSn && packets[i][j].CheckSumOK)
                        {
                            highArgosDeviceTxSN_temp = ((ModEng)packets[i][j]).argosTxSn;
                        }

                        // The signal is summed for every packet in the group, including those with
                        // a bad checksum.
                        statistic.avgSignalStr += ((ModEng)packets[i][j]).signalStrength;
                        if (packets[i][j].CheckSumOK)
                            statistic.goodPackets += 1;
                    }

                    else if (packets[i][j].type == ((int)Packet.Types.SDPT_MODEN3))
                    {
                        if (lowArgosDeviceTxSN_temp == 0 && highArgosDeviceTxSN_temp == 0 && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = highArgosDeviceTxSN_temp = ((ModEn3)packets[i][j]).argosTxSn;
                        }

                        else if (lowArgosDeviceTxSN_temp > ((ModEn3)packets[i][j]).argosTxSn && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = ((ModEn3)packets[i][j]).argosTxSn;
                        }
                        else if (highArgosDeviceTxSN_temp < ((ModEn3)packets[i][j]).argosTxSn && packets[i][j].CheckSumOK)
                        {
                            highArgosDeviceTxSN_temp = ((ModEn3)packets[i][j]).argosTxSn;
                        }

                        statistic.avgSignalStr += ((ModEn3)packets[i][j]).signalStrength;
                        if (packets[i][j].CheckSumOK)
                            statistic.goodPackets += 1;
                    }

                    else if (packets[i][j].type == ((int)Packet.Types.SDPT_GEO2ENG))
                    {
                        if (lowArgosDeviceTxSN_temp == 0 && highArgosDeviceTxSN_temp == 0 && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = highArgosDeviceTxSN_temp = ((Geo2Eng)packets[i][j]).ArgoxTxSn;
                        }

                        else if (lowArgosDeviceTxSN_temp > ((Geo2Eng)packets[i][j]).ArgoxTxSn && packets[i][j].CheckSumOK)
                        {
                            lowArgosDeviceTxSN_temp = ((Geo2Eng)packets[i][j]).ArgoxTxSn;
                        }
                        else if (highArgosDeviceTxSN_temp < ((Geo2Eng)packets[i][j]).ArgoxTxSn && packets[i][j].CheckSumOK)
                        {
                            highArgosDeviceTxSN_temp = ((Geo2Eng)packets[i][j]).ArgoxTxSn;
                        }

                        statistic.avgSignalStr += ((Geo2Eng)packets[i][j]).SignalStrength;
                        if (packets[i][j].CheckSumOK)
                            statistic.goodPackets += 1;
                    }
                }

                // Continuing the example, 14 - 10 = 4 transmitted, and 3 received gives 75 percent
                // received. With 2 good packets out of 3, percentGood is 66.67.
                statistic.packetsTransmitted = highArgosDeviceTxSN_temp - lowArgosDeviceTxSN_temp;
                // Integer division truncates toward zero, so signals summing to -316 over 3
                // packets give -105.
                statistic.avgSignalStr /= packets[i].Count;
                statistic.percentGood = (((double)statistic.goodPackets) / statistic.packetsReceived) * 100.0;
                // A span of 0, such as a single valid counter value, would divide by zero, so
                // percentReceived is set to 100 instead.
                if (statistic.packetsTransmitted != 0)
                    statistic.percentReceived = (((double)statistic.packetsReceived) / statistic.packetsTransmitted) * 100.00;
                else
                {
                    statistic.percentReceived = 100;
                }
                stats.Add(statistic);
            }
        }

        /// <summary>
        /// Reads the whole source file into memory, picks the delimiter, builds index from the
        /// first line and fills data from every later line. It returns false only when the file
        /// cannot be opened or is empty. ProcessButton_Click must reset data and index first,
        /// because both are added to.
        /// </summary>
        private bool LoadLog()
        {
            List<string> header = new List<string>();
            List<string> file = new List<string>();
            int commas = 0;
            int semicolons = 0;
            sourceFileName = FileNameTextBox.Text;
            destFileName = DestFileNameTextBox.Text;
            try
            {
                reader = new StreamReader(sourceFileName);
            }

            catch
            {
                System.Windows.Forms.MessageBox.Show("Could not open log, please try again");
                return false;
            }

            while (!reader.EndOfStream)
            {
                file.Add(reader.ReadLine());
            }

            if (file.Count <= 0)
            {
                return false;
            }

            //determine whether file is comma(,) or semi-colon (;) delimited
            for (int i = 0; i < file.Count; i++)
            {
                if (file[i].Contains(","))
                {
                    commas++;
                }

                else if (file[i].Contains(";"))
                {
                    semicolons++;
                }
            }

            // A line containing both characters counts only as comma. A tie, including no
            // delimiters at all, selects a semicolon. For example, 10 comma lines against 2
            // semicolon lines select a comma.
            if (commas > semicolons)
            {
                logDelim = ',';
            }

            else
            {
                logDelim = ';';
            }

            header.AddRange(file[0].Split(logDelim));

            for (int i = 0; i < header.Count; i++)
            {
                // Only the first header that contains "&gt" is handled. A "- 120 DB" header is cut
                // to start at its '-', and any other "&gt" header is removed. Removing a header
                // shifts later column positions down by one relative to the data rows.
                if (header[i].Contains("&gt"))
                {
                    if (header[i].Contains("- 120 DB"))
                    {
                        header[i] = header[i].Substring(header[i].IndexOf('-'));
                        break;
                    }

                    else
                    {
                        header.RemoveAt(i);
                        break;
                    }
                }
            }

            for (int i = 0; i < header.Count; i++)
            {
                header[i] = header[i].Trim(new char[] { '"', '\\' });
                // A repeated header name makes Dictionary.Add throw. No catch surrounds this loop,
                // so the exception leaves LoadLog.
                index.Add(header[i], i);
            }

            for (int i = 1; i < file.Count; i++)
            {
                try
                {
                    string[] cells = file[i].Split(logDelim);

                    for (int j = 0; j < cells.Length; j++)
                    {
                        // A cell holding the character in this literal has it replaced with a
                        // degree sign before the cell is stored.
                        if (cells[j].Contains('�'))
                        {
                            cells[j] = cells[j].Replace('�', '°');
                        }
                    }

                    for (int f = 0; f < cells.Length; f++)
                    {
                        //get rid of quotes and escape chars of packets in csv logs
                        cells[f] = cells[f].Trim(new char[] { '"', '\\' });
                    }

                    // Rows are not checked for length here. A short row instead fails later when
                    // ProcessLogW indexes it, and is skipped there.
                    data.Add(cells);
                }

                catch (Exception e)
                {
                    Console.WriteLine("Problem with line in log. Error: " + e.Message);
                }
            }

            return true;
        }

        /// <summary>
        /// Each source row is written back with an "SDPT_ARGOS," prefix. Its decoded packet is
        /// written after it, and only when its checksum is OK or bad packets are included.
        /// </summary>
        private bool saveLog(List<Packet> packets, int medianSig, string mfgStats)
        {
            int goodPackets = 0;
            StreamWriter sw;
            try
            {
                sw = new StreamWriter(destFileName);
            }

            catch
            {
                throw new Exception("Could not save to destination file at " + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second);
            }

            // The definition line lists the header names from index, quoted and in the order the
            // dictionary enumerates them.
            string[] argosDef = index.Keys.ToArray<string>();

            // Counted over all decoded packets, whether or not bad-checksum packets are written,
            // so the header ratio always covers every packet.
            for (int i = 0; i < packets.Count; i++)
            {
                if (packets[i].CheckSumOK)
                    goodPackets++;
            }

            sw.Write(header(argosDef, goodPackets, packets.Count, medianSig, mfgStats));
            for (int i = 0; i < data.Count; i++)
            {
                // Every source row is written, even one that produced no packet. The cells are
                // rejoined with commas whatever delimiter the source used.
                sw.Write("SDPT_ARGOS,");

                for (int j = 0; j < data[i].Length; j++)
                {
                    sw.Write(data[i][j]);
                    if (j < data[i].Length - 1)
                        sw.Write(",");

                    else
                        sw.Write("\r\n");
                }

                // A row that could not be decoded gets no decoded line.
                int p = packetRows.IndexOf(i);
                if (p >= 0)
                    if (packets[p].CheckSumOK || includeBadChecksumPackets)
                        sw.WriteLine(packets[p].ToString());
            }

            sw.Close();
            return true;
        }

        /// <summary>
        /// Builds the text block written before the rows: tag summary, statistics, the SDPT_ARGOS
        /// column definitions, then one format line from a default instance of each packet class.
        /// SN and AID come from fields set during decoding.
        /// </summary>
        private string header(string[] argosDef, int goodPackets, int total, int medianSignalStrength, string mfgStats)
        {
            string head = "";
            head += " Example Oceanics Ltd SeaTag Log File\r\n";
            head += " Log from: SeaDock " + this.GetType().Assembly.GetName().Version.ToString() + "\r\n";
            // Formatted with the en-US culture so the timestamp layout does not depend on the
            // machine's regional settings.
            head += " Log downloaded on(UTC): " + DateTime.Now.ToUniversalTime().ToString(CultureInfo.CreateSpecificCulture("en-US")) + "\r\n";
            head += " Tag Serial number: " + SN.ToString() + "\r\n";
            head += " Tag Argos ID: " + AID.ToString() + "\r\n";
            head += " Median argos transmit signal strength: " + medianSignalStrength + "\r\n";
            head += " Packets with checksum OK: " + goodPackets + "/" + total + "\r\n";

            head += " ------Manufacturing Statistics-------\r\n";
            head += mfgStats + "\r\n";

            head += " ------Packet definitions-------\r\n";
            head += "SDPT_ARGOS,";
            for (int i = 0; i < argosDef.Length; i++)
            {
                head += "\"";
                head += argosDef[i];
                head += "\"";
                if (i < argosDef.Length - 1)
                {
                    head += ",";
                }

                else
                {
                    head += "\r\n";
                }
            }

            head += new ModDaily().format + "\r\n";
            head += new ModSN2().format + "\r\n";
            head += new ModSNS().format + "\r\n";
            head += new Hst_Depth().format + "\r\n";
            head += new ModEng().format + "\r\n";
            head += new ArgosPosDepth().format + "\r\n";
            head += new Accel3AxisTS().format + "\r\n";
            head += new AccelGforceTS().format + "\r\n";
            head += new AccelMeanStdTS().format + "\r\n";
            head += new ModEn3().format + "\r\n";
            head += new Geo2Daily().format + "\r\n";
            head += new Geo2Eng().format + "\r\n";
            head += new Geo2Sns().format + "\r\n";

            head += " ------Beginning of log (Import the following as a semi-comma delimited file into Excel or similar)-------\r\n";
            return head;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            sourceFileName = "";
            OpenFileDialog of = new OpenFileDialog();

            of.Title = "Select argos log to load";
            of.Filter = "Argos log (*.csv)|*.csv";
            of.InitialDirectory = ApplicationConfig.data.LastLogDirectory;

            of.ShowDialog();
            if (of.FileName != "")
            {
                string fileName = System.IO.Path.GetFullPath(of.FileName);
                ApplicationConfig.data.LastLogDirectory = System.IO.Path.GetDirectoryName(fileName);

                sourceFileName = fileName;
                FileNameTextBox.Text = sourceFileName;
                // The default output sits next to the source with the extension replaced, so
                // C:\logs\run.csv becomes C:\logs\run_processed.csv.
                destFileName = sourceFileName.Substring(0, sourceFileName.LastIndexOf('.')) + "_processed.csv";
                DestFileNameTextBox.Text = destFileName;
            }
        }

        private void ProcessButton_Click(object sender, RoutedEventArgs e)
        {
            sourceFileName = "";
            // Fresh collections are needed because LoadLog only adds. Reusing the old index would
            // make Dictionary.Add throw on a repeated header, and old rows would be mixed into the
            // new run.
            data = new List<string[]>();
            index = new Dictionary<string, int>();
            StatusBarText.Content = "Processing log.";

            if (!LoadLog())
            {
                StatusBarText.Content = "Could not open log.";
                return;
            }

            // Disabled while the worker reads the shared fields.
            // processLogWorker_RunWorkerCompleted enables it again whether the run succeeded or
            // failed.
            ProcessButton.IsEnabled = false;
            processLogWorker = new BackgroundWorker();
            processLogWorker.DoWork += new DoWorkEventHandler(ProcessLogW);
            processLogWorker.WorkerReportsProgress = true;
            processLogWorker.ProgressChanged += new ProgressChangedEventHandler(processLogWorker_ProgressChanged);
            processLogWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processLogWorker_RunWorkerCompleted);
            processLogWorker.RunWorkerAsync();
        }

        private void SelectDestButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sf = new SaveFileDialog();

            sf.Title = "Select destination file";
            sf.Filter = "Processed Argos Log (*.csv)|*.csv";
            sf.FileName = DestFileNameTextBox.Text;

            sf.ShowDialog();
            if (sf.FileName != "")
            {
                destFileName = sf.FileName;
                DestFileNameTextBox.Text = destFileName;
            }
        }

        /// <summary>
        /// One per tag group from mfgSortPackets, filled by statisticsCalc and turned into one CSV
        /// row by calculateMfgStatistics.
        /// </summary>
        public struct ModEngStatistics
        {
            public string tagType;
            public int tagSN;
            public int packetsReceived;
            public int goodPackets;
            public double percentGood;
            public int avgSignalStr;
            public double percentReceived;
            public int packetsTransmitted;
        }

        public enum logDelims { comma, semicolon };
        /// <summary>
        /// Chooses how parsePacket turns sensor cells into bytes. It is stored in ApplicationConfig
        /// so the choice lasts from one session to the next.
        /// </summary>
        public enum sensorPacketFormat { hex, dec }

        private void DecimalRadio_Click(object sender, RoutedEventArgs e)
        {
            // Saved at once, so the choice applies to the next Process run and to later sessions.
            ApplicationConfig.data.argosSensorFormat = sensorPacketFormat.dec;
            ApplicationConfig.Save();
        }

        private void HexadecimalRadio_Click(object sender, RoutedEventArgs e)
        {
            ApplicationConfig.data.argosSensorFormat = sensorPacketFormat.hex;
            ApplicationConfig.Save();
        }

        private void IncludeBadChecksumCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // Read when saveLog writes each row, so it only affects output written after it
            // changes.
            this.includeBadChecksumPackets = (bool)this.IncludeBadChecksumCheckbox.IsChecked;
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
