/*
 * Reads values typed into the form's text boxes and combo boxes, packs them into kw_protocol
 * property objects and sends them as CAN frames through the can_channel held in can_pipe. Each
 * sent frame is also formatted by view_can_farame and appended to listBox1 as a log. The
 * single-frame senders send_FF01, send_FF02, send_FF03 and send_FF11 build a frame id from
 * priority 6, source address 200 and their own PGN, then take the frame payload from the property
 * object's data. The setpoint sender instead gathers about fifty fields into one
 * prop_read_setpoints, splits its data into several frames with sys_fragmentation_data and sends
 * them in array order. Every method parses all of its inputs before sending, so one bad entry
 * throws and sends nothing.
 */
using System;
using System.Windows.Forms;
using kw_protocol;
using can_pipe;
using System.Globalization;

namespace TEST_KW_DISPLAY
{
    public partial class Form1 : Form
    {
        sys_assembl_data m_assembl;
        /// <summary>
        /// Holds the fragmenter built by the most recent develope_setpoints_read call. Each call
        /// replaces it, so only the frames of the latest setpoint send stay reachable here.
        /// </summary>
        sys_fragmentation_data m_fragmentation;

        /// <summary>
        /// The one CAN channel, created together with the form. Every send method in this class
        /// calls send_frame on it.
        /// </summary>
        can_channel can_pipe = new can_channel();
        uint flag_connect = 0;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Top-level tab control. The fields that follow are grouped roughly by the tab page
        /// declared before them.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// The text boxes U_IN, WORKING_MMODE, ON_OFF_BTN_STATE and PHASE_IN in this group are read
        /// by send_FF01. I_IN and P_IN are read by send_FF02, and F_IN is read by send_FF03.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox F_IN_textBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox P_IN_textBox;
        private System.Windows.Forms.TextBox I_IN_textBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox ON_OFF_BTN_STATE_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox WORKING_MMODE_textBox;
        private System.Windows.Forms.TextBox PHASE_IN_textBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox U_IN_textBox;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// U_OUT_textBox, P_OUT_textBox and P_OUT_PERCENT_textBox in this group are the inputs that
        /// send_FF11 parses.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TextBox PHASE_I_OUT_textBox;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.TextBox PHASE_OUT_textBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox P_OUT_PERCENT_textBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox SOURCE_OUT_textBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox F_OUT_textBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox I_OUT_textBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox P_OUT_textBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox U_OUT_textBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TextBox PHASE_BYPASS_textBox;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox F_BYPASS_textBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox I_BYPASS_textBox;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox P_BYPASS_textBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox U_BYPASS_textBox;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TextBox U_NEGATIVE_textBox;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TextBox U_POSITIVE_textBox;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox U_INVERTER_textBox;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox I_INVERTER_textBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TextBox I_CHARGER_textBox;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox U_CHARGER_textBox;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox I_BATT_textBox;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox U_BATT_textBox;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox BAT_STATUS_textBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox BAT_WORKING_TIME_textBox;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox BAT_REMAINING_TIME_textBox;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox BAT_PERCENT_textBox;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.TextBox FUN2_SPEED_textBox;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TextBox FUN1_SPEED_textBox;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.TextBox T_INVERTER_textBox;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox T_BAT_textBox;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox T_BOX_textBox;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox T_KKM_textBox;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.ComboBox comboBox1;
        /// <summary>
        /// Unlike the other controls this one is protected internal, so it is reachable from
        /// derived forms and from the rest of the assembly.
        /// </summary>
        protected internal System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage8;
        /// <summary>
        /// Setpoint text boxes are named by a hex suffix. develope_setpoints_read does not read
        /// them in suffix order: 29h, 2Ah and 30h are read right after 02h, and 24h is read before
        /// 22h. The suffix alone therefore does not give the packing order.
        /// </summary>
        private System.Windows.Forms.TextBox Setpoint_01h_textBox;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.TextBox Setpoint_02h_textBox;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.TextBox Setpoint_03h_textBox;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.TabPage tabPage11;
        private System.Windows.Forms.TextBox Setpoint_04h_textBox;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.TabPage tabPage12;
        private System.Windows.Forms.TextBox Setpoint_05h_textBox;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.TabPage tabPage13;
        private System.Windows.Forms.TextBox Setpoint_06h_textBox;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.TabPage tabPage14;
        private System.Windows.Forms.TabPage tabPage15;
        private System.Windows.Forms.TabPage tabPage16;
        private System.Windows.Forms.TextBox Setpoint_09h_textBox;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.TabPage tabPage17;
        private System.Windows.Forms.TabPage tabPage18;
        private System.Windows.Forms.TabPage tabPage19;
        private System.Windows.Forms.TextBox Setpoint_0Ch_textBox;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.TabPage tabPage20;
        private System.Windows.Forms.TextBox Setpoint_0Dh_textBox;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.TabPage tabPage21;
        private System.Windows.Forms.TextBox Setpoint_0Eh_textBox;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.TabPage tabPage22;
        private System.Windows.Forms.TextBox Setpoint_0Fh_textBox;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.TabPage tabPage23;
        private System.Windows.Forms.TextBox Setpoint_10h_textBox;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.TabPage tabPage24;
        private System.Windows.Forms.TextBox Setpoint_11h_textBox;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.TabPage tabPage25;
        private System.Windows.Forms.TextBox Setpoint_12h_textBox;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.TabPage tabPage26;
        private System.Windows.Forms.TextBox Setpoint_13h_textBox;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.TabPage tabPage27;
        private System.Windows.Forms.TextBox Setpoint_14h_textBox;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.TabPage tabPage28;
        private System.Windows.Forms.TextBox Setpoint_15h_textBox;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.TabPage tabPage29;
        private System.Windows.Forms.TextBox Setpoint_16h_textBox;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.TabPage tabPage30;
        private System.Windows.Forms.TextBox Setpoint_17h_textBox;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.TabPage tabPage31;
        private System.Windows.Forms.TextBox Setpoint_18h_textBox;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.TabPage tabPage32;
        private System.Windows.Forms.TextBox Setpoint_19h_textBox;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.TabPage tabPage33;
        private System.Windows.Forms.TextBox Setpoint_1Ah_textBox;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.TabPage tabPage34;
        private System.Windows.Forms.TextBox Setpoint_1Bh_textBox;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.TabPage tabPage35;
        private System.Windows.Forms.TextBox Setpoint_1Ch_textBox;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.TabPage tabPage36;
        private System.Windows.Forms.TextBox Setpoint_1Dh_textBox;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.TabPage tabPage37;
        private System.Windows.Forms.TextBox Setpoint_1Eh_textBox;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.TabPage tabPage38;
        private System.Windows.Forms.TextBox Setpoint_1Fh_textBox;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.TabPage tabPage39;
        private System.Windows.Forms.TextBox Setpoint_20h_textBox;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.TabPage tabPage41;
        private System.Windows.Forms.TextBox Setpoint_21h_textBox;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.TabPage tabPage42;
        private System.Windows.Forms.TextBox Setpoint_22h_textBox;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.TabPage tabPage43;
        private System.Windows.Forms.TextBox Setpoint_23h_textBox;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.TabPage tabPage44;
        private System.Windows.Forms.TextBox Setpoint_24h_textBox;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.TabPage tabPage40;
        private System.Windows.Forms.TextBox Setpoint_25h_textBox;
        private System.Windows.Forms.Label label73;
        private System.Windows.Forms.TabPage tabPage45;
        private System.Windows.Forms.TextBox Setpoint_26h_textBox;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.TabPage tabPage46;
        private System.Windows.Forms.TextBox Setpoint_27h_textBox;
        private System.Windows.Forms.Label label74;
        private System.Windows.Forms.TabPage tabPage47;
        private System.Windows.Forms.TextBox Setpoint_28h_textBox;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.TabPage tabPage48;
        private System.Windows.Forms.TextBox Setpoint_29h_textBox;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.TabPage tabPage49;
        private System.Windows.Forms.TextBox Setpoint_2Ah_textBox;
        private System.Windows.Forms.Label label77;
        private System.Windows.Forms.TabPage tabPage50;
        private System.Windows.Forms.TextBox Setpoint_2Bh_textBox;
        private System.Windows.Forms.Label label79;
        private System.Windows.Forms.TabPage tabPage51;
        private System.Windows.Forms.TextBox Setpoint_2Ch_textBox;
        private System.Windows.Forms.Label label81;
        private System.Windows.Forms.TabPage tabPage52;
        private System.Windows.Forms.TextBox Setpoint_2Dh_textBox;
        private System.Windows.Forms.Label label80;
        private System.Windows.Forms.TabPage tabPage53;
        private System.Windows.Forms.TextBox Setpoint_2Eh_textBox;
        private System.Windows.Forms.Label label82;
        private System.Windows.Forms.TabPage tabPage54;
        private System.Windows.Forms.TextBox Setpoint_2Fh_textBox;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.TabPage tabPage55;
        private System.Windows.Forms.TextBox Setpoint_30h_textBox;
        private System.Windows.Forms.Label label78;
        private System.Windows.Forms.TabPage tabPage56;
        private System.Windows.Forms.TextBox Setpoint_31h_textBox;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.TabPage tabPage57;
        private System.Windows.Forms.TextBox Setpoint_32h_textBox;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.TabPage tabPage58;
        private System.Windows.Forms.TabPage tabPage59;
        private System.Windows.Forms.TabPage tabPage60;
        private System.Windows.Forms.TabPage tabPage61;
        private System.Windows.Forms.TabPage tabPage62;
        private System.Windows.Forms.TabPage tabPage63;
        private System.Windows.Forms.TabPage tabPage64;
        /// <summary>
        /// The three setpoint combo boxes 39h, 3Ah and 3Bh supply their SelectedIndex, not their
        /// text. When nothing is selected the index is -1, and the byte cast in the default
        /// unchecked context turns it into 255.
        /// </summary>
        private System.Windows.Forms.ComboBox Setpoint_39h_comboBox;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.TabPage tabPage65;
        private System.Windows.Forms.ComboBox Setpoint_3Ah_comboBox;
        private System.Windows.Forms.Label label87;
        private System.Windows.Forms.TabPage tabPage66;
        private System.Windows.Forms.ComboBox Setpoint_3Bh_comboBox;
        private System.Windows.Forms.Label label88;
        private System.Windows.Forms.TabPage tabPage67;
        private System.Windows.Forms.TextBox Setpoint_3Ch_textBox;
        private System.Windows.Forms.Label label89;
        private System.Windows.Forms.TabPage tabPage68;
        private System.Windows.Forms.Label label90;
        private System.Windows.Forms.ComboBox SwitchMode_comboBox;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Log of sent frames. Every send appends one line per frame and then selects the last
        /// item, which keeps the newest entry in view.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Timer Sec_0_5_timer;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button FF01_button;
        private System.Windows.Forms.Button FF02_button;
        private System.Windows.Forms.Button FF03_button;
        private System.Windows.Forms.Button FF11_button;
        private System.Windows.Forms.Button FF12_button;
        private System.Windows.Forms.Button FF1E_button;
        private System.Windows.Forms.Button FF1F_button;
        private System.Windows.Forms.Button FF21_button;
        private System.Windows.Forms.Button FF22_button;
        private System.Windows.Forms.Button FF2E_button;
        private System.Windows.Forms.Button FF2F_button;
        private System.Windows.Forms.Button FF31_button;
        private System.Windows.Forms.Button FF32_button;
        private System.Windows.Forms.Button FF38_button;
        private System.Windows.Forms.Button FF33_button;
        private System.Windows.Forms.Button FF34_button;
        private System.Windows.Forms.Button FF35_button;
        private System.Windows.Forms.Button FF36_button;
        private System.Windows.Forms.TabPage tabPage69;
        private System.Windows.Forms.Label label91;
        private System.Windows.Forms.ComboBox Alarm_comboBox;
        private System.Windows.Forms.Button FF00_button;
        private System.Windows.Forms.TabPage tabPage70;
        private System.Windows.Forms.TabControl tabControl3;
        private System.Windows.Forms.TabPage tabPage71;
        private System.Windows.Forms.Button FF71_button;
        private System.Windows.Forms.Button FF70_button;
        private System.Windows.Forms.CheckBox IPtype_checkBox;
        private System.Windows.Forms.TextBox Gate_textBox;
        private System.Windows.Forms.Label label94;
        private System.Windows.Forms.TextBox NetMask_textBox;
        private System.Windows.Forms.Label label93;
        private System.Windows.Forms.TextBox IPadr_textBox;
        private System.Windows.Forms.Label label92;
        private System.Windows.Forms.TabPage tabPage72;
        private System.Windows.Forms.Button FF72_button;
        private System.Windows.Forms.Label label96;
        private System.Windows.Forms.Label label95;
        private System.Windows.Forms.TextBox MBadr_textBox;
        private System.Windows.Forms.ComboBox MBbaud_comboBox;
        private System.Windows.Forms.TabPage tabPage73;
        private System.Windows.Forms.ComboBox IN_1_comboBox;
        private System.Windows.Forms.Label label98;
        private System.Windows.Forms.Label label97;
        private System.Windows.Forms.ComboBox IN_5_comboBox;
        private System.Windows.Forms.ComboBox IN_4_comboBox;
        private System.Windows.Forms.ComboBox IN_3_comboBox;
        private System.Windows.Forms.ComboBox IN_2_comboBox;
        private System.Windows.Forms.ComboBox OUT_1_comboBox;
        private System.Windows.Forms.ComboBox OUT_5_comboBox;
        private System.Windows.Forms.ComboBox OUT_4_comboBox;
        private System.Windows.Forms.ComboBox OUT_3_comboBox;
        private System.Windows.Forms.ComboBox OUT_2_comboBox;
        private System.Windows.Forms.TextBox PERCENT_LOW_BAT_textBox;
        private System.Windows.Forms.Label label103;
        private System.Windows.Forms.Label label102;
        private System.Windows.Forms.Label label101;
        private System.Windows.Forms.Label label100;
        private System.Windows.Forms.Label label99;
        private System.Windows.Forms.Label label104;
        private System.Windows.Forms.Button FF73_button;
        private System.Windows.Forms.TabPage tabPage74;
        private System.Windows.Forms.Button FEE6_button;
        private System.Windows.Forms.CheckBox AutoMode_checkBox;
        private System.Windows.Forms.Timer Sec_5_timer;
        private System.Windows.Forms.Timer Sec_1_timer;
        private System.Windows.Forms.TabPage tabPage75;
        private System.Windows.Forms.Button Write_IDcard_button;
        private System.Windows.Forms.Button Read_ID_card_button;
        private System.Windows.Forms.Label label105;
        private System.Windows.Forms.TextBox IDcard_textBox;
        private System.Windows.Forms.Label label106;

