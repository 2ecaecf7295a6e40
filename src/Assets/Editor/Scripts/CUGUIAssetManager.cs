/*
 * Loads and caches UI sprites and materials through static methods. Sprites from the general atlas
 * are loaded all at once with Resources.LoadAll and found by a linear name search. Every other
 * loader builds a path in the shared JTextHelper StringBuilder, loads the asset through the DLC
 * utility and appends it to CacheSprite, which ReleaseTexture unloads and empties. Node-status
 * sprites, node materials and the gray material are kept in static fields after their first load,
 * so later calls reuse them. Each path method resets the shared builder's length to zero before
 * appending, because every loader writes into the same builder.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUGUIAssetManager
{
	/// <summary>
	/// Texture behind the first general-atlas sprite; ReleaseTexture uses it to tell whether the
	/// atlas is loaded.
	/// </summary>
	static Texture2D txtAtlas_General;
	static Texture2D txtAtlas_AP;

	#region Atlases
	/// <summary>
	/// Folder prefixes: each loader appends a name to one of these and loads it with ".prefab" for
	/// sprites or ".mat" for materials.
	/// </summary>
	private static string LOAD_QUALITY_PATH = "Atlas/UnitQuality/";
	private static string LOAD_GRADE_PATH = "Atlas/Atlas_Grade/";
	private static string LOAD_WORLD_MAP = "Atlas/Atlas_WorldMap/";
	private static string LOAD_AVATAR_PATH = "Textures/UGUI/Avatar/";
	private static string LOAD_ATLAS_GENERAL = "Atlas/Atlas_General/";
	private static string LOAD_UIV2_PATH = "Atlas/UIv2/";

	private static string LOAD_ICONSTATUS_PATH = "Textures/UGUI/IconStatus/";
	/// <summary>
	/// Hero icons and item icons share this prefix, so hero IDs and item IDs resolve into the same
	/// folder and file pattern.
	/// </summary>
	private static string LOAD_ICONHERO_PATH = "Textures/UGUI/Avatar/ava_";
	private static string LOAD_ICONITEM_PATH = "Textures/UGUI/Avatar/ava_";
	private static string LOAD_SKILLID_PATH = "Textures/UGUI/Avatar/ava_skill_";
	private static string LOAD_BORDERICON_PATH = "Textures/UGUI/SpriteUI/Icon/ItemBorder/ItemBorder_";

	private static string LOAD_NODE_PATH = "Materials/Maps/";
	private static string LOAD_NODE_PATH2 = "Materials/UGUI/";
	private static string LOAD_BACKGROUNDLOADING_PATH = "Atlas/BackgroundLoading/";

	#endregion

	static public Material Get2DGray()
	{
		// Loaded from "Materials/UGUI/2D_Gray" on the first request; later calls return the same
		// material.
		if (m2DGray == null)
		{
			m2DGray = LoadMaterialNodeV2Status ("2D_Gray");
		}
		return m2DGray;
	}

	public static void ReleaseTexture()
	{
		// The atlas array and texture are dropped only when the atlas texture was found, and the
		// next LoadAtlas_General call then loads the atlas again.
		if (txtAtlas_General != null)
		{
			Atlas_General = null;
			txtAtlas_General = null;
		}
			
		// Unloads each asset the path loaders recorded, sprites and materials alike, then empties
		// the list.
		for (int i = 0; i < CacheSprite.Count; ++i) 
		{
			Object obj = CacheSprite [i];
			Resources.UnloadAsset (obj);
		}
		CacheSprite.Clear ();
	}

	public static Sprite LoadAtlas_General( string spriteName )
	{
		if (Atlas_General == null) 
		{
			// Loads every sprite sliced from the atlas at once. If this returns an empty array,
			// the array stays non-null, so it is not reloaded and every lookup returns null.
			Atlas_General = Resources.LoadAll<Sprite> ("Atlas/Atlas_General/Atlas_General");

			if (Atlas_General.Length > 0 && Atlas_General [0] != null) 
			{
				if (Atlas_General [0].texture != null) 
				{
					txtAtlas_General = Atlas_General [0].texture;
				}
			}
		}
		
		// Linear search by exact name, e.g. "Node_Normal" returns the first sprite with that name,
		// and a name not in the atlas gives null. Sprites found here are not added to CacheSprite.
		for (int i = 0; i < Atlas_General.Length; ++i)
		{
			if (Atlas_General[i].name == spriteName)
			{
				return Atlas_General[i];
			}
		}
		
		return null;
	}

	public static Sprite LoadAtlas_General2( string spriteName )
	{
		// Builds "Atlas/Atlas_General/" plus the name and loads that as its own asset, rather than
		// searching the loaded atlas array.
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_ATLAS_GENERAL);
		JCore.JTextHelper.sb.Append (spriteName);

		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString (), ".prefab");
		// Each call appends, so loading the same sprite twice records it twice until
		// ReleaseTexture.
		CacheSprite.Add (sprite);
		return sprite;
	}

	#region LoadingSprite
	public static Sprite LoadBGLoading( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_BACKGROUNDLOADING_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadQuality( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_QUALITY_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadGrade( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_GRADE_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadWorldMap( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_WORLD_MAP);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadAvatar( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_AVATAR_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	/// <summary>
	/// Darkness and Light have no icon and return null, as does any element not listed.
	/// </summary>
	public static Sprite LoadAvatarElement( MOBA.EElemental element )
	{
		switch (element)
		{
		case MOBA.EElemental.Arcane: return LoadAvatar ("Iconmini_ingame_arcane");
		case MOBA.EElemental.Darkness: return null;
		case MOBA.EElemental.Fire: return LoadAvatar ("Iconmini_ingame_fire");
		case MOBA.EElemental.Ice: return LoadAvatar ("Iconmini_ingame_ice");
		case MOBA.EElemental.Light: return null;
		case MOBA.EElemental.Poison: return LoadAvatar ("Iconmini_ingame_poison");
		case MOBA.EElemental.Lightning: return LoadAvatar ("Iconmini_ingame_lightning");
		}
		return null;
	}

	public static Sprite LoadIconStatus( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_ICONSTATUS_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadItemUI( string name )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_ICONITEM_PATH);
		JCore.JTextHelper.sb.Append (name);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadHeroIcon( string heroID )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_ICONHERO_PATH);
		JCore.JTextHelper.sb.Append (heroID);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadItemIcon( string itemID )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_ICONITEM_PATH);
		JCore.JTextHelper.sb.Append (itemID);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadSkillIcon( string skillID )
	{
		JCore.JTextHelper.sb.Length = 0;
		// For skill ID "101" the path is "Textures/UGUI/Avatar/ava_skill_101".
		JCore.JTextHelper.sb.Append (LOAD_SKILLID_PATH);
		JCore.JTextHelper.sb.Append (skillID);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Sprite LoadBorderIcon( string borderID )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_BORDERICON_PATH);
		JCore.JTextHelper.sb.Append (borderID);
		Sprite sprite = CDlcUtility.GetPrefab<Sprite> (JCore.JTextHelper.sb.ToString () , ".prefab" );
		CacheSprite.Add (sprite);
		return sprite;
	}

	public static Material LoadMaterialNodeStatus( string nodeStatus )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_NODE_PATH);
		JCore.JTextHelper.sb.Append (nodeStatus);
		// Materials loaded this way also go into CacheSprite, so ReleaseTexture unloads them too.
		Material mat = CDlcUtility.GetPrefab<Material> (JCore.JTextHelper.sb.ToString () , ".mat" );
		CacheSprite.Add (mat);
		return mat;
	}

	/// <summary>
	/// Same as the string overload of LoadMaterialNodeStatus, but reads from "Materials/UGUI/"; the
	/// gray and unknown-node materials come from here.
	/// </summary>
	public static Material LoadMaterialNodeV2Status( string nodeStatus )
	{
		JCore.JTextHelper.sb.Length = 0;
		JCore.JTextHelper.sb.Append (LOAD_NODE_PATH2);
		JCore.JTextHelper.sb.Append (nodeStatus);
		Material mat = CDlcUtility.GetPrefab<Material> (JCore.JTextHelper.sb.ToString () , ".mat" );
		CacheSprite.Add (mat);
		return mat;
	}

	public static Sprite LoadNodeStatus( MOBA.ENodeType type , MOBA.ENodeState state )
	{
		// An unknown state takes precedence over the node type: every type gets the same cached
		// "Node_Unknown" sprite.
		if (state == MOBA.ENodeState.Unknow) 
		{
			if( mCrusadeUnknownNode == null )
			{ 
				mCrusadeUnknownNode = LoadAtlas_General( "Node_Unknown" );
			}
			return mCrusadeUnknownNode;
		}
		
		switch (type)
		{
		case MOBA.ENodeType.Campaign_Main:
			{
				// The three states keep separate cache fields even though all load
				// "WorldMap_Node2_On". Any state other than Unavailable or Available falls to the
				// completed branch.
				if (state == MOBA.ENodeState.Unavailable)
				{
					if( mCampaignMainNodeUnavailable == null )
					{ 
						mCampaignMainNodeUnavailable = LoadAtlas_General( "WorldMap_Node2_On" );
					}
					return mCampaignMainNodeUnavailable;
				}
				else if (state == MOBA.ENodeState.Available)
				{
					if( mCampaignMainNodeAvailable == null )
					{ 
						mCampaignMainNodeAvailable = LoadAtlas_General( "WorldMap_Node2_On" );
					}
					return mCampaignMainNodeAvailable;
				}
				else
				{
					if( mCampaignMainNodeCompleted == null )
					{ 
						mCampaignMainNodeCompleted = LoadAtlas_General( "WorldMap_Node2_On" );
					}
					return mCampaignMainNodeCompleted;
				}
			}
			
		case MOBA.ENodeType.Campaign_Extra:
			{
				// Same scheme as the main campaign nodes, using "WorldMap_Node1_On".
				if (state == MOBA.ENodeState.Unavailable)
				{
					if( mCampaignExtraNodeUnavailable == null )
					{ 
						mCampaignExtraNodeUnavailable = LoadAtlas_General( "WorldMap_Node1_On" );
					}
					return mCampaignExtraNodeUnavailable;
				}
				else if (state == MOBA.ENodeState.Available)
				{
					if( mCampaignExtraNodeAvailable == null )
					{ 
						mCampaignExtraNodeAvailable = LoadAtlas_General( "WorldMap_Node1_On" );
					}
					
					return mCampaignExtraNodeAvailable;
				}
				else
				{
					if( mCampaignExtraNodeCompleted == null )
					{ 
						mCampaignExtraNodeCompleted = LoadAtlas_General( "WorldMap_Node1_On" );
					}
					
					return mCampaignExtraNodeCompleted;
				}
			}

		case MOBA.ENodeType.Crusade_Normal:
			if(mCrusadeNormalNode == null )
			{ 
				mCrusadeNormalNode = LoadAtlas_General( "Node_Normal" );
			}
			return mCrusadeNormalNode;
		// The remaining crusade types are not cached here and are searched for in the atlas on
		// each call; types not listed return null.
		case MOBA.ENodeType.Crusade_Treasure:
			return LoadAtlas_General( "Node_Treasure_1" );
		case MOBA.ENodeType.Crusade_Ancient:
			return LoadAtlas_General( "Node_Ancient" );
		case MOBA.ENodeType.Crusade_Rune:
			return LoadAtlas_General( "Node_Rune" );
		case MOBA.ENodeType.Crusade_Hard:
			return LoadAtlas_General( "Node_Hard" );
		case MOBA.ENodeType.Crusade_Tower:
			return LoadAtlas_General( "Node_Tower" );
		case MOBA.ENodeType.Crusade_Boss:
			return LoadAtlas_General( "Node_Boss" );
		}
		
		return null;
	}

	public static Material LoadMaterialNodeStatus( MOBA.ENodeType type , MOBA.ENodeState state )
	{
		// An unknown state again wins over the type and yields the cached "cp1_unknown" material.
		if (state == MOBA.ENodeState.Unknow)
		{
			if( mCrusadeUnknownMaterial == null )
			{ 
				mCrusadeUnknownMaterial = LoadMaterialNodeV2Status( "cp1_unknown" );
			}
			return mCrusadeUnknownMaterial;
		}
		
		switch (type)
		{
		case MOBA.ENodeType.Campaign_Main:
			{
				if (state == MOBA.ENodeState.Unavailable)
				{
					if( mCampaignMainNodeMaterialUnavailable == null )
					{ 
						mCampaignMainNodeMaterialUnavailable = LoadMaterialNodeV2Status( "2D_Gray" );
					}
					return mCampaignMainNodeMaterialUnavailable;
				}
				else if (state == MOBA.ENodeState.Available)
				{
					// Null here means no special material for available main nodes.
					return null;
				}
				else
				{
					return null;
				}
			}
			
		case MOBA.ENodeType.Campaign_Extra:
			{
				// Extra nodes get the gray material both when Unavailable and for any state other
				// than Available, each cached in its own field; only Available returns null.
				if (state == MOBA.ENodeState.Unavailable)
				{
					if( mCampaignExtraNodeMaterialUnavailable == null )
					{ 
						mCampaignExtraNodeMaterialUnavailable = LoadMaterialNodeV2Status( "2D_Gray" );
					}
					return mCampaignExtraNodeMaterialUnavailable;
				}
				else if (state == MOBA.ENodeState.Available)
				{
					return null;
				}
				else
				{
					if( mCampaignExtraNodeMaterialCompleted == null )
					{ 
						mCampaignExtraNodeMaterialCompleted = LoadMaterialNodeV2Status( "2D_Gray" );
					}
					return mCampaignExtraNodeMaterialCompleted;
				}
			}
		}
		
		// Node types other than the two campaign types get null for every state except unknown.
		return null;
	}

	private static Material mCampaignMainNodeMaterialAvailable = null;
	private static Material mCampaignMainNodeMaterialUnavailable = null;
	private static Material mCampaignMainNodeMaterialCompleted = null;

	private static Material mCampaignExtraNodeMaterialAvailable = null;
	private static Material mCampaignExtraNodeMaterialUnavailable = null;
	private static Material mCampaignExtraNodeMaterialCompleted = null;

	private static Material m2DGray = null;

	public static Sprite LoadWorldMapStarStatus( bool isEnable )
	{
		if (isEnable)
		{
			// Same mapping as LoadStarStatus: a lit star uses "Star_normal" and an unlit one uses
			// "Icon_star02_b".
			return LoadAtlas_General("Star_normal");
		}
		else
		{
			return LoadAtlas_General("Icon_star02_b");
		}
	}

	public static Sprite LoadWorldMapEliteStarStatus( int eliteIndex )
	{
		// The index is appended to the name, so 2 gives "Star_elite_2"; an index with no matching
		// sprite yields null.
		return LoadAtlas_General("Star_elite_" + eliteIndex);
	}

	public static Sprite LoadStarStatus( bool isEnable )
	{
		if (isEnable)
		{
			return LoadAtlas_General("Star_normal");
		}
		else
		{
			return LoadAtlas_General("Icon_star02_b");
		}
	}

	public static Sprite LoadEliteStarStatus( bool isEnable , int eliteIndex )
	{
		if (isEnable)
		{
			// Only a lit elite star uses the indexed name; an unlit one shows the plain unlit star
			// whatever the index.
			return LoadAtlas_General("Star_elite_" + eliteIndex);
		}
		else
		{
			return LoadAtlas_General("Icon_star02_b");
		}
	}

	#endregion

	#region relevant instances

	private static Sprite mCampaignMainNodeAvailable = null;
	private static Sprite mCampaignMainNodeUnavailable = null;
	private static Sprite mCampaignMainNodeCompleted = null;

	private static Sprite mCampaignExtraNodeAvailable = null;
	private static Sprite mCampaignExtraNodeUnavailable = null;
	private static Sprite mCampaignExtraNodeCompleted = null;

	private static Material mCrusadeUnknownMaterial = null;

	private static Sprite mCrusadeUnknownNode = null;
	private static Sprite mCrusadeNormalNode = null;

	#endregion

	/// <summary>
	/// The whole general atlas once loaded; null until the first lookup, and again after
	/// ReleaseTexture when its texture had been found.
	/// </summary>
	private static Sprite[] Atlas_General = null;

	#region releaseData
	/// <summary>
	/// Every asset loaded through a path, sprite or material, in load order and with repeats;
	/// ReleaseTexture unloads and clears it.
	/// </summary>
	private static List<Object> CacheSprite = new List<Object>();
	#endregion
}
