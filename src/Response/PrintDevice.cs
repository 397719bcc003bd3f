namespace TeldeNix.Response
{
    /// <summary>
    /// A receipt printer: its port ("COM1", "LPT1") and the COM port's baud rate.
    /// </summary>
    public class PrintDevice
    {
        public string port { get; set; }
        // The name the saved PrintList JSON holds.
        public int brauRate { get; set; }
    }
}
