/*
 * Bolt token carrying a room's region and status; Read must consume the strings in the order Write
 * writes them.
 */
using UnityEngine;

public class RoomProtocolToken : Bolt.IProtocolToken
{
	public string region;
	public string status;

	public void Read(UdpKit.UdpPacket packet)
	{
		region = packet.ReadString();
		status = packet.ReadString();
	}

	public void Write(UdpKit.UdpPacket packet)
	{
		packet.WriteString(region);
		packet.WriteString(status);
	}

}
