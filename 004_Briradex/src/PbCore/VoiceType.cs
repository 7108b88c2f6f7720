namespace PbCore
{
    /// <summary>
    /// What the movie plays: the music only, the sound of the videos only, or both mixed.
    /// </summary>
    public enum VoiceType
    {
        Music,
        Voice,
        Mix,
    }
}
