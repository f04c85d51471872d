// Stand-in for the Sentinel HASP dongle API, with only the members 004 GetAuthorityFromHasp calls.
// There is no dongle on this machine: Login and GetInfo answer that none is found, and a handle that
// never logged in reads, decrypts nothing. It makes no key and lets no check pass.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        InvalidHandle = 1,
        ContainerNotFound = 2,
    }

    public enum HaspFileId
    {
        ReadWrite,
    }

    /// <summary>
    /// A licensed feature of the dongle, by number.
    /// </summary>
    public struct HaspFeature
    {
        public int Id { get; private set; }

        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature { Id = feature };
        }
    }

    /// <summary>
    /// A session on one feature of a dongle.
    /// </summary>
    public class Hasp
    {
        private readonly HaspFeature feature;

        public Hasp(HaspFeature feature)
        {
            this.feature = feature;
        }

        /// <summary>
        /// Opens the session with the vendor code; no dongle, so always ContainerNotFound.
        /// </summary>
        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.ContainerNotFound;
        }

        /// <summary>
        /// Reads the dongles' information as xml into info; no dongle, so info is left as it was.
        /// </summary>
        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info)
        {
            return HaspStatus.ContainerNotFound;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }

        /// <summary>
        /// Decrypts data in place with the dongle; no login ever succeeds, so data is left as it was.
        /// </summary>
        public HaspStatus Decrypt(byte[] data)
        {
            return HaspStatus.InvalidHandle;
        }
    }

    /// <summary>
    /// A data file in the dongle's memory.
    /// </summary>
    public class HaspFile
    {
        internal HaspFile()
        {
        }

        /// <summary>
        /// Reads count bytes into buffer at offset; no login ever succeeds, so nothing is read.
        /// </summary>
        public HaspStatus Read(byte[] buffer, int offset, int count)
        {
            return HaspStatus.InvalidHandle;
        }
    }
}
