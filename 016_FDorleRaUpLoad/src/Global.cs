/*
 * Shared settings: DOT_PACK_PER fixes the point slots per packet and therefore each packet's
 * length.
 */
namespace FDorleRaUpLoad
{
    public static class Global
    {
        public static int DOT_PACK_PER = 16;
        public static int CX_DATA_PACK_PER = 16;
    }
}
