/*
 * Six level themes, with Default as the enum's zero value.
 */
namespace Utils
{
    public enum LevelTheme { Default, Halloween, Winter, Motordrome, Dinosaurs, Football }
}
