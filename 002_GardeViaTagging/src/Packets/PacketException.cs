/*
 * Exception for packet failures, optionally wrapping the exception that caused it.
 */
using System;

namespace GardeVia.Tagging.Packets
{
    public class PacketException : Exception
    {
        public PacketException(string message, Exception innerException) : base (message, innerException){

        }

        /// <summary>
        /// Delegates to the wrapping constructor with a null inner exception.
        /// </summary>
        public PacketException(string message) : this(message, null){}
    }
}
