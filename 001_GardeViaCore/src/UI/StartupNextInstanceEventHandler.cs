/*
 * Signature for handlers that receive StartupNextInstanceEventArgs from a sender.
 */
namespace GardeVia.Core.UI
{
    public delegate void StartupNextInstanceEventHandler(object sender, StartupNextInstanceEventArgs e);
}
