namespace Sound {
  /// <summary>
  /// The announcer's voice lines. The value indexes AnnouncerController's clips.
  /// </summary>
  public enum Announcement {
    PrepareForWarp,
    Perfect,
    GameOver,
    DefendTheCrates,
    DontShootCrates,
    CrateLost,
    VecWars
  }
}
