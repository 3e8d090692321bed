using SOLLATRA.Math.Geometry;

namespace SOLLATRA.Display
{
    /// <summary>
    /// Specifies a class which can produce an array of points on demand.
    /// </summary>
    public interface IDisplayPointSource
    {
        /// <summary>
        /// Method should return an initialised point with the provided index of the provider.
        /// </summary>
        Point getPoint(int i);
        
        /// <summary>
        /// Property which returns the number of display points available.
        /// </summary>
        int DisplayCount { get; }

        /// <summary>
        /// Get the lock object.
        /// </summary>
        object GetLock();
    }
}
