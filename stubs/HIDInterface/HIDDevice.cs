// Stand-in for the USB HID library (namespace HIDInterface) and for the animal-ID reader behind it,
// neither of which is here. It lists one reader (VID 0x28E9, PID 0x028B) and answers each 64-byte
// report the program writes from state kept in memory for the whole run. It has no radio: its
// stored tags come from ReaderTags.txt in the working directory, when that file exists, one tag a
// line "type,mark,card,time" (type 1 FDX-B, 2 EMID, 3 HDX; mark 0-9; card up to 16 characters;
// time up to 19).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HIDInterface
{
    public class HIDDevice
    {
        public struct interfaceDetails
        {
            public ushort VID;
            public ushort PID;
            public int serialNumber;
        }

        static readonly byte[] OK = { 0x4F, 0x4B };
        static readonly byte[] factory = { 1, 0, 0, 1, 1, 0, 0, 1, 0, 0, 0 };

        /// <summary>
        /// Each write command and the read command that returns what it stored.
        /// </summary>
        static readonly Dictionary<byte, byte> writes = new Dictionary<byte, byte>
        {
            { 0x05, 0x05 }, { 0x0A, 0x09 }, { 0x0E, 0x0D }, { 0x10, 0x0F }, { 0x17, 0x18 }, { 0x1B, 0x1A },
            { 0x1E, 0x1F }, { 0x20, 0x21 }, { 0x22, 0x23 }, { 0x24, 0x25 }, { 0x27, 0x26 },
        };

        /// <summary>
        /// The reader's values, under the command that reads them.
        /// </summary>
        static readonly Dictionary<byte, byte[]> values = new Dictionary<byte, byte[]>
        {
            { 0x05, new byte[4] }, { 0x09, (byte[])factory.Clone() }, { 0x0D, new byte[1] }, { 0x0F, new byte[15] },
            { 0x18, Encoding.ASCII.GetBytes("0000000000000000001") }, { 0x1A, Encoding.ASCII.GetBytes("AnimalID") },
            { 0x1C, Encoding.ASCII.GetBytes("0C1A2B3C4D5E") }, { 0x1F, new byte[0] }, { 0x21, new byte[0] },
            { 0x23, new byte[0] }, { 0x25, new byte[0] }, { 0x26, new byte[3] },
        };

        static readonly List<byte[]> stored = LoadTags("ReaderTags.txt");
        static readonly List<byte[]> compared = new List<byte[]>();
        static readonly Dictionary<byte, byte[]> files = new Dictionary<byte, byte[]>();
        static byte[] receiving = new byte[0];
        static byte receiving_type;

        byte[] reply;

        public static interfaceDetails[] getConnectedDevices()
        {
            return new interfaceDetails[] { new interfaceDetails { VID = 0x28E9, PID = 0x028B } };
        }

        public HIDDevice(ushort vid, ushort pid, ushort serialNumber, bool useAsyncReads)
        {
        }

        /// <summary>
        /// Takes a report (0x03, command, length, payload) and works out the reader's reply.
        /// </summary>
        public void write(byte[] report)
        {
            byte comm = report[1];
            byte[] data = new byte[report[2]];
            Array.Copy(report, 3, data, 0, data.Length);
            byte read;
            byte[] file;
            if (writes.TryGetValue(comm, out read))
            {
                int size = read == 0x0F ? 15 : read == 0x18 ? 19 : 0;
                if (data.Length < size)
                    Array.Resize(ref data, size);
                values[read] = data;
                Reply(comm, OK);
                return;
            }
            switch (comm)
            {
                case 0x00:
                case 0x16:
                    Reply(comm, OK);
                    break;
                case 0x03:
                    Reply(comm, Count(stored));
                    break;
                case 0x08:
                    Reply(comm, Count(compared));
                    break;
                case 0x02:
                    Reply(comm, Record(stored, data));
                    break;
                case 0x06:
                    Reply(comm, Record(compared, data));
                    break;
                case 0x04:
                    stored.Clear();
                    Reply(comm, OK);
                    break;
                case 0x07:
                    compared.Clear();
                    Reply(comm, OK);
                    break;
                case 0x1D:
                    int index = (data[0] << 8) | data[1];
                    byte[] record = new byte[38];
                    Array.Copy(data, 2, record, 0, 38);
                    if (index < compared.Count) compared[index] = record; else compared.Add(record);
                    Reply(comm, OK);
                    break;
                case 0x19:
                    values[0x09] = (byte[])factory.Clone();
                    Reply(comm, OK);
                    break;
                case 0x11:
                    receiving_type = data[0];
                    receiving = new byte[(data[1] << 24) | (data[2] << 16) | (data[3] << 8) | data[4]];
                    Reply(comm, OK);
                    break;
                case 0x12:
                    Array.Copy(data, 3, receiving, ((data[1] << 8) | data[2]) * 58, data.Length - 3);
                    Reply(comm, OK);
                    break;
                case 0x13:
                    files[receiving_type] = receiving;
                    Reply(comm, OK);
                    break;
                case 0x14:
                    file = files.TryGetValue(data[0], out file) ? file : new byte[0];
                    Reply(comm, new byte[] { (byte)(file.Length >> 24), (byte)(file.Length >> 16), (byte)(file.Length >> 8), (byte)file.Length });
                    break;
                case 0x15:
                    file = files.TryGetValue(data[0], out file) ? file : new byte[0];
                    int offset = ((data[1] << 8) | data[2]) * 58;
                    byte[] packet = new byte[Math.Max(0, Math.Min(58, file.Length - offset))];
                    Array.Copy(file, Math.Min(offset, file.Length), packet, 0, packet.Length);
                    Reply(comm, packet);
                    break;
                default:
                    byte[] value;
                    if (values.TryGetValue(comm, out value))
                        Reply(comm, value);
                    break;
            }
        }

        /// <summary>
        /// The waiting reply (0x04, command, length, data), or a report of zeros when none waits.
        /// </summary>
        public byte[] read()
        {
            byte[] report = reply ?? new byte[64];
            reply = null;
            return report;
        }

        public void close()
        {
        }

        void Reply(byte comm, byte[] data)
        {
            reply = new byte[64];
            reply[0] = 0x04;
            reply[1] = comm;
            reply[2] = (byte)data.Length;
            Array.Copy(data, 0, reply, 3, data.Length);
        }

        static byte[] Count(List<byte[]> records)
        {
            return new byte[] { (byte)(records.Count >> 8), (byte)records.Count };
        }

        /// <summary>
        /// The record at the big-endian index of the payload, or no data when out of range.
        /// </summary>
        static byte[] Record(List<byte[]> records, byte[] data)
        {
            int index = (data[0] << 8) | data[1];
            return index < records.Count ? records[index] : new byte[0];
        }

        /// <summary>
        /// Records of 38 bytes: type, mark, encryption 0, 16 card bytes, 19 time bytes.
        /// </summary>
        static List<byte[]> LoadTags(string path)
        {
            List<byte[]> tags = new List<byte[]>();
            if (!File.Exists(path))
                return tags;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split(new[] { ',' }, 4);
                if (fields.Length < 4)
                    continue;
                byte[] record = new byte[38];
                record[0] = byte.Parse(fields[0].Trim());
                record[1] = byte.Parse(fields[1].Trim());
                string card = fields[2].Trim(), time = fields[3].Trim();
                Encoding.ASCII.GetBytes(card, 0, Math.Min(16, card.Length), record, 3);
                Encoding.ASCII.GetBytes(time, 0, Math.Min(19, time.Length), record, 19);
                tags.Add(record);
            }
            return tags;
        }
    }
}
