/*
 * Checks how property payloads pack named values into bytes and print them back. It covers scaled
 * measurements, alarm bits, packed dry-contact nibbles, setpoint and Modbus frames, J1939 date and
 * time, and a long setpoint block at fixed offsets.
 */
using System;
using System.Linq;
using kw_protocol;
using Xunit;

public class payload_tests
{
    [Fact]
    public void measurement_packs_tenths_and_prints_them_back()
    {
        prop_middle_voltage middle = new prop_middle_voltage();
        middle.v_positive = 380.5f;
        middle.v_negative = -12.3f;
        middle.curret_phase_shift_a = 120;

        // Values are stored as little-endian 16-bit tenths: 380.5 becomes 3805 (DD 0E), -12.3
        // becomes -123 (85 FF) and 120 becomes 78 00. The unused tail stays 0xFF.
        Assert.Equal(new byte[] { 0xDD, 0x0E, 0x85, 0xFF, 0x78, 0x00, 0xFF, 0xFF }, middle.data);
        Assert.Equal(" v_positive: 380.5 v_negative: -12.3 curret_phase_shift_a: 120", middle.DataToString());
    }

    [Fact]
    public void alarm_sets_and_clears_its_bit()
    {
        prop_fault_status status = new prop_fault_status();
        status.set_fault_status(ENUM_ALARM_NAME.Перегрузка, true);
        status.set_fault_status(ENUM_ALARM_NAME.Низкий_заряд_батареи, true);
        status.set_fault_status(ENUM_ALARM_NAME.Перегрузка, false);

        // Clearing Перегрузка leaves the other alarm's bit (bit 2 of byte 0) set, and the text
        // lists only alarms whose bit is set.
        Assert.Equal(new byte[] { 0x04, 0, 0, 0, 0, 0, 0, 0 }, status.data);
        Assert.Equal(" Аварии: Низкий_заряд_батареи", status.DataToString());
    }

    [Fact]
    public void dry_settings_read_back_from_a_property_frame()
    {
        prop_kip6_dry_settings sent = new prop_kip6_dry_settings();
        sent.in_1 = ENUM_DRY_CONTACT_INPUT_FUNCTION.Аварийное_отключение;
        sent.in_2 = ENUM_DRY_CONTACT_INPUT_FUNCTION.Переход_на_байпас;
        sent.in_3 = ENUM_DRY_CONTACT_INPUT_FUNCTION.Работа_от_генератора;
        sent.in_4 = ENUM_DRY_CONTACT_INPUT_FUNCTION.Внешняя_авария;
        sent.in_5 = ENUM_DRY_CONTACT_INPUT_FUNCTION.Переход_на_байпас;
        sent.out_1 = ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Работа_на_байпасе;
        sent.out_2 = ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Авария;
        sent.out_3 = ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Низкий_заряд_батареи;
        sent.out_4 = ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Работа_от_батареи;
        sent.out_5 = ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Авария;
        sent.battery_percent_as_low = 20;
        // The ten functions pack two per byte, low nibble first, so in_5 and out_1 share byte 2
        // (0x42). The low-battery percent follows in byte 5.
        Assert.Equal(new byte[] { 0x21, 0x43, 0x42, 0x31, 0x12, 20, 0xFF, 0xFF }, sent.data);

        // The constructor skips the leading 0x0E, and data rebuilds the byte not supplied as
        // padding 0xFF.
        prop_kip6_write_dry_settings received = new prop_kip6_write_dry_settings(new byte[] { 0x0E }.Concat(sent.data.Take(7)).ToArray());
        Assert.Equal(sent.data, received.data);
        Assert.Equal(ENUM_DRY_CONTACT_INPUT_FUNCTION.Внешняя_авария, received.in_4);
        Assert.Equal(ENUM_DRY_CONTACT_OUTPUT_FUNCTION.Работа_на_байпасе, received.out_1);
        Assert.Equal(20, received.battery_percent_as_low);
    }

    [Fact]
    public void setpoint_and_modbus_properties_read_from_frames()
    {
        byte[] value = BitConverter.GetBytes(48.5f);
        // setpoint_value is read from bytes 2 to 5 in BitConverter's byte order.
        prop_write_setpoint setpoint = new prop_write_setpoint(new byte[] { 0x02, 0x2E, value[0], value[1], value[2], value[3], 0xFF, 0xFF });
        Assert.Equal(ENUM_SETPOINT_NAME.ОФ_частоты, setpoint.setpoint_name);
        Assert.Equal(48.5f, setpoint.setpoint_value);
        Assert.Equal(" setpoint_name: ОФ_частоты setpoint_value: 48.5", setpoint.DataToString());

        byte[] frame = { 0x0D, 17, 3, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        prop_kip6_mb_settings received = new prop_kip6_mb_settings(frame);
        Assert.Equal(17, received.mb_adr);
        Assert.Equal(ENUM_MB_BAUD.Baud_57600, received.mb_baud);
        prop_kip6_mb_settings sent = new prop_kip6_mb_settings();
        sent.mb_adr = 17;
        sent.mb_baud = ENUM_MB_BAUD.Baud_57600;
        // Unlike the dry settings, this payload keeps its leading 0x0D in data, and baud index 3
        // maps to Baud_57600 both ways.
        Assert.Equal(frame, sent.data);
    }

    [Fact]
    public void date_time_uses_the_j1939_layout()
    {
        prop_date_time time = new prop_date_time(new DateTime(2026, 12, 13, 21, 58, 30, DateTimeKind.Utc));
        // Seconds and days count in quarters (30 s becomes 120, day 13 becomes 52), and the year
        // counts from 1985 (41). The value 125 in both offset bytes means a zero offset.
        Assert.Equal(new byte[] { 120, 58, 21, 12, 52, 41, 125, 125 }, time.data);
        Assert.Equal(" 13.12.2026 21:58:30 UTC+0:00", time.DataToString());
    }

    [Fact]
    public void setpoints_go_in_number_order_at_their_widths()
    {
        prop_read_setpoints setpoints = new prop_read_setpoints();
        setpoints.out_v_setpoint = 230.5f;
        setpoints.out_va_setpoint = 0x1234;
        setpoints.level_1_percent_out_va_setpoint = 105;
        setpoints.max_temp_kkm_cooler_setpoint = -10;
        setpoints.battery_time_as_low_battery_setpoint = 300;
        byte[] data = setpoints.data;

        // Fields take fixed offsets at their own widths. The 32-bit VA value fills bytes 40 to 43
        // before the one-byte percent at 44, -10 is four two's-complement bytes at 58, and 300
        // (0x012C) fills the last two bytes.
        Assert.Equal(159, data.Length);
        Assert.Equal(230.5f, BitConverter.ToSingle(data, 0));
        Assert.Equal(new byte[] { 0x34, 0x12, 0, 0, 105 }, data.Skip(40).Take(5));
        Assert.Equal(new byte[] { 0xF6, 0xFF, 0xFF, 0xFF }, data.Skip(58).Take(4));
        Assert.Equal(new byte[] { 0x2C, 0x01 }, data.Skip(157));
    }
}
