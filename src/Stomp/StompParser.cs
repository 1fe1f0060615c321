/*
 * Parses the start of a STOMP frame from a reusable buffer. The first line must be one of the
 * commands in Commands.AllCommands. Header lines are then read until the first empty one. Only
 * five headers are copied onto the frame; any other header is read and dropped, and the body is
 * not read here.
 */
using System;

using Platform.Sdk.Util;

namespace Platform.Sdk.Stomp
{
    /// <summary>
    /// Reads the raw data of a STOMP frame and parses it into a new StompFrame object.
    /// </summary>
    public static class StompParser
    {
        public static StompFrame ParseFrame(ReusableBuffer buffer) 
        {
            var frame = new StompFrame();
            
            frame.Command = buffer.ReadLine();
            
            if (!Commands.AllCommands.Contains(frame.Command))
            {
                // An unlisted command stops parsing before any header is read.
                throw new InvalidOperationException("unknown command " + frame.Command);
            }
            
            ParseHeaders(buffer, ref frame);
            return frame;
        }

        private static void ParseHeaders(ReusableBuffer buffer, ref StompFrame frame)
        {
            while (true)
            {
                string line = buffer.ReadLine();
                // An empty or null line ends the header block, as a blank line does in STOMP.
                if (string.IsNullOrEmpty(line))
                {
                    return;
                }
                int colonIndex = line.IndexOf(':');
                if (colonIndex < 0)
                {
                    throw new InvalidOperationException("unexpected end of stream"); // no colon found...
                }
                // The split is at the first colon, so "x-instance:a:b" gives the header
                // "x-instance" and the value "a:b".
                string header = line.Substring(0, colonIndex), value =
                    line.Substring(colonIndex + 1, line.Length - (colonIndex + 1));
                switch(header)
                {
                    case "content-type": frame.ContentType = value; break;
                    case "pay": frame.Payload = value; break;
                    case "receipt": frame.Receipt = value; break;
                    // int.Parse throws when receipt-id is not a number.
                    case "receipt-id": frame.ReceiptId = int.Parse(value); break;
                    case "x-instance": frame.InstanceId = value; break;
                }
            }
        }
    }
}
