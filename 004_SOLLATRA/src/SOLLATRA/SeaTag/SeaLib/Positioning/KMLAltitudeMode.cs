namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
    /// <summary>
    /// Value to specify how the altitude or Z component in the <gx: coord> element is interpreted.
    /// This element overrides the <AltitudeModeGroup> element for <gx:Track>. Options are:
    /// </summary>
    public enum KMLAltitudeMode : byte
    {
        /// <summary>
        /// gx: altitudeMode has the value absolute (the default). This is when a track follows 
        /// sea level. (Albatrosses don't swim, after all.) In this case, the altitude value will
        /// be interpreted as "actual altitude above mean sea level."
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// gx: altitudeMode values of clampToGround (or clampToSeaFloor) and relativeToSeaFloor 
        /// are common, especially when a data recorder also saves depth.
        /// </summary>
        ClampToGround = 1,
        /// <summary>
        /// When a dive has been recorded and depth and location are equal-length arrays, values 
        /// of clampToGround, RelativeToGround (or relativeToSeaFloor) may be used, and the Z 
        /// values will be the depth below an isobath (clampToGround) or the depth above the sea
        /// floor (relativeToSeaFloor). It is then necessary to add sea level depth above and 
        /// below the isobath to the current dive. If there is an underwater feature offshore
        /// that is 50 m below the surface in the East China sea, for example, and if the animal
        /// pecks at the feature at a depth of 800 m, 850 m must be added to the clampToGround 
        /// depth when creating the KML track. Using altitudeMode relativeToGround or 
        /// relativeToSeaFloor skips this step, and causes the line to track 50 m above 
        /// the isobath 850 m down.
        /// Please note that in the KML documentation, the altitude values are actually called 
        /// "Z components". To avoid confusion, they were referred here as "Z values".
        /// </summary>
        RelativeToGround = 2
    }
}
