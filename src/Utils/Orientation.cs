/*
 * Two directions, with Horizontal as the default zero value.
 */
namespace Utils
{
    public enum Orientation { Horizontal, Vertical }
}
