/*
 * Saves a numbered screenshot whenever Key goes down in Update, or when Capture is chosen from the
 * component's context menu.
 */
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
  internal class ScreenShot : MonoBehaviour
  {
    public int Counter;
    /// <summary>
    /// A key name in the form accepted by Input.GetKeyDown(string).
    /// </summary>
    public string Key = "space";
    public string Path = "D:/Screenshots/";
    public string Prefix = "Screenshot_";
    public string Suffix = ".png";

    [ContextMenu("Capture")]
    private void Capture()
    {
      GalsaNia.Core.Utils.Logger.Log("Saving " + Prefix + Counter + Suffix, LogLevel.Info);
      // The file name is Path + Prefix + Counter + Suffix, for example Screenshot_3.png; Counter
      // then advances so the next capture does not overwrite it.
      ScreenCapture.CaptureScreenshot(Path + Prefix + Counter + Suffix);
      Counter++;
    }

    public void Update()
    {
      if (UnityEngine.Input.GetKeyDown(Key))
        Capture();
    }
  }
}
