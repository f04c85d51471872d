// Stand-in for Cowboy.Sockets framing (not served): how bytes are cut into messages.
// Written from its callers in TcpSocket; only the builder they use.
namespace Cowboy.Sockets
{
    public interface IFrameBuilder
    {
        /// <summary>The bytes put on the wire for one payload.</summary>
        void EncodeFrame(byte[] payload, int offset, int count, out byte[] frameBuffer, out int frameBufferOffset, out int frameBufferLength);

        /// <summary>
        /// Looks for one whole frame at the start of buffer[offset..offset+count). On success frameLength
        /// bytes are used up and the payload is payload[payloadOffset..payloadOffset+payloadCount).
        /// </summary>
        bool TryDecodeFrame(byte[] buffer, int offset, int count, out int frameLength, out byte[] payload, out int payloadOffset, out int payloadCount);
    }

    /// <summary>No framing: bytes go out as given and whatever has arrived is handed on at once.</summary>
    public class RawBufferFrameBuilder : IFrameBuilder
    {
        public void EncodeFrame(byte[] payload, int offset, int count, out byte[] frameBuffer, out int frameBufferOffset, out int frameBufferLength)
        {
            frameBuffer = payload;
            frameBufferOffset = offset;
            frameBufferLength = count;
        }

        public bool TryDecodeFrame(byte[] buffer, int offset, int count, out int frameLength, out byte[] payload, out int payloadOffset, out int payloadCount)
        {
            frameLength = count;
            payload = buffer;
            payloadOffset = offset;
            payloadCount = count;
            return count > 0;
        }
    }
}
