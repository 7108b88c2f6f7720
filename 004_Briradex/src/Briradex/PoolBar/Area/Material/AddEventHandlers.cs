/*
 * Callback types: one takes no arguments, the other receives a MaterialArrayList.
 */
using System.Windows;
using PbCore;

namespace Briradex.PoolBar.Area.Material
{
    public delegate void CloseAddDlgEventHandler();

    public delegate void d_AddMaterial(MaterialArrayList MaterialList);

}