        //**************************************************
        public Form1()
        {
            // Creates and lays out the controls. It must run before any send method reads a text
            // box, because until then the control fields are null.
            InitializeComponent();
        }
        //***********************************************
        private void develope_setpoints_read()
        {
            // Builds the full setpoint block from the Setpoint text boxes and combo boxes, then
            // sends it as a multi-frame message with PGN 0xFF40. All conversions come before the
            // fragmentation step, so one unparsable box throws and no frame leaves.
            prop_read_setpoints prop_r_setpoints = new prop_read_setpoints();
            CultureInfo cinfo;

            // The invariant culture makes a dot the decimal separator whatever the system locale
            // is. "230.5" always reads as 230.5. Convert.ToSingle also accepts a comma as a group
            // separator, so "1,5" reads as 15, not 1.5. An empty box throws FormatException.
            cinfo = CultureInfo.InvariantCulture;
            // Output voltage, its measured reference, the input high and low limits and the middle
            // voltage are read first as floats, regardless of their hex suffixes.
            prop_r_setpoints.out_v_setpoint = Convert.ToSingle(Setpoint_01h_textBox.Text, cinfo);
            prop_r_setpoints.out_v_mesured_setpoint = Convert.ToSingle(Setpoint_02h_textBox.Text, cinfo);
            prop_r_setpoints.in_v_hi_level_setpoint = Convert.ToSingle(Setpoint_29h_textBox.Text, cinfo);
            prop_r_setpoints.in_v_low_level_setpoint = Convert.ToSingle(Setpoint_2Ah_textBox.Text, cinfo);
            prop_r_setpoints.middle_v_setpoint = Convert.ToSingle(Setpoint_30h_textBox.Text, cinfo);

            // Calibration and deviation values are floats, so fractional input such as "0.98" is
            // kept exactly as typed, within float precision.
            prop_r_setpoints.out_v_calibration_factor = Convert.ToSingle(Setpoint_03h_textBox.Text, cinfo);
            prop_r_setpoints.out_v_deviation_percent_setpoint = Convert.ToSingle(Setpoint_04h_textBox.Text, cinfo);
            prop_r_setpoints.out_i_setpoint = Convert.ToSingle(Setpoint_05h_textBox.Text, cinfo);
            prop_r_setpoints.out_i_mesured_phase_a_setpoint = Convert.ToSingle(Setpoint_06h_textBox.Text, cinfo);
            prop_r_setpoints.out_i_calibration_factor_phase_a = Convert.ToSingle(Setpoint_09h_textBox.Text, cinfo);

            // Output frequency, its deviation percent and the cos-related voltage limit are read
            // as floats, like the other analog setpoints.
            prop_r_setpoints.out_frequency_setpoint = Convert.ToSingle(Setpoint_0Ch_textBox.Text, cinfo);
            prop_r_setpoints.out_freq_dev_percent_setpoint = Convert.ToSingle(Setpoint_0Dh_textBox.Text, cinfo);
            prop_r_setpoints.out_v_max_cos_setpoint = Convert.ToSingle(Setpoint_0Eh_textBox.Text, cinfo);

            // Apparent power and the three overload times are parsed as UInt16. Only whole numbers
            // from 0 to 65535 pass. "1.5" throws FormatException, and "-1" or "70000" throws
            // OverflowException.
            prop_r_setpoints.out_va_setpoint = Convert.ToUInt16(Setpoint_0Fh_textBox.Text, cinfo);
            prop_r_setpoints.time_exceed_100_percent_out_power = Convert.ToUInt16(Setpoint_10h_textBox.Text, cinfo);
            prop_r_setpoints.time_exceed_1_level_out_power = Convert.ToUInt16(Setpoint_12h_textBox.Text, cinfo);
            prop_r_setpoints.time_exceed_2_level_out_power = Convert.ToUInt16(Setpoint_14h_textBox.Text, cinfo);

            // The two overload level percentages are bytes, limited to 0..255. "300" throws
            // OverflowException, and fractions are rejected.
            prop_r_setpoints.level_1_percent_out_va_setpoint = Convert.ToByte(Setpoint_11h_textBox.Text, cinfo);
            prop_r_setpoints.level_2_percent_out_va_setpoint = Convert.ToByte(Setpoint_13h_textBox.Text, cinfo);

            // Peak output current and the bypass short-circuit limit are floats.
            prop_r_setpoints.max_peak_out_i_setpoint = Convert.ToSingle(Setpoint_15h_textBox.Text, cinfo);
            prop_r_setpoints.bypass_mode_short_circut_setpoint = Convert.ToSingle(Setpoint_16h_textBox.Text, cinfo);

            // The four maximum temperatures are parsed as Int32. Unlike the unsigned fields they
            // accept a leading minus sign, so "-5" is valid.
            prop_r_setpoints.max_temp_kkm_cooler_setpoint= Convert.ToInt32(Setpoint_17h_textBox.Text, cinfo);
            prop_r_setpoints.max_temp_inverter_cooler_setpoint = Convert.ToInt32(Setpoint_18h_textBox.Text, cinfo);
            prop_r_setpoints.max_temp_battery_cooler_setpoint = Convert.ToInt32(Setpoint_19h_textBox.Text, cinfo);
            prop_r_setpoints.max_temp_air_setpoint = Convert.ToInt32(Setpoint_1Ah_textBox.Text, cinfo);

            // Battery voltage limits, the measured battery voltage, the temperature coefficient
            // and the discharge current limit are all floats.
            prop_r_setpoints.min_v_battery_setpoint = Convert.ToSingle(Setpoint_1Bh_textBox.Text, cinfo);
            prop_r_setpoints.max_v_battery_setpoint = Convert.ToSingle(Setpoint_1Ch_textBox.Text, cinfo);
            prop_r_setpoints.v_battery_mesured_setpoint = Convert.ToSingle(Setpoint_1Dh_textBox.Text, cinfo);
            prop_r_setpoints.temp_battery_k_setpoint = Convert.ToSingle(Setpoint_1Eh_textBox.Text, cinfo);
            prop_r_setpoints.max_i_discharge_battery_setpoint = Convert.ToSingle(Setpoint_1Fh_textBox.Text, cinfo);

            // The charge current limits, the measured charge current and the cycle and buffer
            // voltages are floats. 24h is read before 22h and 23h.
            prop_r_setpoints.max_i_charge_battery_setpoint = Convert.ToSingle(Setpoint_20h_textBox.Text, cinfo);
            prop_r_setpoints.min_i_charge_battery_setpoint = Convert.ToSingle(Setpoint_21h_textBox.Text, cinfo);
            prop_r_setpoints.i_charge_battery_mesured_setpoint = Convert.ToSingle(Setpoint_24h_textBox.Text, cinfo);
            prop_r_setpoints.battery_v_cycle_mode_setpoint = Convert.ToSingle(Setpoint_22h_textBox.Text, cinfo);
            prop_r_setpoints.battery_v_buffer_mode_setpoint = Convert.ToSingle(Setpoint_23h_textBox.Text, cinfo);

            // The measured battery voltage, the two fractional factors and the nominal capacity
            // are floats. 26h is read before 25h and 27h.
            prop_r_setpoints.battery_v_mesured_setpoint = Convert.ToSingle(Setpoint_26h_textBox.Text, cinfo);
            prop_r_setpoints.fractional_factor_batt_i_charge_setpoint = Convert.ToSingle(Setpoint_25h_textBox.Text, cinfo);
            prop_r_setpoints.fractional_factor_batt_u_setpoint = Convert.ToSingle(Setpoint_27h_textBox.Text, cinfo);
            prop_r_setpoints.nominal_battery_capacity_setpoint = Convert.ToSingle(Setpoint_28h_textBox.Text, cinfo);

            // The unbalance factors are bytes, so a value such as "12.5" is rejected with
            // FormatException rather than rounded.
            prop_r_setpoints.unbalance_factor_in_v_setpoint = Convert.ToByte(Setpoint_2Bh_textBox.Text, cinfo); // %
            prop_r_setpoints.unbalance_factor_in_i_setpoint = Convert.ToByte(Setpoint_2Dh_textBox.Text, cinfo); // %

            // The maximum input current is a float, unlike its byte-sized neighbours.
            prop_r_setpoints.in_i_max_setpoint = Convert.ToSingle(Setpoint_2Ch_textBox.Text, cinfo);

            // The input frequency limits are bytes, so only whole values from 0 to 255 pass.
            prop_r_setpoints.in_frequency_max_setpoint = Convert.ToByte(Setpoint_2Eh_textBox.Text, cinfo); // %
            prop_r_setpoints.in_frequency_min_setpoint = Convert.ToByte(Setpoint_2Fh_textBox.Text, cinfo); // %

            // Fan speed limits are UInt16, so speeds up to 65535 fit. A negative entry throws
            // OverflowException.
            prop_r_setpoints.max_speed_fun_1_setpoint = Convert.ToUInt16(Setpoint_31h_textBox.Text, cinfo); // rpm
            prop_r_setpoints.max_speed_fun_2_setpoint = Convert.ToUInt16(Setpoint_32h_textBox.Text, cinfo); // rpm

            // These three setpoints take the combo box position, not its text. Reordering the
            // combo items therefore changes the value that is sent.
            prop_r_setpoints.operating_mode_after_power_on_setpoint = (byte)Setpoint_39h_comboBox.SelectedIndex;
            prop_r_setpoints.operating_mode_after_emergency_setpoint = (byte)Setpoint_3Ah_comboBox.SelectedIndex;
            prop_r_setpoints.in_power_line_synchronization_setpoint = (byte)Setpoint_3Bh_comboBox.SelectedIndex;
            prop_r_setpoints.battery_time_as_low_battery_setpoint = Convert.ToUInt16(Setpoint_3Ch_textBox.Text, cinfo); // c


            // The packed setpoint bytes are handed to sys_fragmentation_data with PGN 0xFF40 and
            // 200, the same value the single-frame senders put in fid.SA. Its frames array is what
            // goes on the bus.
            m_fragmentation = new sys_fragmentation_data(0xFF40, 200, prop_r_setpoints.data);

            // Frames go out one at a time in array index order, and each is logged right after it
            // is sent. If send_frame throws, the loop stops and the later frames are not sent.
            for (int i = 0; i < m_fragmentation.frames.Length; i++)
            {
                can_pipe.send_frame(m_fragmentation.frames[i]);
                string s = view_can_farame(m_fragmentation.frames[i], "Send");
                listBox1.Items.Add(s);
                // Selecting the newest item after each add keeps the log scrolled to the latest
                // frame.
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
            }
        }
        //*****************************************
        void send_FF01()
        {
            // Sends one frame with PGN 0xFF01. It carries phase A input RMS voltage, working mode,
            // on/off button state and input phase shift, taken from the first tab's text boxes.
            CultureInfo cinfo;
            prop_in_voltage v_u_in = new prop_in_voltage();
            can_frame_id fid = new can_frame_id();
            can_frame frame = new can_frame();

            cinfo = CultureInfo.InvariantCulture;
            // Voltage is a float parsed with the invariant culture, so "220.5" works on any
            // locale.
            v_u_in.v_rms_phase_a = Convert.ToSingle(U_IN_textBox.Text, cinfo);
            // Working mode and button state are bytes, limited to whole numbers 0..255. An empty
            // box throws FormatException.
            v_u_in.pm_working_mode = Convert.ToByte(WORKING_MMODE_textBox.Text, cinfo);
            v_u_in.on_off_button_status = Convert.ToByte(ON_OFF_BTN_STATE_textBox.Text, cinfo);
            // The phase shift is a UInt16, so fractional or negative values are rejected before
            // anything is sent.
            v_u_in.phase_shift_a = Convert.ToUInt16(PHASE_IN_textBox.Text, cinfo);

            // Priority 6 and source address 200 are the same in every single-frame sender shown.
            // Only the PGN differs between them.
            fid.priority = 6;
            fid.SA = 200;
            fid.PGN = 0xFF01;

            // fid.ID is read only after priority, SA and PGN have all been assigned, so the frame
            // id reflects all three.
            frame.id = fid.ID;
            // The payload is taken from the property object after all its fields are set, so the
            // bytes match the parsed values.
            frame.data = v_u_in.data;

            can_pipe.send_frame(frame);
            string s = view_can_farame(frame, "Send");
            // The decoded contents from DataToString are appended after the raw frame text, so
            // each log line shows both the bytes and their meaning.
            s = s + " " + v_u_in.DataToString();
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
        //*****************************************
        void send_FF02()
        {
            // Sends one frame with PGN 0xFF02, carrying phase A input RMS current and input power.
            // It is built exactly like send_FF01.
            CultureInfo cinfo;
            prop_in_current p_i_in = new prop_in_current();
            can_frame_id fid = new can_frame_id();
            can_frame frame = new can_frame();

            cinfo = CultureInfo.InvariantCulture;
            // Current is a float, so fractional amps are kept.
            p_i_in.i_rms_phase_a = Convert.ToSingle(I_IN_textBox.Text, cinfo);
            // Input power is a UInt16. "1500" passes, but "1500.5" throws FormatException and
            // "70000" throws OverflowException.
            p_i_in.power_rms_in = Convert.ToUInt16(P_IN_textBox.Text, cinfo);

            fid.priority = 6;
            fid.SA = 200;
            fid.PGN = 0xFF02;

            // The id is read after priority, SA and PGN are all set, so PGN 0xFF02 is carried in
            // the frame id.
            frame.id = fid.ID;
            frame.data = p_i_in.data;

            can_pipe.send_frame(frame);
            string s = view_can_farame(frame, "Send");
            // The log line pairs the raw frame text with the decoded current and power values.
            s = s + " " + p_i_in.DataToString();
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
        //****************************************
        void send_FF03()
        {
            // Sends one frame with PGN 0xFF03, holding only the phase A input frequency.
            CultureInfo cinfo;
            prop_in_frequency f_in = new prop_in_frequency();
            can_frame_id fid = new can_frame_id();
            can_frame frame = new can_frame();

            cinfo = CultureInfo.InvariantCulture;
            // Frequency is a float parsed with the invariant culture. "50.0" and "50" both read as
            // 50.
            f_in.freq_phase_a = Convert.ToSingle(F_IN_textBox.Text, cinfo);

            fid.priority = 6;
            fid.SA = 200;
            fid.PGN = 0xFF03;

            // As in the other senders, the id is read after all three id parts are assigned.
            frame.id = fid.ID;
            frame.data = f_in.data;

            can_pipe.send_frame(frame);
            string s = view_can_farame(frame, "Send");
            // The decoded frequency is appended so the log shows the value next to the raw bytes.
            s = s + " " + f_in.DataToString();
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
        //****************************************
        void send_FF11()
        {
            CultureInfo cinfo;
            // Sends one frame with PGN 0xFF11, carrying phase A output RMS voltage, output power
            // and output power percent from the output tab.
            prop_out_voltage p_u_out = new prop_out_voltage();
            can_frame_id fid = new can_frame_id();
            can_frame frame = new can_frame();

            cinfo = CultureInfo.InvariantCulture;
            // Output voltage is a float, so fractional volts are accepted.
            p_u_out.v_rms_phase_a = Convert.ToSingle(U_OUT_textBox.Text, cinfo);
            // Output power is a UInt16 and accepts only whole numbers from 0 to 65535.
            p_u_out.power_rms_out = Convert.ToUInt16(P_OUT_textBox.Text, cinfo);
            // The power percent is a byte, so "120" passes while "300" or "12.5" throws before the
            // frame is built.
            p_u_out.power_percent_out = Convert.ToByte(P_OUT_PERCENT_textBox.Text, cinfo);

            fid.priority = 6;
            fid.SA = 200;
            fid.PGN = 0xFF11;

            // The id is read only after the PGN is set to 0xFF11, together with priority 6 and SA
            // 200.
            frame.id = fid.ID;
            frame.data = p_u_out.data;

            can_pipe.send_frame(frame);
            string s = view_can_farame(frame, "Send");
            // The decoded output values are appended after the raw frame text, in the same way as
            // the other senders.
            s = s + " " + p_u_out.DataToString();
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
    }
}
