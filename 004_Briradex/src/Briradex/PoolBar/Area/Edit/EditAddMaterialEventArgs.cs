// Files dropped from outside onto a scene of the edit story board: the files and the scene's item.
using System;
using PbControls;
using PbCore;

namespace Briradex.PoolBar.Area.Edit
{
    public class EditAddMaterialEventArgs : EventArgs
    {
        public EditAddMaterialEventArgs(MaterialArrayList materialList, StoryBoardListViewItem listItem)
        {
            MaterialList = materialList;
            ListItem = listItem;
        }

        public MaterialArrayList MaterialList { get; private set; }

        public StoryBoardListViewItem ListItem { get; private set; }
    }
}
