/*
 * Holds five colors for an entity (hair, skin, cloth, shoes, accessory) and mirrors them into the
 * shader properties _ColorA to _ColorE of an assigned material. Each color setter caches its value
 * and writes it through only once a material exists. Assigning the material pushes all five cached
 * colors at once, so colors and material may be set in either order.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
  public class ColorSchemeModule : IGameEntityModule
  {

    private GameEntity _owner;

    private Material _colorableMaterial;

    /// <summary>
    /// Raised in the constructor and lowered in the finalizer, so it counts instances the garbage
    /// collector has not yet finalized, not only those still in use.
    /// </summary>
    public static int InstanceCount;

    public GameEntity Owner
    {
      get { return _owner; }
      set { _owner = value; }
    }

    public Material ColorableMaterial
    {
      get { return _colorableMaterial; }
      // The value is dereferenced at once, so it must be non-null; colors set before this point
      // are applied here.
      set
      {
        _colorableMaterial = value;
        _colorableMaterial.SetColor("_ColorA", _hairColor);
        _colorableMaterial.SetColor("_ColorB", _skinColor);
        _colorableMaterial.SetColor("_ColorC", _clothColor);
        _colorableMaterial.SetColor("_ColorD", _shoeColor);
        _colorableMaterial.SetColor("_ColorE", _accessoryColor);
      }
    }

    public ColorSchemeModule()
    {
      InstanceCount++;
    }

    ~ColorSchemeModule()
    {
      InstanceCount--;
    }

    private Color _hairColor;

    public Color? OriginalHairColor { set; get; }

    public Color HairColor
    {
      get
      {
        return _hairColor;
      }
      set
      {
        _hairColor = value;
        // Without a material the color is only cached, and the ColorableMaterial setter applies it
        // later.
        if (_colorableMaterial != null)
        {
          _colorableMaterial.SetColor("_ColorA", value);
        }
      }

    }

    private Color _skinColor;

    public Color SkinColor
    {
      get
      {
        return _skinColor;
      }
      set
      {
        _skinColor = value;
        if (_colorableMaterial != null)
        {
          _colorableMaterial.SetColor("_ColorB", value);
        }
      }
    }

    private Color _clothColor;

    public Color ClothColor
    {
      get
      {
        return _clothColor;
      }
      set
      {
        _clothColor = value;
        if (_colorableMaterial != null)
        {
          _colorableMaterial.SetColor("_ColorC", value);
        }
      }
    }

    private Color _shoeColor;

    public Color ShoeColor
    {
      get
      {
        return _shoeColor;
      }
      set
      {
        _shoeColor = value;
        if (_colorableMaterial != null)
        {
          _colorableMaterial.SetColor("_ColorD", value);
        }
      }
    }

    private Color _accessoryColor;

    public Color AccessoryColor
    {
      get
      {
        return _accessoryColor;
      }
      set
      {
        _accessoryColor = value;
        if (_colorableMaterial != null)
        {
          _colorableMaterial.SetColor("_ColorE", value);
        }
      }
    }

  }
}
