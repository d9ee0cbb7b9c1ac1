/*
 * Round-trips a login request through NetPacket framing the way the send and receive paths do.
 * Also checks that a header announcing a body over MaxBodyLength is refused.
 */
using Net;
using PBMessage;
using Xunit;

public class NetPacketTests
{
    [Fact]
    public void PBMessageGoesThroughTheFramingAndBack()
    {
        NetPacket sent = NetPacket.NewPBPacket(PBMessageID.MSG_LOGIN_REQUEST, new PB_Login_Request { account = "player1", passwd = "secret", battleversion = 1 });
        sent.bodyLength = sent.size - NetPacket.HeaderLength;   // as NetSession.SendPacket frames it
        sent.EncodeHeader();
        byte[] wire = sent.ToBuffer();

        NetPacket read = new NetPacket(0);                       // as NetSession.HandleRead reads it
        // The header is read alone first; DecodeHeader returns 0 when it is accepted.
        read.WriteBuffer(wire, NetPacket.HeaderLength);
        Assert.Equal(0, read.DecodeHeader());
        Assert.Equal(wire.Length - NetPacket.HeaderLength, read.bodyLength);
        Assert.Equal((uint)PBMessageID.MSG_LOGIN_REQUEST, read.opcode);
        Assert.Equal(0u, read.errcode);
        byte[] body = new byte[read.bodyLength];
        System.Array.Copy(wire, NetPacket.HeaderLength, body, 0, body.Length);
        // The body is appended only after the header is decoded, as the read path does, before
        // Unpack.
        read.WriteBuffer(body, body.Length);

        PB_Login_Request back = read.Unpack().DecodePB<PB_Login_Request>();
        Assert.Equal("player1", back.account);
        Assert.Equal("secret", back.passwd);
        Assert.Equal(1, back.battleversion);
    }

    [Fact]
    public void OversizedBodyLengthIsRefused()
    {
        NetPacket read = new NetPacket(0);
        // Written in header order: body length, a 16-bit field, opcode, then error code.
        read.WriteInt32(NetPacket.MaxBodyLength + 1);
        read.WriteInt16(1);
        read.WriteUInt32(10002);
        read.WriteUInt32(0);
        // 1 means refused, and bodyLength stays 0 instead of taking the oversized value.
        Assert.Equal(1, read.DecodeHeader());
        Assert.Equal(0, read.bodyLength);
    }
}
