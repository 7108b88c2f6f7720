namespace PbCore
{
    /// <summary>
    /// Raised by PbProcessSharer, on a worker thread, when a second start hands over its arguments.
    /// </summary>
    public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}
