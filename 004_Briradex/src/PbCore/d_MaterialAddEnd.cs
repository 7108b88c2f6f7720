namespace PbCore
{
    /// <summary>
    /// Raised when adding a batch of materials has ended.
    /// </summary>
    public delegate void d_MaterialAddEnd(object sender, TaskWorkingEventArgs e);
}
