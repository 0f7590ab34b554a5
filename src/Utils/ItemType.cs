/*
 * Item kinds (cars, helmets and levels), with Car as zero.
 */
namespace Utils
{
    public enum ItemType { Car, Helmet, Level }
}
