/*
 * Treats a one-byte unsigned numeric field as a SamStatus value: the constructor rejects any
 * descriptor that would scale, shift or sign the byte, so the stored byte is the packed status
 * itself. Text is parsed through SamStatus.TryParse and stored as its PackedValue, and the static
 * getters rebuild a SamStatus from that byte.
 */
namespace GardeVia.Tagging.Packets.Neo
{
    [System.Diagnostics.DebuggerDisplay("{TypeName}")]
    public class SamStatusField : NumericField
    {
        public SamStatusField(IPacket packet, int ordinal, PacketFieldDescriptor descriptor)
            : base(packet, ordinal, descriptor)
        {
            if (descriptor.Width != 1)
                throw new PacketException("Bad Width");
            if (descriptor.NumericSettings.Multiplier != decimal.One)
                throw new PacketException("Bad Multiplier");
            if (descriptor.NumericSettings.Offset != decimal.Zero)
                throw new PacketException("Bad Offset");
            if (descriptor.NumericSettings.IsSigned != false)
                throw new PacketException("Must not be signed");
        }

        internal static object GetStringValue(BaseField field)
        {
            return new SamStatus((byte)(field as SamStatusField).GetValue<System.Numerics.BigInteger>()).ToString();
        }
        internal static object GetSamStatusValue(BaseField field)
        {
            return new SamStatus((byte)(field as SamStatusField).GetValue<System.Numerics.BigInteger>());
        }

        /// <summary>
        /// On a failed parse the stored byte keeps its previous value and false is returned.
        /// </summary>
        protected override bool ParseInternal(string data)
        {
            SamStatus result;
            bool parsed = SamStatus.TryParse(data, out result);
            if (parsed)
                this.BytesInternal[0] = result.PackedValue;
            return parsed;
        }
    }
}
