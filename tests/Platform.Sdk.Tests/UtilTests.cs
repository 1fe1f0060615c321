/*
 * Unit tests for utilities: ReusableBuffer reads stop at the written data, BufferPool never hands
 * out a doubly disposed buffer twice, and RandomInt64 can return negatives.
 */
using System.Linq;
using System.Text;
using Platform.Sdk.Util;
using Xunit;

namespace Platform.Sdk.Tests
{
    public class UtilTests
    {
        [Fact]
        public void BufferReadersStopAtTheWrittenLength()
        {
            var buffer = new ReusableBuffer(64);
            var bytes = Encoding.UTF8.GetBytes("MESSAGE\npay:PingPayload");
            buffer.Stream.Write(bytes, 0, bytes.Length);
            buffer.Position = 0;

            Assert.Equal("MESSAGE", buffer.ReadLine());
            Assert.Equal("pay:PingPayload", buffer.ReadLine());
            // The 23 written bytes are used up after two lines, so the third ReadLine returns null
            // even though capacity is 64.
            Assert.Null(buffer.ReadLine());
            buffer.Position = 8;
            Assert.Equal("pay:PingPayload", buffer.ReadToEnd());
        }

        [Fact]
        public void BufferDisposedTwiceIsHandedOutOnce()
        {
            BufferPool.Init(new BufferPoolSettings());
            var buffer = BufferPool.GetBuffer();
            buffer.Dispose();
            buffer.Dispose();

            Assert.NotSame(BufferPool.GetBuffer(), BufferPool.GetBuffer());
        }

        [Fact]
        public void RandomInt64TakesNegativeValuesToo()
        {
            // With a uniform sign bit, the chance that all 64 draws are non-negative is 2^-64.
            Assert.Contains(Enumerable.Range(0, 64).Select(_ => Utils.RandomInt64()), value => value < 0);
        }
    }
}
