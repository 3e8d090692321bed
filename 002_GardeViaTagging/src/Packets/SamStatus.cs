/*
 * Unpacks a single status byte into bit fields with BitVector32. Bit 0 is unused, bit 1 is
 * NoDeltaTemp, bits 2–4 are Trigger and bits 5–7 are Status. The properties read and write those
 * sections of one shared vector, PackedValue gives the byte back, and TryParse reads the "[n]=..."
 * form that ToString writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace GardeVia.Tagging.Packets {
    public class SamStatus {
        private BitVector32 _packedValue;
        private BitVector32.Section _statusSection;
        private BitVector32.Section _triggerSection;
        private BitVector32.Section _noDeltaTempSection;

        public TagStatus Status {
            get {
                return (TagStatus)(_packedValue[_statusSection]);
            }
            set {
                _packedValue[_statusSection] = (int)value;
            }
        }

        public TriggerState Trigger {
            get {
                return (TriggerState)_packedValue[_triggerSection];
            }
            set {
                _packedValue[_triggerSection] = (int)value;
            }
        }

        public bool NoDeltaTemp {
            get {
                // The one-bit section holds only 0 or 1, so comparing with 1 gives the flag.
                return _packedValue[_noDeltaTempSection] == 1;
            }
            set {
                if (value) {
                    _packedValue[_noDeltaTempSection] = 1;
                } else {
                    _packedValue[_noDeltaTempSection] = 0;
                }
            }

        }


        public SamStatus( byte packedValue ) {
            _packedValue = new BitVector32( (int)packedValue );
            // This one-bit section is never read; it exists only to push NoDeltaTemp to bit 1. For
            // example, 170 (10101010) gives Status 5, Trigger 2 and NoDeltaTemp true.
            var s = BitVector32.CreateSection( 1 );
            _noDeltaTempSection = BitVector32.CreateSection( 1, s );
            _triggerSection = BitVector32.CreateSection( 7, _noDeltaTempSection );
            _statusSection = BitVector32.CreateSection( 7, _triggerSection );
        }

        public byte PackedValue {
            get {
                // All sections lie within the low 8 bits, so the byte cast keeps every field.
                return (byte)_packedValue.Data;
            }
        }

        public static bool TryParse(string s,  out SamStatus value ) {
            value = null;
            if( string.IsNullOrWhiteSpace( s ) ) {
                return false;
            }

            // Expects exactly one '=' in the text; only the left side is used and the text after
            // '=' is ignored.
            var tokens = s.Split( '=' );
            if( tokens.Length != 2 ) {
                return false;
            }
            var numToParse = tokens[0];
            try {
                // Strips the first and last characters (the brackets), so "[170]" becomes "170".
                // Input that is too short makes Remove throw, which is caught as a failed parse.
                numToParse = numToParse.Remove( 0, 1 );
                numToParse = numToParse.Remove( numToParse.Length - 1, 1 );
            } catch( Exception ) {
                return false;
            }

            byte resultNum = 0;
            if( !byte.TryParse( numToParse, out resultNum ) ) {
                return false;
            }

            value = new SamStatus( resultNum );
            return true;
        }

        /// <summary>
        /// Produces, for example, "[170]=Status-Trigger-No Delta Temp", using the enums' names.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();
            sb.AppendFormat("[{0}]=", this.PackedValue );
            sb.AppendFormat( "{0}-", Status );
            sb.AppendFormat( "{0}", Trigger );
            if( this.NoDeltaTemp ) {
                sb.AppendFormat( "-No Delta Temp" );
            }
            return sb.ToString();
        }

    }
}
