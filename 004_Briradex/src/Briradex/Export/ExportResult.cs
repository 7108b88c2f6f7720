/*
 * Export outcome codes: error -1, succeeded 0, canceled 1.
 */
namespace Briradex.Export
{
    public enum ExportResult
    {
        ErError = -1,
        ErSucceeded,
        ErCanceled,
    }
    
}
