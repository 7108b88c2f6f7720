namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Resouse convertor param
    /// </summary>
    public enum ConverterParam
    {
        /// <summary>
        /// Starts at 1, so default(ConverterParam), which is 0, is not a named member.
        /// </summary>
        Height = 1,
        Width,
        ImageHeight,
    }
}
