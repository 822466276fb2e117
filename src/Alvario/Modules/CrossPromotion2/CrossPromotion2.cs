/*
 * Declares two serializable enums, one of cross-promotion actions and one of pages, each with
 * explicit integer values starting at zero.
 */
using System;
using Newtonsoft.Json;

using UnityEngine;

namespace Alvario.Modules.CrossPromotion2 {
  [Serializable]
  public enum CrossPromotionAction {
    Close = 0,
    GetInstalledApps = 1,
    InstallApp = 2,
    InstallRegistered = 3,
    LaunchApp = 4,
    Log = 5,
    NavigateToURL = 6,
    PageChanged = 7
  }
  
  [Serializable]
  public enum CrossPromotionPage {
    Crosspromo = 0,
    Games = 1,
    Mobilenews = 2
  }
}
