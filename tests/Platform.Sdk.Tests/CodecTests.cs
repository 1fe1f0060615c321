using System.Collections.Generic;
using System.Text;
using Google.FlatBuffers;
using Newtonsoft.Json.Linq;
using Platform.Sdk.Codecs;
using Platform.Sdk.Models.Account;
using Platform.Sdk.Models.Inventory;
using Platform.Sdk.Models.Routing;
using Platform.Sdk.Util;
using Xunit;
using Contract = com.daldedor.studio.contracts.client_inventory;

namespace Platform.Sdk.Tests
{
    public class CodecTests
    {
        static CodecTests()
        {
            BufferPool.Init(new BufferPoolSettings());
        }

        private static ReusableBuffer BufferOf(byte[] bytes, int position = 0)
        {
            var buffer = new ReusableBuffer(bytes.Length);
            buffer.Stream.Write(bytes, 0, bytes.Length);
            buffer.Position = position;
            return buffer;
        }

        private static byte[] Content(ReusableBuffer buffer)
        {
            var segment = buffer.ContentSegment;
            return segment.ToArray();
        }

        [Fact]
        public void FlatBuffersCarryRequestAndResponseFieldsInPlace()
        {
            var request = new CreateCollectionRequest("deck", new List<CountedItem> { new CountedItem(11, 22, 3), new CountedItem(44, 55, 6) }, "meta");
            var encoded = new ByteBuffer(Content(CodecUtil.FlatBuffers.Serialize(request)));
            var table = Contract.CreateCollectionRequest.GetRootAsCreateCollectionRequest(encoded);
            Assert.Equal("deck", table.Name);
            Assert.Equal("meta", table.Metadata);
            Assert.Equal(2, table.ItemsLength);
            var second = table.Items(1).Value;
            Assert.Equal((11L, 22L, 3), (table.Items(0).Value.Hi, table.Items(0).Value.Lo, table.Items(0).Value.Count));
            Assert.Equal((44L, 55L, 6), (second.Hi, second.Lo, second.Count));

            var builder = new FlatBufferBuilder(64);
            var item = Contract.CountedItem.CreateCountedItem(builder, 7, 8, 9);
            var items = Contract.GetInventoryResponse.CreateItemsVector(builder, new[] { item });
            Contract.GetInventoryResponse.StartGetInventoryResponse(builder);
            Contract.GetInventoryResponse.AddItems(builder, items);
            Contract.GetInventoryResponse.AddVersion(builder, 12);
            builder.Finish(Contract.GetInventoryResponse.EndGetInventoryResponse(builder).Value);

            var response = CodecUtil.Deserialize<GetInventoryResponse>("application/x-flatbuffers", BufferOf(builder.SizedByteArray()));
            Assert.Equal(12, response.version);
            Assert.Equal((7L, 8L, 9), (response.items[0].hi, response.items[0].lo, response.items[0].count));
        }

        [Fact]
        public void JsonCarriesRequestAndResponseFields()
        {
            var request = new RegisterRequest("client-1", "key-1", "IOS", "phone", "device-1", "1.0");
            var json = JObject.Parse(Encoding.UTF8.GetString(Content(CodecUtil.Json.Serialize(request))));
            Assert.Equal("client-1", (string) json["ClientID"]);
            Assert.Equal("key-1", (string) json["ClientTypeAccessKey"]);
            Assert.Equal("device-1", (string) json["DeviceID"]);

            // a STOMP body: read from the buffer's position, up to the frame's NUL
            var body = Encoding.UTF8.GetBytes("xx{\"route\":\"eu\",\"serviceGroup\":\"blue\"}\0");
            var response = CodecUtil.Deserialize<QueryRouteResponse>("application/json", BufferOf(body, 2));
            Assert.Equal(("eu", "blue"), (response.route, response.serviceGroup));
        }

        [Fact]
        public void CodecIsPickedByMediaType()
        {
            Assert.Same(CodecUtil.Json, CodecUtil.ForFormat(SerializationFormat.Json));
            Assert.Same(CodecUtil.FlatBuffers, CodecUtil.ForFormat(SerializationFormat.FlatBuffers));
            Assert.Null(CodecUtil.FlatBuffers.Serialize(null));

            var flatbuffer = CodecUtil.FlatBuffers.Serialize(new QueryRouteRequest("key-1"));
            var table = com.daldedor.studio.contracts.client_routing.QueryRouteRequest.GetRootAsQueryRouteRequest(new ByteBuffer(Content(flatbuffer)));
            Assert.Equal("key-1", table.ClientTypeAccessKey);
            Assert.Throws<System.InvalidOperationException>(() => CodecUtil.Deserialize<QueryRouteResponse>("text/plain", BufferOf(Content(flatbuffer))));
        }
    }
}
