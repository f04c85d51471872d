namespace QuariLor
{
    public struct Att
    {
        public double Pitch, Roll, Yaw;

        public bool IsUseful()
        {
            // Yaw is not checked; Pitch and Roll both exactly zero mean unusable.
            return Pitch != 0 || Roll != 0;
        }

    }
}
