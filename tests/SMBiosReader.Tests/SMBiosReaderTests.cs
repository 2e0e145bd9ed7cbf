/*
 * Builds SMBIOS tables in memory as byte sequences and passes them to each reader's table
 * constructor, so no firmware call is made. Structure assembles one structure; the tests
 * concatenate several, close them with EndOfTable, and check the values read, the empty-string
 * cases, and tagged OEM values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SMBiosReader;
using Xunit;

namespace SMBiosReader.Tests
{
    public class SMBiosReaderTests
    {
        /// <summary>
        /// One structure: a formatted part of the given length whose string fields at the given
        /// offsets point to the strings in order, then the strings.
        /// </summary>
        private static IEnumerable<byte> Structure(byte type, byte length, int[] offsets, params string[] strings)
        {
            byte[] formatted = new byte[length];
            formatted[0] = type;
            formatted[1] = length;
            for (int i = 0; i < offsets.Length; i++)
            {
                // Each listed offset gets the 1-based index i + 1: offsets {0x04, 0x05, 0x08} hold
                // 1, 2 and 3, pointing at the first, second and third strings.
                formatted[offsets[i]] = (byte)(i + 1);
            }
            IEnumerable<byte> text = strings.SelectMany(s => Encoding.ASCII.GetBytes(s + "\0"));
            // A structure without strings ends in two NULs, which is the case Find skips two bytes
            // for.
            return formatted.Concat(text).Concat(strings.Length == 0 ? new byte[] { 0, 0 } : new byte[] { 0 });
        }

        /// <summary>
        /// Type 127 stops Find's scan, so anything placed after it is never reached.
        /// </summary>
        private static readonly IEnumerable<byte> EndOfTable = Structure(127, 4, new int[0]);

        [Fact]
        public void ReadsEveryValueTheWindowShows()
        {
            // The stringless type 32 comes first, so Find must step over a double-NUL terminator
            // before it reaches type 0.
            byte[] table = Structure(32, 0x0B, new int[0])
                .Concat(Structure(0, 0x18, new[] { 0x04, 0x05, 0x08 }, "Contoso Ltd.", "T76 Ver. 01.12.00", "03/04/2024"))
                .Concat(Structure(1, 0x1B, new[] { 0x04, 0x05, 0x06, 0x07, 0x19 }, "Contoso Ltd.", "Contoso Notebook 14", "SBKPF", "5CD3451X7Q", "8A1B2PA#ABA"))
                .Concat(Structure(2, 0x0F, new[] { 0x04, 0x05, 0x06 }, "Contoso Ltd.", "8B41", "KBC Version 41.30.00"))
                .Concat(Structure(4, 0x30, new[] { 0x04, 0x07, 0x10 }, "CPU0", "Intel(R) Corporation", "13th Gen Intel(R) Core(TM) i7-1355U   "))
                .Concat(Structure(11, 0x05, new int[0], "FBYTE#3X47676J6S6b7M7R7W;", "ABS 70/71 79 7A 7B 7C", "OSVER#WIN11;", "BUILDID#23WWABCD601#SABA#DABA;"))
                .Concat(EndOfTable)
                .ToArray();

            SMBiosReaderType0 t0 = new SMBiosReaderType0(table);
            Assert.Equal("T76 Ver. 01.12.00", t0.BiosVersion);
            Assert.Equal("03/04/2024", t0.BIOSReleaseDate);

            SMBiosReaderType1 t1 = new SMBiosReaderType1(table);
            Assert.Equal("Contoso Notebook 14", t1.ProductName);
            Assert.Equal("5CD3451X7Q", t1.SerialNumber);
            Assert.Equal("8A1B2PA#ABA", t1.SkuNumber);

            SMBiosReaderType2 t2 = new SMBiosReaderType2(table);
            Assert.Equal("8B41", t2.MotherboardId);
            Assert.Equal("KBC Version 41.30.00", t2.KeyboardRevision);

            // The type 4 reader trims the trailing spaces of the processor string.
            Assert.Equal("13th Gen Intel(R) Core(TM) i7-1355U", new SMBiosReaderType4(table).ProcessorName);

            SMBiosReaderType11 t11 = new SMBiosReaderType11(table);
            Assert.Equal("23WWABCD601#SABA#DABA", t11.BuildId);
            Assert.Equal("3X47676J6S6b7M7R7W", t11.FeatureByte);
            Assert.Equal("WIN11", t11.OSVersion);
        }

        [Fact]
        public void AbsentTypeIndexZeroAndShortStructureGiveEmptyStrings()
        {
            // Type 1 of SMBIOS 2.0 ends before the SKU field; type 0 names no release date.
            byte[] table = Structure(0, 0x12, new[] { 0x05 }, "T76 Ver. 01.12.00")
                .Concat(Structure(1, 0x08, new[] { 0x05, 0x07 }, "Contoso Notebook 14", "5CD3451X7Q"))
                .Concat(EndOfTable)
                .Concat(Structure(4, 0x30, new[] { 0x10 }, "After the end"))
                .ToArray();

            // Offset 0x08 was never set, so its index is 0 and GetString returns empty.
            Assert.Equal("", new SMBiosReaderType0(table).BIOSReleaseDate);
            SMBiosReaderType1 t1 = new SMBiosReaderType1(table);
            Assert.Equal("5CD3451X7Q", t1.SerialNumber);
            // The length of 0x08 puts offset 0x19 past the formatted part.
            Assert.Equal("", t1.SkuNumber);
            // The table has no type 2, so Find returns the empty structure.
            Assert.Equal("", new SMBiosReaderType2(table).MotherboardId);
            Assert.Equal("", new SMBiosReaderType4(table).ProcessorName);
            Assert.Equal("", new SMBiosReaderType11(table).BuildId);
        }

        [Fact]
        public void TaggedValueWithoutSemicolonRunsToTheEnd()
        {
            byte[] table = Structure(11, 0x05, new int[0], "OSVER#WIN10").Concat(EndOfTable).ToArray();

            // With no ';' the value runs from the tag to the end of the string.
            Assert.Equal("WIN10", new SMBiosReaderType11(table).OSVersion);
        }
    }
}
