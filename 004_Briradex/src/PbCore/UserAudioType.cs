namespace PbCore
{
    /// <summary>
    /// Where the project's music came from.
    /// </summary>
    public enum UserAudioType
    {
        /// <summary>the template's own music</summary>
        UserAudio_None,
        /// <summary>the template's music chosen again in the old music view</summary>
        Default,
        /// <summary>a recommended track of the template's channel</summary>
        UserHit,
        /// <summary>a track the user chose in the old music view</summary>
        UserAudio,
        /// <summary>a track the user chose on the music stage</summary>
        Defined,
        /// <summary>read from a project file, not yet classified</summary>
        PROJECT,
        /// <summary>a project track found in the channel's music</summary>
        CHANNEL,
        /// <summary>a project track from elsewhere on the computer</summary>
        PC,
    }
}
