/*
 * Defines a one-byte numeric field whose raw integer is a DailyStatusFlags value. The constructor
 * enforces multiplier 1 and offset 0, so the decoded number is exactly that flag value. Text input
 * may be a flag name understood by DailyStatusFlagsExtensions.TryParse or a plain integer; both
 * end up in NumericField's parsing.
 */
using GardeVia.Tagging.Packets;
using System.Numerics;

namespace GardeVia.Tagging.Packets.Neo {
    [System.Diagnostics.DebuggerDisplay( "{TypeName}" )]
    public class DailyStatusField : NumericField {
        static DailyStatusField() {
        }

        public DailyStatusField( IPacket parent, int ordinal, PacketFieldDescriptor descriptor ) : base( parent, ordinal, descriptor ) {
            if( Width != 1 ) {
                throw new PacketException( "Invalid Width" );
            }
            // Reading Multiplier here is fine because NumericField's constructor has already
            // copied the descriptor values.
            if( Multiplier != 1.0M ) {
                throw new PacketException( "Invalid Multiplier" );
            }
            if( Offset != 0.0M ) {
                throw new PacketException( "Invalid Offset" );
            }
        }

        internal static object GetDailyStatusValue( BaseField field ) {
            var statusField = field as DailyStatusField;
            // The raw value comes through the registered BigInteger converter, is narrowed to int,
            // then cast to the flags enum.
            return (DailyStatusFlags)(int)statusField.GetValue<BigInteger>();
        }

        internal static object GetStringValue( BaseField field ) {
            var statusField = field as DailyStatusField;
            return ( (DailyStatusFlags)(int)statusField.GetValue<BigInteger>() ).GetDescription();
        }

        protected override bool ParseInternal( string data ) {
            DailyStatusFlags flag;
            // If no flag name matches, a plain integer is accepted instead; any other text fails
            // the parse.
            if( !DailyStatusFlagsExtensions.TryParse( data, out flag ) ) {
                var i = 0;
                if( !int.TryParse( data, out i ) ) {
                    return false;
                }
                return base.ParseInternal( i.ToString() );
            }
            // The flag's integer is turned back into text so NumericField can store it as one
            // byte.
            return base.ParseInternal( ( (int)flag ).ToString() );
        }
    }
}
