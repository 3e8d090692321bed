/*
 * Adds accelerometer-style scaling to a numeric field. The effective multiplier is the value of
 * the packet's GS_SCALE field times this field's own base multiplier. NumericField.GetDecimalValue
 * reads Multiplier, so every decoded decimal, double and string value picks up this scaling.
 */
using System.Linq;

namespace GardeVia.Tagging.Packets.Neo {
    public class AccelScaledField : NumericField {

        private IPacketField _GS_SCALE_FIELD;

        public AccelScaledField( IPacket packet, int ordinal, PacketFieldDescriptor descriptor )
            : base( packet, ordinal, descriptor ) { }

        /// <exception cref="PacketException">Thrown if GS_SCALE field was not found.</exception>
        public override decimal Multiplier {
            get {
                if( _GS_SCALE_FIELD == null ) {
                    // The GS_SCALE field is found by name in the parent packet on first use and
                    // cached after that, so Parent must be set before the first read; for example,
                    // GS_SCALE 4 and a base multiplier of 0.001 give 0.004.
                    if( ( _GS_SCALE_FIELD = Parent.Fields.FirstOrDefault( f => f.TypeName == "GS_SCALE" ) ) == null ) {
                        throw new PacketException( "Packet does not contain a GS_SCALE field" );
                    }
                }
                return _GS_SCALE_FIELD.GetValue<decimal>() * BaseMultiplier;
            }
            protected set {
                BaseMultiplier = value;
            }
        }
    }
}
