/*
 * Reads UTF-8 text from a ReusableBuffer starting at its Position, either one line or all that
 * remains, and moves Position past what was consumed. Both methods return null once Position has
 * reached Length.
 */
using System;
using System.Text;

namespace Platform.Sdk.Util
{
    public static class ReusableBufferExtensions
    {
        public static string ReadLine(this ReusableBuffer buffer)
        {
            var buf = buffer.Array;
            var bufStart = buffer.Position;
            if (bufStart >= buffer.Length) return null;
            
            
            var readEndPos = bufStart;
            // With no terminator, the remaining written data forms the last line and Position
            // moves to Length.
            var nextLinePosition = buffer.Length;
            while (readEndPos < buffer.Length)
            {
                // Comparing single bytes works for UTF-8 because bytes inside multi-byte
                // characters are never 0x0A or 0x0D.
                var c = (char)buf[readEndPos];
                // A lone \r, a lone \n, or \r\n ends the line, and the terminator is skipped but
                // not returned; for bytes "ab\r\ncd" at Position 0 the result is "ab" and Position
                // becomes 4.
                if (c == '\r')
                {
                    if (readEndPos + 1 < buffer.Length && buf[readEndPos + 1] == '\n') // check for \r\n within the written length
                    {
                        nextLinePosition = readEndPos + 2;
                    }
                    else // \r with no following \n
                    {
                        nextLinePosition = readEndPos + 1;
                    }
                    break;
                }
                
                if (c == '\n')
                {
                    nextLinePosition = readEndPos + 1;
                    break;
                }

                readEndPos++;
            }

            buffer.Position = nextLinePosition;
            return Encoding.UTF8.GetString(buf, bufStart, readEndPos - bufStart);
        }
        public static string ReadToEnd(this ReusableBuffer buffer)
        {
            var buf = buffer.Array;
            var bufStart = buffer.Position;
            if (bufStart >= buffer.Length) return null;
            
            buffer.Position = buffer.Length;
            return Encoding.UTF8.GetString(buf, bufStart, buffer.Length - bufStart);
        }
    }
}
