/*
 * Single-call contract to show a video ad.
 */
namespace Quatatia.Alvario.Ads {
  public interface IAdsManager {
    void ShowVideoAd();
  }
}
