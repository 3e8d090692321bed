/*
 * Computes a reflected CRC-16 (polynomial 0x8408, initial value 0xffff, complemented result) over
 * the first length bytes, then swaps the result's two bytes before returning it. An empty input
 * returns 0.
 */
namespace  SOLLATRA.Communication
{

    public class Checksum
    {
        const  ushort CRC16_POLY = 0x8408;
		public static		ushort crc16(byte[] data_p)		//calculate the checksum of the array data_p.
        {
    			return crc16(data_p, (uint)data_p.Length);
		}
    
		public static		ushort crc16(byte[] data_p, uint length	) 
		{
			byte	i;
			ushort	data;
			ushort	crc = 0xffff;
			uint j=0;
			if (length == 0)
				return (ushort)(~crc);
    
			do {
				for (i=0, data=(ushort)(0xff & data_p[j++]);
				     i < 8; 
				     i++, data >>= 1) {
					if (((crc & 0x0001) ^ (data & 0x0001)) != 0)
						crc = (ushort)((crc >> 1) ^ CRC16_POLY);
					else      crc >>= 1;
				}
			} while (--length > 0);
    
			crc = (ushort)~crc;
			data = crc;
			// The ushort cast drops the high bits, so this swaps bytes: 0x1234 becomes 0x3412.
			crc = (ushort)((crc << 8) | (data >> 8 & 0xff));
    
			return (crc);
		}
        }
}
