/*
 * Contract that supplies a key and a token dictionary and receives the translated string back
 * through translateProperty.
 */
namespace GalsaNia.Quatatia.Services {
  using System.Collections.Generic;
  
  public interface ITranslationPropertyReference
  {
    string getKey();
    
    Dictionary<string, string> getTokens();
    
    void translateProperty(string translation);
    
  }
}
