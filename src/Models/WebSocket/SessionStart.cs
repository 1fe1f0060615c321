/*
 * Builds the session start message from named string fields plus optional account data, and writes
 * it as FlatBuffers. WithField appends only non-null values and returns the same instance, so
 * calls can be chained. WriteFb then turns the collected fields into string pairs, a vector, and
 * the root SessionStart table.
 */
using System.Collections.Generic;

using Platform.Sdk.Flatbuffers;

namespace Platform.Sdk.Models.WebSocket
{
    public class SessionStart
    {
        public readonly List<StringValue> Fields;
        public readonly string AccountData;

        public SessionStart() : this(null)
        {
        }
        
        public SessionStart(string accountData)
        {
            Fields = new List<StringValue>();
            AccountData = accountData;
        }

        public SessionStart WithField(string name, string value)
        {
            // A null value drops the field entirely. For example, WithField("a",
            // null).WithField("b", "1") leaves one field.
            if (value != null)
            {
                Fields.Add(new StringValue(name, value));
            }

            return this;
        }
        
        public void WriteFb(Google.FlatBuffers.FlatBufferBuilder builder)
        {
            // The strings and each StringValue table are created before the vector and the parent
            // table, because FlatBuffers builds children before the objects that point to them.
            var stringPairs = new Google.FlatBuffers.Offset<com.daldedor.studio.contracts.client_websocket.StringValue>[Fields.Count];
            for (var i = 0; i < stringPairs.Length; i++)
            {
                var field = Fields[i];
                var nameOffset = builder.CreateStringOrNull(field.Name);
                var valueOffset = builder.CreateStringOrNull(field.Value);
                stringPairs[i] = com.daldedor.studio.contracts.client_websocket.StringValue.CreateStringValue(builder, nameOffset, valueOffset);
            }

            var fieldsOffset = com.daldedor.studio.contracts.client_websocket.SessionStart.CreateFieldsVector(builder, stringPairs);
            // CreateStringOrNull gives an empty offset for a null AccountData, so the field is
            // simply not set in the table.
            var dataOffset = builder.CreateStringOrNull(AccountData);
            var offset = com.daldedor.studio.contracts.client_websocket.SessionStart.CreateSessionStart(builder,
                fieldsOffset,
                dataOffset);
            builder.Finish(offset.Value);
        }
    }
}
