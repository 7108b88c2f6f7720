namespace PbControls
{
    /// <summary>
    /// The fade points (ms) that play a music file's chorus ("sabi").
    /// </summary>
    public interface ISabiItem
    {
        long BeginFadeInPoint { get; }
        long EndFadeInPoint { get; }
        long BeginFadeOutPoint { get; }
        long EndFadeOutPoint { get; }
    }
}
