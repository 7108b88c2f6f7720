// SKELETON (generated from the gap map; to be written for real)
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Briradex.PoolBar.Area.Edit
{
    // used in: EditorStatePage.xaml, EditorStatePage.xaml.cs, FontSettingArea.xaml.cs
    public partial class EditStoryBoradArea : UserControl
    {
        public Briradex.PoolBar.Area.Edit.Anon_EditStoryBoradArea_ActiveListView ActiveListView { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.EditorStatus editorStatus { get; set; }
        public bool IsCommentOrTitleChange { get; set; }
        public bool IsCurrentSourceCanEdit { get; set; }
        public bool IsNewTimeLineRelease { get; set; }
        public PbCore.SourceAdvanceCollection SourceCollection { get; set; }
        public string WinKey { get; set; }
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> CommentEditState;
        public event RoutedEventHandler ContextMenuPlayClick;
        public event EventHandler<Briradex.PoolBar.Area.Edit.EditAddMaterialEventArgs> EditMaterialAdded;
        public event RoutedEventHandler ExitCommentEdit;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemDBClick;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemDroped;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemMouseRClick;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemPlay;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemPreDrop;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemScenceAdjust;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> ItemSelectChanged;
        public event SelectionChangedEventHandler MeterialListSelectionChanged;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> PreviewItemClick;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> ScenceAdjustEnable;
        public event EventHandler<Briradex.PoolBar.Area.Preview.StoryBoradAreaEventArgs> SourceDoubleClicked;
        public event EventHandler SourceItemIsNull;
        public void ExitComment() { throw new NotImplementedException(); }
        public int GetCurrentSelectIndex() { throw new NotImplementedException(); }
        public void InitScenceItemContextMenu() { throw new NotImplementedException(); }
        public void InitStoryBoradArea(Briradex.PoolBar.Area.Preview.PreviewArea p0) { throw new NotImplementedException(); }
        public void MaterialOnScenceExchange(PbCore.IMaterialAdvanceBase p0, PbControls.StoryBoardListViewItem p1) { throw new NotImplementedException(); }
        public void SetItemSelected(ValueType p0) { throw new NotImplementedException(); }
        public void SetOutDragOutControl(object p0) { throw new NotImplementedException(); }
    }
}
