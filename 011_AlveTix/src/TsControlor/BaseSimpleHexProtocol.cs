/*
 * Collects received bytes into one 1024-byte buffer under a lock and reports whether an expected
 * response sequence appears anywhere in what has built up. Reset empties the buffer before the
 * next command.
 */
using QuariLor;
using System;
using TsControlor.CMD;

namespace TsControlor
{
    public class BaseSimpleHexProtocol
    {


        public string Name { get; protected set; } = "HexProtectCoverProtocol";

        public string Alias { get; protected set; } = FormatHelper.GetWord("Simple_Hexadecimal_Protocol");

        private byte[] buffer = new byte[1024];
        private volatile int bufferLenght = 0;

        private readonly object locker = new object();

        public bool IsCmdReponse(byte[] newBytes, int count, byte[] shouldResponse)
        {
            if (shouldResponse == null || shouldResponse.Length == 0)
            {
                // With no expected response, any nonzero count is taken as a reply and nothing is
                // buffered.
                return count > 0;
            }
            lock (locker)
            {
                if (count > buffer.Length)
                {
                    throw new Exception(FormatHelper.GetWord("Receiving_bytes_larger_than_buffer"));
                }

                // When the new bytes would not fit, the bytes already held are dropped and filling
                // restarts at the start of the buffer, so the search then sees only the new bytes.
                if (bufferLenght + count > buffer.Length)
                {
                    bufferLenght = 0;
                }

                Array.Copy(newBytes, 0, buffer, bufferLenght, count);
                bufferLenght += count;

                if (MathTool.Contains(buffer, bufferLenght, shouldResponse, out int startIndex))
                {
                    return true;
                }
            }
            return false;
        }

        public void Reset()
        {
            lock (locker)
            {
                bufferLenght = 0;
            }
        }
    }
}
