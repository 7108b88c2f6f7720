namespace Briradex.PoolBar.Dialog.Preview.TXTDialog
{
    /// <summary>
    /// Data time type
    /// </summary>
    public enum PMBType
    {
        /// <summary>
        /// Comment is 0 and so is the default; Datetime is 1.
        /// </summary>
        Comment=0,
        Datetime   
    }
}
