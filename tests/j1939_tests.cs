/*
 * Checks J1939 identifier packing and splitting, transport-protocol fragmentation and reassembly
 * of a 17-byte message, and the request payload, each by building a value and reading it back.
 */
using System.Linq;
using can_pipe;
using kw_protocol;
using Xunit;

public class j1939_tests
{
    [Fact]
    public void frame_id_builds_and_splits_pdu1_and_pdu2()
    {
        can_frame_id request = new can_frame_id();
        request.PGN = 59904;
        request.priority = 6;
        request.DA = 0xDC;
        request.SA = 0x33;
        // Priority 6 at bit 26 gives 0x18000000. PGN 0xEA00 fills the PF byte with 0xEA, and since
        // 0xEA is below 0xF0 the PS byte carries the destination 0xDC.
        Assert.Equal(0x18EADC33u, request.ID);
        can_frame_id split = new can_frame_id(0x18EADC33);
        Assert.Equal(new uint[] { 6, 0xEA00, 0xDC, 0x33 }, new uint[] { split.priority, split.PGN, split.DA, split.SA });

        can_frame_id broadcast = new can_frame_id(0x19FF01C8);
        // PF 0xFF is PDU2, so PS 0x01 stays inside the PGN together with data page bit 24, and DA
        // reads as the global 0xFF.
        Assert.Equal(new uint[] { 6, 0x1FF01, 0xFF, 0xC8 }, new uint[] { broadcast.priority, broadcast.PGN, broadcast.DA, broadcast.SA });
    }

    [Fact]
    public void fragmented_message_reassembles_with_padded_last_packet()
    {
        byte[] message = Enumerable.Range(1, 17).Select(i => (byte)i).ToArray();
        can_frame[] frames = new sys_fragmentation_data(0xFF40, 200, message).frames;

        // At 7 bytes per packet, 17 bytes need 3 data frames after the announce frame.
        Assert.Equal(4, frames.Length);
        Assert.Equal(new byte[] { 3, 15, 16, 17, 0xFF, 0xFF, 0xFF, 0xFF }, frames[3].data);
        Assert.Equal(60416u, new can_frame_id(frames[0].id).PGN);
        sys_assembl_data assembl = new sys_assembl_data(frames[0]);
        foreach (can_frame dt in frames.Skip(1))
        {
            Assert.Equal(60160u, new can_frame_id(dt.id).PGN);
            assembl.chunk += dt.data;
        }
        Assert.Equal(0xFF40u, assembl.pgn);
        Assert.Equal(3, assembl.pkg_numbers);
        Assert.Equal(message, assembl.assembly_data);
    }

    [Fact]
    public void request_data_round_trip()
    {
        sys_request request = new sys_request();
        request.pgn = 65376;
        // 65376 is 0x00FF60, so the PGN is sent as three little-endian bytes.
        Assert.Equal(new byte[] { 0x60, 0xFF, 0x00 }, request.data);
        Assert.Equal(65376u, new sys_request(request.data).pgn);
    }
}
