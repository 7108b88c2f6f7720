/*
 * Field order choices for export: KeepSource 0, Top 1, Bottom 2.
 */
namespace Briradex.Export
{
    enum FieldOrder
    {
        KeepSource,
        Top,
        Bottom,
    }
}
