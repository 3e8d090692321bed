/*
 * Defines a fixed-width integer field with a linear scale, where the shown value is raw ×
 * Multiplier + Offset. Text input is reversed into a raw integer and packed into Width
 * little-endian bytes; stream input copies Width bytes and puts them in little-endian order. The
 * static value-provider methods are the converters that NeoPacketFieldBaseConverter registers for
 * this class and its subclasses.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Numerics;
using System.Globalization;

namespace GardeVia.Tagging.Packets.Neo {
    [System.Diagnostics.DebuggerDisplay( "{TypeName}" )]
    public class NumericField : BaseField, INumericField {

        public NumericField( IPacket parent, int ordinal, PacketFieldDescriptor descriptor )
            : base( parent, ordinal, descriptor ) {
            if( descriptor.NumericSettings == null ) {
                throw new InvalidOperationException( "Numeric Settings required for SamStatus behavior" );
            }
            // A positive multiplier is required because ParseInternal divides by it.
            if( descriptor.NumericSettings.Multiplier <= 0 ) {
                throw new PacketException( "Multiplier must be > 0" );
            }
            IsSigned = descriptor.NumericSettings.IsSigned;
            Offset = descriptor.NumericSettings.Offset;
            BaseMultiplier = descriptor.NumericSettings.Multiplier;
        }

        public bool IsSigned { get; protected set; }

        public virtual decimal Offset { get; protected set; }

        /// <summary>
        /// Defaults to 1.0 but is overwritten by the constructor; the virtual Multiplier lets
        /// subclasses such as AccelScaledField scale it further.
        /// </summary>
        protected decimal BaseMultiplier = 1.0M;
        public virtual decimal Multiplier {
            get {
                return BaseMultiplier;
            }
            protected set {
                BaseMultiplier = value;
            }
        }


        protected override bool ParseInternal( string data ) {
            var decData = 0.0M;
            if( !decimal.TryParse( data, out decData ) ) {
                FieldLogger.Debug( "{0} does not parse to a decimal value", data );
                return false;
            }
            // Parsing undoes the scaling with BaseMultiplier, not the virtual Multiplier; with
            // offset 0 and multiplier 0.1, the text "12.5" gives 125.
            var number = ( ( decData - Offset ) / BaseMultiplier );
            // The BigInteger conversion drops any fractional part, toward zero.
            var bigInt = new BigInteger( number );
            BytesInternal = GetBytesFromBigInteger( bigInt );
            return true;
        }

        protected override bool FillInternal( Stream data, bool isBigEndianStream ) {
            if( !CheckStream( data, Width ) ) {
                FieldLogger.Debug( "-Not Enough Data" );
                return false;
            }
            // Reads directly into the buffer the base constructor sized to Width.
            if( data.Read( BytesInternal, 0, Width ) != Width ) {
                FieldLogger.Debug( "-Stream read error" );
                return false;
            }
            if( isBigEndianStream ) {
                // The stored form is always little-endian, which GetBytes and GetBigIntegerValue
                // depend on.
                Array.Reverse( BytesInternal );
            }
            return true;
        }


        protected byte[] GetBytesFromBigInteger( BigInteger bigInt ) {
            byte[] retBytes;
            // ToByteArray is little-endian two's complement, so padding and truncation act on the
            // high-order end. For example, signed width 2 turns -1 from [FF] into [FF,FF], and
            // unsigned width 1 turns 255 from [FF,00] into [FF].
            var lstBytes = bigInt.ToByteArray().ToList();
            if( IsSigned ) {
                // If the byte array from the BigInteger is larger than the width, we must truncate it
                if( bigInt.Sign >= 0 ) {
                    // If the bigInt is positive, pad it with zeros up to the width
                    while( lstBytes.Count < Width ) {
                        lstBytes.Add( 0x00 );
                    }
                } else {
                    // If the bigInt is negative, pad it with all Fs up to the width
                    while( lstBytes.Count < Width ) {
                        lstBytes.Add( 0xFF );
                    }
                }
                // Removing from the end discards the most significant bytes, so values too large
                // for Width wrap around.
                while( lstBytes.Count > Width ) {
                    lstBytes.RemoveAt( lstBytes.Count - 1 );
                }
                retBytes = lstBytes.ToArray();
            } else {
                // If the byte array from the BigInteger is larger than the width, we must truncate it

                while( lstBytes.Count > Width ) {
                    lstBytes.RemoveAt( lstBytes.Count - 1 );
                }
                while( lstBytes.Count < Width ) {
                    lstBytes.Add( 0x00 );
                }
                retBytes = lstBytes.ToArray();
            }
            return retBytes;
        }

        #region ValueProvider methods
        /// <summary>
        /// Returns null for fields that are not numeric.
        /// </summary>
        internal static object GetBigIntegerValue( BaseField field ) {
            var numField = field as NumericField;
            if( numField == null ) {
                return null;
            }
            var bytes = field.GetBytes( false );
            byte[] amendBytes;
            if( numField.IsSigned ) {
                amendBytes = bytes;
            } else {
                var lstBytes = bytes.ToList();
                // Unsigned values get an extra zero high byte so the top bit is not read as a
                // sign; [FF] becomes 255 rather than -1.
                lstBytes.Add( 0 );
                amendBytes = lstBytes.ToArray();
            }
            return new BigInteger( amendBytes );
        }

        internal static object GetStringValue( BaseField field ) {
            var numField = field as NumericField;
            if( numField == null ) {
                return null;
            }
            // With no scaling, G29 with the invariant culture drops trailing zeros, so 42.0 prints
            // as 42; scaled values use the current culture's default format.
            if( numField.Offset == 0M && numField.Multiplier == 1M ) {
                return numField.GetValue<decimal>().ToString( "G29", CultureInfo.InvariantCulture );
            } else {
                return numField.GetValue<decimal>().ToString();
            }
        }

        internal static object GetDoubleValue( BaseField field ) {
            var numField = field as NumericField;
            if( numField == null ) {
                // numField is null on this path, so non-numeric fields get null.
                return numField;
            }
            return (double)numField.GetValue<decimal>();

        }

        internal static object GetDecimalValue( BaseField field ) {
            var numField = field as NumericField;
            var num = numField.GetValue<BigInteger>();
            // For example, unsigned width 2 with bytes [10,27] gives 10000; with multiplier 0.01
            // and offset 0 the result is 100.00.
            return numField.Multiplier * (decimal)num + numField.Offset;
        }

        #endregion
    }

}
