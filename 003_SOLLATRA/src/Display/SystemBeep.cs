/*
 * Declares the native Kernel32 Beep and User32 MessageBeep, plus an overload that passes a
 * BeepTypes value straight through as the uint flag.
 */
using System.Runtime.InteropServices;//需要导入此名称空间

namespace SOLLATRA.Display
{
    public class SystemBeep
    {
        [DllImport("Kernel32.dll", SetLastError = true)]//调用系统的dll文件
        public static extern bool Beep(uint frequency, uint duration);
        [DllImport("User32.dll")]
        public static extern bool MessageBeep(uint beepType);


        public static void MessageBeep(BeepTypes type)
        {
            MessageBeep((uint)type);
        }

        public enum BeepTypes
        {
            /// <summary>
            /// Casting -1 to uint in the MessageBeep overload yields 0xFFFFFFFF.
            /// </summary>
            Simple = -1,
            Ok = 0x00000000,
            IconHand = 0x00000010,
            IconQuestion = 0x00000020,
            IconExclamation = 0x00000030,
            IconAsterisk = 0x00000040,
        }

    }
}
