/// <summary>
/// Gathers the achievement and leaderboard ids as string constants, so callers name each one
/// instead of repeating a literal. Because they are const, the values are copied into every calling
/// site at compile time, so an edited value takes effect only once its callers are rebuilt. The
/// class holds no state and needs no setup.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Member order carries no meaning: the streak ids for 10, 20, 25, 40 and 50 in a row are
    /// scattered, so find a tier by its name.
    /// </summary>
    public const string achievement_40_in_a_row = "YOUR_ACHIEVEMENT_ID_40_IN_A_ROW";
    public const string achievement_powerup_combiner = "YOUR_ACHIEVEMENT_ID_POWERUP_COMBINER";
    public const string achievement_10_in_a_row = "YOUR_ACHIEVEMENT_ID_10_IN_A_ROW";
    public const string achievement_stair_builder = "YOUR_ACHIEVEMENT_ID_STAIR_BUILDER";
    public const string achievement_perfect_until_the_end = "YOUR_ACHIEVEMENT_ID_PERFECT_UNTIL_THE_END";
    public const string achievement_powerup_combine_specialist = "YOUR_ACHIEVEMENT_ID_POWERUP_COMBINE_SPECIALIST";
    public const string achievement_over_average = "YOUR_ACHIEVEMENT_ID_OVER_AVERAGE";
    public const string achievement_25_in_a_row = "YOUR_ACHIEVEMENT_ID_25_IN_A_ROW";
    /// <summary>
    /// The three earning_money ids and the four powerup ids are likewise spread across the list.
    /// </summary>
    public const string achievement_earning_money_is_my_profession = "YOUR_ACHIEVEMENT_ID_EARNING_MONEY_IS_MY_PROFESSION";
    public const string achievement_powerup_junkie = "YOUR_ACHIEVEMENT_ID_POWERUP_JUNKIE";
    public const string achievement_coinrain = "YOUR_ACHIEVEMENT_ID_COINRAIN";
    public const string achievement_earning_money_is_my_job = "YOUR_ACHIEVEMENT_ID_EARNING_MONEY_IS_MY_JOB";
    public const string achievement_stair_constructor = "YOUR_ACHIEVEMENT_ID_STAIR_CONSTRUCTOR";
    public const string achievement_speed_handler = "YOUR_ACHIEVEMENT_ID_SPEED_HANDLER";
    public const string achievement_earning_money_is_my_hobby = "YOUR_ACHIEVEMENT_ID_EARNING_MONEY_IS_MY_HOBBY";
    public const string achievement_all_colors_unlocked = "YOUR_ACHIEVEMENT_ID_ALL_COLORS_UNLOCKED";
    public const string achievement_50_in_a_row = "YOUR_ACHIEVEMENT_ID_50_IN_A_ROW";
    public const string achievement_20_in_a_row = "YOUR_ACHIEVEMENT_ID_20_IN_A_ROW";
    public const string achievement_ultimate_tower_builder_expert = "YOUR_ACHIEVEMENT_ID_ULTIMATE_TOWER_BUILDER_EXPERT";
    public const string achievement_gigant_tower_builder = "YOUR_ACHIEVEMENT_ID_GIGANT_TOWER_BUILDER";
    public const string achievement_powerup_lover = "YOUR_ACHIEVEMENT_ID_POWERUP_LOVER";
    public const string achievement_eagle_eye = "YOUR_ACHIEVEMENT_ID_EAGLE_EYE";
    public const string achievement_stair_construction_master = "YOUR_ACHIEVEMENT_ID_STAIR_CONSTRUCTION_MASTER";
    public const string achievement_crazy_construction = "YOUR_ACHIEVEMENT_ID_CRAZY_CONSTRUCTION";
    /// <summary>
    /// Every value here is distinct, and two names sharing one value would report to the same id.
    /// </summary>
    public const string achievement_height_of_one = "YOUR_ACHIEVEMENT_ID_HEIGHT_OF_ONE";
    /// <summary>
    /// This is the only leaderboard id, and its leaderboard_ prefix sets it apart from the
    /// achievements.
    /// </summary>
    public const string leaderboard_height = "YOUR_LEADERBOARD_ID_HEIGHT";
}
