namespace PbCore
{
    /// <summary>
    /// Facts about the display the program runs on.
    /// </summary>
    public interface ISystemInfo
    {
        /// <summary>The display's dots per inch at 100 % scaling.</summary>
        int DefaultDPIValue { get; }

        /// <summary>The display's dots per inch now.</summary>
        int DPIValue { get; }
    }
}
