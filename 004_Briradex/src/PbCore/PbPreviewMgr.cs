/*
 * Every RaisePreviewCommand overload ends in the five-argument one, which writes the id and
 * parameters onto the given command and raises its change event. BeforeExTimelineChange and
 * ExTimelineChanged pass straight through to the timeline preview manager's begin and end calls,
 * so they go in pairs around a timeline edit. The Release methods each detach one callback from
 * one event of a PreviewHandler.
 */
using System;
using Poolbar.DataSource.PreviewData;

namespace PbCore
{
    /// <summary>
    /// Sends commands to preview players and detaches handlers from them. A command to no player
    /// (null) is dropped, since a player area sends pause and stop also while unbound.
    /// </summary>
    public static class PbPreviewMgr
    {
        public static void RaisePreviewCommand(PreviewCommandID id, PreviewCommand command)
        {
            // Missing parameters are sent as zero; for example a Pause arrives with Param1 0,
            // Param2 0 and Param3 0.
            RaisePreviewCommand(id, command, 0, 0, 0);
        }

        public static void RaisePreviewCommand(PreviewCommandID id, PreviewCommand command, double param1)
        {
            RaisePreviewCommand(id, command, param1, 0, 0);
        }

        public static void RaisePreviewCommand(PreviewCommandID id, PreviewCommand command, double param1, int param2)
        {
            RaisePreviewCommand(id, command, param1, param2, 0);
        }

        public static void RaisePreviewCommand(PreviewCommandID id, PreviewCommand command, double param1, int param2, int param3)
        {
            if (null == command)
            {
                return;
            }
            // The fields are written onto the caller's command object before the event is raised,
            // so listeners read the new values; each call overwrites what the last call left
            // there.
            command.Id = id;
            command.Param1 = param1;
            command.Param2 = param2;
            command.Param3 = param3;
            // The event is raised with a null argument; listeners get the command's data from its
            // fields.
            command.raise_OnCommandChange(null);
        }

        /// <summary>
        /// Holds the players still while the timeline (captions, scenes) is changed.
        /// </summary>
        public static void BeforeExTimelineChange()
        {
            Poolbar.Timeline.PreviewMgr.BeginTimelineChange();
        }

        /// <summary>
        /// Lets the players go on over the changed timeline.
        /// </summary>
        public static void ExTimelineChanged()
        {
            Poolbar.Timeline.PreviewMgr.EndTimelineChange();
        }

        public static void ReleasePreviewStart(PreviewHandler handler, EventHandler<IPreviewEventArgs> callback)
        {
            // A null handler makes the release do nothing; removing a callback that was never
            // added leaves the event unchanged.
            if (null != handler)
            {
                handler.OnPreviewStart -= callback;
            }
        }

        public static void ReleasePreviewPlay(PreviewHandler handler, EventHandler<IPreviewEventArgs> callback)
        {
            if (null != handler)
            {
                handler.OnPreviewPlay -= callback;
            }
        }

        public static void ReleasePreviewEnd(PreviewHandler handler, EventHandler<IPreviewEventArgs> callback)
        {
            if (null != handler)
            {
                handler.OnPreviewEnd -= callback;
            }
        }

        public static void ReleasePreviewError(PreviewHandler handler, EventHandler<IPreviewEventArgs> callback)
        {
            if (null != handler)
            {
                handler.OnPreviewError -= callback;
            }
        }

        public static void ReleasePreviewSeefrontFaceDetect(PreviewHandler handler, EventHandler<IPreviewEventArgs> callback)
        {
            if (null != handler)
            {
                handler.OnPreviewSeefrontFaceDetect -= callback;
            }
        }
    }
}
