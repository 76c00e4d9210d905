/*
 * Implements IStreamCommunication.IStream with two settable string properties, StreamId and
 * ExtraInfo.
 */
using System;

namespace Mirivan
{
    public class Stream: IStreamCommunication.IStream
    {
        //实时流id
        public String StreamId { get; set; }
        public String ExtraInfo { get; set; }
    }
}
