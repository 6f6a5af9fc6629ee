/*
 * Stands in for the FDT 1.x interop assembly (Jigfdt.Fdt100): the user level the frame gives the
 * DTM. Only the levels used here are kept.
 */
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// User level of the frame's current user; an observer may look but not change or save.
    /// </summary>
    public enum FDTUserLevel
    {
        Observer = 0,
        Maintenance = 2
    }
}
