using System;
using System.Linq;
using System.Text;

namespace kw_protocol
{
    // FF00: a 64-bit field, bit n set for alarm n.
    public class prop_fault_status
    {
        ulong status;

        public void set_fault_status(ENUM_ALARM_NAME alarm, bool on)
        {
            ulong bit = 1UL << (int)alarm;
            status = on ? status | bit : status & ~bit;
        }

        public byte[] data { get { return le.bytes((long)status, 8); } }

        public string DataToString()
        {
            ulong bits = BitConverter.ToUInt64(data, 0);
            var alarms = Enum.GetValues(typeof(ENUM_ALARM_NAME)).Cast<ENUM_ALARM_NAME>().Where(a => (bits >> (int)a & 1) == 1);
            return " Аварии: " + (alarms.Any() ? string.Join(", ", alarms) : "нет");
        }
    }

    // FEE6: the J1939 time/date: seconds x4, minutes, hours, month, day x4, year - 1985, local minute
    // offset + 125, local hour offset + 125. The time goes out as given; a UTC time has offset 0.
    public class prop_date_time
    {
        public byte[] data;

        public prop_date_time(DateTime time)
        {
            TimeSpan offset = time.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(time);
            data = new byte[] { (byte)(time.Second * 4), (byte)time.Minute, (byte)time.Hour, (byte)time.Month,
                (byte)(time.Day * 4), (byte)(time.Year - 1985), (byte)(offset.Minutes + 125), (byte)(offset.Hours + 125) };
        }

        public string DataToString()
        {
            return string.Format(" {0:00}.{1:00}.{2} {3:00}:{4:00}:{5:00} UTC{6:+0;-0}:{7:00}", data[4] / 4, data[3], data[5] + 1985,
                data[2], data[1], data[0] / 4, data[7] - 125, Math.Abs(data[6] - 125));
        }
    }

    // FF70: ip 4 bytes, mask 4 bytes.
    public class prop_kip6_ip_mask : prop_fields
    {
        public byte[] ip_adr;
        public byte[] ip_mask;
    }

    // FF71: gate 4 bytes, type 1.
    public class prop_kip6_gate_type : prop_fields
    {
        public byte[] ip_gate;
        public bool ip_type;
    }

    // FF72 and property 0x0D: 0x0D, address, baud code.
    public class prop_kip6_mb_settings : prop_fields
    {
        public byte mb_adr;
        public ENUM_MB_BAUD mb_baud;

        public prop_kip6_mb_settings() { head = new byte[] { 0x0D }; }

        public prop_kip6_mb_settings(byte[] data) { read(data, 1); }
    }

    // FF73: in_1..in_5, out_1..out_5 as 4-bit codes, two a byte, low nibble first (in_1|in_2,
    // in_3|in_4, in_5|out_1, out_2|out_3, out_4|out_5), then battery_percent_as_low.
    public class prop_kip6_dry_settings
    {
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_1, in_2, in_3, in_4, in_5;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_1, out_2, out_3, out_4, out_5;
        public byte battery_percent_as_low;

        public byte[] data
        {
            get
            {
                int[] codes = { (int)in_1, (int)in_2, (int)in_3, (int)in_4, (int)in_5, (int)out_1, (int)out_2, (int)out_3, (int)out_4, (int)out_5 };
                byte[] bytes = Enumerable.Repeat((byte)0xFF, 8).ToArray();
                for (int i = 0; i < 5; i++) bytes[i] = (byte)(codes[2 * i] & 0xF | (codes[2 * i + 1] & 0xF) << 4);
                bytes[5] = battery_percent_as_low;
                return bytes;
            }
        }

        static int[] nibbles(byte[] bytes, int at)
        {
            return Enumerable.Range(0, 10).Select(i => bytes[at + i / 2] >> (4 * (i % 2)) & 0xF).ToArray();
        }

