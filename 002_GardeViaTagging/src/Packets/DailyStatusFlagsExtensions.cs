/*
 * Turns a DailyStatusFlags value into text of the form "[number]=labels" and reads the number back
 * from such text. GetDescription writes the numeric value in brackets, followed by a '-'-joined
 * list of labels for the set flags, or by "ok" for zero. TryParse ignores everything after the '='
 * and recovers the value only from the bracketed number.
 */
using System;
using System.Text;

namespace GardeVia.Tagging.Packets {
    public static class DailyStatusFlagsExtensions {
        /// <summary>
        /// Accepts only the form GetDescription produces; empty, whitespace, a string without
        /// exactly one '=' or a key shorter than two characters returns false with value 0.
        /// </summary>
        public static bool TryParse(string str, out DailyStatusFlags value) {
            value = 0;
            if (string.IsNullOrWhiteSpace(str)) {
                return false;
            }

            var parts = str.Split('=');
            if (parts.Length != 2 || parts[0].Length < 2) {
                return false;
            }

            // Strips the leading '[' here and the trailing ']' below, so "[3]" becomes "3"; a key
            // of "[]" leaves an empty string, which int.TryParse rejects.
            var numToParse = parts[0].Remove(0, 1);
            int flags;
            if (!int.TryParse(numToParse.Remove(numToParse.Length - 1, 1), out flags)) {
                return false;
            }

            // The label text after '=' is never checked, so "[5]=anything" parses as 5.
            value = (DailyStatusFlags)flags;
            return true;
        }
        /// <summary>
        ///A enum extension method that gets a description.
        /// </summary>
        public static string GetDescription(this DailyStatusFlags value) {
            // The number is written as a byte, and zero gets "ok" with no trailing '-', giving
            // "[0]=ok".
            var strFlags = new StringBuilder($"[{(byte)value}]=");
            if (value == 0) {
                strFlags.Append("ok");
            }

            // Labels follow the order Enum.GetValues returns; members with no case in the switch
            // add nothing.
            foreach (DailyStatusFlags val in Enum.GetValues(typeof(DailyStatusFlags))) {
                if (value.HasFlag(val)) {
                    switch (val) {
                        case DailyStatusFlags.Abort:
                            strFlags.Append("aborted-");
                            break;
                        case DailyStatusFlags.LogError:
                            strFlags.Append("storage error-");
                            break;
                        case DailyStatusFlags.Crushed:
                            strFlags.Append("crushed-");
                            break;
                        case DailyStatusFlags.Released:
                            strFlags.Append("released-");
                            break;
                        case DailyStatusFlags.ClockLoss:
                            strFlags.Append("lost clock-");
                            break;
                        case DailyStatusFlags.NoNoon:
                            strFlags.Append("no noon-");
                            break;
                        case DailyStatusFlags.CDR_Request:
                            strFlags.Append("constant depth release requested-");
                            break;
                        default:
                            continue;
                    }
                }
            }
            var result = strFlags.ToString();
            // Each appended label ends with '-', so the last one is trimmed:
            // "[3]=no noon-aborted".
            if (value != 0) {
                result = result.Remove(result.Length - 1, 1);
            }
            return result;
        }
    }
}
