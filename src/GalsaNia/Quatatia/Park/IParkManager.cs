/*
 * Park manager contract that combines IInitializable and IGraphLoader with read access to park
 * data. It adds an Initialize overload that takes a callback, park extension from an
 * ExtendParkResponse, and a level-loading enumerator.
 */
namespace GalsaNia.Quatatia.Park {
  using System;
  using System.Collections;
  using Core.Application;
  using GalsaNia.Quatatia.ValueObjects;
  using WebServices.DataTransfer;


  public interface IParkManager : IInitializable, Core.Resources.IGraphLoader {
    VOPark ParkData {
      get;
    }
    
    void Initialize(Action callback);
    void ExtendPark(ExtendParkResponse response);
    IEnumerator LoadLevels();
    
  }
}
