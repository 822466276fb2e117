namespace Alvario.Modules.NewsLetter.Model {
  using System;

  /// <summary>
  /// Comparable, so entries can be sorted.
  /// </summary>
  public interface INewsEntityData : IComparable<INewsEntityData> {
    /// <summary>
    /// The unique Id of the news. 
    /// </summary>
    object Id { get; set; }

    /// <summary>
    /// If enabled, the newsfeed will send a fetch request after the user has read this news.
    /// The AlreadyFetched flag will be set for this news afterwards. Enable in alvarioNotifications.json.
    /// </summary>
    bool FetchAfterReading { get; set; }
    
    /// <summary>
    /// Use this instead of FetchAfterReading when you want to fetch the news manually on the client side.
    /// If enabled, you can mark this news as fetched by using the MarkEntitiesAsFetched() of the INewsLetterModule.
    /// </summary>
    bool AlreadyFetched { get; set; }
    
    /// <summary>
    /// Set the start time of the news. The news will only be shown after this time has elapsed.
    /// Set the value in alvarioNotification.json.
    /// </summary>
    DateTime StartTime { get; set; }
    
    /// <summary>
    /// Set the end time of the news. The news will automatically be removed when the time has elapsed.
    /// Set the value in alvarioNotification.json.
    /// </summary>
    DateTime EndTime { get; set; }

  }
}
