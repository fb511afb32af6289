// Stand-in for UdpKit and its Photon platform (the transport under Photon Bolt): packets that really
// write and read strings, end points, sessions (rooms) and the platform types. No socket is opened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UdpKit
{
    public class UdpPacket
    {
        readonly MemoryStream stream = new MemoryStream();

        public int Position { get => (int)stream.Position; set => stream.Position = value; }

        public void WriteString(string value)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write(value != null);
            if (value != null) writer.Write(value);
        }

        public string ReadString()
        {
            var reader = new BinaryReader(stream, Encoding.UTF8, true);
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }
    }

    public struct UdpIPv4Address
    {
        public static UdpIPv4Address Localhost => new UdpIPv4Address();
    }

    public struct UdpEndPoint
    {
        public readonly ushort Port;

        /// <summary>
        /// The address argument is dropped and only the port is kept, unlike UdpKit's end point,
        /// which also holds the address.
        /// </summary>
        public UdpEndPoint(UdpIPv4Address address, ushort port) => Port = port;
    }

    public enum UdpSessionSource { Photon, Lan }

    public abstract class UdpSession
    {
        public Guid Id { get; } = Guid.NewGuid();
        public abstract UdpSessionSource Source { get; }
        public string HostName { get; internal set; }
        public int ConnectionsCurrent { get; internal set; }
    }

    public abstract class UdpPlatform { }

    public class Map<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly List<KeyValuePair<TKey, TValue>> items = new List<KeyValuePair<TKey, TValue>>();

        internal Map(IEnumerable<KeyValuePair<TKey, TValue>> items) => this.items.AddRange(items);

        public int Count => items.Count;

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UdpKit.Platform.Photon
{
    public class PhotonSession : UdpSession
    {
        public override UdpSessionSource Source => UdpSessionSource.Photon;
    }

    public class PhotonPlatformConfig
    {
        public string AppId { get; set; }
    }

    public class PhotonPlatform : UdpPlatform
    {
        public PhotonPlatform(PhotonPlatformConfig config) => Config = config;

        public PhotonPlatformConfig Config { get; }
    }
}

namespace UdpKit.Collections.Generic { internal static class Placeholder { } }
namespace udpkit.platform.photon { internal static class Placeholder { } }
namespace udpkit.platform.photon.photon { internal static class Placeholder { } }
