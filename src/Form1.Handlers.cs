/*
 * Handles the form's CAN traffic and controls. timer1_Tick drains received frames from can_pipe
 * and writes one log line per frame to listBox1 through view_can_farame. It also dispatches each
 * frame by PGN: some requests trigger a send_FFxx reply, transport frames rebuild the ID card
 * text, and property frames fill the setpoint, network, Modbus and dry-contact controls. button2
 * toggles the connection together with timer1, AutoMode_checkBox gates three periodic timers that
 * send fixed message sets, and the per-message buttons send single messages. m_assembl is the
 * state shared between the PGN 60416 and PGN 60160 branches, so a 60416 frame must arrive before
 * the 60160 frames it describes.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using can_pipe;
using kw_protocol;

namespace TEST_KW_DISPLAY
{
  public partial class Form1 : Form
  {  
    //---------------------
    private void timer1_Tick(object sender, EventArgs e) 
    {
      //...............
      can_frame[] f = can_pipe.recv_frames();
      //...............
      if (f==null) return;
      //...............
      if (f.Length==0) return;
      //...............
      for (int i = 0; i < f.Length; ++i)
      {
        // Each frame's log line starts with its timestamp, id and hex data. The branches below
        // append a decoded description before the line is added to listBox1.
        string s = view_can_farame(f[i], "Receive");
        can_frame_id id = new can_frame_id(f[i].id);
        byte[] data = f[i].data;
        //...............
        // Acknowledgment
        if (id.PGN == 59392)
        {
          // PGN 59392 is only decoded for the log. It then falls through the other PGN tests to
          // the common log line at the bottom of the loop.
          sys_ack ack = new sys_ack(data);
          s += ack.DataToString();
        }
        //...............
        // Request
        if (id.PGN==59904) 
        { 
          // A request is logged here, before any reply is sent. Every path out of this branch uses
          // continue, so the common log line at the end of the loop is skipped and the frame is
          // logged once.
          sys_request rqst=new sys_request(data);
          s+=rqst.DataToString();
          listBox1.Items.Add(s);
          listBox1.SelectedIndex = listBox1.Items.Count-1;

          // The requested PGN selects the reply. 65344 (0xFF40) starts the setpoint read, and
          // 65392 to 65395 (0xFF70 to 0xFF73) send the message with the same hex number. 65376
          // (0xFF60) gets no reply here, and any other PGN is only logged.
          if (rqst.pgn == 65344) //запрос уставок
          { develope_setpoints_read(); continue; }
          
          if (rqst.pgn==65376) 
          { continue; }
          else
          if (rqst.pgn==65392) 
          { send_FF70(); continue; }
          else
          if (rqst.pgn==65393) 
          { send_FF71(); continue; }
          else
          if (rqst.pgn==65394) 
          { send_FF72(); continue; }
          else
          if (rqst.pgn==65395) 
          { send_FF73(); continue; }
          //...............
          continue;
        }
        //...............
        // sys_tp_dt
        if (id.PGN == 60160)
        {
          // Data frames are added to m_assembl, which is replaced by each PGN 60416 frame below,
          // so m_assembl must already have been created by such a frame.
          sys_tp_dt dt = new sys_tp_dt(data);
          s += dt.DataToString();
          m_assembl.chunk += data;

          // The text is decoded only when this frame's packet number equals m_assembl.pkg_numbers
          // and the assembled PGN is 65376, the PGN that Read_ID_card_button_Click requests.
          // Example: with pkg_numbers 5, packets 1 to 4 are only added, and the text appears on
          // packet 5.
          if (m_assembl.pkg_numbers == dt.pkg_number)
            if(m_assembl.pgn==65376)
          //............
          {
            // Every byte of assembly_data is decoded as ASCII, so bytes above 0x7F show up as '?'
            // in the text box.
            string card_id = System.Text.Encoding.ASCII.GetString(m_assembl.assembly_data,
                                                           0, m_assembl.assembly_data.Length);
            IDcard_textBox.Text = card_id;
          }
        }
        //
        if (id.PGN == 60416)
        {
          sys_tp_cm cm = new sys_tp_cm(data);
          s += cm.DataToString();
          // A new PGN 60416 frame discards any assembly still in progress and starts a fresh one
          // from this frame.
          m_assembl = new sys_assembl_data(f[i]);
        }
        //...............
        if(id.PGN==61184)
        {
          // For PGN 61184 the first data byte selects the property type, and each case decodes the
          // frame and copies its values into the matching controls. A type byte not listed here is
          // still logged, but only with the raw line from view_can_farame.
          switch(data[0])
          {
              // kw_protocol.PROP_TYPE_SWITCH_TO_MODE
            case 0x01:
              prop_switch_to_mode stm = new prop_switch_to_mode(data);
              s += stm.DataToString();
              // mode is used directly as the item index, so the combo box items must be in the
              // same order as the mode values.
              SwitchMode_comboBox.SelectedIndex = (int)stm.mode;
              //
              break;
            //
            case 0x02:
              prop_write_setpoint ws= new prop_write_setpoint(data);
              s += ws.DataToString();
              // Setpoint names not listed here are logged without updating any control. The two
              // combo-box cases use the value as an index, in the same way as the mode above.
              switch (ws.setpoint_name)
              {
                case ENUM_SETPOINT_NAME.Указание_КСС:
                  Setpoint_01h_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Указание_Затрат:
                  Setpoint_0Ch_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Факт_ПНВ:
                  Setpoint_16h_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Напряжение_сети:
                  Setpoint_29h_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Выбор_типа_сети:
                  Setpoint_2Ah_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.ОФ_частоты:
                  Setpoint_2Eh_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Кол_загружаем_ДГУ:
                  Setpoint_2Fh_textBox.Text = ws.setpoint_value.ToString();
                  break;
                case ENUM_SETPOINT_NAME.Направление_чередования:
                  Setpoint_3Ah_comboBox.SelectedIndex = (int)ws.setpoint_value;
                  break;
                case ENUM_SETPOINT_NAME.Чередование_фаз:
                  Setpoint_3Bh_comboBox.SelectedIndex = (int)ws.setpoint_value;
                  break; 
              }
              //
              break;

              // KIP
            case 0x09:
              prop_kip6_write_ip_setting ip = new prop_kip6_write_ip_setting(data);
              s += ip.DataToString();
              // Cases 0x09, 0x0A and 0x0B share one decoder type. They differ only in which text
              // box receives the string built from ip.
              IPadr_textBox.Text = build_ip_string(ip.ip);
              break;
            case 0x0A:
              prop_kip6_write_ip_setting mask = new prop_kip6_write_ip_setting(data);
              s += mask.DataToString();
              NetMask_textBox.Text = build_ip_string(mask.ip);
              break;
            case 0xB:
              prop_kip6_write_ip_setting gateway = new prop_kip6_write_ip_setting(data);
              s += gateway.DataToString();
              Gate_textBox.Text = build_ip_string(gateway.ip);
              break;
            case 0xC:
              prop_kip6_write_ip_type itype = new prop_kip6_write_ip_type(data);
              s+=itype.DataToString();
              IPtype_checkBox.Checked = itype.ip_type;
              break;

            case 0xD:
              prop_kip6_mb_settings mb=new prop_kip6_mb_settings(data);
              s += mb.DataToString();
              MBadr_textBox.Text = mb.mb_adr.ToString();
              MBbaud_comboBox.SelectedIndex=(int)mb.mb_baud;
              break;

            case 0xE:
              prop_kip6_write_dry_settings dry = new prop_kip6_write_dry_settings(data);
              s += dry.DataToString();
              // Input and output codes are one-based, while combo box indices are zero-based. A
              // code of 1 selects the first item and 3 selects the third; a code of 0 gives index
              // -1, which clears the selection.
              IN_1_comboBox.SelectedIndex = (int)dry.in_1-1;
              IN_2_comboBox.SelectedIndex = (int)dry.in_2-1;
              IN_3_comboBox.SelectedIndex = (int)dry.in_3-1;
              IN_4_comboBox.SelectedIndex = (int)dry.in_4-1;
              IN_5_comboBox.SelectedIndex = (int)dry.in_5-1;

              OUT_1_comboBox.SelectedIndex = (int)dry.out_1-1;
              OUT_2_comboBox.SelectedIndex = (int)dry.out_2-1;
              OUT_3_comboBox.SelectedIndex = (int)dry.out_3-1;
              OUT_4_comboBox.SelectedIndex = (int)dry.out_4-1;
              OUT_5_comboBox.SelectedIndex = (int)dry.out_5-1;
              
              PERCENT_LOW_BAT_textBox.Text =dry.battery_percent_as_low.ToString();
              break;

            case 0xF:
              // Date and time frames are decoded only for the log, and no control is updated.
              prop_kip6_write_date_time dt=new prop_kip6_write_date_time(data);
              s += dt.DataToString();
              break;
            
          }
          

          // Logs the property frame and skips the common log line below, so the frame appears
          // once.
          listBox1.Items.Add(s);
          listBox1.SelectedIndex = listBox1.Items.Count - 1;
          continue;
        }
        //...............
        listBox1.Items.Add(s);
        listBox1.SelectedIndex = listBox1.Items.Count - 1;
      }
    }

    private void button2_Click(object sender, EventArgs e)
    {
      //..............
      if (flag_connect==0)
      {
        //............
        try { can_pipe.connect(); }
        catch (Exception ex)
        { MessageBox.Show(ex.Message); return; }
        //............
        timer1.Enabled = true;
        // These lines run only when connect did not throw. On an exception the message is shown
        // and the form keeps flag_connect at 0 with timer1 off.
        button2.Text = "Отсоединить";
        flag_connect = 1;
        //............
        // чтоб нагрузить библиотеку работой
        can_pipe.recv_frames();
      }
      else
      {
        // The disconnect branch stops timer1, so no more frames are polled, and resets
        // flag_connect so the next click takes the connect branch.
        can_pipe.connect();
        timer1.Enabled = false;
        button2.Text = "Соединить";
        flag_connect = 0;
      }
      //..............
    }

    private void Sec_0_5_timer_Tick(object sender, EventArgs e)
    {
      // Each tick sends this fixed set of messages one after another, in this order.
      send_FF00();
      send_FF01(); //приват информация от сторожа
      send_FF02(); //приват информация от сторожа
      send_FF03(); //Состояние вводов, фаз, мощностей от сторожа

      //............

      send_FF11();//техническая информация о вводах
      send_FF12();//техническая информация о вводах

      send_FF1E();//условия формирования команд в стороже
      send_FF1F();//параметры нулевого тока нагрузки в стороже

      send_FF21();//внутреннее состояние ДГУ
      send_FF22();//внутреннее состояние ДГУ

      send_FF2E();//Общая техническая информация ДГУ.
      send_FF2F();//Диагностическая информация ДГУ
      send_FF31();//Номинальные параметры ДГУ
      send_FF32();//Техническое состояние ДГУ

      //............
      send_FF33(); //Состояние ввода, фаз, мощностей и затрат

      send_FF34();//техническая информация о компенсации реактивной мощности
    }

    //---------------------
    string view_can_farame(can_frame frame,string prefix)
    {
      // Builds the time as HH:mm:ss.fff, the prefix, the id description and the data bytes as
      // two-digit hex, each followed by a space. Example: data {0x01, 0xAB} ends the line with
      // "Данные: 01 AB ", and an empty data array leaves only the label.
      DateTime t=DateTime.Now;
      string s="";
      s = t.ToString("HH:mm:ss.fff")+ " " + prefix + " ";

      can_frame_id id = new can_frame_id(frame.id);
      s+=" "+id.DataToString()+ " ";

      s+=" Данные: ";
      for (int i = 0; i < frame.data.Length; ++i) 
        s += frame.data[i].ToString("X2") + " ";
      
      return s;
    }
    private void button1_Click(object sender, EventArgs e)
    {

    }

    private void button3_Click(object sender, EventArgs e)
    {
      // Clears only the log; the connection and timers are unchanged.
      listBox1.Items.Clear();
    }

    private void Setpoint_0Fh_textBox_TextChanged(object sender, EventArgs e)
    {

    }

    private void Setpoint_10h_textBox_TextChanged(object sender, EventArgs e)
    {

    }

    private void button5_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Each of these buttons sends one message by hand through the same send method that the timers
    /// or the request branch call, whether or not AutoMode_checkBox is set.
    /// </summary>
    private void FF01_button_Click(object sender, EventArgs e)
    {
      send_FF01();
    }
    private void FF02_button_Click(object sender, EventArgs e)
    {
      send_FF02();
    }
    private void FF03_button_Click(object sender, EventArgs e)
    {
      send_FF03();
    }
    private void FF11_button_Click(object sender, EventArgs e)
    {
      send_FF11();
    }

    private void FF12_button_Click(object sender, EventArgs e)
    {
      send_FF12();
    }

    private void FF1E_button_Click(object sender, EventArgs e)
    {
      send_FF1E();
    }

    private void FF1F_button_Click(object sender, EventArgs e)
    {
      send_FF1F();
    }

    private void FF21_button_Click(object sender, EventArgs e)
    {
      send_FF21();
    }
    private void FF22_button_Click(object sender, EventArgs e)
    {
      send_FF22();
    }

    private void tabPage3_Click(object sender, EventArgs e)
    {

    }

    private void FF2E_button_Click(object sender, EventArgs e)
    {
      send_FF2E();
    }

    private void FF2F_button_Click(object sender, EventArgs e)
    {
      send_FF2F();
    }

    private void FF31_button_Click(object sender, EventArgs e)
    {
      send_FF31();
    }

    private void FF32_button_Click(object sender, EventArgs e)
    {
      send_FF32();
    }

    private void I_INVERTER_textBox_TextChanged(object sender, EventArgs e)
    {

    }

    private void FF38_button_Click(object sender, EventArgs e)
    {
      send_FF38();
    }

    private void FF33_button_Click(object sender, EventArgs e)
    {
      send_FF33();
    }

    private void FF34_button_Click(object sender, EventArgs e)
    {
      send_FF34();
    }

    private void FF35_button_Click(object sender, EventArgs e)
    {
      send_FF35();
    }

    private void FF36_button_Click(object sender, EventArgs e)
    {
      send_FF36();
    }

    private void FF00_button_Click(object sender, EventArgs e)
    {
      send_FF00();
    }

    private void Setpoint_17h_textBox_TextChanged(object sender, EventArgs e)
    {

    }

    private void Setpoint_28h_textBox_TextChanged(object sender, EventArgs e)
    {

    }

    private void ReadSetpointsButton_Click(object sender, EventArgs e)
    {

    }

    private void FF73_button_Click(object sender, EventArgs e)
    {
      send_FF73();
    }

    private void FF70_button_Click(object sender, EventArgs e)
    {
      send_FF70();
    }

    private void FF71_button_Click(object sender, EventArgs e)
    {
      send_FF71();
    }

    private void FF72_button_Click(object sender, EventArgs e)
    {
      send_FF72();
    }

    private void FEE6_button_Click(object sender, EventArgs e)
    {
      send_FEE6();
    }

  //====================================
    private void AutoModeChanged(object sender, EventArgs e)
    {
      // The three timers always start and stop together. timer1 is not affected by this checkbox.
      if (AutoMode_checkBox.Checked)
      { Sec_0_5_timer.Enabled = true;
        Sec_1_timer.Enabled = true;
        Sec_5_timer.Enabled = true;
      }
      else
      { Sec_0_5_timer.Enabled = false;
        Sec_1_timer.Enabled = false;
        Sec_5_timer.Enabled = false;
      }
    }

    private void Sec_5_timer_Tick(object sender, EventArgs e)
    {
      // Sec_5_timer and Sec_1_timer each send their own fixed set. All three periodic timers are
      // switched only by AutoModeChanged.
      send_FF35();//Управления авторизованного запуска Р6006-1:  авторизованный запуск запрос
      send_FF36();//страница ИЗМЕРИТЕЛЬ TM Р6006-1: запроса сырых величин
    }

    private void Sec_1_timer_Tick(object sender, EventArgs e)
    {
      send_FEE6();//техническая информация сторожа
    }

    private void Read_ID_card_button_Click(object sender, EventArgs e)
    {

      // REQUEST frame

      can_frame_id id = new can_frame_id();
      //Запрос ID карты: Все Р6006-1 запрос ID карты
      id.PGN = 59904;//PGN_REQUEST;
      // Builds a request for PGN 65376 (0xFF60) with destination 0xDC and source 0x33. A reply
      // that arrives as a 60416/60160 transfer of that PGN is shown in IDcard_textBox by
      // timer1_Tick.
      id.priority = 6;
      id.DA = 0xDC;
      id.SA = 0x33;
      sys_request request = new sys_request();
      request.pgn = 65376;
      can_frame frame;
      frame = new can_frame();

      // id.ID is read only after the PGN, priority and both addresses are set, so the frame
      // carries all four fields.
      frame.id = id.ID;
      frame.data = request.data;
      //...............
      can_pipe.send_frame(frame);
      //...............
      string s = view_can_farame(frame, "Send");
      s += request.DataToString();
      listBox1.Items.Add(s);
      listBox1.SelectedIndex = listBox1.Items.Count - 1;
      //...............
    }

    private void Write_IDcard_button_Click(object sender, EventArgs e)
    {
      //...............
      // SET ID
      can_frame_id id = new can_frame_id();
      // The write is one prop_psw frame followed by five ID card part frames. All six go on PGN
      // 61184 and use the same addresses as the read request.
      id.PGN = 61184; // Свойства Р6006-1  0Е00
      id.priority = 6;
      id.DA = 0xDC;
      id.SA = 0x33;
      prop_psw frame_data = new prop_psw(); // полиномиальная последовательность 
      can_frame frame;
      frame = new can_frame();
      frame.id = id.ID;
      frame.data = frame_data.data;

      can_pipe.send_frame(frame);

      string s = view_can_farame(frame, "Send");
      s += frame_data.DataToString();
      listBox1.Items.Add(s);
      listBox1.SelectedIndex = listBox1.Items.Count - 1;

      for (int i = 0; i < 5; ++i)
      {
        // Part codes run from 0x04 to 0x08, one per 7-character slice. Example: for i = 2 the
        // slice is characters 14 to 20. Text longer than 35 characters is not cut by PadRight, so
        // characters after the 35th are never sent.
        prop_write_id_card id_card = new prop_write_id_card((ENUM_ID_CARD_PART)(0x04 + i));

        // Takes characters i*7 to i*7+6 of the text padded with spaces to 35 characters.
        string s_id = this.IDcard_textBox.Text.PadRight(35).Substring(i * 7, 7);
        
        // Encoding.ASCII turns each non-ASCII character into '?', one byte per character, so each
        // part carries exactly 7 bytes.
        id_card.payload = System.Text.Encoding.ASCII.GetBytes(s_id);

        can_pipe.can_frame frame1;
        frame1 = new can_pipe.can_frame();
        frame1.id = id.ID;
        frame1.data = id_card.data;

        can_pipe.send_frame(frame1);

        s = view_can_farame(frame1, "Send");
        s += id_card.DataToString();
        listBox1.Items.Add(s);
        listBox1.SelectedIndex = listBox1.Items.Count - 1;
      }
      //...............

    }

    private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The combo box and tabControl2 are linked only by index, so their items and tab pages must
      // be kept in the same order and count.
      tabControl2.SelectedIndex = comboBox1.SelectedIndex;
    }

    protected override void Dispose(bool disposing)
    {
      // Designer-created components are released only when disposing is true, that is, when called
      // from Dispose() and not from the finalizer.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

  }
}
