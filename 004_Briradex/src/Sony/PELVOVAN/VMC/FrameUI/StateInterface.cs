using System;
using System.Windows;
using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Receives the background source as a string.
    /// </summary>
    public delegate void BackgroundChanged(string bgSrc);
    /// <summary>
    /// General State class
    /// </summary>
    public interface StateItem:ILocation,IDisposable, UIInterCmd
    {
        /// <summary>
        /// OnPreparedata event
        /// 
        /// 1. Set Home Flick parameter
        /// 2. Prepare Data
        /// </summary>
        void PrepareData();

       /// <summary>
       /// oldState is the state being left.
       /// </summary>
       void OnEnter(StateEnum oldState);

       /// <summary>
       /// The On update finished
       /// </summary>
       void OnAnimationEnded(StateEnum oldState);

       /// <summary>
       /// newState is the state being entered.
       /// </summary>
       void OnLeave(StateEnum newState);
       
       /// <summary>
       /// nextState is the state about to be entered; the result is a bool.
       /// </summary>
       bool OnLeaving(StateEnum nextState);

        /// <summary>
        /// Help id
        /// </summary>
        HTMLHelpContextID HelpID
        {
            get;
            set;
        }

        //Event to tell home to change the main frame background
        event BackgroundChanged OnSetMainFrameBackground;

        /// <summary>
        ///  Event to tell home there is a Flick Possible
        /// </summary>
        event SetFlickable OnSetFlickable;

        /// <summary>
        /// Event to tell home to Flick to
        /// </summary>
        event FlickTo OnFlickTo;
    }

    /// <summary>
    /// Delete VMP or BMP Event
    /// </summary>
    public delegate void DeleteVmp(string vmp);
    
}
