// Usage-report ids of the general (PoolBar) buttons; sent through the helper facade.
namespace Poolbar.EventNotifier.Util
{
    public enum PEN_EventID : uint
    {
        // Files were added to the material tray with the Add button of the add-material overlay.
        GEN_BTN_TO_PB_MA = 3,
    }
}
