/*
 * Checks that CodecUtil has no codec for a media type it does not know, so deserializing a route
 * response as text/plain must throw InvalidOperationException.
 */
using System;
using Platform.Sdk.Codecs;
using Platform.Sdk.Models.Routing;
using Platform.Sdk.Util;
using Xunit;

namespace Platform.Sdk.Tests
{
    public class CodecTests
    {
        [Fact]
        public void CodecIsPickedByMediaType()
        {
            Assert.Throws<InvalidOperationException>(() => CodecUtil.Deserialize<QueryRouteResponse>("text/plain", new ReusableBuffer(1)));
        }
    }
}
