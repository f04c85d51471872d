/*
 * Reports whether the attitude has a nonzero pitch or roll.
 */
namespace QuariLor
{
    public partial struct Att
    {

        public bool IsUseful()
        {
            return Pitch != 0 || Roll != 0;
        }

    }
}
