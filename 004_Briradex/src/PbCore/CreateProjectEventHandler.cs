/*
 * Handles the creation of a new current project; it passes no sender.
 */
namespace PbCore
{
    public delegate void CreateProjectEventHandler(CreateProjectEventArgs e);
}
