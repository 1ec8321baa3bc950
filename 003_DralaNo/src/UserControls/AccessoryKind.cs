/*
 * Accessory and dock kinds; None is zero, and later members count up from one.
 */
namespace DralaNo.UserControls
{
    public enum AccessoryKind
    {
        None = 0,
        M30,
        M31,
        Earphone,
    }

    public enum DockKind
    {
        None = 0,
        Dock12in1,
        Dock9in1,
        Dock6in1,
    }
}
