using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace kw_protocol
{
    // Common base of the payloads made of plain fields: the public fields of the class go out in
    // declaration order, little-endian, after the head (the type byte of a property frame), and a
    // single frame is padded to 8 bytes with 0xFF. Widths: float a signed 16-bit count of tenths
    // (230.5 -> 2305), int signed 16 bits, ushort 2, uint 4, byte, bool (1 = true) and enums 1,
    // byte[] (an IP address) 4. Where wide is set (setpoint values) a float is a 4-byte IEEE float
    // and an int 4 bytes.
    public abstract class prop_fields
    {
        protected byte[] head = new byte[0];

        protected virtual bool wide { get { return false; } }

        FieldInfo[] fields
        {
            get { return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray(); }
        }

        public byte[] data
        {
            get
            {
                List<byte> bytes = new List<byte>(head);
                foreach (FieldInfo field in fields) bytes.AddRange(encode(field.GetValue(this)));
                while (bytes.Count < 8) bytes.Add(0xFF);
                return bytes.ToArray();
            }
        }

        // Fills the fields from a frame's data, the reverse of data.
        protected void read(byte[] frame_data, int head_length)
        {
            head = frame_data.Take(head_length).ToArray();
            int at = head_length;
            foreach (FieldInfo field in fields) field.SetValue(this, decode(field.FieldType, frame_data, ref at));
        }

        // Decodes this payload's own data back to values.
        public string DataToString()
        {
            byte[] bytes = data;
            int at = head.Length;
            string s = "";
            foreach (FieldInfo field in fields)
            {
                object value = decode(field.FieldType, bytes, ref at);
                byte[] ip = value as byte[];
                s += " " + field.Name + ": " + (ip != null ? string.Join(".", ip) : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return s;
        }

        byte[] encode(object value)
        {
            if (value is float)
                return wide ? BitConverter.GetBytes((float)value) : le.bytes((long)Math.Round((float)value * 10), 2);
            if (value is int) return le.bytes((int)value, wide ? 4 : 2);
            if (value is ushort) return le.bytes((ushort)value, 2);
            if (value is uint) return le.bytes((uint)value, 4);
            if (value is byte[]) return (byte[])value;
            if (value is bool) return new byte[] { (byte)((bool)value ? 1 : 0) };
            return new byte[] { Convert.ToByte(value) };
        }

        object decode(Type type, byte[] bytes, ref int at)
        {
            bool number = type == typeof(float) || type == typeof(int);
            int width = type == typeof(uint) || type == typeof(byte[]) || wide && number ? 4
                : number || type == typeof(ushort) ? 2 : 1;
            uint raw = le.read(bytes, at, width);
            at += width;
            if (type == typeof(float)) return wide ? BitConverter.ToSingle(bytes, at - 4) : (short)raw / 10f;
            if (type == typeof(int)) return wide ? (int)raw : (short)raw;
            if (type == typeof(ushort)) return (ushort)raw;
            if (type == typeof(uint)) return raw;
            if (type == typeof(byte[])) return bytes.Skip(at - 4).Take(4).ToArray();
            if (type == typeof(bool)) return raw != 0;
            if (type.IsEnum) return Enum.ToObject(type, raw);
            return (byte)raw;
        }
    }
}
