/*
 * Pins the byte-level helpers that fixed-width replies rest on, and the ini read, replace and
 * section-delete helpers. Each fact covers one rule: the LRC as an XOR, double-byte text counted
 * in bytes, the round-trip of high bytes, and ini editing.
 */
using System.IO;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>The rules that the replies' fixed-width fields, LRC and the settings rest on.</summary>
    public class UtilTests
    {
        [Fact]
        public void LrcIsTheXorOfTheBytesBeforeIt()
        {
            byte[] st = { 0x02, (byte)'S', (byte)'T', (byte)'0', (byte)'0', (byte)'0', (byte)'4', 0x03, 0x00 };
            // The length argument excludes the last slot. Every byte before index 8 is XORed, and
            // the trailing zero is left out.
            Assert.Equal(0x02 ^ 'S' ^ 'T' ^ '0' ^ '0' ^ '0' ^ '4' ^ 0x03, Util.Make_Crc_Array(st, st.Length - 1));
        }

        [Fact]
        public void KoreanTextKeepsTheFieldsByteWidths()
        {
            string reply = "가나다ABC";
            // Each Korean character takes two bytes here, so byte offset 6 skips all three and the
            // tail of 3 bytes is ABC. The whole reply counts 9 bytes.
            Util.MidH(ref reply, out string tail, 6, 3);
            Assert.Equal("ABC", tail);
            Assert.Equal(9, Util.LenH(reply));

            byte[] field = new byte[5];
            Util.ByteMemCopy("가나다", field, 0);
            // The 5-byte field holds only two whole characters, 4 bytes. The fifth byte stays zero
            // instead of taking half of the third.
            Assert.Equal("가나\0", Util.BytAry2Str(field));
            // Val gives 0 for 12a, not the leading 12.
            Assert.Equal(0, Util.Val("12a"));

            // an LRC of 0x80 or more is no character of its own, and still goes out as it was made
            byte[] made = { 0x02, 0xB0, 0xA1, 0xB3 };
            Assert.Equal(made, Util.Str2BytAry(Util.BytAry2Str(made)));
            Assert.Equal(made, Util.Str2BytAry("\u0002가" + Util.BytAry2Str(made[3])));
        }

        [Fact]
        public void IniValuesAreReplacedAndAnEmptyKeyDropsTheSection()
        {
            string path = Path.GetTempFileName();
            try
            {
                Util.SetIniValue("Reader", "Port", "3", path);
                Util.SetIniValue("SignPad", "Port", "4", path);
                Util.SetIniValue("Reader", "Port", "5", path);
                Assert.Equal("5", Util.GetIniValue("Reader", "Port", "0", ref path));
                // Deleting Reader's section must leave SignPad's value untouched. The reads below
                // check both.
                ComMod.Instance.ini_Del("Reader", path);
                Assert.Equal("0", Util.GetIniValue("Reader", "Port", "0", ref path));
                Assert.Equal("4", Util.GetIniValue("SignPad", "Port", "0", ref path));
            }
            finally { File.Delete(path); }
        }
    }
}
