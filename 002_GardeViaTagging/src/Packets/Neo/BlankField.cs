/*
 * Defines a one-byte padding field. It consumes a byte when decoding, accepts any text without
 * storing it, and always reads back as an empty string.
 */
using System.IO;

namespace GardeVia.Tagging.Packets.Neo {
    [System.Diagnostics.DebuggerDisplay( "{TypeName}" )]
    public class BlankField : BaseField {
        static BlankField() {
        }

        public BlankField( IPacket parent, int ordinal, PacketFieldDescriptor descriptor )
            : base( parent, ordinal, descriptor ) {
            Width = descriptor.Width;
            // The width is fixed at 1 so that decoding consumes exactly one stream byte.
            if( Width != 1 ) {
                throw new PacketException( "Invalid width for blank field" );
            }
            BytesInternal = new byte[1];
        }

        protected override bool ParseInternal( string data ) {
            // Do nothing
            return true;
        }
        protected override bool FillInternal( Stream data, bool isBigEndianStream ) {
            // Returns true even when the stream is exhausted, so a missing trailing pad byte does
            // not fail decoding.
            if( CheckStream( data, 1 ) ) {
                data.ReadByte();
            }
            return true;
        }

        internal static object GetStringValue( BaseField bytes ) {
            return string.Empty;
        }
    }
}
