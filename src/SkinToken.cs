/*
 * Carries a player's shark skin, boat skin and name as a Bolt protocol token. Read must take the
 * strings in the same order that Write sends them.
 */
using Bolt;
using UdpKit;

public class SkinToken : IProtocolToken {
    public string sharkSkin, boatSkin, pName;

    public void Read(UdpPacket packet) {
        sharkSkin = packet.ReadString();
        boatSkin = packet.ReadString();
        pName = packet.ReadString();
    }

    public void Write(UdpPacket packet) {
        packet.WriteString(sharkSkin);
        packet.WriteString(boatSkin);
        packet.WriteString(pName);
    }
}
