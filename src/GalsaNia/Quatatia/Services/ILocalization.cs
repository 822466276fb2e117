/*
 * Initializable localization contract that returns strings by key, either with a token dictionary
 * or with params parameters. A lazy form takes an object and an expression from that object to a
 * string.
 */
namespace GalsaNia.Quatatia.Services {
  using System;
  using System.Linq.Expressions;
  using System.Collections.Generic;
  using Core.Application;

  public interface ILocalization : IInitializable {
    string GetString(string key);

    string GetString(string key, Dictionary<string, string> tokens);

    string GetString(string key, params string[] parameterTuples);

    void GetStringLazyInit<T>(T outObj, Expression<Func<T, string>> outExpr, string key,
      Dictionary<string, string> tokens = null);

    bool HasKey(string key);
  }
}
