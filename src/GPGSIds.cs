/// <summary>
/// Compile-time string constants for one leaderboard and 33 achievements. The achievements are
/// eleven subjects, each with three tiers: freshman, master_pro and overlord. Each value is its
/// constant's name in upper case with ID_ inserted after the leading kind word. For example,
/// achievement_drop_freshman becomes ACHIEVEMENT_ID_DROP_FRESHMAN. Because these are const, the
/// compiler copies the values into every assembly that uses them, so a changed value only reaches
/// callers after they are rebuilt.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_leaderboard = "LEADERBOARD_ID_LEADERBOARD";
	public const string achievement_bolt_coin_master_pro = "ACHIEVEMENT_ID_BOLT_COIN_MASTER_PRO";
	public const string achievement_drop_master_pro = "ACHIEVEMENT_ID_DROP_MASTER_PRO";
	public const string achievement_kaboom_freshman = "ACHIEVEMENT_ID_KABOOM_FRESHMAN";
	public const string achievement_movies_freshman = "ACHIEVEMENT_ID_MOVIES_FRESHMAN";
	public const string achievement_spike_coin_master_pro = "ACHIEVEMENT_ID_SPIKE_COIN_MASTER_PRO";
	public const string achievement_drop_freshman = "ACHIEVEMENT_ID_DROP_FRESHMAN";
	public const string achievement_chest_overlord = "ACHIEVEMENT_ID_CHEST_OVERLORD";
	public const string achievement_kaboom_time_freshman = "ACHIEVEMENT_ID_KABOOM_TIME_FRESHMAN";
	public const string achievement_kaboom_master_pro = "ACHIEVEMENT_ID_KABOOM_MASTER_PRO";
	public const string achievement_spike_overlord = "ACHIEVEMENT_ID_SPIKE_OVERLORD";
	public const string achievement_stars_master_pro = "ACHIEVEMENT_ID_STARS_MASTER_PRO";
	public const string achievement_lifes_up_overlord = "ACHIEVEMENT_ID_LIFES_UP_OVERLORD";
	public const string achievement_spike_master_pro = "ACHIEVEMENT_ID_SPIKE_MASTER_PRO";
	public const string achievement_bolt_coin_overlord = "ACHIEVEMENT_ID_BOLT_COIN_OVERLORD";
	public const string achievement_kaboom_double_freshman = "ACHIEVEMENT_ID_KABOOM_DOUBLE_FRESHMAN";
	public const string achievement_kaboom_time_overlord = "ACHIEVEMENT_ID_KABOOM_TIME_OVERLORD";
	public const string achievement_spike_coin_overlord = "ACHIEVEMENT_ID_SPIKE_COIN_OVERLORD";
	public const string achievement_stars_overlord = "ACHIEVEMENT_ID_STARS_OVERLORD";
	public const string achievement_chest_freshman = "ACHIEVEMENT_ID_CHEST_FRESHMAN";
	public const string achievement_kaboom_overlord = "ACHIEVEMENT_ID_KABOOM_OVERLORD";
	public const string achievement_movies_overlord = "ACHIEVEMENT_ID_MOVIES_OVERLORD";
	public const string achievement_drop_overlord = "ACHIEVEMENT_ID_DROP_OVERLORD";
	public const string achievement_spike_freshman = "ACHIEVEMENT_ID_SPIKE_FRESHMAN";
	public const string achievement_lifes_up_freshman = "ACHIEVEMENT_ID_LIFES_UP_FRESHMAN";
	public const string achievement_kaboom_double_master_pro = "ACHIEVEMENT_ID_KABOOM_DOUBLE_MASTER_PRO";
	public const string achievement_bolt_coin_freshman = "ACHIEVEMENT_ID_BOLT_COIN_FRESHMAN";
	public const string achievement_chest_master_pro = "ACHIEVEMENT_ID_CHEST_MASTER_PRO";
	public const string achievement_kaboom_double_overlord = "ACHIEVEMENT_ID_KABOOM_DOUBLE_OVERLORD";
	public const string achievement_movies_master_pro = "ACHIEVEMENT_ID_MOVIES_MASTER_PRO";
	public const string achievement_kaboom_time_master_pro = "ACHIEVEMENT_ID_KABOOM_TIME_MASTER_PRO";
	public const string achievement_lifes_up_master_pro = "ACHIEVEMENT_ID_LIFES_UP_MASTER_PRO";
	public const string achievement_spike_coin_freshman = "ACHIEVEMENT_ID_SPIKE_COIN_FRESHMAN";
	public const string achievement_stars_freshman = "ACHIEVEMENT_ID_STARS_FRESHMAN";
}
