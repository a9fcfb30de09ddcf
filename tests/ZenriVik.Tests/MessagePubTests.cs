/*
 * Checks that GetMessage prefixes 提示： and joins an exception's message to its inner one's.
 */
using System;
using Xunit;

namespace ZenriVik.Tests
{
    public class MessagePubTests
    {
        [Fact]
        public void GetMessage_joins_the_message_with_its_inner_ones()
        {
            Exception ex = new Exception("外层", new InvalidOperationException("内层"));

            Assert.Equal("提示：外层:　内层", MessagePub.GetMessage(ex));
        }
    }
}
