/*
 * Wraps an IPacket to give field lookup by name and occurrence, output ordered by each field's
 * Ordinal, header and value lines, and equality based on bytes. Fields with a negative Ordinal are
 * left out of all ordered output. The constructor takes a snapshot of the ordinals so
 * RestoreOriginalOrder can undo any Reorder call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GardeVia.Core;
using NLog;

namespace GardeVia.Tagging.Packets {
    public class StandardPacket : IEquatable<StandardPacket> {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private List<int> _originalOrder;

        public IPacket Packet {
            get;
            private set;
        }

        public StandardPacket( IPacket packet ) {
            if( packet == null ) {
                throw new ArgumentNullException();
            }

            Packet = packet;
            // Order builds a new list with ToList, so the cast succeeds and the snapshot is
            // unaffected by later Reorder calls.
            _originalOrder = Order as List<int>;
        }

        public IEnumerable<int> Order {
            get {
                return Packet.Fields.Select( f => f.Ordinal ).ToList();
            }
        }

        public void RestoreOriginalOrder() {
            Reorder( _originalOrder );
        }

        /// <summary>
        /// Writes ordinals onto fields by their index in Fields without moving anything; a negative
        /// value hides that field from ordered output.
        /// </summary>
        public void Reorder( List<int> ordinals ) {
            if( ordinals.Count != Packet.Fields.Count ) {
                throw new ArgumentException( "ordinals must be of same length as internal field count", "ordinals" );
            }
            for( int i = 0; i < ordinals.Count; ++i ) {
                Packet.Fields[i].Ordinal = ordinals[i];
            }
        }


        /// <summary>
        /// Gets the ordered packet fields.
        /// </summary>
        public IEnumerable<IPacketField> GetOrderedPacketFields() {
            // OrderBy is stable, so fields with equal ordinals keep their order in Fields.
            return Packet.Fields.Where( pf => pf.Ordinal >= 0 ).OrderBy( pf => pf.Ordinal ).Select( pf => pf );
        }


        public IEnumerable<string> GetOrderedPacketFieldHeaders() {
            // idx is the position within the filtered, sorted sequence, not within Fields.
            return GetOrderedPacketFields().Select( ( pf, idx ) => {
                // The TYPE field's header is its own string value in angle brackets rather than a
                // descriptor text.
                if( pf.TypeName == "TYPE" ) {
                    return string.Format( "<{0}>", pf.GetValue<string>() );
                }

                var fd = Packet.Scope.GetFieldByName( pf.TypeName );
                if( fd.TypeDescriptionArgument.HasValue ) {
                    switch( fd.TypeDescriptionArgument.Value ) {
                        case PacketFieldDescriptionArguments.Position:
                        // For example, a TypeDescription of "Temp {0}" at position 3 yields "Temp
                        // 3".
                        return string.Format( fd.TypeDescription, idx );
                        case PacketFieldDescriptionArguments.Ordinal:
                        return string.Format( fd.TypeDescription, pf.Ordinal );
                        case PacketFieldDescriptionArguments.Occurance:
                        return string.Format( fd.TypeDescription, pf.Occurance );
                        default:
                        // Any other description argument value throws.
                        throw new Exception( "WHOA THERE FINLEY" );
                    }
                } else {
                    return fd.TypeDescription;
                }
            } );

        }


        /// <summary>
        /// Returns the first field that matches the name and occurance of the packet.
        /// </summary>
        /// <param name="fieldKey">Name and Occurance of the field to retrieve.</param>
        /// <returns>Packet Field that matches the search parameters.</returns>
        public IPacketField GetField( PacketFieldKey fieldKey ) {
            if( fieldKey == null ) {
                throw new ArgumentNullException( "fieldKey" );
            }
            if( string.IsNullOrWhiteSpace( fieldKey.Name ) ) {
                throw new ArgumentException( "Invalid Type Name", "typeName" );
            }
            if( fieldKey.Occurance < 0 ) {
                throw new ArgumentException( "Invalid occurance", "occurance" );
            }
            // Each candidate's Occurance rescans the parent's fields; the result is null when
            // nothing matches.
            return Packet.Fields.FirstOrDefault( f => f.TypeName == fieldKey.Name && f.Occurance == fieldKey.Occurance );
        }


        /// <summary>
        /// Returns the first field that matches the name and occurance of the packet.
        /// </summary>
        /// <param name="typeName">Name of the field to retrieve.</param>
        /// <param name="occurance">Occurance of the field to retrieve.</param>
        /// <returns>Packet Field that matches the search parameters.</returns>
        public IPacketField GetField( string typeName, int occurance = 0 ) {
            return GetField( new PacketFieldKey( typeName, occurance ) );
        }

        public string GetOrderedPacketString() {
            // The query is lazy, so the trace loop and the Join below each run it again, and each
            // field's string conversion happens twice.
            var fields = Packet.Fields.Where( field => field.Ordinal >= 0 ).OrderBy( field => field.Ordinal );
            var stringFields = fields.Select( field => field.GetValue<string>() );
            foreach( var p in fields.Zip( stringFields, ( x, y ) => new Tuple<string, string>( x.TypeName, y ) ) ) {
                _logger.Trace( "{0}:{1}", p.Item1, p.Item2 );
            }
            return string.Join( ",", stringFields );
        }


        public bool Equals( StandardPacket other ) {
            // Two packets are equal when their raw packet bytes match in the same order.
            return Packet.GetBytes().SequenceEqual( other.Packet.GetBytes() );
        }

        public override int GetHashCode() {
            // The hash is taken from the hex text of the same bytes, so equal packets hash alike.
            return HexProvider.GetString( Packet.GetBytes() ).GetHashCode();
        }
    }
}
