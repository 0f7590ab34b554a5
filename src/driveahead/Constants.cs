/*
 * Holds 38 string constants, one per achievement, each valued as ACHIEVEMENT_ID_ followed by the
 * upper-cased field name after its achievement_ prefix.
 */
namespace driveahead {

  /// <summary>
  /// Because these are const, their text is copied into each caller at compile time, so changing a
  /// value requires rebuilding the code that reads it.
  /// </summary>
  public static class constants {

    /// <summary>
    /// The naming rule in action: field achievement_sharing_is_caring holds
    /// ACHIEVEMENT_ID_SHARING_IS_CARING, so a field name predicts its value.
    /// </summary>
    public const string achievement_sharing_is_caring = "ACHIEVEMENT_ID_SHARING_IS_CARING";

    public const string achievement_penguin_projectile = "ACHIEVEMENT_ID_PENGUIN_PROJECTILE";

    public const string achievement_boom_headshot = "ACHIEVEMENT_ID_BOOM_HEADSHOT";

    public const string achievement_catch_a_ride = "ACHIEVEMENT_ID_CATCH_A_RIDE";

    public const string achievement_survivor = "ACHIEVEMENT_ID_SURVIVOR";

    /// <summary>
    /// Crasher tiers appear as beginner, skilled, expert and master entries spread through the
    /// class rather than grouped, so search by suffix when editing a tier.
    /// </summary>
    public const string achievement_expert_crasher = "ACHIEVEMENT_ID_EXPERT_CRASHER";

    public const string achievement_galactic_conqueror = "ACHIEVEMENT_ID_GALACTIC_CONQUEROR";

    public const string achievement_expert_completionist = "ACHIEVEMENT_ID_EXPERT_COMPLETIONIST";

    public const string achievement_show_them_your_moves = "ACHIEVEMENT_ID_SHOW_THEM_YOUR_MOVES";

    public const string achievement_friendship_is_magic = "ACHIEVEMENT_ID_FRIENDSHIP_IS_MAGIC";

    public const string achievement_beginner_completionist = "ACHIEVEMENT_ID_BEGINNER_COMPLETIONIST";

    public const string achievement_just_a_flesh_wound = "ACHIEVEMENT_ID_JUST_A_FLESH_WOUND";

    public const string achievement_flawless_victory = "ACHIEVEMENT_ID_FLAWLESS_VICTORY";

    public const string achievement_skilled_crasher = "ACHIEVEMENT_ID_SKILLED_CRASHER";

    /// <summary>
    /// Survivor has a base entry plus expert and master forms, with no beginner or skilled form
    /// among these fields.
    /// </summary>
    public const string achievement_master_survivor = "ACHIEVEMENT_ID_MASTER_SURVIVOR";

    public const string achievement_abduction = "ACHIEVEMENT_ID_ABDUCTION";

    public const string achievement_master_crasher = "ACHIEVEMENT_ID_MASTER_CRASHER";

    public const string achievement_you_spin_me_round = "ACHIEVEMENT_ID_YOU_SPIN_ME_ROUND";

    public const string achievement_first_win = "ACHIEVEMENT_ID_FIRST_WIN";

    public const string achievement_first_contact = "ACHIEVEMENT_ID_FIRST_CONTACT";

    public const string achievement_beginner_crasher = "ACHIEVEMENT_ID_BEGINNER_CRASHER";

    public const string achievement_dream_crusher = "ACHIEVEMENT_ID_DREAM_CRUSHER";

    public const string achievement_headhunter = "ACHIEVEMENT_ID_HEADHUNTER";

    public const string achievement_skilled_completionist = "ACHIEVEMENT_ID_SKILLED_COMPLETIONIST";

    public const string achievement_divine_retribution = "ACHIEVEMENT_ID_DIVINE_RETRIBUTION";

    /// <summary>
    /// The compiler does not check that values differ, and two fields with the same text would
    /// still build, so keep each identifier unique by hand.
    /// </summary>
    public const string achievement_collector = "ACHIEVEMENT_ID_COLLECTOR";

    public const string achievement_sniper = "ACHIEVEMENT_ID_SNIPER";

    public const string achievement_bad_moon_rising = "ACHIEVEMENT_ID_BAD_MOON_RISING";

    public const string achievement_master_completionist = "ACHIEVEMENT_ID_MASTER_COMPLETIONIST";

    public const string achievement_expert_survivor = "ACHIEVEMENT_ID_EXPERT_SURVIVOR";

    public const string achievement_world_tour = "ACHIEVEMENT_ID_WORLD_TOUR";

    public const string achievement_christmas_savior = "ACHIEVEMENT_ID_CHRISTMAS_SAVIOR";

    public const string achievement_hot_potato = "ACHIEVEMENT_ID_HOT_POTATO";

    public const string achievement_winter_wonderland = "ACHIEVEMENT_ID_WINTER_WONDERLAND";

    public const string achievement_explorer = "ACHIEVEMENT_ID_EXPLORER";

    public const string achievement_pumpkin_king = "ACHIEVEMENT_ID_PUMPKIN_KING";

    public const string achievement_epic_fail = "ACHIEVEMENT_ID_EPIC_FAIL";

    /// <summary>
    /// Field order carries no meaning here, since nothing numbers or sorts the entries.
    /// </summary>
    public const string achievement_cow_tipper = "ACHIEVEMENT_ID_COW_TIPPER";
  }
}
