namespace PbCore
{
    /// <summary>
    /// A message handler registered with MessagerManager.
    /// </summary>
    public delegate void ReceivedMessageEventHandler(object sender, MessageEventArgs e);
}
