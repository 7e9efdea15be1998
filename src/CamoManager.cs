/*
 * Holds the camo catalogue and the per-gun ownership flags for camos. GetCamoStatsFromType builds
 * a fresh CamoStats for a CamoType on each call, from a switch that fills in name, price, texture,
 * colours, tiling and shader flags. The name, price, texture and colour getters, and the reverse
 * lookup from a name, all go through that switch, so each lookup rebuilds the whole record.
 * Ownership is an ObscuredPrefs integer stored under the gun name, "_HASCAMO_" and the enum's
 * integer value. BuyCamo and the case opener both write that key.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

public class CamoManager : MonoBehaviour
{
	public static CamoManager Instance;

	public Texture camoTextureA;
	public Texture camoTextureB;
	public Texture camoTextureD;
	public Texture camoTextureE;
	public Texture camoTextureRough;
	public Texture camoTextureStripes;
	public Texture camoTextureLava;
	public Texture camoTextureBloodSplatter;
	public Texture camoTextureSweatyNerd;
	public Texture camoTextureBeard;
	public Texture camoTextureMobcrush;
	public Texture camoTextureSxC;

	public Shader invisibleShader;
	public Shader camoBumpedSpecularShader;
	public Shader fastCamoDiffuseShader;

	/// <summary>
	/// The integer value of each member is part of the saved ownership key. Inserting or reordering
	/// members shifts those values, and saved flags would then be read for the wrong camo. None is
	/// value 0 and is the fallback for unknown names.
	/// </summary>
	public enum CamoType {None, Tiger, Woodland, Predator, BlackIce, EliteSnow, BlackEmerald, SweatyNerd, PurpleDragon, Blood, SharpFlames, GoldLightning, Gold, Lime, Sky, Ruby, GlossyPink, Fruity, Patriot, Splattered, Gecko, Ocean, Busy, Gore, Beard, Mobcrush, Submerged, BlackSapphire, SxC, Spectre, Ghost, Chameleon}

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Sets the owned flag only. It does not check the price or take gold.
	/// </summary>
	public void BuyCamo(string gunName, CamoType t)
	{
		ObscuredPrefs.SetInt(gunName + "_HASCAMO_" + (int)t, 1);
	}

	/// <summary>
	/// Rendering and shop data for one camo. Fields a case does not set keep their defaults: zero,
	/// false or null. For example, colorsTwo is null unless color switching is on, and texture is
	/// null for the invisible-shader camos.
	/// </summary>
	public struct CamoStats
	{
		public string name;

		public float recolorFactor;

		public Color[] colors;
		
		public bool useColorSwitching;
		public Color[] colorsTwo;
		public float colorSwitchSpeed;

		public int price;

		public Texture texture;
		public Vector2 tiling;

		public bool useTextureMovement;
		public float textureMovementSpeed;
		public bool usesInvisibleShader;
	}

	/// <summary>
	/// Maps 0–255 channels to Unity's 0–1 range with alpha 1. For example, (255, 51, 33) becomes
	/// (1, 0.2, about 0.129).
	/// </summary>
	Color ColorFrom255(int red, int green, int blue)
	{
		return new Color(red / 255f, green / 255f, blue / 255f);
	}

	/// <summary>
	/// Each case fills its fields and returns at once. A type with no case falls to default, which
	/// keeps the name "None", price 0 and four zero colours.
	/// </summary>
	public CamoStats GetCamoStatsFromType(CamoType t)
	{
		CamoStats cStats = new CamoStats();
		// The array is new on every call, so callers of GetCamoColors can change the result
		// without affecting later lookups. Unset entries stay transparent black (all components
		// 0).
		cStats.colors = new Color[4];
		// This default name is also what the reverse name lookup matches for None.
		cStats.name = "None";
		cStats.usesInvisibleShader = false;

		switch(t)
		{
		// The usual case sets a texture and four recolour colours, with recolorFactor 1 and tiling
		// (1,1).
		case CamoType.Tiger:
			cStats.name = "Tiger";
			cStats.price = 1000;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 51, 33);
			cStats.colors[2] = ColorFrom255(255, 109, 79);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.Woodland:
			cStats.name = "Woodland";
			cStats.price = 700;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(105, 105, 54);
			cStats.colors[1] = ColorFrom255(48, 51, 33);
			cStats.colors[2] = ColorFrom255(191, 163, 79);
			cStats.colors[3] = ColorFrom255(87, 59, 26);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.Submerged:
			cStats.name = "Submerged";
			cStats.price = 1200;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(109, 109, 109);
			cStats.colors[1] = ColorFrom255(49, 49, 49);
			cStats.colors[2] = ColorFrom255(83, 83, 83);
			cStats.colors[3] = ColorFrom255(0, 244, 255);
			cStats.recolorFactor = 1f;
			// Tiling (2,2) repeats the shared texture twice in each direction, unlike the other
			// camos on this same texture.
			cStats.tiling = new Vector2(2f, 2f);
			return cStats;
		case CamoType.Predator:
			cStats.name = "Predator";
			cStats.price = 1500;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(0, 255, 0);
			cStats.colors[2] = ColorFrom255(255, 255, 0);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.BlackIce:
			cStats.name = "Black Ice";
			cStats.price = 1900;
			cStats.texture = camoTextureE;
			cStats.colors[0] = ColorFrom255(0, 128, 255);
			cStats.colors[1] = ColorFrom255(0, 255, 255);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.PurpleDragon:
			cStats.name = "Purple Dragon";
			cStats.price = 2200;
			cStats.texture = camoTextureE;
			cStats.colors[0] = ColorFrom255(178, 0, 255);
			cStats.colors[1] = ColorFrom255(188, 0, 255);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.EliteSnow:
			cStats.name = "Elite Snow";
			cStats.price = 2300;
			cStats.texture = camoTextureB;
			cStats.colors[0] = ColorFrom255(118, 118, 118);
			cStats.colors[1] = ColorFrom255(30, 30, 30);
			cStats.colors[2] = ColorFrom255(255, 255, 255);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.BlackEmerald:
			cStats.name = "Black Emerald";
			cStats.price = 2300;
			cStats.texture = camoTextureD;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(0, 0, 0);
			cStats.colors[2] = ColorFrom255(50, 255, 50);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.SharpFlames:
			cStats.name = "Sharp Flames";
			cStats.price = 2400;
			cStats.texture = camoTextureD;
			cStats.colors[0] = ColorFrom255(255, 153, 0);
			cStats.colors[1] = ColorFrom255(128, 31, 31);
			cStats.colors[2] = ColorFrom255(84, 16, 0);
			cStats.colors[3] = ColorFrom255(255, 174, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.GoldLightning:
			cStats.name = "Gold Lightning";
			cStats.price = 2400;
			cStats.texture = camoTextureD;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(0, 0, 0);
			cStats.colors[2] = ColorFrom255(255, 255, 255);
			cStats.colors[3] = ColorFrom255(255, 174, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.SweatyNerd:
			cStats.name = "Sweaty Nerd";
			cStats.price = 7000;
			cStats.texture = camoTextureSweatyNerd;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(0, 0, 0);
			cStats.colors[2] = ColorFrom255(50, 255, 50);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			// A recolorFactor of 0 goes with textures used as they are. The four colours here
			// match other cases and are only filler.
			cStats.recolorFactor = 0f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Blood:
			cStats.name = "Blood";
			cStats.price = 900;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(255, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 0, 0);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.BlackSapphire:
			cStats.name = "Black Sapphire";
			cStats.price = 1200;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(0, 234, 255);
			cStats.colors[1] = ColorFrom255(0, 192, 210);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.Gold:
			cStats.name = "Gold";
			cStats.price = 21000;
			cStats.texture = camoTextureRough;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(255, 195, 0);
			cStats.colors[2] = ColorFrom255(255, 121, 0);
			cStats.colors[3] = ColorFrom255(150, 115, 0);
			cStats.recolorFactor = 1f;
			// The rough texture cases all tile at (5,5), so the fine grain repeats five times
			// across the surface.
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Lime:
			cStats.name = "Lime";
			cStats.price = 1300;
			cStats.texture = camoTextureRough;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(30, 255, 0);
			cStats.colors[2] = ColorFrom255(19, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 169, 15);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Sky:
			cStats.name = "Sky";
			cStats.price = 1300;
			cStats.texture = camoTextureRough;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(0, 255, 255);
			cStats.colors[2] = ColorFrom255(0, 255, 255);
			cStats.colors[3] = ColorFrom255(0, 169, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Ruby:
			cStats.name = "Ruby";
			cStats.price = 1300;
			cStats.texture = camoTextureRough;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(255, 0, 0);
			cStats.colors[2] = ColorFrom255(126, 79, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.GlossyPink:
			cStats.name = "Glossy Pink";
			cStats.price = 1300;
			cStats.texture = camoTextureRough;
			cStats.colors[0] = ColorFrom255(255, 255, 255);
			cStats.colors[1] = ColorFrom255(255, 0, 174);
			cStats.colors[2] = ColorFrom255(255, 0, 0);
			cStats.colors[3] = ColorFrom255(255, 0, 174);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Fruity:
			cStats.name = "Fruity";
			cStats.price = 3000;
			cStats.texture = camoTextureStripes;
			cStats.colors[0] = ColorFrom255(255, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 255, 0);
			cStats.colors[2] = ColorFrom255(0, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Patriot:
			cStats.name = "Patriot";
			cStats.price = 3200;
			cStats.texture = camoTextureStripes;
			cStats.colors[0] = ColorFrom255(255, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 255, 255);
			cStats.colors[2] = ColorFrom255(255, 255, 255);
			cStats.colors[3] = ColorFrom255(0, 0, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Splattered:
			cStats.name = "Splattered";
			cStats.price = 2100;
			cStats.texture = camoTextureB;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 58, 0);
			cStats.colors[2] = ColorFrom255(0, 223, 255);
			cStats.colors[3] = ColorFrom255(255, 255, 255);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			return cStats;
		case CamoType.Gecko:
			cStats.name = "Gecko";
			cStats.price = 2600;
			cStats.texture = camoTextureD;
			cStats.colors[0] = ColorFrom255(104, 255, 0);
			cStats.colors[1] = ColorFrom255(255, 58, 0);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(44, 144, 61);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(2f, 2f);
			return cStats;
		case CamoType.Ocean:
			cStats.name = "Ocean";
			cStats.price = 2500;
			cStats.texture = camoTextureLava;
			cStats.colors[0] = ColorFrom255(0, 181, 255);
			cStats.colors[1] = ColorFrom255(0, 12, 255);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(44, 144, 61);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(2f, 2f);
			return cStats;
		case CamoType.Busy:
			cStats.name = "Busy";
			cStats.price = 2300;
			cStats.texture = camoTextureLava;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 248, 0);
			cStats.colors[2] = ColorFrom255(241, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(4f, 4f);
			return cStats;
		case CamoType.Gore:
			cStats.name = "Gore";
			cStats.price = 3500;
			cStats.texture = camoTextureBloodSplatter;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 248, 0);
			cStats.colors[2] = ColorFrom255(241, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 0f;
			cStats.tiling = new Vector2(3f, 3f);
			return cStats;
		case CamoType.Beard:
			cStats.name = "Beard";
			cStats.price = 2700;
			cStats.texture = camoTextureBeard;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 248, 0);
			cStats.colors[2] = ColorFrom255(241, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 0f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Mobcrush:
			cStats.name = "Mobcrush";
			// Price 0 marks camos that are not sold. This type and one other are also kept out of
			// case drops by CamoCaseManager.UnlockCamo.
			cStats.price = 0;
			cStats.texture = camoTextureMobcrush;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 248, 0);
			cStats.colors[2] = ColorFrom255(241, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 0f;
			cStats.tiling = new Vector2(6f, 6f);
			return cStats;
		case CamoType.SxC:
			cStats.name = "SxC";
			cStats.price = 0;
			cStats.texture = camoTextureSxC;
			cStats.colors[0] = ColorFrom255(0, 0, 0);
			cStats.colors[1] = ColorFrom255(255, 248, 0);
			cStats.colors[2] = ColorFrom255(241, 255, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			cStats.recolorFactor = 0f;
			cStats.tiling = new Vector2(5f, 5f);
			return cStats;
		case CamoType.Spectre:
			cStats.name = "Spectre";
			cStats.price = 40000;
			// The invisible-shader camos set only the first colour, with alpha 0.588. They have no
			// texture, and tiling stays (0,0).
			cStats.colors[0] = new Color(0f, 0.709f, 1f, 0.588f);
			cStats.usesInvisibleShader = true;
			return cStats;
		case CamoType.Ghost:
			cStats.name = "Ghost";
			cStats.price = 40000;
			cStats.colors[0] = new Color(0f, 1f, 55f / 255f, 0.588f);
			cStats.usesInvisibleShader = true;
			return cStats;
		case CamoType.Chameleon:
			cStats.name = "Chameleon";
			cStats.price = 50000;
			cStats.texture = camoTextureA;
			cStats.colors[0] = ColorFrom255(254, 0, 0);
			cStats.colors[1] = ColorFrom255(101, 0, 0);
			cStats.colors[2] = ColorFrom255(0, 0, 0);
			cStats.colors[3] = ColorFrom255(0, 0, 0);
			// Only this camo gives a second colour set. useColorSwitching tells readers that
			// colorsTwo is non-null.
			cStats.colorsTwo = new Color[4];
			cStats.colorsTwo[0] = ColorFrom255(0, 254, 65);
			cStats.colorsTwo[1] = ColorFrom255(0, 101, 34);
			cStats.colorsTwo[2] = ColorFrom255(0, 0, 0);
			cStats.colorsTwo[3] = ColorFrom255(0, 0, 0);
			// The switch speed and texture movement speed are stored here only. The code that uses
			// them reads these fields.
			cStats.colorSwitchSpeed = 2f;
			cStats.useColorSwitching = true;
			cStats.recolorFactor = 1f;
			cStats.tiling = new Vector2(1f, 1f);
			cStats.useTextureMovement = true;
			cStats.textureMovementSpeed = 0.06f;
			return cStats;
		default:
			return cStats;
		}
	}

	public string GetCamoNameFromType(CamoType t)
	{
		return GetCamoStatsFromType(t).name;
	}

	public int GetCamoPrice(CamoType t)
	{
		return GetCamoStatsFromType(t).price;
	}

	/// <summary>
	/// Walks the enum in declaration order and returns the first type whose built name matches
	/// exactly, case-sensitive. "None" therefore resolves to CamoType.None.
	/// </summary>
	public CamoType GetCamoTypeFromName(string camoName)
	{
		List<CamoType> camoTypes = new List<CamoType>();
		foreach(CamoType t in Enum.GetValues(typeof(CamoType))){
			CamoStats c = GetCamoStatsFromType(t);
			if(c.name == camoName)
				return t;
		}
		// An unmatched name falls back to None rather than throwing.
		return CamoType.None;
	}

	public Texture GetCamoTexture(CamoType t)
	{
		return GetCamoStatsFromType(t).texture;
	}

	/// <summary>
	/// Always returns a four-entry array, because every path through GetCamoStatsFromType allocates
	/// one.
	/// </summary>
	public Color[] GetCamoColors(CamoType t)
	{
		return GetCamoStatsFromType(t).colors;
	}
}
