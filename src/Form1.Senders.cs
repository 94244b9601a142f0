/*
 * Builds CAN frames from the form's input controls and sends them, one method per PGN. Every
 * sender follows the same path: it fills a kw_protocol property object from text boxes, combo
 * boxes or the clock, builds a can_frame_id with priority 6, a source address and the PGN, and
 * copies the object's data bytes into a can_pipe.can_frame. The frame is handed to
 * can_pipe.send_frame, and a log line from view_can_farame plus the object's DataToString is
 * appended to listBox1. Measurement frames use source address 200; alarm, configuration and
 * date-time frames use 0xF0. Configuration senders catch bad input, show a message box and return
 * before anything is sent, while the measurement senders let conversion exceptions leave the
 * method with nothing sent or logged.
 */
using System;

namespace TEST_KW_DISPLAY
{
    partial class Form1
    {
        //send FF12
        private void send_FF12()
        {
            // InvariantCulture makes "12.5" parse as 12.5 whatever the Windows regional settings
            // are; under a comma-decimal culture the same text would be misread or rejected.
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_out_current obj = new kw_protocol.prop_out_current();
            // An empty or non-numeric text box makes Convert.ToSingle throw FormatException here,
            // before any frame is built, so nothing is sent or logged. Only the phase A field is
            // set from the form.
            obj.i_rms_phase_a = Convert.ToSingle(I_OUT_textBox.Text, ci);
            
            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            // Every measurement sender uses the same header values: priority 6, source address 200
            // and its own PGN.
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF12;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            // ID is read only after priority, SA and PGN are all assigned, so the identifier
            // reflects all three values.
            can_frame.id = frame_id.ID;
            // data is taken after the property fields are set, so the payload carries the values
            // parsed above.
            can_frame.data = obj.data;
            // The frame is sent before it is logged, so an exception from send_frame leaves no
            // line in listBox1.
            can_pipe.send_frame(can_frame);

            string out_str;
            // view_can_farame formats the frame with a "Send" tag; the decoded field text follows
            // after one space.
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            // Selecting the last item scrolls listBox1 to the newest entry.
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF1E
        private void send_FF1E()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_out_frequency obj = new kw_protocol.prop_out_frequency();
            // Frequency is parsed with the invariant culture, so the decimal separator must be a
            // point.
            obj.freq_phase_a = Convert.ToSingle(F_OUT_textBox.Text, ci);
            // Convert.ToByte accepts only 0 to 255; text such as "300" throws OverflowException
            // and the frame is not sent.
            obj.out_power_source = Convert.ToByte(SOURCE_OUT_textBox.Text, ci);
            // The line count and test result are fixed at 1 rather than read from the form.
            obj.out_lines_number = 1;
            obj.test_result = 1;

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            // Same header layout as FF12; only the PGN and payload type differ.
            frame_id.PGN = 0xFF1E;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF1F
        private void send_FF1F()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_out_phase_shift obj = new kw_protocol.prop_out_phase_shift();
            // Phase shift is an unsigned 16-bit value, so negative text or anything above 65535
            // throws OverflowException.
            obj.phase_shift_a = Convert.ToUInt16(PHASE_OUT_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF1F;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF21
        private void send_FF21()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_bypass_voltage obj = new kw_protocol.prop_bypass_voltage();
            // Voltage is parsed as a float, while bypass power below must be a whole number from 0
            // to 65535.
            obj.v_rms_phase_a = Convert.ToSingle(U_BYPASS_textBox.Text, ci);
            // A decimal such as "10.5" is rejected here by Convert.ToUInt16, which only accepts
            // integer text.
            obj.power_rms_bypass = Convert.ToUInt16(P_BYPASS_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF21;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF22
        private void send_FF22()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_bypass_current obj = new kw_protocol.prop_bypass_current();
            // Only the phase A bypass current is taken from the form.
            obj.i_rms_phase_a = Convert.ToSingle(I_BYPASS_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF22;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF2E
        private void send_FF2E()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_bypass_frequency obj = new kw_protocol.prop_bypass_frequency();
            obj.freq_phase_a = Convert.ToSingle(F_BYPASS_textBox.Text, ci);
            // The bypass line count is fixed at 1, matching the output line count in FF1E.
            obj.bypass_lines_number = 1;

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF2E;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF2F
        private void send_FF2F()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            // Reuses the output phase-shift type, but fills it from the bypass text box and sends
            // it under PGN 0xFF2F, so FF1F and FF2F share one payload layout.
            kw_protocol.prop_out_phase_shift obj = new kw_protocol.prop_out_phase_shift();
            obj.phase_shift_a = Convert.ToUInt16(PHASE_BYPASS_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF2F;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF31
        private void send_FF31()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_middle_voltage obj = new kw_protocol.prop_middle_voltage();
            // The two float voltages and the integer phase shift are parsed in order; the first
            // bad field throws, and the later fields are not read.
            obj.v_positive = Convert.ToSingle(U_POSITIVE_textBox.Text, ci);
            obj.v_negative = Convert.ToSingle(U_NEGATIVE_textBox.Text, ci);
            // Current phase shift is unsigned 16-bit, so the same 0 to 65535 range as FF1F
            // applies.
            obj.curret_phase_shift_a = Convert.ToUInt16(PHASE_I_OUT_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF31;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF32
        private void send_FF32()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_inverter_current obj = new kw_protocol.prop_inverter_current();
            // Only the phase A inverter current is filled.
            obj.i_rms_phase_a = Convert.ToSingle(I_INVERTER_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF32;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF38
        private void send_FF38()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_inverter_voltage obj = new kw_protocol.prop_inverter_voltage();
            // Follows the same single-field pattern as FF32, with an inverter voltage instead of a
            // current.
            obj.v_rms_phase_a = Convert.ToSingle(U_INVERTER_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF38;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF33
        private void send_FF33()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_battery_voltage obj = new kw_protocol.prop_battery_voltage();
            // All four battery and charger values are floats parsed with the invariant culture;
            // any one bad field stops the whole frame.
            obj.v_battery = Convert.ToSingle(U_BATT_textBox.Text, ci);
            obj.i_battery = Convert.ToSingle(I_BATT_textBox.Text, ci);
            obj.v_charger = Convert.ToSingle(U_CHARGER_textBox.Text, ci);
            obj.i_charger = Convert.ToSingle(I_CHARGER_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF33;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF34
        private void send_FF34()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_battery_status obj = new kw_protocol.prop_battery_status();
            // Charge percent is only limited by the byte range, so 0 to 255 is accepted here, not
            // just 0 to 100.
            obj.charge_percent = Convert.ToByte(BAT_PERCENT_textBox.Text, ci);
            // Remaining time accepts the full unsigned 32-bit range, while working time below is
            // limited to 0 to 65535.
            obj.remaining_time = Convert.ToUInt32(BAT_REMAINING_TIME_textBox.Text, ci);
            obj.working_time = Convert.ToUInt16(BAT_WORKING_TIME_textBox.Text, ci);
            // Battery status is entered as a raw byte number, not chosen from a list.
            obj.battery_status = Convert.ToByte(BAT_STATUS_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF34;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF35
        private void send_FF35()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_modules_temperature obj = new kw_protocol.prop_modules_temperature();
            // Temperatures are parsed as signed 32-bit integers, so negative values such as "-15"
            // are accepted, but decimal text is rejected.
            obj.kkm_cooler_temp = Convert.ToInt32(T_KKM_textBox.Text, ci);
            obj.into_box_air_temp = Convert.ToInt32(T_BOX_textBox.Text, ci);
            obj.battery_temp = Convert.ToInt32(T_BAT_textBox.Text, ci);
            obj.inverter_temp = Convert.ToInt32(T_INVERTER_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF35;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF36
        private void send_FF36()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            kw_protocol.prop_fun_speed obj = new kw_protocol.prop_fun_speed();
            // Both fan speeds are unsigned 16-bit integers; negative or fractional text throws.
            obj.fun_1_speed = Convert.ToUInt16(FUN1_SPEED_textBox.Text, ci);
            obj.fun_2_speed = Convert.ToUInt16(FUN2_SPEED_textBox.Text, ci);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 200;
            frame_id.PGN = 0xFF36;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF00 (Status de alarme)
        private void send_FF00()
        {
            // No culture is used here because the payload comes only from a combo box index.
            kw_protocol.prop_fault_status obj = new kw_protocol.prop_fault_status();
            // Index 0 leaves the fault object as constructed, so the frame carries no alarm flag
            // set by this code. Any index n above 0 sets enum value n minus 1; for example, index
            // 3 sets alarm 2. An index of -1, meaning no selection, also skips the call.
            if (Alarm_comboBox.SelectedIndex > 0)
                obj.set_fault_status((kw_protocol.ENUM_ALARM_NAME)(Alarm_comboBox.SelectedIndex - 1), true);

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            // Alarm and configuration frames are sent from source address 0xF0, not the 200 used
            // by the measurement frames.
            frame_id.SA = 0xF0;
            frame_id.PGN = 0xFF00;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF73 (CONF DRY CONTACTS)
        private void send_FF73()
        {
            kw_protocol.prop_kip6_dry_settings obj = new kw_protocol.prop_kip6_dry_settings();
            // Everything that can fail is inside this try, so bad input returns before a frame is
            // built or sent.
            try
            {
                // A combo box with no selection has SelectedIndex -1. Throwing here routes that
                // case to the same catch as a parse error.
                if (IN_1_comboBox.SelectedIndex == -1 ||
                    IN_2_comboBox.SelectedIndex == -1 ||
                    IN_3_comboBox.SelectedIndex == -1 ||
                    IN_4_comboBox.SelectedIndex == -1 ||
                    IN_5_comboBox.SelectedIndex == -1 ||
                    OUT_1_comboBox.SelectedIndex == -1 ||
                    OUT_2_comboBox.SelectedIndex == -1 ||
                    OUT_3_comboBox.SelectedIndex == -1 ||
                    OUT_4_comboBox.SelectedIndex == -1 ||
                    OUT_5_comboBox.SelectedIndex == -1)
                    throw new Exception();

                // Combo index k maps to enum value k plus 1, so the first list entry becomes
                // function 1 and value 0 is never sent from this form.
                obj.in_1 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_1_comboBox.SelectedIndex + 1);
                obj.in_2 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_2_comboBox.SelectedIndex + 1);
                obj.in_3 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_3_comboBox.SelectedIndex + 1);
                obj.in_4 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_4_comboBox.SelectedIndex + 1);
                obj.in_5 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_5_comboBox.SelectedIndex + 1);

                obj.out_1 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_1_comboBox.SelectedIndex + 1);
                obj.out_2 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_2_comboBox.SelectedIndex + 1);
                obj.out_3 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_3_comboBox.SelectedIndex + 1);
                obj.out_4 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_4_comboBox.SelectedIndex + 1);
                obj.out_5 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_5_comboBox.SelectedIndex + 1);

                // This uses Convert.ToByte without a culture argument, so it parses with the
                // current culture; empty text or a value above 255 throws and is caught below.
                obj.battery_percent_as_low = Convert.ToByte(PERCENT_LOW_BAT_textBox.Text);
            }
            catch
            {
                // The user sees a message box naming FF73, and the method returns without sending
                // or logging.
                System.Windows.Forms.MessageBox.Show("FF73. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 0xF0;
            frame_id.PGN = 0xFF73;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        private string build_ip_string(byte[] ip)
        {
            string out_str = "";
            for (int i = 0; i < 4; i++)
            {
                out_str += ip[i].ToString();
                // Breaking after the fourth byte stops a trailing dot from being added.
                if (i == 3) break;
                out_str += ".";
            }
            return out_str;
        }

        private byte[] develope_ip_string(string ip_string)
        {
            string[] str = ip_string.Split('.');
            // The part count is checked before the loop, so addr can never be indexed past 3;
            // "10.0.0" has three parts and is rejected here.
            if (str.Length != 4) throw new Exception();
            byte[] addr = new byte[4];
            int i = 0;
            foreach (string s in str)
            {
                // Each part must be an integer from 0 to 255. "256" throws OverflowException, and
                // an empty part from "1..2.3" throws FormatException.
                addr[i++] = Convert.ToByte(s);
            }
            return addr;
        }

        //send FF70 (CONF Ethernet settings)
        private void send_FF70()
        {
            kw_protocol.prop_kip6_ip_mask obj = new kw_protocol.prop_kip6_ip_mask();
            try
            {
                // The mask is parsed only if the address parsed, and either failure skips the
                // send.
                obj.ip_adr = develope_ip_string(IPadr_textBox.Text);
                obj.ip_mask = develope_ip_string(NetMask_textBox.Text);
            }
            catch
            {
                // Same handling as FF73: a message, then a return before any frame is built.
                System.Windows.Forms.MessageBox.Show("FF70. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 0xF0;
            frame_id.PGN = 0xFF70;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF71 (CONF Ethernet gate and static/dynamic)
        private void send_FF71()
        {
            kw_protocol.prop_kip6_gate_type obj = new kw_protocol.prop_kip6_gate_type();
            try
            {
                obj.ip_gate = develope_ip_string(Gate_textBox.Text);
                // Reading a check box cannot fail, so only the gateway text can send control to
                // the catch.
                obj.ip_type = IPtype_checkBox.Checked;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("FF71. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 0xF0;
            frame_id.PGN = 0xFF71;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //send FF72 (CONF Modbus settings)
        private void send_FF72()
        {
            kw_protocol.prop_kip6_mb_settings obj = new kw_protocol.prop_kip6_mb_settings();
            try
            {
                // The unselected case is rejected explicitly. Otherwise a -1 index would be cast
                // straight into the baud enum below.
                if (MBbaud_comboBox.SelectedIndex == -1) throw new Exception();
                // The Modbus address accepts 0 to 255 with no narrower range check here.
                obj.mb_adr = Convert.ToByte(MBadr_textBox.Text);
                // Unlike the dry-contact lists in FF73, the baud index maps to the enum with no
                // offset, so index 0 is enum value 0.
                obj.mb_baud = (kw_protocol.ENUM_MB_BAUD)MBbaud_comboBox.SelectedIndex;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("FF72. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            frame_id.SA = 0xF0;
            frame_id.PGN = 0xFF72;

            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            out_str += " " + obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }



        //send FEE6 (DATE_TIME)
        private void send_FEE6()
        {
            // Local time is read once, so every field in the payload comes from the same instant.
            DateTime DT = DateTime.Now;

            kw_protocol.can_frame_id frame_id = new kw_protocol.can_frame_id();
            frame_id.priority = 6;
            // PGN is assigned before SA here; the order does not matter because ID is read only
            // after both are set.
            frame_id.PGN = 0xFEE6;
            frame_id.SA = 0xF0;
            // This payload is built by the constructor from the DateTime rather than by assigning
            // fields.
            kw_protocol.prop_date_time obj = new kw_protocol.prop_date_time(DT);
            can_pipe.can_frame can_frame = new can_pipe.can_frame();
            can_frame.id = frame_id.ID;
            can_frame.data = obj.data;
            can_pipe.send_frame(can_frame);

            string out_str;
            out_str = view_can_farame(can_frame, "Send");
            // Unlike the other senders, no space is inserted between the frame text and the
            // decoded date-time text.
            out_str += obj.DataToString();

            listBox1.Items.Add(out_str);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
    }
}
