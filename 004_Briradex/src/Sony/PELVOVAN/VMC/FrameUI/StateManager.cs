using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using PbCore;

    /// <summary>
    /// The manager controls the state of main UI by delegating to the each FrameUIItem object.
    /// It is will also mediate the command form the Element in the constructions.
    /// </summary>
    public class StateManager : UIInterCmd
    {
        #region private

        //Private filed
        private const string lockAnimationStr = "AnimationInProcess";

        //Fields
        private static StateEnum m_currentState;      // State Manager.

        /// <summary>
        /// Read without taking the animation lock, so a flick that starts just after this check is
        /// not seen by callers such as OnNavigateToState.
        /// </summary>
        private bool _isInAnimation;                            // the flag indicates the whether the poolbar is in animation.
        private BGMStatePage _bgmState;
        private TemplateStatePage _templateState;

        private StateEnum _oldState;                                    //Old state,Just finish a new animation
        private StateEnum _newState;                                    //New state.Just finish a new animation.
        private MainFrame mainWindow;                       //Main window,do some current state changed operation.
        private FlickBox _flickBox;                         //The class control the Flick behavior and animation.
        private System.Windows.Controls.Frame _frame;       //The main frame
        private UCNavigator _ucNavi;                        //Navigator control.
        private StateSeqenceManager _stateSeqMgr = null;   // Sequence manager.

        //Mapping from State enumeration to State object.
        private Dictionary<StateEnum, StateItem> _stateDictionary = new Dictionary<StateEnum, StateItem>();

        private System.Windows.Threading.Dispatcher _uiDispatcher;          // the UI Dispatcher

        private ICHMHelp m_help;                            // the help viewer

        /// <summary>
        /// Reset when a flick animation begins and set when it ends; OnAnimationEndedProcess blocks
        /// on it so that page work runs only after the slide has finished.
        /// </summary>
        private ManualResetEvent _animationWaitHandle = new ManualResetEvent(true);     // signaled while no flick animation is running
        #endregion
        /// <summary>
        /// Reset by ShowChildWindow and set by CloseChildWindow; OnCommandToState waits on it, so a
        /// state change asked for while a child window is open is held back until that window
        /// closes.
        /// </summary>
        private ManualResetEvent _showChildWaitHandle = new ManualResetEvent(true);     // the flag to controle thread

        public StateManager()
        {
            using (var func = new LogFuncHelper("StateManager constructor"))
            {
                // no Operation  
            }
        }

        /// <summary>
        /// Initialize this instance.
        /// Attenting:
        /// 1.Create FlickBox Items
        /// 2.Create UCNavigator Items
        /// 3.Add handler to different event      
        /// </summary>
        public void Init()
        {
            using (var func = new LogFuncHelper())
            {

                // The sequence manager must exist before the flick box and navigator are filled,
                // because both walk _stateSeqMgr.SeqItem to build their items.
                _stateSeqMgr = new StateSeqenceManager();
                _stateSeqMgr.StateChangedHandler += this.OnStateChangedHandler;

                // Each element is optional; a missing flick box, navigator or main window only
                // skips its own wiring. GetItem still indexes FlickBoxInstance.Items and uses
                // MainWindowInstance, so pages cannot be created without them.
                if (FlickBoxInstance != null)
                {
                    this.InitFlickUIElement();

                    //Add handler to flickBox event.
                    FlickBoxInstance.AnimationBegin += this.OnAnimationBeginFlickBox;
                    FlickBoxInstance.AnimationEnded += this.OnAnimationEndedFlickBox;
                }
                if (NaviInstance != null)
                {
                    //Init items and add to nevogator instance.
                    this.InitNaviItems();
                }

                if (MainWindowInstance != null)
                {
                    MainWindowInstance.FlickToNext += this.OnFlickToNext;
                    MainWindowInstance.FlickToPrevious += this.OnFlickToPrevious;
                    MainWindowInstance.FlickToState += this.OnFlickToState;
                    MainWindowInstance.Closing += this.OnClosingMainWindow;
                    MainWindowInstance.Closed += this.OnClosedMainWindow;
                    MainWindowInstance.RaiseCommandEvent += this.OnRaiseCommandEvent;
                }

                if (NaviInstance!=null)
                {
                   NaviInstance.NavigateToState +=this.OnNavigateToState;
                }
            }

        }

        /// <summary>
        /// Called when [closed main window].
        /// </summary>
        private void OnClosedMainWindow(object sender, EventArgs e)
        {
            // notify the current state this state  is about to leave.
            this.GetItem(this.State).OnLeave(StateEnum.None);

            //do  the dispose.
            StateItem item = null;
            // Disposes from the last state back to the first. States that were never created, or
            // were removed by OnDeleteStateItemEventLocItem, are skipped by TryGetValue.
            for (int i = (int)StateEnum.Edit; i >= (int)StateEnum.Begin; i--)
            {
                if (this._stateDictionary.TryGetValue((StateEnum)i, out item))
                {
                    item.Dispose();
                }
            }

            // close the app
            if (Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Called when [closing main window].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void OnClosingMainWindow(object sender, CancelEventArgs e)
        {
            // notify the current state this state is about to leave. and check the return value.
            // A close already refused (the save prompt was cancelled) leaves the page as it is.
            if (!e.Cancel && !this.GetItem(this.State).OnLeaving(StateEnum.None))
            {
                // A page that refuses to be left keeps the window open. Because OnLeaving runs
                // here, Closed is reached only after the current page has agreed to leave.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when [animation begin flick box].
        /// </summary>
        private void OnAnimationBeginFlickBox()
        {
            bool lockTaken = false;
            try
            {
                // Locks on a const string, which is interned, so any other code that locks the
                // same literal shares this lock. The begin and end handlers both take it, so the
                // wait handle and the flag always change together.
                Monitor.Enter(lockAnimationStr, ref lockTaken);
                this._animationWaitHandle.Reset();
                this._isInAnimation = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockAnimationStr);
                }
            }
        }

        /// <summary>
        /// Called when [animation ended flick box].
        /// </summary>
        private void OnAnimationEndedFlickBox()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockAnimationStr, ref lockTaken);
                this._animationWaitHandle.Set();
                this._isInAnimation = false;
            }

            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockAnimationStr);
                }
            }
        }

        /// <summary>
        /// Called when [navigate to state].
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnNavigateToState(StateEnum state)
        {
            // Requests from the navigator are dropped, not queued, while a flick is running. Flick
            // requests from the main window do not make this check.
            if (!this._isInAnimation)
            {
                // Set even when the target is the current state, in which case nothing else
                // happens.
                AnimationManager.Instance.IsShowAnimation = true;
                if (state != CurrentState)
                {
                    this.ToState(state);
                }
            }
        }

        /// <summary>
        /// Called when [flick to previous].
        /// </summary>
        private void OnFlickToPrevious()
        {
            AnimationManager.Instance.IsShowAnimation = true;
            ToPrevious();
        }

        /// <summary>
        /// Called when [flick to next].
        /// </summary>
        private void OnFlickToNext()
        {
            AnimationManager.Instance.IsShowAnimation = true;
            ToNext();
        }

        /// <summary>
        /// Called when [flick to state].
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnFlickToState(StateEnum state)
        {
            AnimationManager.Instance.IsShowAnimation = true;
            if (state != CurrentState)
            {
                ToState(state);
            }
        }
        #region  API

        /// <summary>
        /// Gets or sets the state of the current.
        /// </summary>
        /// <value>The state of the current.</value>
        public static StateEnum CurrentState
        {
            get { return m_currentState; }
            set { m_currentState = value; }
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The state.</value>
        public StateEnum State
        {
            get
            {
                if (_stateSeqMgr != null)
                {
                    return _stateSeqMgr.Current;
                }
                else
                {
                    return StateEnum.None;
                }
            }
        }

        public bool IsInAnimation
        {
            get { return _isInAnimation; }
            set { _isInAnimation = value; }
        }

        /// <summary>
        /// Determines whether a flick in the given direction is allowed.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        public bool CanFlickDirection(FlickDirection direction)
        {
            // No direction is allowed during an animation, and none is allowed before Init has
            // created the sequence manager.
            if (this._isInAnimation) return false;

            return this._stateSeqMgr != null ? this._stateSeqMgr.CanFlickDirection(direction) : false;
        }

        /// <summary>
        /// Determines whether this instance can previous to.
        /// </summary>
        /// <returns>
        /// Can the current state change to? 
        /// </returns> 
        public bool CanPreviousTo()
        {
            bool returnValue = false;
            if (_stateSeqMgr != null &&
                _stateSeqMgr.SeqItem.LeftItem != null &&
                _stateSeqMgr.SeqItem.LeftItem.IsReachable)
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Determines whether this instance can next to.
        /// </summary>
        /// <returns></returns>
        public bool CanNextTo()
        {
            bool returnValue = false;
            // This reads RightItem.State without a null check, while CanPreviousTo checks LeftItem
            // for null. The end of the sequence is marked by a right item whose state is None.
            if (_stateSeqMgr != null &&
                _stateSeqMgr.SeqItem.RightItem.State != StateEnum.None &&
                _stateSeqMgr.SeqItem.RightItem.IsReachable)
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Update state behavior according the current state and sequence manager.
        /// </summary>
        /// <param name="state">The new state.</param>
        private delegate void OnCommandToStateDelegate(object state);

        private void OnCommandToState(object state)
        {
            // Runs on a worker thread started by ToState. Blocking here while a child window is
            // open keeps the UI thread free; the change itself is then posted back to the UI
            // thread.
            this._showChildWaitHandle.WaitOne();
            // SystemIdle is the lowest dispatcher priority, so the state change runs only after
            // pending input and rendering have been processed.
            this.UiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new OnCommandToStateDelegate(this.InvokeCommandToState), state);
        }

        private void InvokeCommandToState(object state)
        {
            if (this.UiDispatcher.CheckAccess())
            {
                try
                {
                    // None is the state before the first navigation, and no page exists yet to be
                    // told that it is being left.
                    if (this.State != StateEnum.None)
                    {
                        this.GetItem(this.State).OnLeave((StateEnum)state);
                    }

                    // Raises StateChangedHandler, which leads to OnStateChangedHandler on this
                    // same UI thread.
                    this._stateSeqMgr.ToState((StateEnum)state);
                    Briradex.PoolBar.State.StateManager.FollowFrameState(this._stateSeqMgr.Current);
                }
                catch (Exception e)
                {
                    // A failure while leaving the page or switching state is only logged. The page
                    // may then have been left while the sequence stays on the old state.
                    SimpleLog.LogError(e.Message);
                }
            }
            else
            {
                // Reached only when the call comes from another thread; it posts the same call
                // again to the UI thread.
                this.UiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new OnCommandToStateDelegate(this.InvokeCommandToState), state);
            }
        }

        /// <summary>
        /// Update state behavior according the current state and sequence manager
        /// </summary>
        /// <param name="state">The new state.</param>
        public void ToState(StateEnum state)
        {
            if (_stateSeqMgr != null)
            {
                // prepare the stete item for use.
                if (state == StateEnum.Begin)
                {
                    // Both branches create the target page first. For every state other than
                    // Begin, the pages for each later state up to Edit are also created in
                    // advance, so their data preparation can begin before they are shown.
                    this.GetItem(state);
                }
                else
                {
                    this.GetItem(state);

                    // This assumes that the states from Begin to Edit have consecutive enum
                    // values. For example, for Material this creates every page after Material up
                    // to Edit; Edit itself is excluded by "< Edit", and only Preview adds it
                    // explicitly.
                    for (int i = (int)state; i + 1 < (int)StateEnum.Edit; i++)
                    {
                        this.GetItem((StateEnum)(i + 1));
                    }
                    if (state == StateEnum.Preview)
                    {
                        this.GetItem(StateEnum.Edit);
                    }
                }

                bool needCancel = false;
                StateItem item = null;

                // notify the current state this state is about to leave. and check the return value.
                if (this._stateDictionary.TryGetValue(this.State, out item) && !item.OnLeaving(state))
                {
                    needCancel = true;
                }
                
                if (!needCancel)
                {
                    // A new thread is used so that the wait on _showChildWaitHandle in
                    // OnCommandToState does not block the UI thread. Several quick requests can
                    // start several threads, and the changes then run in the order they were
                    // posted.
                    Thread seqChangeThread = new Thread(OnCommandToState);
                    seqChangeThread.Start(state);
                }

            }
        }

        /// <summary>
        /// Update state behavior according to the Next state.
        /// </summary>
        public void ToNext()
        {
            // This assumes Init has run; unlike ToState, it does not check for a null sequence
            // manager.
            this.ToState(_stateSeqMgr.GetNext());
        }

        /// <summary>
        /// Update state behavior according to the earlier state.
        /// </summary>
        public void ToPrevious()
        {
            this.ToState(_stateSeqMgr.GetPrevious());
        }

        /// <summary>
        /// Resets the pool bar.
        /// </summary>
        /// <param name="useAnimation">if set to <c>true</c> [use animation].</param>
        public void ResetCurrent(bool useAnimation)
        {
            AnimationManager.Instance.IsShowAnimation = true;
            if (FlickBoxInstance != null)
            {
                FlickBoxInstance.ResetCurrent(useAnimation);
            }
        }
        #endregion

        /// <summary>
        /// Called when [state changed handler].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnStateChangedHandler(StateEnum oldValue, StateEnum newValue)
        {
            StateItem item = null;

            if (this.MainWindowInstance != null)
            {
                if (newValue == StateEnum.Edit)
                {
                    // The top dock is hidden only on the Edit step and shown on every other step.
                    this.MainWindowInstance.ShowHideTopDock(false);
                }
                else
                {
                    this.MainWindowInstance.ShowHideTopDock(true);
                }
            }

            // These are stored in fields because OnAnimationEndedProcess reads them later on
            // another thread. A later state change before the animation ends will overwrite them.
            _oldState = oldValue;
            _newState = newValue;

            if (NaviInstance != null)
            {
                // The navigator and the flick box use positions that start at 0 for Begin. For
                // example, if Begin were 3 and Template were 5, the Template step would be index
                // 2.
                NaviInstance.OnStateChanged((int)oldValue - (int)StateEnum.Begin, (int)newValue - (int)StateEnum.Begin);
            }

            if (FlickBoxInstance != null)
            {
                FlickBoxInstance.OnStateChanged((int)oldValue - (int)StateEnum.Begin, (int)newValue - (int)StateEnum.Begin);
            }

            if (MainWindowInstance != null)
            {
                MainWindowInstance.OnStateChanged(oldValue, newValue);
            }

            if (this._stateDictionary.TryGetValue(newValue, out item))
            {
                // OnAnimationEnded runs on a separate thread, which waits for the flick to finish
                // and then returns to the UI thread. OnEnter, below, runs right away, usually
                // before the animation ends.
                Thread animationEndedThread = new Thread(this.OnAnimationEndedProcess);
                animationEndedThread.Start(item);
            }

            if (this._stateDictionary.TryGetValue(newValue, out item))
            {
                using (new LogFuncHelper("state.OnEnter : " + item.ToString()))
                {
                    item.OnEnter(_oldState);
                }
            }
        }

        /// <summary>
        /// Called when [animation ended process].
        /// </summary>
        private void OnAnimationEndedProcess(object obj)
        {
            StateItem state = obj as StateItem;
            if (state != null)
            {
                // Blocks until OnAnimationEndedFlickBox sets the handle. If no animation was
                // started, the handle is still set and this returns at once.
                this._animationWaitHandle.WaitOne();
                this.UiDispatcher.Invoke(DispatcherPriority.ApplicationIdle,
                         new ThreadStart(() =>
                         {
                             using (new LogFuncHelper("OnAnimationEnded"))
                             {
                                 if (_bgmState != null)
                                 {
                                     // The BGM page is told about every state change, not just
                                     // changes that involve BGM, so that it can react to the step
                                     // being shown.
                                     _bgmState.OnStateChanged((int)_oldState - (int)StateEnum.Begin, (int)_newState - (int)StateEnum.Begin);
                                 }
                                 state.OnAnimationEnded(_oldState);
                             }
                         }));
            }
        }


        #region Element Intance
        /// <summary>
        /// Gets or sets the main window instance.
        /// </summary>
        /// <value>The main window instance.</value>
        public MainFrame MainWindowInstance
        {
            get { return mainWindow; }
            set { mainWindow = value; }
        }

        /// <summary>
        /// Gets or sets the flick box instance.
        /// </summary>
        /// <value>The flick box instance.</value>
        public FlickBox FlickBoxInstance
        {
            get { return _flickBox; }
            set { _flickBox = value; }
        }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>The frame.</value>
        public System.Windows.Controls.Frame Frame
        {
            get { return _frame; }
            set { _frame = value; }
        }

        /// <summary>
        /// Gets or sets the navi instance.
        /// </summary>
        /// <value>The navi instance.</value>
        public UCNavigator NaviInstance
        {
            get { return _ucNavi; }
            set { _ucNavi = value; }
        }

        /// <summary>
        /// Sets FlickBox items UIElement, and initialize each items.
        /// </summary>
        private void InitFlickUIElement()
        {
            //Go throught all items and add the instance of UIElement into FLickBox's Item.
            SequencedItem seqItem = _stateSeqMgr.SeqItem.RightItem;                       // get the first one.
            this.AddItemsToFlickBox(seqItem);

            //Initialize the flick UI elements.
            this.FlickBoxInstance.InitUIElements();
        }

        /// <summary>
        /// initialize UCNavigator.SourceItems.
        /// </summary>
        private void InitNaviItems()
        {
            // Starts to the right of SeqItem at the time Init runs and follows RightItem until
            // null or a None state. Items that hang below (DownItem) are not added, unlike in
            // AddItemsToFlickBox.
            SequencedItem tempItem = _stateSeqMgr.SeqItem.RightItem;
            while (tempItem != null && tempItem.State != StateEnum.None)
            {
                this.NaviInstance.SourceItems.Add(tempItem);
                tempItem = tempItem.RightItem;
            }

            NaviInstance.InitItems();
        }

        /// <summary>
        /// dd items to FlickBox.
        /// </summary>
        /// <param name="seqItem">The seq item.</param>
        private void AddItemsToFlickBox(SequencedItem seqItem)
        {
            StreamStorage item = null;
            while (seqItem != null && seqItem.State != StateEnum.None)
            {
                // Items are added depth-first: an item, then its whole DownItem chain, then its
                // right neighbour. GetItem later indexes Items by state minus Begin, so this order
                // has to match the order of the enum values.
                item = new StreamStorage(SequencedItemDictionary.Instance[seqItem.State].ReachableDirection, seqItem.State);
                item.DeleteStateItemEvent += this.OnDeleteStateItemEventLocItem;
                FlickBoxInstance.Items.Add(item);

                // The BGM page is created as soon as its slot is added, so that _bgmState exists
                // before any state change is forwarded to it.
                if (seqItem.State == StateEnum.BGM)
                {
                    GetItem(seqItem.State);
                }

                if (seqItem.DownItem != null)
                {
                    this.AddItemsToFlickBox(seqItem.DownItem);
                }

                seqItem = seqItem.RightItem;
            }
        }

        /// <summary>
        /// Called when [delete state item event loc item].
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnDeleteStateItemEventLocItem(StateEnum state)
        {
            if (this._stateDictionary.ContainsKey(state))
            {
                this._stateDictionary[state].Dispose();
                // Setting the entry to null before Remove has no lasting effect, because the key
                // is removed on the next line either way. Remove on a missing key is harmless.
                this._stateDictionary[state] = null;  
            }

            this._stateDictionary.Remove(state);
        }

        /// <summary>
        /// Returns the FrameUIItem isntance.
        /// When the FrameUI item instance is null,
        /// will create a new instance and save into image registery.
        /// </summary>
        /// <param name="enumState">State of the enum.</param>
        private StateItem GetItem(StateEnum enumState)
        {
            StateItem retValue = null;

            if (this._stateDictionary != null && !this._stateDictionary.ContainsKey(enumState))
            {
                retValue = StateItemFactory.CreateStateItem(enumState);

                // Needs FlickBoxInstance and its slot for this state, as added in
                // AddItemsToFlickBox. The page is put into the flick box as a FrameworkElement.
                FlickBoxInstance.Items[(int)enumState - (int)StateEnum.Begin].Element = retValue as FrameworkElement;

                // Whichever of the BGM or Template page is created second links the template's
                // OnChangeBGM to the BGM page, so the link is made once whatever the order of
                // creation.
                if (this._bgmState == null && enumState == StateEnum.BGM)
                {
                    _bgmState = retValue as BGMStatePage;
                    if (_templateState != null)
                    {
                        _templateState.OnChangeBGM += this._bgmState.OnTemplateSelectionChanged;
                    }
                }
                if (this._templateState == null && enumState == StateEnum.Template)
                {
                    _templateState = retValue as TemplateStatePage;
                    if (_bgmState != null)
                    {
                        _templateState.OnChangeBGM += this._bgmState.OnTemplateSelectionChanged;
                    }
                }
                retValue.RaiseCommandEvent += this.OnRaiseCommandEvent;
                // MainWindowInstance is used without a null check, so pages can only be created
                // after the main window has been set.
                retValue.OnSetMainFrameBackground += MainWindowInstance.OnBackgroundChanged;
                retValue.OnFlickTo += OnFlickToState;
                retValue.OnSetFlickable += this.OnSetFlickable;

                this._stateDictionary.Add(enumState, retValue);

                if (this.UiDispatcher != null)
                {
                    // Data preparation is deferred to ApplicationIdle, so creating a page stays
                    // cheap and the loading happens when the UI is idle.
                    this.UiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new PrepareDataDelegate(this.OnPrepareData), retValue);
                }
            }

            // Returns the stored instance on every call, so each state has at most one page until
            // it is deleted.
            retValue = this._stateDictionary[enumState];

            return retValue;
        }

        /// <summary>
        /// Called when [set flickable].
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="canFlick">if set to <c>true</c> [can flick].</param>
        private void OnSetFlickable(StateEnum state, bool canFlick)
        {
            if (SequencedItemDictionary.Instance.ContainsKey(state))
            {
                // The same flag controls both clicking in the navigator and reaching by flick;
                // CanPreviousTo and CanNextTo read IsReachable.
                SequencedItemDictionary.Instance[state].IsClickable = canFlick;
                SequencedItemDictionary.Instance[state].IsReachable = canFlick;
            }
        }
        #endregion


        #region CmdCommand

        public void RaiseAddMaterialCommand(MaterialArrayList FileList)
        {
            // A null or empty list sends no command.
            if (FileList != null && FileList.Count > 0)
            {
                UIInterCmdArgs args = new UIInterCmdArgs(CommandType.AddMaterial, CommandTarget.Material, CommandDirection.Once, FileList, this);
                this.OnRaiseCommandEvent(args);

            }
        }

        private bool OnRaiseCommandEvent(UIInterCmdArgs args)
        {
            if (args == null) return false;

            bool retValue = false;

            // Each target is sent to its page, which is created if needed. NotSet goes to the
            // current page. Targets not listed here return false.
            switch (args.UIElment)
            {
                case CommandTarget.MAIN_WINDOW:
                    if (this.MainWindowInstance != null)
                    {
                        retValue = this.MainWindowInstance.HandleCommand(args);
                    }
                    break;
                case CommandTarget.TheManager:
                    retValue = HandleCommand(args);
                    break;
                case CommandTarget.BGM:
                    retValue = HandleCommandOfStateUI(args, StateEnum.BGM);
                    break;
                case CommandTarget.Edit:
                    retValue = HandleCommandOfStateUI(args, StateEnum.Edit);
                    break;
                case CommandTarget.Material:
                    retValue = HandleCommandOfStateUI(args, StateEnum.Material);
                    break;
                case CommandTarget.Preview:
                    retValue = HandleCommandOfStateUI(args, StateEnum.Preview);
                    break;
                case CommandTarget.Project:
                    // The Project target is handled by the Begin page.
                    retValue = HandleCommandOfStateUI(args, StateEnum.Begin);
                    break;
                case CommandTarget.Template:
                    retValue = HandleCommandOfStateUI(args, StateEnum.Template);
                    break;
                case CommandTarget.NotSet:
                    retValue = HandleCommandOfStateUI(args, this.State);
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// Deals with the commands whose command target is not specificed.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        private bool RaiseCommandWithNoTarget(UIInterCmdArgs args)
        {
            bool retValue = false;
            StateItem item;
            switch (args.Direction)
            {
                case CommandDirection.Once:
                    item = this.GetItem(this.State);
                    if (item != null)
                    {
                        retValue = item.HandleCommand(args);
                    }
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Handles the command of state UI.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        private bool HandleCommandOfStateUI(UIInterCmdArgs args, StateEnum state)
        {
            // When the page is found this returns the page's result; it returns true only when no
            // page is returned.
            if (args == null || state == StateEnum.None) { return false; }

            bool retValue = true;
            UIInterCmd item = GetItem(state);
            if (item != null)
            {
                retValue = item.HandleCommand(args);
            }

            return retValue;
        }

        private delegate void PrepareDataDelegate(StateItem item);

        private void OnPrepareData(StateItem item)
        {
            if (this.UiDispatcher.CheckAccess())
            {
                if (item != null)
                {
                    using (new LogFuncHelper("PrepareData " + item.ToString()))
                    {
                        item.PrepareData();
                    }
                }
            }
            else
            {
                this.UiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new PrepareDataDelegate(this.OnPrepareData), item);
            }
        }

        private StateEnum FindState(StateItem state)
        {
            StateEnum retValue = StateEnum.None;

            if (_stateDictionary != null)
            {
                if (_stateDictionary.ContainsValue(state))
                {
                    foreach (StateEnum state1 in _stateDictionary.Keys)
                    {
                        if (_stateDictionary[state1] == state)
                        {
                            retValue = state1;
                            break;
                        }
                    }
                }
            }

            return retValue;
        }

        
        /// <summary>
        /// Gets or sets the state dictionary.
        /// </summary>
        /// <value>The state dictionary.</value>
        public Dictionary<StateEnum, StateItem> StateDictionary
        {
            get { return _stateDictionary; }
            private set { _stateDictionary = value; }
        }

        /// <summary>
        /// Gets or sets the UI dispatcher.
        /// </summary>
        /// <value>The UI dispatcher.</value>
        public System.Windows.Threading.Dispatcher UiDispatcher
        {
            get { return _uiDispatcher; }
            set { _uiDispatcher = value; }
        }

        /// <summary>
        /// Handles the command.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool HandleCommand(UIInterCmdArgs args)
        {
            if (args != null)
            {
                switch (args.CmdType)
                {
                    case CommandType.ShowChildWindow:
                        // The current page shows the child window first, and only then is the gate
                        // closed so that state changes are held back.
                        this.HandleCommandOfStateUI(args, this.State);
                        this._showChildWaitHandle.Reset();
                        break;
                    case CommandType.CloseChildWindow:
                        this.HandleCommandOfStateUI(args, this.State);
                        this._showChildWaitHandle.Set();
                        break;
                }
            }

            // Always returns true, even for command types it ignores.
            return true;
        }

        public event RaiseCommandDelegate RaiseCommandEvent;

        private void RaiseCommand(UIInterCmdArgs args)
        {
            if (this.RaiseCommandEvent != null && args != null)
            {
                this.RaiseCommandEvent(args);
            }
        }

        /// <summary>
        /// Shows the help.
        /// </summary>
        public void ShowHelp()
        {
            if (this.MainWindowInstance != null)
            {
                StateItem item = GetItem(State);
                if (item != null)
                {
                    // The help viewer is created once, on first use, and reused afterwards.
                    if (this.m_help == null)
                    {
                        m_help = CHMHelpManager.GetVMStoryHelpCHM();
                    }
                    if (this.m_help != null)
                    {
                        this.m_help.CallerHwnd = WindowHandleGetter.GetWindowHandle(this.MainWindowInstance);
                    }
                    try
                    {
                        // If GetVMStoryHelpCHM returned null, m_help is null here; that exception
                        // is caught and only logged.
                        this.m_help.ContextID = item.HelpID;
                        this.m_help.Show();
                    }
                    catch (Exception e)
                    {
                        SimpleLog.LogError(e.Message);
                    }
                }
            }
        }

        #endregion
    }

    public class ItemClickedEventArgs : EventArgs
    {
        // Data members
        private Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem musicItemClicked;

        // Constructor
        public ItemClickedEventArgs(Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem musicItemClicked)
        {
            this.musicItemClicked = musicItemClicked;
        }

        /// <summary>
        /// Music Item Clicked
        /// </summary>
        public Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem MusicItemClicked
        {
            get { return musicItemClicked; }
        }
    }

    public class FadePlayData
    {
        private const long SEC_TO_MSEC = 1000;
        private long beginFadeInPoint;
        private long endFadeInPoint;
        private long beginFadeOutPoint;
        private long endFadeOutPoint;

        // Fade play time not more than 3 seconds period of time.
        private const long FADE_IN_OUT_PROGRESS_TIME = SEC_TO_MSEC * 3;

        public FadePlayData(string filePath, long musicLength)
        {
            this.Initialize(filePath, musicLength);
        }

        /// <summary>
        /// Begin fade in point.
        /// When loading a music, MusicURL needs to be set by this value.
        /// </summary>
        public long BeginFadeInPoint
        {
            get { return beginFadeInPoint; }
            set { beginFadeInPoint = value; }
        }

        /// <summary>
        /// End fade in point.
        /// When loading a music, MusicURL needs to be set by this value.
        /// </summary>
        public long EndFadeInPoint
        {
            get { return endFadeInPoint; }
            set { endFadeInPoint = value; }
        }

        /// <summary>
        /// Begin fade out point.
        /// When loading a music, MusicURL needs to be set by this value.
        /// </summary>
        public long BeginFadeOutPoint
        {
            get { return beginFadeOutPoint; }
            set { beginFadeOutPoint = value; }
        }

        /// <summary>
        /// End fade out point.
        /// When loading a music, MusicURL needs to be set by this value.
        /// </summary>
        public long EndFadeOutPoint
        {
            get { return endFadeOutPoint; }
            set { endFadeOutPoint = value; }
        }

        private void Initialize(string filePath, long musicLength)
        {
            PbControls.DataItemExtend di = new PbControls.DataItemExtend(filePath);
            di.FilePath = filePath;

            SamuraiDataAdapter.GetSamuraiMelodyData(di);
            // only samuriai will goto below
            if (Poolbar.HelperFacade.samurai_state.SAMURAI_STATE_FINISHED == di.State)
            {
                // The fade points from the melody analysis are used only when the analysis has
                // finished. If GetSabiItem returns null, all four points stay at 0.
                PbControls.ISabiItem sabi = di.GetSabiItem(musicLength);
                if (sabi != null)
                {
                    this.beginFadeInPoint = sabi.BeginFadeInPoint;
                    this.endFadeInPoint = sabi.EndFadeInPoint;
                    this.beginFadeOutPoint = sabi.BeginFadeOutPoint;
                    this.endFadeOutPoint = sabi.EndFadeOutPoint;
                }
            }
            else
            {
                this.GetFadeData(musicLength);
            }
        }

        /// <summary>
        /// Fade in over the first 3000 ms and fade out over the last 3000 ms, each limited by the
        /// length. For example, duration 10000 gives 0–3000 and 7000–10000; duration 2000 gives
        /// 0–2000 and 0–2000, so the fades overlap.
        /// </summary>
        private void GetFadeData(long duration)
        {
            // Fade period of time is three seconds.
            this.beginFadeInPoint = 0;
            this.endFadeInPoint = FADE_IN_OUT_PROGRESS_TIME;

            // endFadeInPoint can not more than duration.
            if (this.endFadeInPoint > duration)
            {
                this.endFadeInPoint = duration;
            }

            // Calculate fade-out duration.
            this.beginFadeOutPoint = duration - FADE_IN_OUT_PROGRESS_TIME;
            if (this.beginFadeOutPoint < 0)
            {
                this.beginFadeOutPoint = 0;
            }

            this.endFadeOutPoint = duration;
        }
    }
}
