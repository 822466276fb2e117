namespace Alvario.Modules.NewsLetter {
  using System.Collections.Generic;
  using Core;
  using Model;
  using Cache;

  public interface INewsLetterModule : IModule {
    System.EventHandler<NewsEntityEventArgs> UserClickHandler { get; set; }

    /// <summary>
    /// Is raised when a link in a news entity has been clicked. The string is the url
    /// </summary>
    event System.Action<string> ClickedLink;
    
    /// <summary>
    /// Is raised when a news entity with FetchAfterReading got read. You can add the entityIds in the MarkEntitiesAsFetched() methode.
    /// </summary>
    event System.Action<ICollection<object>> OnFetchEntities;
    
    
    /// <summary>
    /// When true, entries are marked as fetched on the client through MarkEntitiesAsFetched.
    /// </summary>
    bool UseClientFetching { get; set; }

    void AddMultipleNews(ICollection<INewsGroupData> data);

    void AddNews(INewsGroupData data);

    void RemoveNews(INewsGroupData data);
    
    void OpenNewsfeed();
    
    TextureCache GetCache();
    
    /// <summary>
    /// Sets how long cached textures are kept.
    /// </summary>
    void SetCacheExpireTime(System.TimeSpan timeToExpire);

    void MarkEntitiesAsFetched(ICollection<object> entityIds);
  }
}
