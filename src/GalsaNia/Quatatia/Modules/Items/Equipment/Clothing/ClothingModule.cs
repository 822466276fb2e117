/*
 * Selects clothing and shoe textures on an entity's material by shifting UV offsets according to
 * the clothing material. Two lookup tables map each material to a cloth offset and to a shoe
 * offset. The last offset chosen for each part is kept, so either part can change while the shader
 * keeps the other.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
	public class ClothingModule : IGameEntityModule
	{
		/// <summary>
		/// Both start at zero, so the first call writes a zero offset for whichever part has not
		/// been set yet.
		/// </summary>
		private Vector2 _clothUV;
		private Vector2 _shoeUV;


		Dictionary<ClothigMaterial, Vector2> _clothUVOffsets = new Dictionary<ClothigMaterial, Vector2>();
		/// <summary>
		/// Shoe offsets exist only for Fur, Leaf, Leather and Custom; any other material gives a
		/// zero shoe offset.
		/// </summary>
		Dictionary<ClothigMaterial, Vector2> _shoeUVOffsets = new Dictionary<ClothigMaterial, Vector2>();
		
		public ClothingModule()
		{
			_clothUVOffsets.Add(ClothigMaterial.Fur, new Vector2(0.0f,0.0f));            
			_clothUVOffsets.Add(ClothigMaterial.Leaf, new Vector2(0.0f,-0.125f));           
			_clothUVOffsets.Add(ClothigMaterial.Leather, new Vector2(0.125f,-0.125f));        
			_clothUVOffsets.Add(ClothigMaterial.Custom, new Vector2(0.25f,0.125f));        
			_clothUVOffsets.Add(ClothigMaterial.Zebra, new Vector2(0.375f,0.0f));		         
			_clothUVOffsets.Add(ClothigMaterial.FlintStone, new Vector2(0.375f,-0.125f));       
			_clothUVOffsets.Add(ClothigMaterial.Giraffe, new Vector2(0.25f,-0.125f));       
			_clothUVOffsets.Add(ClothigMaterial.Leopard, new Vector2(0.125f,0.0f));        
			_clothUVOffsets.Add(ClothigMaterial.Cheetah, new Vector2(0.25f,0.0f));  
			
			_shoeUVOffsets.Add(ClothigMaterial.Fur, new Vector2(0.0625f,0.0f));            
			_shoeUVOffsets.Add(ClothigMaterial.Leaf, new Vector2(0.0f,0.0f));           
			_shoeUVOffsets.Add(ClothigMaterial.Leather, new Vector2(0.03125f,0f));        
			_shoeUVOffsets.Add(ClothigMaterial.Custom,  new Vector2(0.195f,0.0f));        
		}


		public GameEntity Owner { get; set; }

		public Material Material { get; set; }

		/// <summary>
		/// This function is called to update the clothing material.
		/// </summary>
		public void ChangeClothingMaterial(ClothingType type, ClothigMaterial material)
		{
			if (type == ClothingType.Cloth)
			{
				_clothUV = _GetClothUV( material );
			}
			if (type == ClothingType.Shoe)
			{
				_shoeUV = _GetShoeUV( material );
			}
			// Packs both offsets into one vector, cloth in xy and shoe in zw. For example, Leather
			// for the cloth and then Leather for the shoe leaves (0.125, -0.125, 0.03125, 0).
			// Material must be assigned before this call.
			Material.SetVector("_UVOffset",new Vector4(_clothUV.x, _clothUV.y,_shoeUV.x, _shoeUV.y));
		}

		private Vector2 _GetClothUV( ClothigMaterial material )
		{
			if ( _clothUVOffsets.ContainsKey( material ) )
			{
				return _clothUVOffsets[material];
			}

			return Vector2.zero;
		}
		
		private Vector2 _GetShoeUV( ClothigMaterial material )
		{
			if ( _shoeUVOffsets.ContainsKey( material ) )
			{
				return _shoeUVOffsets[material];
			}

			return Vector2.zero;
		}
	}
}
