/*
 * Acts as the display end of the bus: a loopback UdpClient on a free port receives what the form
 * sends, and the form's channel picks up the datagrams it sends in. The constructor sets
 * environment variables that point the form's can_channel at these ports before Form1 is built.
 * Buttons and timers fire through their protected On methods, so handlers run without a message
 * loop. Results are checked on decoded frames, the log list and control state, using the protocol
 * classes themselves to decode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using can_pipe;
using kw_protocol;
using TEST_KW_DISPLAY;
using Xunit;

// Drives a Form1 made by its own constructor: controls reached by reflection, frames read from and
// fed into the stand-in's UDP ports. Each test takes fresh ports, as a channel stays bound.
public class form_tests : IDisposable
{
    readonly Form1 form;
    readonly UdpClient display;
    readonly int form_port;

    public form_tests()
    {
        // Port 0 lets the OS pick a free port. The timeout makes receive throw instead of hanging
        // when the form sends fewer frames than a test expects.
        display = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        display.Client.ReceiveTimeout = 3000;
        // Finds a free port number by binding and then releasing it, so the form's channel can
        // bind it later.
        using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            form_port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        // can_channel reads both variables at each connect and send, so they must be set before
        // the form uses its channel.
        Environment.SetEnvironmentVariable("CAN_PIPE_PORT", form_port.ToString());
        Environment.SetEnvironmentVariable("CAN_PIPE_PEER", ((IPEndPoint)display.Client.LocalEndPoint).Port.ToString());
        form = new Form1();
    }

    public void Dispose()
    {
        form.Dispose();
        display.Close();
    }

    T field<T>(string name)
    {
        // GetField returns null for an unknown name, so a misspelt control name fails here with
        // NullReferenceException.
        return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    static void raise(object control, string method)
    {
        // Calls the control's protected OnX(EventArgs) method, which runs the same handlers as a
        // real event. An exception from a handler arrives wrapped in TargetInvocationException.
        control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null)
            .Invoke(control, new object[] { EventArgs.Empty });
    }

    void click(string button) { raise(field<Button>(button), "OnClick"); }

    ListBox.ObjectCollection log { get { return field<ListBox>("listBox1").Items; } }

    List<can_frame> receive(int count)
    {
        // Blocks for each datagram up to the 3 s timeout. The first 4 bytes are the id low byte
        // first, the layout that send_frame writes.
        List<can_frame> frames = new List<can_frame>();
        for (int i = 0; i < count; i++)
        {
            IPEndPoint from = null;
            byte[] datagram = display.Receive(ref from);
            frames.Add(new can_frame { id = BitConverter.ToUInt32(datagram, 0), data = datagram.Skip(4).ToArray() });
        }
        return frames;
    }

    /// <summary>
    /// For a PDU1 PGN such as 59904 (0xEA00) the low byte comes back as 0, while PDU2 PGNs such as
    /// 0xFF01 come back whole.
    /// </summary>
    static uint pgn(can_frame frame) { return new can_frame_id(frame.id).PGN; }

    bool bus_quiet()
    {
        // Gives late frames time to arrive, so true means nothing more was sent.
        System.Threading.Thread.Sleep(200);
        return display.Available == 0;
    }

    // The display's frames reach the connected form, which handles them on its next timer1 tick.
    void from_display(uint pgn, params byte[][] payloads)
    {
        // With PDU1 PGNs the DA lands in the low PGN byte. For example, 59904 with priority 6, DA
        // 0xF0 and SA 0xDC gives ID 0x18EAF0DC.
        can_frame_id id = new can_frame_id();
        id.priority = 6;
        id.PGN = pgn;
        id.DA = 0xF0;
        id.SA = 0xDC;
        foreach (byte[] payload in payloads)
        {
            byte[] datagram = BitConverter.GetBytes(id.ID).Concat(payload).ToArray();
            display.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, form_port));
        }
        // recv_frames only takes datagrams already available, so the pause lets them reach the
        // form's socket before the tick handles them.
        System.Threading.Thread.Sleep(200);
        raise(field<Timer>("timer1"), "OnTick");
    }

    static byte[] request(uint pgn)
    {
        // The payload is the 3-byte little-endian PGN, so 65344 (0xFF40) becomes 40 FF 00.
        sys_request request = new sys_request();
        request.pgn = pgn;
        return request.data;
    }

    static IEnumerable<Control> all(Control parent)
    {
        // Recurses because the text boxes sit inside tab pages nested in tab controls.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
    }

    [Fact]
    public void window_opens_with_all_tabs_and_filled_boxes()
    {
        Assert.Equal(12, field<TabControl>("tabControl1").TabCount);
        Assert.Equal(60, field<TabControl>("tabControl2").TabCount);
        Assert.Equal(3, field<TabControl>("tabControl3").TabCount);
        List<TextBox> boxes = all(form).OfType<TextBox>().ToList();
        Assert.Equal(91, boxes.Count);
        Assert.All(boxes, box => Assert.NotEqual("", box.Text));
        // 35 characters is five ID card parts of 7 bytes each.
        Assert.Equal(35, field<TextBox>("IDcard_textBox").Text.Length);
    }

    [Fact]
    public void connect_button_connects_and_disconnects()
    {
        click("button2");
        Assert.Equal("Отсоединить", field<Button>("button2").Text);
        Assert.True(field<Timer>("timer1").Enabled);
        // An ACK (control 0) from address 0xF0 for PGN 0xFF40, whose bytes 5..7 are 40 FF 00.
        from_display(59392, new byte[] { 0, 0, 0xFF, 0xFF, 0xF0, 0x40, 0xFF, 0x00 });
        Assert.Contains("Receive", (string)log[0]);

        click("button2");
        Assert.Equal("Соединить", field<Button>("button2").Text);
        Assert.False(field<Timer>("timer1").Enabled);
    }

    [Fact]
    public void each_send_button_puts_its_frame_on_the_bus_and_logs_it()
    {
        field<ComboBox>("Alarm_comboBox").SelectedIndex = 2;
        string[] buttons = { "FF01_button", "FF02_button", "FF03_button", "FF11_button", "FF12_button", "FF1E_button", "FF1F_button",
            "FF21_button", "FF22_button", "FF2E_button", "FF2F_button", "FF31_button", "FF32_button", "FF38_button", "FF33_button",
            "FF34_button", "FF35_button", "FF36_button", "FF00_button", "FEE6_button" };
        // No connect click is needed: send_frame reaches CAN_PIPE_PEER whether or not the channel
        // is bound.
        foreach (string button in buttons) click(button);

        List<can_frame> frames = receive(buttons.Length);
        Assert.Equal(new uint[] { 0xFF01, 0xFF02, 0xFF03, 0xFF11, 0xFF12, 0xFF1E, 0xFF1F, 0xFF21, 0xFF22, 0xFF2E, 0xFF2F, 0xFF31,
            0xFF32, 0xFF38, 0xFF33, 0xFF34, 0xFF35, 0xFF36, 0xFF00, 0xFEE6 }, frames.Select(pgn));
        // 0x0901 = 2305 tenths gives 230.5, then two single bytes, then 0x0078 = 120 and two pad
        // bytes.
        Assert.Equal(new byte[] { 0x01, 0x09, 0x01, 0x01, 0x78, 0x00, 0xFF, 0xFF }, frames[0].data);
        Assert.Equal(2, frames[18].data[0]);
        // Source address 200 is checked only on the first 18 frames, not on FF00 or FEE6.
        Assert.All(frames.Take(18), f => Assert.Equal(200, new can_frame_id(f.id).SA));
        Assert.Equal(buttons.Length, log.Count);
    }

    [Fact]
    public void settings_buttons_send_network_modbus_and_dry_contacts()
    {
        foreach (string button in new[] { "FF70_button", "FF71_button", "FF72_button", "FF73_button" }) click(button);

        List<can_frame> frames = receive(4);
        Assert.Equal(new uint[] { 0xFF70, 0xFF71, 0xFF72, 0xFF73 }, frames.Select(pgn));
        // The IP and mask fill all 8 bytes, so no padding follows.
        Assert.Equal(new byte[] { 192, 168, 1, 100, 255, 255, 255, 0 }, frames[0].data);
        Assert.Equal(new byte[] { 192, 168, 1, 1, 0, 0xFF, 0xFF, 0xFF }, frames[1].data);
        // Head 0x0D, Modbus address 1, baud code 0 (Baud_9600), then padding.
        Assert.Equal(new byte[] { 0x0D, 1, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, frames[2].data);
        // Each 0x11 packs code 1 in both nibbles, and 20 is battery_percent_as_low.
        Assert.Equal(new byte[] { 0x11, 0x11, 0x11, 0x11, 0x11, 20, 0xFF, 0xFF }, frames[3].data);
    }

    [Fact]
    public void auto_mode_runs_the_three_timers()
    {
        field<CheckBox>("AutoMode_checkBox").Checked = true;
        string[] timers = { "Sec_0_5_timer", "Sec_1_timer", "Sec_5_timer" };
        Assert.Equal(new[] { 500, 1000, 5000 }, timers.Select(t => field<Timer>(t).Interval));
        Assert.All(timers, t => Assert.True(field<Timer>(t).Enabled));
        foreach (string timer in timers) raise(field<Timer>(timer), "OnTick");

        // The frames arrive in the order the 0.5 s, 1 s and 5 s ticks were raised.
        Assert.Equal(new uint[] { 0xFF00, 0xFF01, 0xFF02, 0xFF03, 0xFF11, 0xFF12, 0xFF1E, 0xFF1F, 0xFF21, 0xFF22, 0xFF2E, 0xFF2F,
            0xFF31, 0xFF32, 0xFF33, 0xFF34, 0xFEE6, 0xFF35, 0xFF36 }, receive(19).Select(pgn));
        field<CheckBox>("AutoMode_checkBox").Checked = false;
        Assert.All(timers, t => Assert.False(field<Timer>(t).Enabled));
    }

    [Fact]
    public void display_requests_get_setpoints_and_settings()
    {
        click("button2");
        // All six requests are handled on one tick: setpoints 0xFF40, settings 0xFF70..0xFF73, and
        // the ID card 0xFF60.
        from_display(59904, request(65344), request(65392), request(65393), request(65394), request(65395), request(65376));

        // 28 frames = 1 TP.CM and 23 TP.DT for the setpoints, plus 4 settings frames. The ID card
        // request puts nothing on the bus.
        List<can_frame> frames = receive(28);
        Assert.Equal(60416u, pgn(frames[0]));
        sys_assembl_data setpoints = new sys_assembl_data(frames[0]);
        foreach (can_frame packet in frames.Skip(1).Take(23)) setpoints.chunk += packet.data;
        Assert.Equal(0xFF40u, setpoints.pgn);
        // The wide setpoint fields add up to 159 bytes, and (159 + 6) / 7 = 23 packets. The last
        // packet carries 5 bytes and 2 pad bytes, which assembly_data drops.
        Assert.Equal(159, setpoints.assembly_data.Length);
        // out_v_setpoint comes first, as a 4-byte IEEE float.
        Assert.Equal(230f, BitConverter.ToSingle(setpoints.assembly_data, 0));
        Assert.Equal(new uint[] { 0xFF70, 0xFF71, 0xFF72, 0xFF73 }, frames.Skip(24).Select(pgn));
        Assert.True(bus_quiet());
        // The ID card request is only logged.
        Assert.Contains("65376", (string)log[log.Count - 1]);
    }

    [Fact]
    public void display_property_writes_fill_the_boxes()
    {
        click("button2");
        byte[] value = BitConverter.GetBytes(250f);
        // These nine property frames are handled on one tick. In the 0x0E frame, each byte holds
        // two codes, low nibble first: 0x43 gives in_1 = 3 and in_2 = 4.
        from_display(61184,
            new byte[] { 0x01, 2, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x02, 0x29, value[0], value[1], value[2], value[3], 0xFF, 0xFF },
            new byte[] { 0x02, 0x3B, 0, 0, 0, 0, 0xFF, 0xFF },
            new byte[] { 0x09, 10, 0, 0, 5, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x0A, 255, 255, 0, 0, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x0B, 10, 0, 0, 1, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x0C, 1, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x0D, 7, 4, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF },
            new byte[] { 0x0E, 0x43, 0x21, 0x34, 0x12, 0x43, 30, 0xFF });

        Assert.Equal(2, field<ComboBox>("SwitchMode_comboBox").SelectedIndex);
        Assert.Equal("250", field<TextBox>("Setpoint_29h_textBox").Text);
        Assert.Equal(0, field<ComboBox>("Setpoint_3Bh_comboBox").SelectedIndex);
        Assert.Equal(new[] { "10.0.0.5", "255.255.0.0", "10.0.0.1", "7" },
            new[] { "IPadr_textBox", "NetMask_textBox", "Gate_textBox", "MBadr_textBox" }.Select(b => field<TextBox>(b).Text));
        Assert.True(field<CheckBox>("IPtype_checkBox").Checked);
        Assert.Equal(4, field<ComboBox>("MBbaud_comboBox").SelectedIndex);
        // Each combo index is the dry-contact code minus 1, since those enums start at 1.
        Assert.Equal(new[] { 2, 3, 0, 1, 3, 2, 1, 0, 2, 3 }, new[] { "IN_1", "IN_2", "IN_3", "IN_4", "IN_5", "OUT_1", "OUT_2", "OUT_3",
            "OUT_4", "OUT_5" }.Select(c => field<ComboBox>(c + "_comboBox").SelectedIndex));
        Assert.Equal("30", field<TextBox>("PERCENT_LOW_BAT_textBox").Text);
        // One log entry is written per received frame.
        Assert.Equal(9, log.Count);
    }

    [Fact]
    public void id_card_is_read_from_and_written_to_the_display()
    {
        click("button2");
        click("Read_ID_card_button");
        can_frame read = receive(1)[0];
        // 59904 is PDU1, so the display address 0xDC survives in the id.
        Assert.Equal(new uint[] { 59904, 0xDC, 0x33 }, new uint[] { pgn(read), new can_frame_id(read.id).DA, new can_frame_id(read.id).SA });
        Assert.Equal(request(65376), read.data);

        string card = "UPS-10KVA-SN-000123456789-2026-1213";
        // 35 bytes give (35 + 6) / 7 = 5 TP.DT packets after one BAM TP.CM. Only their data is
        // reused, because from_display builds its own ids.
        can_frame[] reply = new sys_fragmentation_data(65376, 0xDC, Encoding.ASCII.GetBytes(card)).frames;
        // The announcement goes in on one tick and the packets on the next.
        from_display(60416, reply[0].data);
        from_display(60160, reply.Skip(1).Select(f => f.data).ToArray());
        Assert.Equal(card, field<TextBox>("IDcard_textBox").Text);

        click("Write_IDcard_button");
        List<can_frame> written = receive(6);
        // The write starts with the fixed password frame, then the five parts, type bytes 4
        // through 8.
        Assert.Equal(new prop_psw().data, written[0].data);
        Assert.Equal(new byte[] { 4, 5, 6, 7, 8 }, written.Skip(1).Select(f => f.data[0]));
        Assert.Equal(card, string.Concat(written.Skip(1).Select(f => Encoding.ASCII.GetString(f.data, 1, 7))));

        field<TextBox>("IDcard_textBox").Text = "UPS-1";
        click("Write_IDcard_button");
        // A 5-character text still fills all five parts, the rest reading back as spaces.
        Assert.Equal("UPS-1".PadRight(35), string.Concat(receive(6).Skip(1).Select(f => Encoding.ASCII.GetString(f.data, 1, 7))));
    }

    [Fact]
    public void setpoint_list_switches_page_and_clear_empties_the_log()
    {
        // Each list index selects the tabControl2 page with the same index.
        field<ComboBox>("comboBox1").SelectedIndex = 40;
        Assert.Equal(40, field<TabControl>("tabControl2").SelectedIndex);
        click("FF03_button");
        click("button3");
        // button3 empties the log, including the FF03 entry just added.
        Assert.Empty(log);
    }

    [Fact]
    public void empty_box_throws_and_sends_nothing()
    {
        field<TextBox>("U_IN_textBox").Text = "";
        // Parsing the empty box throws FormatException inside the handler, which reflection wraps.
        Exception error = Assert.Throws<TargetInvocationException>(() => click("FF01_button"));
        Assert.IsType<FormatException>(error.InnerException);
        // The parse comes before the send and the log, so neither happens.
        Assert.True(bus_quiet());
        Assert.Empty(log);
    }
}
