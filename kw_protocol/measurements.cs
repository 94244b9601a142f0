/*
 * Declares the plain-field payloads of the measurement frames. None of them sets head, so
 * prop_fields writes the fields from byte 0 and pads the frame to 8 bytes with 0xFF. Field order
 * and C# type are the wire layout: reordering fields moves bytes, and changing a type changes its
 * width.
 */
namespace kw_protocol
{
    // Measurement frames FF01...FF36, fields in the order that the Form1 sender assigns them (see prop_fields).
    public class prop_in_voltage : prop_fields
    {
        /// <summary>
        /// A float goes out as signed tenths in 2 bytes, so it holds -3276.8 to 3276.7. With v_rms
        /// 230.5, mode 1, button 1 and shift 120 the frame is 01 09 01 01 78 00 FF FF: 2305 =
        /// 0x0901 low byte first, then the two single bytes, then 120 = 0x0078, then two bytes of
        /// padding.
        /// </summary>
        public float v_rms_phase_a;
        public byte pm_working_mode;
        public byte on_off_button_status;
        public ushort phase_shift_a;
    }

    public class prop_in_current : prop_fields
    {
        public float i_rms_phase_a;
        public ushort power_rms_in;
    }

    public class prop_in_frequency : prop_fields
    {
        public float freq_phase_a;
    }

    public class prop_out_voltage : prop_fields
    {
        public float v_rms_phase_a;
        public ushort power_rms_out;
        public byte power_percent_out;
    }

    public class prop_out_current : prop_fields
    {
        public float i_rms_phase_a;
    }

    public class prop_out_frequency : prop_fields
    {
        public float freq_phase_a;
        public byte out_power_source;
        public byte out_lines_number;
        public byte test_result;
    }

    public class prop_out_phase_shift : prop_fields
    {
        public ushort phase_shift_a;
    }

    public class prop_bypass_voltage : prop_fields
    {
        public float v_rms_phase_a;
        public ushort power_rms_bypass;
    }

    public class prop_bypass_current : prop_fields
    {
        public float i_rms_phase_a;
    }

    public class prop_bypass_frequency : prop_fields
    {
        public float freq_phase_a;
        public byte bypass_lines_number;
    }

    public class prop_middle_voltage : prop_fields
    {
        public float v_positive;
        public float v_negative;
        public ushort curret_phase_shift_a;
    }

    public class prop_inverter_current : prop_fields
    {
        public float i_rms_phase_a;
    }

    public class prop_inverter_voltage : prop_fields
    {
        public float v_rms_phase_a;
    }

    public class prop_battery_voltage : prop_fields
    {
        /// <summary>
        /// Four 2-byte floats fill all 8 bytes, so this frame has no padding.
        /// </summary>
        public float v_battery;
        public float i_battery;
        public float v_charger;
        public float i_charger;
    }

    public class prop_battery_status : prop_fields
    {
        public byte charge_percent;
        public uint remaining_time;
        public ushort working_time;
        public byte battery_status;
    }

    public class prop_modules_temperature : prop_fields
    {
        /// <summary>
        /// An int goes out as signed 16 bits here, so -5 becomes FB FF.
        /// </summary>
        public int kkm_cooler_temp;
        public int into_box_air_temp;
        public int battery_temp;
        public int inverter_temp;
    }

    public class prop_fun_speed : prop_fields
    {
        public ushort fun_1_speed;
        public ushort fun_2_speed;
    }
}
