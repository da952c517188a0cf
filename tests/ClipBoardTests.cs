using UDSDMLIB.TOOLS;
using Xunit;

namespace Tests
{
    public class ClipBoardTests
    {
        class Item : IClipBoardAddable
        {
            public object GetObjectInfo() => this;
        }

        [Fact]
        public void WhatIsPutIsTakenBackAndNullKeepsIt()
        {
            var item = new Item();
            ClipBoard.Put(item);
            // A null put must not replace the held item.
            ClipBoard.Put(null);
            Assert.Same(item, ClipBoard.Get());
        }
    }
}
