// Stand-in for the CAN adapter's driver (a device, not rebuilt here). The bus is UDP on 127.0.0.1,
// one datagram a frame: 4 bytes id little-endian, then the data. This channel listens on
// CAN_PIPE_PORT (default 20100) and sends to CAN_PIPE_PEER (default 20101).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace can_pipe
{
    public class can_frame
    {
        public uint id;
        public byte[] data = new byte[0];
    }

    public class can_channel
    {
        UdpClient socket;

        static int port(string variable, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback : int.Parse(value);
        }

        // Binds the local port; called again while bound it closes and binds again.
        public void connect()
        {
            if (socket != null) socket.Close();
            socket = null;
            UdpClient bound = new UdpClient(AddressFamily.InterNetwork);
            // Mono binds with address reuse on; off, a port already taken fails as on the adapter.
            bound.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            bound.Client.Bind(new IPEndPoint(IPAddress.Loopback, port("CAN_PIPE_PORT", 20100)));
            socket = bound;
        }

        public void send_frame(can_frame frame)
        {
            byte[] datagram = new byte[4 + frame.data.Length];
            for (int i = 0; i < 4; i++) datagram[i] = (byte)(frame.id >> (8 * i));
            frame.data.CopyTo(datagram, 4);
            IPEndPoint peer = new IPEndPoint(IPAddress.Loopback, port("CAN_PIPE_PEER", 20101));
            if (socket != null) { socket.Send(datagram, datagram.Length, peer); return; }
            using (UdpClient once = new UdpClient()) once.Send(datagram, datagram.Length, peer);
        }

        // Every datagram waiting, without blocking; none when not connected.
        public can_frame[] recv_frames()
        {
            List<can_frame> frames = new List<can_frame>();
            while (socket != null && socket.Available > 0)
            {
                IPEndPoint from = null;
                byte[] datagram = socket.Receive(ref from);
                if (datagram.Length < 4) continue;
                can_frame frame = new can_frame();
                frame.id = (uint)(datagram[0] | datagram[1] << 8 | datagram[2] << 16 | datagram[3] << 24);
                frame.data = new byte[datagram.Length - 4];
                Array.Copy(datagram, 4, frame.data, 0, frame.data.Length);
                frames.Add(frame);
            }
            return frames.ToArray();
        }
    }
}
