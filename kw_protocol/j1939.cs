using System;
using System.Collections.Generic;
using System.Linq;
using can_pipe;

namespace kw_protocol
{
    // J1939 identifier: ID = priority << 26 | PGN << 8 | SA. For a PDU1 PGN (high byte < 0xF0) the
    // low PGN byte is the destination: PGN reads back with low byte 0 and DA holds that byte; for a
    // PDU2 PGN DA reads 0xFF.
    public class can_frame_id
    {
        public byte priority;
        public byte SA;
        uint pgn;
        byte da = 0xFF;

        public can_frame_id() { }

        public can_frame_id(uint id)
        {
            priority = (byte)((id >> 26) & 7);
            PGN = (id >> 8) & 0x3FFFF;
            SA = (byte)id;
        }

        bool pdu1 { get { return ((pgn >> 8) & 0xFF) < 0xF0; } }

        public uint PGN
        {
            get { return pgn; }
            set
            {
                pgn = value & 0x3FFFF;
                if (pdu1) { da = (byte)pgn; pgn &= 0x3FF00; }
            }
        }

        public byte DA
        {
            get { return pdu1 ? da : (byte)0xFF; }
            set { da = value; }
        }

        public uint ID
        {
            get { return (uint)(priority & 7) << 26 | (pgn | (pdu1 ? da : 0u)) << 8 | SA; }
        }

        public string DataToString()
        {
            return string.Format("Приоритет: {0} PGN: {1:X4} ({1}) DA: {2:X2} SA: {3:X2}", priority, PGN, DA, SA);
        }
    }

    static class le
    {
        public static uint read(byte[] data, int at, int count)
        {
            uint value = 0;
            for (int i = count - 1; i >= 0; i--) value = value << 8 | data[at + i];
            return value;
        }

        public static byte[] bytes(long value, int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++) result[i] = (byte)(value >> (8 * i));
            return result;
        }
    }

    // Request, PGN 59904: the requested PGN, 3 bytes little-endian.
    public class sys_request
    {
        public uint pgn;

        public sys_request() { }

        public sys_request(byte[] data) { pgn = le.read(data, 0, 3); }

        public byte[] data { get { return le.bytes(pgn, 3); } }

        public string DataToString() { return string.Format(" Запрос PGN: {0:X4} ({0})", pgn); }
    }

    // Acknowledgment, PGN 59392: control (0 ACK, 1 NACK, 2 access denied, 3 busy), group function,
    // 0xFF 0xFF, address, PGN 3 bytes LE.
    public class sys_ack
    {
        static readonly string[] controls = { "ACK", "NACK", "доступ запрещён", "занят" };
        readonly byte[] bytes;

        public sys_ack(byte[] data) { bytes = data; }

        public string DataToString()
        {
            string control = bytes[0] < controls.Length ? controls[bytes[0]] : bytes[0].ToString();
            return string.Format(" Подтверждение: {0} группа: {1} адрес: {2:X2} PGN: {3:X4}", control, bytes[1], bytes[4], le.read(bytes, 5, 3));
        }
    }

    // TP.CM, PGN 60416: control (16 RTS, 17 CTS, 19 end of message ACK, 32 BAM, 255 abort), total size
    // 2 bytes LE, number of packets, 0xFF (or max packets), PGN 3 bytes LE.
    public class sys_tp_cm
    {
        public const byte BAM = 32;
        readonly byte[] bytes;

        public sys_tp_cm(byte[] data) { bytes = data; }

        public string DataToString()
        {
            return string.Format(" TP.CM управление: {0} размер: {1} пакетов: {2} PGN: {3:X4}", bytes[0], le.read(bytes, 1, 2), bytes[3], le.read(bytes, 5, 3));
        }
    }

    // TP.DT, PGN 60160: sequence number 1..n, then 7 data bytes, the last packet padded with 0xFF.
    public class sys_tp_dt
    {
        public byte pkg_number;

        public sys_tp_dt(byte[] data) { pkg_number = data[0]; }

        public string DataToString() { return " TP.DT пакет: " + pkg_number; }
    }

    // A message cut for the bus: one BAM TP.CM to DA 0xFF, then the TP.DT frames.
    public class sys_fragmentation_data
    {
        public can_frame[] frames;

        public sys_fragmentation_data(uint pgn, byte sa, byte[] data)
        {
            int packets = (data.Length + 6) / 7;
            List<can_frame> list = new List<can_frame>();
            byte[] cm = new byte[] { sys_tp_cm.BAM, (byte)data.Length, (byte)(data.Length >> 8), (byte)packets, 0xFF }
                .Concat(le.bytes(pgn, 3)).ToArray();
            list.Add(frame(60416, sa, cm));
            for (int n = 0; n < packets; n++)
            {
                byte[] dt = Enumerable.Repeat((byte)0xFF, 8).ToArray();
                dt[0] = (byte)(n + 1);
                Array.Copy(data, n * 7, dt, 1, Math.Min(7, data.Length - n * 7));
                list.Add(frame(60160, sa, dt));
            }
            frames = list.ToArray();
        }

        static can_frame frame(uint pgn, byte sa, byte[] data)
        {
            can_frame_id id = new can_frame_id();
            id.priority = 7;
            id.PGN = pgn;
            id.DA = 0xFF;
            id.SA = sa;
            can_frame result = new can_frame();
            result.id = id.ID;
            result.data = data;
            return result;
        }
    }

    // The bytes gathered from TP.DT packets; `chunk += tp_dt_data` appends bytes 1..7 of one packet.
    public class sys_chunk
    {
        internal readonly List<byte> bytes = new List<byte>();

        public static sys_chunk operator +(sys_chunk chunk, byte[] tp_dt_data)
        {
            chunk.bytes.AddRange(tp_dt_data.Skip(1).Take(7));
            return chunk;
        }
    }

    // A transfer announced by a TP.CM frame: its PGN, packet count and size, and the packets so far.
    public class sys_assembl_data
    {
        public uint pgn;
        public byte pkg_numbers;
        readonly int size;
        public sys_chunk chunk = new sys_chunk();

        public sys_assembl_data(can_frame tp_cm_frame)
        {
            size = (int)le.read(tp_cm_frame.data, 1, 2);
            pkg_numbers = tp_cm_frame.data[3];
            pgn = le.read(tp_cm_frame.data, 5, 3);
        }

        public byte[] assembly_data { get { return chunk.bytes.Take(size).ToArray(); } }
    }
}
