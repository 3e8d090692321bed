/*
 * A static registry that maps each field runtime type to a table of value-type converters, filled
 * once in the static constructor. BaseField.TryGetValue asks it whether a field type is known and
 * fetches the converter for the requested value type; a missing entry makes the typed read fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace GardeVia.Tagging.Packets.Neo {
    static internal class NeoPacketFieldBaseConverter {
        /// <summary>
        /// Outer key is the field's runtime type; inner key is the requested value type; the
        /// delegate produces the boxed value.
        /// </summary>
        static private Dictionary<Type, Dictionary<Type, Converter<BaseField, object>>> _valueProviders;
        static NeoPacketFieldBaseConverter() {
            _valueProviders = new Dictionary<Type, Dictionary<Type, Converter<BaseField, object>>>();

            // Every field type is registered up front so IsFieldTypeRegistered is true for each of
            // them, even before any converters are added.
            RegisterFieldType<NumericField>();
            RegisterFieldType<StringField>();
            RegisterFieldType<BlankField>();
            RegisterFieldType<AccelScaledField>();
            RegisterFieldType<TimeField>();
            RegisterFieldType<TypeField>();
            RegisterFieldType<SamStatusField>();
            RegisterFieldType<DailyStatusField>();

            // NumericField converters chain together: decimal is built from the BigInteger value,
            // and double and string are built from decimal.
            RegisterConverterForType<NumericField, BigInteger>( NumericField.GetBigIntegerValue );
            RegisterConverterForType<NumericField, string>( NumericField.GetStringValue );
            RegisterConverterForType<NumericField, decimal>( NumericField.GetDecimalValue );
            RegisterConverterForType<NumericField, double>( NumericField.GetDoubleValue );

            RegisterConverterForType<BlankField, string>( BlankField.GetStringValue );

            RegisterConverterForType<StringField, string>( StringField.GetStringValue );

            // Subclasses reuse NumericField's converters, which cast the field to NumericField.
            // They still have to be listed one by one because lookup matches only the exact type.
            RegisterConverterForType<SamStatusField, BigInteger>( NumericField.GetBigIntegerValue );
            RegisterConverterForType<SamStatusField, string>( SamStatusField.GetStringValue );
            RegisterConverterForType<SamStatusField, decimal>( NumericField.GetDecimalValue );
            RegisterConverterForType<SamStatusField, double>( NumericField.GetDoubleValue );
            RegisterConverterForType<SamStatusField, SamStatus>( SamStatusField.GetSamStatusValue );

            RegisterConverterForType<DailyStatusField, BigInteger>( NumericField.GetBigIntegerValue );
            RegisterConverterForType<DailyStatusField, string>( DailyStatusField.GetStringValue );
            RegisterConverterForType<DailyStatusField, decimal>( NumericField.GetDecimalValue );
            RegisterConverterForType<DailyStatusField, double>( NumericField.GetDoubleValue );
            RegisterConverterForType<DailyStatusField, DailyStatusFlags>( DailyStatusField.GetDailyStatusValue );

            RegisterConverterForType<AccelScaledField, BigInteger>( NumericField.GetBigIntegerValue );
            RegisterConverterForType<AccelScaledField, string>( NumericField.GetStringValue );
            RegisterConverterForType<AccelScaledField, decimal>( NumericField.GetDecimalValue );
            RegisterConverterForType<AccelScaledField, double>( NumericField.GetDoubleValue );

            RegisterConverterForType<TimeField, BigInteger>( NumericField.GetBigIntegerValue );
            RegisterConverterForType<TimeField, decimal>( NumericField.GetDecimalValue );
            RegisterConverterForType<TimeField, double>( NumericField.GetDoubleValue );
            RegisterConverterForType<TimeField, string>( TimeField.GetStringValue );
            // Besides the numeric conversions, TimeField also offers TimeSpan and DateTime.
            RegisterConverterForType<TimeField, TimeSpan>( TimeField.GetTimeSpanValue );
            RegisterConverterForType<TimeField, DateTime>( TimeField.GetDateTimeValue );

            RegisterConverterForType<TypeField, string>( TypeField.GetStringValue );
            RegisterConverterForType<TypeField, int>( TypeField.GetIntegerValue );
        }

        static private void RegisterFieldType( Type fieldType ) {
            // Registering a field type twice keeps its existing converter table instead of
            // replacing it.
            if( _valueProviders.Keys.Contains( fieldType ) ) {
                return;
            }
            _valueProviders.Add( fieldType, new Dictionary<Type, Converter<BaseField, object>>() );
        }

        static public void RegisterFieldType<FieldType>() where FieldType : BaseField {
            RegisterFieldType( typeof( FieldType ) );
        }

        static private void RegisterConverterForType( Type fieldType, Type valueType, Converter<BaseField, object> converter ) {
            // Adding a converter registers its field type first if needed, so registering the type
            // explicitly is optional.
            if( !_valueProviders.Keys.Contains( fieldType ) ) {
                RegisterFieldType( fieldType );
            }
            // The indexer overwrites any earlier converter for the same field and value type, so
            // the last registration wins.
            _valueProviders[fieldType][valueType] = converter;
        }

        static public void RegisterConverterForType<FieldType, ValueType>( Converter<BaseField, object> converter ) where FieldType : BaseField {
            RegisterConverterForType( typeof( FieldType ), typeof( ValueType ), converter );
        }


        static public bool IsFieldTypeRegistered( Type fieldType ) {
            return _valueProviders.ContainsKey( fieldType );
        }

        static public bool IsFieldTypeRegistered<FieldType>() where FieldType : BaseField {
            return IsFieldTypeRegistered( typeof( FieldType ) );
        }

        /// <summary>
        /// Returns null when either the field type or the value type is unknown; TryGetValue treats
        /// null as "not supported".
        /// </summary>
        static public Converter<BaseField, object> GetConverterForValueType( Type fieldType, Type valueType ) {
            if( IsFieldTypeRegistered( fieldType ) && _valueProviders[fieldType].ContainsKey( valueType ) ) {
                return _valueProviders[fieldType][valueType];
            } else {
                return null;
            }
        }

        static public Converter<BaseField, object> GetConverterForValueType<FieldType, ValueType>() where FieldType : BaseField {
            return GetConverterForValueType( typeof( FieldType ), typeof( ValueType ) );
        }
    }
}
