namespace GardeVia.Core.UI
{
    // Specifies whether this application has instance awareness,
    // for the purpose of launching the same application via another
    // EXE file like a document handler and passing on command line.
    public enum ApplicationInstanceAwareness : byte
    {
        /// <summary>
        /// Host scope spans the whole machine, so one instance serves every user session.
        /// </summary>
        Host = 0,

        /// <summary>
        /// UserSession scope allows one instance per logged-on user session.
        /// </summary>
        UserSession = 1,
    }
}
