/// <summary>
/// Integer-backed enums for analytics dimensions and metrics, earning activities, tracked events
/// and tutorial flows. Each member has an explicit hex value, so reordering or inserting members
/// leaves existing numbers unchanged.
/// </summary>
public enum CustomDimensions
{
  MONETIZATION = 0x0,
  ENGAGEMENT = 0x1,
  RETENTION = 0x2,
  INSTALL_DATE = 0x3,
  LEVEL = 0x4,
}

/// <summary>
/// Numbering starts at 1 and skips 0xa, 0xc and 0xd, so these values are not dense array indexes.
/// </summary>
public enum CustomMetrics
{
  CHIPS_BOUGHT = 0x1,
  CHIPS_EARNED_LCB = 0x2,
  CHIPS_WON = 0x3,
  CHIPS_LOST = 0x4,
  DAILY_BONUS = 0x5,
  GAMES_PLAYED = 0x6,
  GAME_WON = 0x7,
  GAME_LOST = 0x8,
  CHIPS_SPENT_NON_GAME = 0x9,
  TOTAL_IAP_PURCHASE_VALUE = 0xb,
  LCB_INVITES_SENT = 0xe,
}

public enum EarningActivity
{
  FB = 0x0,
  ONLYBUY = 0x1,
  None = 0x2,
  NORMAL = 0x3,
  ACTIVE_VIDEO = 0x4,
  ALL = 0x5,
}

public enum Events
{
  INSTALL = 0x0,
  DAY1 = 0x1,
  DAY2 = 0x2,
  DAY7 = 0x3,
  RATE = 0x4,
  LEVELUP = 0x5,
  CHECKOUT = 0x6,
  PURCHASED = 0x7,
  FTUE_DONE = 0x8,
  FTUE_GAMES = 0x9,
  FRESHER_GAMES_1_SESSION = 0xa,
  FRESHER_DAY1_GAMES = 0xb,
  FRESHER_DAY1_SESSION = 0xc,
  REVENUE = 0xd,
  MARKETPLACE_VIEW = 0xe,
  PURCHASE_ATTEMPT = 0xf,
  PURCHASE_FAIL = 0x10,
  FACEBOOK_CONNECT = 0x11,
}

/// <summary>
/// Values start at 1, so default(FtueFlow) is 0, which matches no named member.
/// </summary>
public enum FtueFlow
{
  FTUE_FLOW_1 = 0x1,
  FTUE_FLOW_2 = 0x2,
  FTUE_FLOW_3 = 0x3,
}
