namespace Utils
{
    public enum UnlockMethod { InMenu, NotInMenu }
}
