/*
 * Holds a string key with a GameObject reference; Unity can serialize instances of it.
 */
using System;
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Helper
{

  [Serializable]
  public class StringGameObjectPair
  {
    public string key;
    public GameObject gameObject;
  }
}
