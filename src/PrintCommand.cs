namespace TeldeNix
{
    /// <summary>
    /// ESC/POS commands for the receipt printer.
    /// </summary>
    public static class PrintCommand
    {
        // GS V 0: full paper cut.
        public const string Cut = "\x1D\x56\x00";
    }
}
