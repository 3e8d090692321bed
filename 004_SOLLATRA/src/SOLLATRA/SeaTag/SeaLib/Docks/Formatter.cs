namespace SOLLATRA.SeaTag.SeaLib.Docks
{
    /// <summary>
    /// What the dock controller needs of the raw traffic window (UI.RawCommsDisplay): text to
    /// show, and closing it.
    /// </summary>
    public interface Formatter
    {
        void AddOutStr_safe(string str);
        void Close();
    }
}
