using System.Drawing;
using System.IO;
using Xunit;

namespace Bionic.Tests
{
    public class ReaderTests
    {
        static string ReadUTF(params byte[] bytes)
        {
            return new DataInputStream(new MemoryStream(bytes)).readUTF();
        }

        [Fact]
        public void ReadUTFDecodesEachFormAndRejectsABadLeadByte()
        {
            Assert.Equal("A\u00e9\u2019", ReadUTF(0, 6, 0x41, 0xC3, 0xA9, 0xE2, 0x80, 0x99));
            Assert.Null(ReadUTF(0, 2, 0x41, 0x80));
            Assert.Null(ReadUTF(0, 3, 0xC3, 0x41, 0x41));
        }

        static sbyte[] Stored(string name)
        {
            RecordStore rs = RecordStore.openRecordStore(name, true);
            sbyte[] data = rs.getRecord(1);
            rs.closeRecordStore();
            return data;
        }

        [Fact]
        public void RecordStoreGivesBackWhatAddAndSetWrote()
        {
            RecordStore.openRecordStore("test_store", true).closeRecordStore();
            RecordStore.deleteRecordStore("test_store");
            RecordStore rs = RecordStore.openRecordStore("test_store", true);
            rs.addRecord(new sbyte[] { 1, -2, 3 }, 0, 3);
            rs.closeRecordStore();
            Assert.Equal(new sbyte[] { 1, -2, 3 }, Stored("test_store"));
            rs = RecordStore.openRecordStore("test_store", true);
            rs.setRecord(1, new sbyte[] { 9, 8, -7 }, 1, 2);
            rs.closeRecordStore();
            Assert.Equal(new sbyte[] { 8, -7 }, Stored("test_store"));
            RecordStore.deleteRecordStore("test_store");
        }

        [Fact]
        public void SplitStringBreaksAtSpacesAndForcedBreaksAndKeepsLongWords()
        {
            Game g = new Game();
            g.Tick();
            FennefenFont font = (FennefenFont)g.Get("gameFont");
            Assert.Equal(new[] { "ab", "" }, font.splitString("ab$", 1000, 0));
            Assert.Equal(new[] { "aaa", "bbb" }, font.splitString("aaa bbb", font.stringWidth("aaa bbb", 0), 0));
            int narrow = font.stringWidth("abcdefgh", 0) - 1;
            Assert.Equal(new[] { "abcdefgh", "xy" }, font.splitString("abcdefgh xy", narrow, 0));
            Assert.Equal(new[] { "ab", "abcdefgh", "abcdefgh" }, font.splitString("ab$abcdefgh$abcdefgh", narrow, 0));
            Assert.Equal(1, font.drawStringWrapped(CCImage.createImage(9, 9).GraphicsObject, "", 0, 0, 9, 16, 0, 9, true));
        }

        [Fact]
        public void CreateImageWithTransform2Mirrors()
        {
            CCImage src = CCImage.createImage(3, 1);
            src.ImageData.SetPixel(0, 0, Color.Red);
            src.ImageData.SetPixel(2, 0, Color.Blue);
            Bitmap m = CCImage.createImage(src, 0, 0, 3, 1, 2).ImageData;
            Assert.Equal(Color.Blue.ToArgb(), m.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), m.GetPixel(2, 0).ToArgb());
        }
    }
}
