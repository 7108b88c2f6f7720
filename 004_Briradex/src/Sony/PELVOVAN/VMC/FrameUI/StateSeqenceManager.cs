/*
 * Tracks the current screen state of a step-by-step UI as a node in a graph of SequencedItem
 * entries linked left, right, up and down, and answers which neighbouring state a flick or a
 * next/previous move reaches. Setting Current looks the target node up in SequencedItemDictionary
 * and swaps SeqItem, which raises StateChangedHandler. It then rewrites visibility and
 * clickability of every registered item, mirrors the state into StateManager and raises
 * PropertyChanged. The constructor links the navigation graph once, and later moves depend on
 * those links and on each node's IsReachable. Reset sets the node while skipping all of this side
 * work.
 */
namespace Sony.PELVOVAN.VMC.FrameUI
{
    using System;
    using Sony.PELVOVAN.VMC.Dac.Strings;
    using System.ComponentModel;

    public class StateSeqenceManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegates for the three events below; the accessors update them with
        /// Interlocked, and the SeqItem setter invokes stateChangedHandler directly.
        /// </summary>
        private ReachBegin reachBeginHandler;
        private ReachEnd readchEndedHandler;
        private StateChanged stateChangedHandler;
        /// <summary>
        /// Node for the current state; written by the SeqItem setter and, without any notification,
        /// by Reset.
        /// </summary>
        private SequencedItem _seqItem;
        private bool _isAllClickable;

        public event ReachBegin ReachBeginHandler
        {
            // Lock-free subscribe: combines the handler into a snapshot and publishes it with
            // CompareExchange, retrying whenever another thread replaced the field in between, so
            // concurrent adds and removes are not lost.
            add
            {
                ReachBegin begin;
                ReachBegin reachBeginHandler = this.reachBeginHandler;
                do
                {
                    begin = reachBeginHandler;
                    ReachBegin value2 = (ReachBegin) Delegate.Combine(begin, value);
                    reachBeginHandler = System.Threading.Interlocked.CompareExchange<ReachBegin>(ref this.reachBeginHandler, value2, begin);
                }
                while (reachBeginHandler != begin);
            }
            // Same retry loop with Delegate.Remove; removing a handler that was never added leaves
            // the list unchanged.
            remove
            {
                ReachBegin begin;
                ReachBegin reachBeginHandler = this.reachBeginHandler;
                do
                {
                    begin = reachBeginHandler;
                    ReachBegin value2 = (ReachBegin) Delegate.Remove(begin, value);
                    reachBeginHandler = System.Threading.Interlocked.CompareExchange<ReachBegin>(ref this.reachBeginHandler, value2, begin);
                }
                while (reachBeginHandler != begin);
            }
        }


        public event ReachEnd ReadchEndedHandler
        {
            // Same compare-and-swap loop as ReachBeginHandler, applied to readchEndedHandler.
            add
            {
                ReachEnd end;
                ReachEnd reachEndHandler = this.readchEndedHandler;
                do
                {
                    end = reachEndHandler;
                    ReachEnd value2 = (ReachEnd) Delegate.Combine(end, value);
                    reachEndHandler = System.Threading.Interlocked.CompareExchange<ReachEnd>(ref this.readchEndedHandler, value2, end);
                }
                while (reachEndHandler != end);
            }
            remove
            {
                ReachEnd end;
                ReachEnd reachEndHandler = this.readchEndedHandler;
                do
                {
                    end = reachEndHandler;
                    ReachEnd value2 = (ReachEnd) Delegate.Remove(end, value);
                    reachEndHandler = System.Threading.Interlocked.CompareExchange<ReachEnd>(ref this.readchEndedHandler, value2, end);
                }
                while (reachEndHandler != end);
            }
        }


