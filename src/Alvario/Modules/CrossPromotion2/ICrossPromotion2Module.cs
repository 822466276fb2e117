/*
 * Internal module contract for opening and closing a cross-promotion view and passing game data,
 * with events for close, open, page change and install notices.
 */
namespace Alvario.Modules.CrossPromotion2 {
  using System;

  using Core;

  internal interface ICrossPromotion2Module : IModule {
    void Open();

    void Close();

    /// <summary>
    /// customReward is 0 when the caller omits it.
    /// </summary>
    void SetGameData(int userId, int gameId, int customReward = 0);

    event Action EventClose;
    event Action EventOpen;
    event Action<CrossPromotionPage> EventPageChanged;
    event Action EventInstallAvailable;
    /// <summary>
    /// This event passes an int, while EventPageChanged passes a CrossPromotionPage value.
    /// </summary>
    event Action<int> EventInstallRegistered;
  }
}
