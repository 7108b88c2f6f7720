// One file dropped from outside onto a scene of a story board: the file and the scene's item.
using System;
using PbControls;

namespace PbCore
{
    public class AddMaterialEventArgs : EventArgs
    {
        public AddMaterialEventArgs(object materialFile, StoryBoardListViewItem listItem)
        {
            MaterialFile = materialFile;
            ListItem = listItem;
        }

        public object MaterialFile { get; private set; }

        public StoryBoardListViewItem ListItem { get; private set; }
    }
}
