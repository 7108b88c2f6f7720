namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Command target, direct to the command receiver
    /// </summary>
    public enum CommandTarget
    {
        /// <summary>
        /// 0 and 1 both mean no particular receiver. 100 to 105 carry the same numbers as StateEnum
        /// Project to Edit.
        /// </summary>
        UNKONWN = 0,
        NotSet = 1,     //Paticular receiver not decited, the response class should be one among the MANAGER
        TheManager = 2, //Command will send to the manager directly, and the mananger will do the response
        MAIN_WINDOW = 10,
        Project = 100,
        Material = 101,
        Template = 102,
        BGM = 103,
        Preview = 104,
        Edit = 105,
    }

    /// <summary>
    /// Command type
    /// </summary>
    public enum CommandType 
    {
        /// <summary>
        /// Grouped by number ranges: general 10, setting 30, UI control 50, move 70, action 100.
        /// </summary>
        UNKONWN = 0,
        // General
        AddMaterial = 10,
        //setting
        SetBackgroundMovie = 30,
        /// <summary>
        /// Implicit numbering continues from 30: SetBackgroundMusic is 31 and SetFullScreenMode is
        /// 35.
        /// </summary>
        SetBackgroundMusic,
        SetFlickable,
        SetPlayBGM,
        SetPauseBGM,
        SetFullScreenMode,

        //UIElement Control
        ShowFlickBox = 50,
        /// <summary>
        /// Continues from 50: ShowHelp 51, ShowChildWindow 52, CloseChildWindow 53.
        /// </summary>
        ShowHelp,
        ShowChildWindow,
        CloseChildWindow,

        //Move
        FlickTo = 70,
        /// <summary>
        /// Active is 71.
        /// </summary>
        Active,

        // action
        Query = 100,

        
    }

    /// <summary>
    /// Direction of command
    /// </summary>
    public enum CommandDirection
    {
        /// <summary>
        /// UNKONWN is 0, so an unset direction is neither Up nor Down.
        /// </summary>
        UNKONWN = 0,
        Once,       // Only done once, without direction, should be send DOWN
        Up,         // Up to upper layer
        Down,       // Down to lower layer
        UpCycle,    // Up to upper layer and upper layer's layer
        DownCycle,  // Down to lower layer and lower layer's layer
    }
}
