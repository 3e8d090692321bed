/*
 * Abstract base for one packet field: it holds the field's raw bytes and fills them either from
 * text (Parse calls ParseInternal) or from a binary stream (Decode calls FillInternal). Subclasses
 * supply those two hooks, and the wrappers here log the stored bytes or the failure. Typed values
 * come from converters that NeoPacketFieldBaseConverter looks up by the field's runtime type and
 * the requested value type. Occurance finds the field's rank among same-named siblings in its
 * parent packet.
 */
using GardeVia.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;

namespace GardeVia.Tagging.Packets.Neo {
    [System.Diagnostics.DebuggerDisplay( "{TypeName}" )]
    public abstract class BaseField : IPacketField {

        /// <summary>
        /// Every field logs through one logger named "FieldLogger" rather than a per-class logger.
        /// </summary>
        protected Logger FieldLogger;

        public BaseField( IPacket parent, int ordinal, PacketFieldDescriptor descriptor ) {
            FieldLogger = LogManager.GetLogger( "FieldLogger" );
            if( descriptor == null ) {
                throw new ArgumentNullException( "descriptor" );
            }
            Parent = parent;
            Ordinal = ordinal;
            ValueProviders = new Dictionary<Type, Converter<byte[], object>>();
            // TypeName must be non-blank because name matching (Occurance, GS_SCALE lookup,
            // StandardPacket.GetField) depends on it.
            if( string.IsNullOrWhiteSpace( descriptor.TypeName ) ) {
                throw new PacketException( "Invalid typeName" );
            }
            FieldLogger.Debug( "Instantiated {0}", descriptor.TypeName );
            TypeName = descriptor.TypeName;

            Width = descriptor.Width;
            // A negative width gives an empty buffer; subclasses may replace BytesInternal later,
            // as NumericField.ParseInternal does.
            if( Width >= 0 ) {
                BytesInternal = new byte[Width];
            } else {
                BytesInternal = new byte[0];
            }
        }

        /// <summary>
        /// Zero-based rank of this field among the parent's fields that share its TypeName. For
        /// fields A, B, A(this) the result is 1; it is -1 if this instance is not in Parent.Fields
        /// at all.
        /// </summary>
        public int Occurance {
            get {
                if( Parent == null ) {
                    throw new NotSupportedException();
                }
                var occurance = -1;
                var done = false;
                foreach( var f in Parent.Fields ) {
                    if( done ) {
                        break;
                    }
                    if( f.TypeName == this.TypeName ) {
                        ++occurance;
                        // Reference equality stops the count at this exact instance, so duplicates
                        // that come later are not counted.
                        if( f == this ) {
                            done = true;
                        }
                    }
                };
                if( !done ) {
                    return -1;
                }
                return occurance;
            }
        }

        public T GetValue<T>() {
            T value;
            if( !TryGetValue( out value ) ) {
                throw new NotSupportedException( string.Format( "{0} Cannot retrieve value of type {1}", TypeName, typeof( T ).Name ) );
            }
            return value;
        }

        /// <summary>
        /// The registry is keyed by the exact runtime type, so a subclass must be registered
        /// itself; a registered base type does not cover it.
        /// </summary>
        public bool TryGetValue<T>( out T value ) {
            if( !NeoPacketFieldBaseConverter.IsFieldTypeRegistered( this.GetType() ) ) {
                value = default( T );
                return false;
            }
            var converter = NeoPacketFieldBaseConverter.GetConverterForValueType( this.GetType(), typeof( T ) );
            if( converter == null ) {
                value = default( T );
                return false;
            }
            // Convert.ChangeType throws if the converter's result cannot be turned into T.
            value = (T)Convert.ChangeType( converter.Invoke( this ), typeof( T ) );
            return true;
        }

        public IPacket Parent { get; set; }

        public int Ordinal { get; set; }

        public string TypeName { get; protected set; }

        public int Width { get; protected set; }

        protected byte[] BytesInternal { get; set; }

        /// <summary>
        /// Bytes are stored least significant first, so the big-endian form is the reversed copy.
        /// Both branches return a new array, so callers cannot change the stored buffer.
        /// </summary>
        public byte[] GetBytes( bool asBigEndian ) {
            if( asBigEndian ) {
                return BytesInternal.Reverse().ToArray();
            } else {
                return (byte[])BytesInternal.Clone();
            }
        }

        /// <summary>
        /// Applies the given converter directly and skips the registry, so it works for
        /// unregistered field types too.
        /// </summary>
        public T GetValue<T>( Converter<BaseField, T> converter ) {
            return converter( this );
        }
        protected abstract bool ParseInternal( string data );

        public bool Parse( string data ) {
            FieldLogger.Debug( "Parsing {0} as {1}", data, TypeName );
            var ret = ParseInternal( data );
            if( ret ) {
                FieldLogger.Trace( "Stored [{0}]", string.Join( ",", BytesInternal ) );
            } else {
                var cont = string.Join( "-", BytesInternal );
                // An empty buffer joins to nothing and is logged as "Contains Nothing" instead of
                // an empty list.
                if( string.IsNullOrWhiteSpace( cont ) ) {
                    FieldLogger.Warn( "Failed: Contains Nothing" );
                } else {
                    FieldLogger.Warn( "Failed: Contains {0}", cont );
                }
            }
            return ret;
        }

        /// <summary>
        /// Relies on Position and Length, so the stream must support seeking; true when
        /// requiredBytes more bytes remain.
        /// </summary>
        protected bool CheckStream( Stream data, int requiredBytes ) {
            return ( data.Position + requiredBytes <= data.Length );
        }

        protected abstract bool FillInternal( Stream data, bool isBigEndianStream );

        public bool Decode( Stream data, bool isBigEndianStream ) {
            FieldLogger.Debug( "Filling {0}", TypeName );
            var ret = FillInternal( data, isBigEndianStream );
            if( ret ) {
                FieldLogger.Trace( "Stored [{0}]", string.Join( ",", BytesInternal ) );
            } else {
                var cont = string.Join( "-", BytesInternal );
                if( string.IsNullOrWhiteSpace( cont ) ) {
                    FieldLogger.Warn( "Failed: Contains Nothing" );
                } else {
                    FieldLogger.Warn( "Failed: Contains {0}", cont );
                }
            }
            return ret;
        }

        protected static Dictionary<Type, Converter<byte[], object>> ValueProviders;

    }



}