        public event StateChanged StateChangedHandler
        {
            // Same compare-and-swap loop, applied to stateChangedHandler, which the SeqItem setter
            // calls.
            add
            {
                StateChanged changed;
                StateChanged stateChangedHandler = this.stateChangedHandler;
                do
                {
                    changed = stateChangedHandler;
                    StateChanged value2 = (StateChanged) Delegate.Combine(changed, value);
                    stateChangedHandler = System.Threading.Interlocked.CompareExchange<StateChanged>(ref this.stateChangedHandler, value2, changed);
                }
                while (stateChangedHandler != changed);
            }
            remove
            {
                StateChanged changed;
                StateChanged stateChangedHandler = this.stateChangedHandler;
                do
                {
                    changed = stateChangedHandler;
                    StateChanged value2 = (StateChanged) Delegate.Remove(changed, value);
                    stateChangedHandler = System.Threading.Interlocked.CompareExchange<StateChanged>(ref this.stateChangedHandler, value2, changed);
                }
                while (stateChangedHandler != changed);
            }
        }


        public StateSeqenceManager()
        {
            // Builds the main chain as nested nodes, with SeqItemNone at both ends and Project,
            // Material, Template, BGM and Preview between; the outermost node becomes the starting
            // SeqItem. Because _seqItem is still null, the setter takes its first-assignment
            // branch, and no subscriber can exist yet inside the constructor.
            SeqItem = new SeqItemNone(new SeqItemProject(new SeqItemMaterial(new SeqItemTemplate(new SeqItemBGM( new SeqItemPreview(new SeqItemNone(null))    )))))   ;

            // Hangs an editor node below Preview, so down from Preview reaches it and up returns,
            // provided both report IsReachable. This depends on a Preview entry already being
            // present in SequencedItemDictionary.
            SeqItemEditor se = new SeqItemEditor(new SeqItemNone(null));
            SequencedItemDictionary.Instance[StateEnum.Preview].DownItem = se;
            se.UpItem = SequencedItemDictionary.Instance[StateEnum.Preview];
        }

        public SequencedItem SeqItem
        {
            get
            {
                return _seqItem;
            }
            protected set
            {
                // Null is ignored and the current node stays in place.
                if (value == null)
                {
                    return;
                }

                // First assignment: subscribers see a move from StateEnum.None, and are called
                // before the field is set, so SeqItem still reads null inside their handler.
                if (_seqItem == null)
                {
                    if (null != stateChangedHandler)
                    {
                        stateChangedHandler(StateEnum.None, value.State);
                    }
                    _seqItem = value;
                    return;
                }

                // Later assignments take effect only when the state differs; a different node with
                // the same State is dropped. Here handlers run after the field is updated.
                if (_seqItem.State != value.State)
                {
                    StateEnum oldState = _seqItem.State;
                    _seqItem = value;

                    if (null != stateChangedHandler)
                    {
                        stateChangedHandler(oldState, value.State);
                    }
                }
            }
        }

