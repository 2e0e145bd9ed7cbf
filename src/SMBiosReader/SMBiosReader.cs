using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SMBiosReader
{
    /// <summary>
    /// BIOS information (type 0).
    /// </summary>
    public class SMBiosReaderType0
    {
        public string BiosVersion { get; }
        public string BIOSReleaseDate { get; }

        public SMBiosReaderType0() : this(SMBiosStructure.ReadFirmwareTable())
        {
        }

        public SMBiosReaderType0(byte[] table)
        {
            SMBiosStructure structure = SMBiosStructure.Find(table, 0);
            BiosVersion = structure.GetString(0x05);
            BIOSReleaseDate = structure.GetString(0x08);
        }
    }

    /// <summary>
    /// System information (type 1).
    /// </summary>
    public class SMBiosReaderType1
    {
        public string ProductName { get; }
        public string SerialNumber { get; }
        public string SkuNumber { get; }

        public SMBiosReaderType1() : this(SMBiosStructure.ReadFirmwareTable())
        {
        }

        public SMBiosReaderType1(byte[] table)
        {
            SMBiosStructure structure = SMBiosStructure.Find(table, 1);
            ProductName = structure.GetString(0x05);
            SerialNumber = structure.GetString(0x07);
            SkuNumber = structure.GetString(0x19);
        }
    }

    /// <summary>
    /// Baseboard information (type 2). The maker writes its keyboard-controller version into the
    /// board's Version string.
    /// </summary>
    public class SMBiosReaderType2
    {
        public string MotherboardId { get; }
        public string KeyboardRevision { get; }

        public SMBiosReaderType2() : this(SMBiosStructure.ReadFirmwareTable())
        {
        }

        public SMBiosReaderType2(byte[] table)
        {
            SMBiosStructure structure = SMBiosStructure.Find(table, 2);
            MotherboardId = structure.GetString(0x05);
            KeyboardRevision = structure.GetString(0x06);
        }
    }

    /// <summary>
    /// Processor information (type 4).
    /// </summary>
    public class SMBiosReaderType4
    {
        public string ProcessorName { get; }

        public SMBiosReaderType4() : this(SMBiosStructure.ReadFirmwareTable())
        {
        }

        public SMBiosReaderType4(byte[] table)
        {
            ProcessorName = SMBiosStructure.Find(table, 4).GetString(0x10).Trim();
        }
    }

    /// <summary>
    /// OEM strings (type 11), each written as TAG#value and ended by ';'.
    /// </summary>
    public class SMBiosReaderType11
    {
        public string BuildId { get; }
        public string FeatureByte { get; }
        public string OSVersion { get; }

        public SMBiosReaderType11() : this(SMBiosStructure.ReadFirmwareTable())
        {
        }

        public SMBiosReaderType11(byte[] table)
        {
            SMBiosStructure structure = SMBiosStructure.Find(table, 11);
            BuildId = structure.GetTaggedValue("BUILDID#");
            FeatureByte = structure.GetTaggedValue("FBYTE#");
            OSVersion = structure.GetTaggedValue("OSVER#");
        }
    }

    /// <summary>
    /// One structure of the SMBIOS table: its formatted part and its strings. A type that the
    /// table lacks is an empty structure, so every string read from it is empty.
    /// </summary>
    internal class SMBiosStructure
    {
        private const uint RSMB = 0x52534D42;
        private const byte EndOfTable = 127;

        private readonly byte[] formatted;
        private readonly List<string> strings;

        [DllImport("kernel32.dll")]
        private static extern uint GetSystemFirmwareTable(uint FirmwareTableProviderSignature, uint FirmwareTableID, byte[] pFirmwareTableBuffer, uint BufferSize);

        private SMBiosStructure(byte[] formatted, List<string> strings)
        {
            this.formatted = formatted;
            this.strings = strings;
        }

        /// <summary>
        /// The raw data starts with an 8-byte header whose last four bytes are the length of the
        /// structure table that follows it.
        /// </summary>
        internal static byte[] ReadFirmwareTable()
        {
            uint size = GetSystemFirmwareTable(RSMB, 0, null, 0);
            byte[] buffer = new byte[size];
            GetSystemFirmwareTable(RSMB, 0, buffer, size);

            byte[] table = new byte[BitConverter.ToInt32(buffer, 4)];
            Array.Copy(buffer, 8, table, 0, table.Length);
            return table;
        }

        /// <summary>
        /// Returns the first structure of the given type, or an empty one where none comes before
        /// the end-of-table structure.
        /// </summary>
        internal static SMBiosStructure Find(byte[] table, byte type)
        {
            int position = 0;
            while (position + 4 <= table.Length && table[position] != EndOfTable)
            {
                int length = table[position + 1];
                int next = position + length;
                List<string> found = new List<string>();
                while (next < table.Length && table[next] != 0)
                {
                    int start = next;
                    while (next < table.Length && table[next] != 0)
                    {
                        next++;
                    }
                    found.Add(Encoding.UTF8.GetString(table, start, next - start));
                    next++;
                }
                // The string set ends in one more NUL; a structure without strings has two.
                next += found.Count == 0 ? 2 : 1;

                if (table[position] == type)
                {
                    byte[] bytes = new byte[length];
                    Array.Copy(table, position, bytes, 0, length);
                    return new SMBiosStructure(bytes, found);
                }
                position = next;
            }
            return new SMBiosStructure(new byte[0], new List<string>());
        }

        /// <summary>
        /// A string field holds a 1-based index into the strings; 0, or a field past the formatted
        /// part, gives an empty string.
        /// </summary>
        internal string GetString(int offset)
        {
            if (offset >= formatted.Length || formatted[offset] == 0 || formatted[offset] > strings.Count)
            {
                return string.Empty;
            }
            return strings[formatted[offset] - 1];
        }

        /// <summary>
        /// The text after the tag up to the ';', or to the end where there is none.
        /// </summary>
        internal string GetTaggedValue(string tag)
        {
            foreach (string item in strings)
            {
                if (item.StartsWith(tag, StringComparison.Ordinal))
                {
                    int end = item.IndexOf(';');
                    return end < 0 ? item.Substring(tag.Length) : item.Substring(tag.Length, end - tag.Length);
                }
            }
            return string.Empty;
        }
    }
}
