namespace QuariLor
{
    /// <summary>
    /// QuariLor 的界面文字。QuariLor asks FormatHelper for its words by key and shows the key
    /// itself while no text is registered for it; reading Initial at start-up runs this class's
    /// static initialisation before any window asks for a word, as TSCSTR.Initial does for
    /// TsControlor.
    /// </summary>
    public static class QUARILORCONSTSTRING
    {
        public static string Initial = string.Empty;
    }
}