        public StateEnum Current {
            get { return SeqItem.State; }
            set {
                // Ignored when the value equals the current state or has no registered node, so
                // none of the updates below run.
                if(SeqItem.State != value && SequencedItemDictionary.Instance.ContainsKey(value))
                {
                    SeqItem = SequencedItemDictionary.Instance[value];
                    // Begin shows only its own node, None shows nothing, and any other state shows
                    // every node except the None and Begin ones.
                    if (value == StateEnum.Begin)
                    {
                        HideAll();
                        SeqItem.IsVisible = true;
                    }
                    else if (value == StateEnum.None)
                    {
                        HideAll();
                    }
                    else
                    {
                        ShowAllButProject();
                    }
                    // Clickability is computed against the new Current, so it must run after
                    // SeqItem is swapped.
                    SetClickable();
                    StateManager.CurrentState = value;
                    OnPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// for misc event
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public StateEnum ToState(StateEnum state)
        {
            // Returns the state actually reached; if the setter rejected the value, this is the
            // unchanged current state.
            Current = state;
            return Current;
        }

        /// <summary>
        /// Reset State for data management specially
        /// Just do not use it in anywhere else, it is very dangerous!
        /// </summary>
        /// <param name="state"></param>
        public void Reset(StateEnum state)
        {
            // Writes the field directly, bypassing the SeqItem setter. No StateChanged or
            // PropertyChanged is raised, and visibility, clickability and
            // StateManager.CurrentState keep their old values.
            _seqItem = SequencedItemDictionary.Instance[state];
        }

        /// <summary>
        /// get the next state
        /// </summary>
        /// <returns></returns>
        public StateEnum GetNext()
        {
            // Right is preferred over Down; a neighbour counts only when non-null and IsReachable.
            // With neither, the current state comes back, so a caller can compare the result with
            // Current to detect that no move exists.
            if(null != SeqItem.RightItem && SeqItem.RightItem.IsReachable)
            {
                return SeqItem.RightItem.State;
            }
            else if(null != SeqItem.DownItem && SeqItem.DownItem.IsReachable)
            {
                return SeqItem.DownItem.State;
            }
            return Current;
        }

        /// <summary> 
        /// get the previous state
        /// </summary> 
        /// <returns></returns>
        public StateEnum GetPrevious()
        {
            // Mirror of GetNext: Left is preferred over Up, falling back to the current state.
            if (null != SeqItem.LeftItem && SeqItem.LeftItem.IsReachable)
            {
                return SeqItem.LeftItem.State;
            }
            else if (null != SeqItem.UpItem && SeqItem.UpItem.IsReachable)
            {
                return SeqItem.UpItem.State;
            }
            return Current;
        }



        /// <summary>
        /// Can flick direction
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool CanFlickDirection(FlickDirection direction)
        {
            // Stays false when SeqItem is null or the direction is not one of the four handled
            // cases.
            bool result = false;
            if (null != SeqItem)
            {
                switch (direction)
                {
                    case FlickDirection.Down:
                        if (null != SeqItem.DownItem && SeqItem.DownItem.IsReachable)
                        {
                            result = true;
                        }
                        break;
                    case FlickDirection.Left:
                        if (null != SeqItem.LeftItem && SeqItem.LeftItem.IsReachable)
                        {
                            result = true;
                        }
                        break;
                    case FlickDirection.Right:
                        if (null != SeqItem.RightItem && SeqItem.RightItem.IsReachable)
                        {
                            result = true;
                        }
                        break;
                    case FlickDirection.Up:
                        if (null != SeqItem.UpItem && SeqItem.UpItem.IsReachable)
                        {
                            result = true;
                        }
                        break;
                }
            }
            return result;
        }

        #region Private Method

        private void HideAll()
        {
            // Acts on every registered node, not only on those linked by the constructor.
            foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
            {
                item.IsVisible = false;
            }
        }

        private void ShowAllButProject()
        {
            foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
            {
                // None and Begin nodes stay hidden in every ordinary state; all other registered
                // nodes become visible.
                if (StateEnum.None == item.State
                    || StateEnum.Begin == item.State)
                {
                    item.IsVisible = false;
                }
                else
                {
                    item.IsVisible = true;
                }
            }
        }

        private void SetAllClickable(bool isClickable)
        {
            foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
            {
                item.IsClickable = isClickable;
            }
        }

        private void SetClickable()
        {
            // IsAllClickable overrides the ordering rule below and makes every node clickable.
            if (IsAllClickable)
            {
                foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
                {
                    item.IsClickable = true;
                }
            }
            else
            {
                // Clickability follows StateEnum order: earlier states and the one directly after
                // Current are clickable, while Current itself and anything further ahead are not.
                // Example: with Current at underlying value 3, nodes 0 to 2 and 4 are clickable,
                // and 3 and 5 onward are not.
                foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
                {
                    if (item.State < Current)
                    {
                        item.IsClickable = true;
                    }
                    else if (item.State == Current)
                    {
                        item.IsClickable = false;
                    }
                    else if (item.State - Current == 1)
                    {
                        item.IsClickable = true;
                    }
                    else
                    {
                        item.IsClickable = false;
                    }
                }
            }
        }

        #endregion
        #region Public Property

        /// <summary>
        /// Read only by SetClickable, which runs from the Current setter, so a change here applies
        /// at the next state change.
        /// </summary>
        public bool IsAllClickable
        {
            get { return _isAllClickable; }
            set { _isAllClickable = value; }
        }

        #endregion

        public delegate void ReachBegin();
        public delegate void ReachEnd();
        /// <summary>
        /// Receives the previous and the new state; raised from the SeqItem setter.
        /// </summary>
        public delegate void StateChanged(StateEnum oldValue, StateEnum newValue);

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The Current setter calls this with "Current" only after all visibility, clickability
            // and StateManager updates are done.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
