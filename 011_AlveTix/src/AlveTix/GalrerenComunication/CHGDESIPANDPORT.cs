/*
 * A sequential marshalling struct with a 10-byte array, a 20-byte array and an int; call Init
 * before passing it to native code so both arrays exist at their declared sizes.
 */
using System.Runtime.InteropServices;

namespace AlveTix.GalrerenComunication
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CHGDESIPANDPORT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
      public byte[] szpwd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] szdesip;
       public int desport;
        public void Init()
        {
            szpwd = new byte[10];
            szdesip = new byte[20];
        }
    }
}
