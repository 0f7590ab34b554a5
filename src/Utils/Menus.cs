namespace Utils
{
    /// <summary>
    /// Menu screens; MissionMenu is the pool screen and MissionSelection the missions of one pool.
    /// </summary>
    public enum Menus { Main, ModeSelection, ModeSelection2P, CarSelection, MissionMenu, MissionSelection, SuperstarStadium, Casino, IAPShop, Settings, Statistics, VoteForNewSport }
}
