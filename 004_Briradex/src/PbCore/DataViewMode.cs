// How the material/template lists show their items: the plain symbol view or the template edit view.
namespace PbCore
{
    public enum DataViewMode
    {
        Symbol,
        Data_View_EditTemplate,
    }
}
