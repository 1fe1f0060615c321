/*
 * Builds outgoing STOMP SEND frames: the constructor precomputes the fixed destination and
 * payload-type headers, and Encode appends per-message headers, the serialized body and the NUL
 * terminator into one pooled buffer.
 */
using Platform.Sdk.Codecs;
using Platform.Sdk.Util;
using System;
using System.Text;

namespace Platform.Sdk
{
   public class Command<T> where T : class {
      private readonly byte[] _commandHeaders;

      public Command(string destination, bool reliable = true) {
         // For Ping the prefix is the SEND line, then destination:/app/ping and pay:PingPayload,
         // each ending in a newline; only the type's simple name is used, without its namespace.
         var headersString = "SEND\ndestination:" + destination + "\n" +
                    "pay:" + typeof(T).Name + "\n";
         _commandHeaders = Encoding.UTF8.GetBytes(headersString);
      }

      public ReusableBuffer Encode(ICodec serializer, T body, string receiptId = null)
      {
         using (var serialized = serializer.Serialize(body))
         {
            var content = serialized.ContentSegment;
            var headersString = "content-type:" + serializer.GetMediaType().MediaType + "\n" +
                                "content-length:" + content.Count + "\n";
            if (!string.IsNullOrEmpty(receiptId))
            {
                headersString += "receipt:" + receiptId + "\n";
            }

            // The blank line ends the header block, and content-length gives the exact body size
            // ahead of the terminator.
            headersString += "\n";

            var userHeader = Encoding.UTF8.GetBytes(headersString);

            // One extra byte for the terminator; for example 45 fixed header bytes, 52 user header
            // bytes and a 10-byte body need 108 bytes.
            var length = _commandHeaders.Length + userHeader.Length + content.Count + 1;
            var output = BufferPool.GetBuffer(length);
            var buff = output.Array;

            int position = 0;
            Buffer.BlockCopy(_commandHeaders, 0, buff, position, _commandHeaders.Length);
            position += _commandHeaders.Length;
            Buffer.BlockCopy(userHeader, 0, buff, position, userHeader.Length);
            position += userHeader.Length;
            Buffer.BlockCopy(content.Array, content.Offset, buff, position, content.Count);
            position += content.Count;
            buff[position++] = 0; // Stomp frame terminator

            // The segment covers only the bytes written, whatever the size of the pooled array;
            // the serialized body buffer is released by the using block once this returns.
            output.ContentSegment = new ArraySegment<byte>(buff, 0, position);

            return output;
         }
      }
   }
}