        protected void read(byte[] bytes, int at)
        {
            int[] codes = nibbles(bytes, at);
            in_1 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)codes[0];
            in_2 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)codes[1];
            in_3 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)codes[2];
            in_4 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)codes[3];
            in_5 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)codes[4];
            out_1 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)codes[5];
            out_2 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)codes[6];
            out_3 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)codes[7];
            out_4 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)codes[8];
            out_5 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)codes[9];
            battery_percent_as_low = bytes[at + 5];
        }

        public string DataToString()
        {
            byte[] bytes = data;
            int[] codes = nibbles(bytes, 0);
            return " Входы: " + string.Join(", ", codes.Take(5).Select(c => (ENUM_DRY_CONTACT_INPUT_FUNCTION)c))
                + " Выходы: " + string.Join(", ", codes.Skip(5).Select(c => (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)c))
                + " Низкий заряд, %: " + bytes[5];
        }
    }

    // Property frames of PGN 61184 from the display: byte 0 is the property type, the value follows.
    // 0x0E dry contacts: the FF73 bytes.
    public class prop_kip6_write_dry_settings : prop_kip6_dry_settings
    {
        public prop_kip6_write_dry_settings(byte[] data) { read(data, 1); }
    }

    // 0x01 switch to mode: mode.
    public class prop_switch_to_mode : prop_fields
    {
        public ENUM_MODE mode;

        public prop_switch_to_mode(byte[] data) { read(data, 1); }
    }

    // 0x02 write setpoint: setpoint number, value as a 4-byte IEEE float.
    public class prop_write_setpoint : prop_fields
    {
        public ENUM_SETPOINT_NAME setpoint_name;
        public float setpoint_value;

        protected override bool wide { get { return true; } }

        public prop_write_setpoint(byte[] data) { read(data, 1); }
    }

    // 0x09 IP, 0x0A mask, 0x0B gateway: 4 bytes.
    public class prop_kip6_write_ip_setting : prop_fields
    {
        public byte[] ip;

        public prop_kip6_write_ip_setting(byte[] data) { read(data, 1); }
    }

    // 0x0C IP type: 1 byte.
    public class prop_kip6_write_ip_type : prop_fields
    {
        public bool ip_type;

        public prop_kip6_write_ip_type(byte[] data) { read(data, 1); }
    }

    // 0x0F date and time: seconds, minutes, hours, day, month, year - 2000.
    public class prop_kip6_write_date_time
    {
        readonly byte[] bytes;

        public prop_kip6_write_date_time(byte[] data) { bytes = data; }

        public string DataToString()
        {
            return string.Format(" {0:00}.{1:00}.{2} {3:00}:{4:00}:{5:00}", bytes[4], bytes[5], bytes[6] + 2000, bytes[3], bytes[2], bytes[1]);
        }
    }

    // 0x03 password: seven bytes, the successive states of an 8-bit Galois LFSR for the polynomial
    // x^8+x^4+x^3+x^2+1 (shift left, xor 0x1D on carry) from seed 0xFF, the first after one step.
    public class prop_psw
    {
        public byte[] data
        {
            get
            {
                byte[] bytes = new byte[8];
                bytes[0] = 0x03;
                int state = 0xFF;
                for (int i = 1; i < 8; i++)
                {
                    state <<= 1;
                    if (state > 0xFF) state = (state ^ 0x1D) & 0xFF;
                    bytes[i] = (byte)state;
                }
                return bytes;
            }
        }

        public string DataToString() { return " Пароль: " + BitConverter.ToString(data, 1); }
    }

    // 0x04..0x08 ID card part (ENUM_ID_CARD_PART): seven ASCII bytes.
    public class prop_write_id_card
    {
        readonly ENUM_ID_CARD_PART part;
        public byte[] payload = new byte[0];

        public prop_write_id_card(ENUM_ID_CARD_PART part) { this.part = part; }

        public byte[] data
        {
            get { return new[] { (byte)part }.Concat(payload).Concat(Enumerable.Repeat((byte)0xFF, 7)).Take(8).ToArray(); }
        }

        public string DataToString() { return " " + part + ": " + Encoding.ASCII.GetString(data, 1, 7); }
    }
}
