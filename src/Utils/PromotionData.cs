using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// The promotions the bobblehead can show in the menus. The items are made once, because they
    /// keep their preloaded video between the preload and the showing.
    /// </summary>
    public static class PromotionData
    {
        public static readonly IEnumerable<PromotionItem> PromotionItems = new[]
        {
            // Today's daily mission, while it is not done yet.
            PromotionItem.ItemWithAction(item =>
            {
                item.id = 1;
                item.textKeys = new[] { "only_today" };
                item.btn1TextKey = "go";
                item.btn1Delegate = menu =>
                {
                    SingletonBase<GameManager>.Instance.PromotionManager.DismissPromotionItem();
                    menu.TransitionToNextScreen(Menus.SuperstarStadium);
                };
                item.canShow = () =>
                {
                    GameManager gm = SingletonBase<GameManager>.Instance;
                    Serializer.Mission mission = gm.GetDailyMission(gm.GetServerOrDeviceTime());
                    return mission != null && !gm.IsDailyMissionCompleted(mission);
                };
                item.dismissable = true;
            }),
            // The most liked replay; shown only once its video has been loaded.
            PromotionItem.ItemWithAction(item =>
            {
                item.id = 2;
                item.textKeys = new[] { "watch_replay" };
                item.video = ReplayVideoRequest.RequestWithAction(request =>
                {
                    request.sortElement = ReplayVideoRequest.SortElement.Likes;
                    request.specialContentType = ReplayVideoRequest.SpecialContentType.None;
                });
                item.dismissable = true;
            }),
            // The vote for the next sport, until the player has voted.
            PromotionItem.ItemWithAction(item =>
            {
                item.id = 3;
                item.textKeys = new[] { "vote_for_new_sport" };
                item.btn1TextKey = "vote";
                item.btn1Delegate = menu =>
                {
                    SingletonBase<GameManager>.Instance.PromotionManager.DismissPromotionItem();
                    menu.TransitionToNextScreen(Menus.VoteForNewSport);
                };
                item.canShow = () => !SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Contains("BoxingBasketballVote");
                item.dismissable = true;
            })
        };
    }
}
