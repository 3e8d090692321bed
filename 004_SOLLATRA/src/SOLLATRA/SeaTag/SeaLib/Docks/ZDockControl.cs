namespace SOLLATRA.SeaTag.SeaLib.Docks
{
    public class ZDockControl : DockControl {
        /// <summary>
        /// The payload is prefixed with its length and a CR before sending. For example, a
        /// 10-character command gets "ATDU10\r" in front.
        /// </summary>
        public override void CmdOut(string cmd)
        {
            // base.CmdOut adds the prefix itself once dockType is ZDOCK; it is added only once.
            if (dockType != DockTypes.ZDOCK)
                cmd = "ATDU" + cmd.Length + "\r" + cmd;
            base.CmdOut(cmd);
        }
    }

}
