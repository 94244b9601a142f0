namespace kw_protocol
{
    // Setpoints, PGN 65344, sent fragmented: the fields in setpoint-number order, each at its C#
    // type's width (float a 4-byte IEEE float, int 4, ushort 2, byte 1).
    public class prop_read_setpoints : prop_fields
    {
        protected override bool wide { get { return true; } }

        public float out_v_setpoint;                           // 01h
        public float out_v_mesured_setpoint;                   // 02h
        public float out_v_calibration_factor;                 // 03h
        public float out_v_deviation_percent_setpoint;         // 04h
        public float out_i_setpoint;                           // 05h
        public float out_i_mesured_phase_a_setpoint;           // 06h
        public float out_i_calibration_factor_phase_a;         // 09h
        public float out_frequency_setpoint;                   // 0Ch
        public float out_freq_dev_percent_setpoint;            // 0Dh
        public float out_v_max_cos_setpoint;                   // 0Eh
        public ushort out_va_setpoint;                         // 0Fh
        public ushort time_exceed_100_percent_out_power;       // 10h
        public byte level_1_percent_out_va_setpoint;           // 11h
        public ushort time_exceed_1_level_out_power;           // 12h
        public byte level_2_percent_out_va_setpoint;           // 13h
        public ushort time_exceed_2_level_out_power;           // 14h
        public float max_peak_out_i_setpoint;                  // 15h
        public float bypass_mode_short_circut_setpoint;        // 16h
        public int max_temp_kkm_cooler_setpoint;               // 17h
        public int max_temp_inverter_cooler_setpoint;          // 18h
        public int max_temp_battery_cooler_setpoint;           // 19h
        public int max_temp_air_setpoint;                      // 1Ah
        public float min_v_battery_setpoint;                   // 1Bh
        public float max_v_battery_setpoint;                   // 1Ch
        public float v_battery_mesured_setpoint;               // 1Dh
        public float temp_battery_k_setpoint;                  // 1Eh
        public float max_i_discharge_battery_setpoint;         // 1Fh
        public float max_i_charge_battery_setpoint;            // 20h
        public float min_i_charge_battery_setpoint;            // 21h
        public float battery_v_cycle_mode_setpoint;            // 22h
        public float battery_v_buffer_mode_setpoint;           // 23h
        public float i_charge_battery_mesured_setpoint;        // 24h
        public float fractional_factor_batt_i_charge_setpoint; // 25h
        public float battery_v_mesured_setpoint;               // 26h
        public float fractional_factor_batt_u_setpoint;        // 27h
        public float nominal_battery_capacity_setpoint;        // 28h
        public float in_v_hi_level_setpoint;                   // 29h
        public float in_v_low_level_setpoint;                  // 2Ah
        public byte unbalance_factor_in_v_setpoint;            // 2Bh
        public float in_i_max_setpoint;                        // 2Ch
        public byte unbalance_factor_in_i_setpoint;            // 2Dh
        public byte in_frequency_max_setpoint;                 // 2Eh
        public byte in_frequency_min_setpoint;                 // 2Fh
        public float middle_v_setpoint;                        // 30h
        public ushort max_speed_fun_1_setpoint;                // 31h
        public ushort max_speed_fun_2_setpoint;                // 32h
        public byte operating_mode_after_power_on_setpoint;    // 39h
        public byte operating_mode_after_emergency_setpoint;   // 3Ah
        public byte in_power_line_synchronization_setpoint;    // 3Bh
        public ushort battery_time_as_low_battery_setpoint;    // 3Ch
    }
}
