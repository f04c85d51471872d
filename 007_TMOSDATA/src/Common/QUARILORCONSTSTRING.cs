namespace QuariLor
{
    /// <summary>
    /// QuariLor 的界面文字。QuariLor asks FormatHelper for its words by key and shows the key
    /// itself while no text is registered for it. The tree holds no QuariLor texts, so this
    /// class registers none; App reads Initial at start-up as it does TSCSTR.Initial.
    /// </summary>
    public static class QUARILORCONSTSTRING
    {
        public static string Initial = string.Empty;
    }
}
