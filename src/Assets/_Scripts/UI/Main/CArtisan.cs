using System;
using System.Collections.Generic;

/// <summary>
/// The artisan: puts gems and a recipe on the gem tablet of the selected hero, takes them off,
/// upgrades and sells gems and recipes. Every change is an online action (JAccount.AddOnlineAction
/// + FlushAction); the server answers with the changed profile (gem and recipe lists, the hero's
/// GemTablet, currencies), which JAccount loads into JUserProfile before the m_On* events are raised.
/// </summary>
public class CArtisan
{
	#region Singleton
	private static CArtisan s_Instance = null;

	public static CArtisan Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new CArtisan();
			}
			return s_Instance;
		}
	}
	#endregion

	#region Events
	public event Action<bool> m_OnEquipedGem;
	public event Action<bool> m_OnRemovedGem;
	public event Action<bool> m_OnEquipedRecipe;
	public event Action<bool> m_OnRemovedRecipe;
	public event Action<bool> m_OnUpgradedGem;
	#endregion

	#region Attributes
	// Raised by JUserProfile (gem / recipe list reloaded) and JVIPInfo (bag limits reloaded):
	// the counts below are taken again on their next read.
	public int HasChangeGemCount;
	public int HasChangeRecipeCount;
	public int HasChangeGemContain;
	public int HasChangeRecipeContain;

	private JCharacter m_pCharacter;

	private JUserProfile m_pProfile;		// profile the counts were taken from
	private int m_nVIP = -1;				// VIP level the limits were taken from

	private int m_nGemCount;
	private int m_nRecipeCount;
	private int m_nMaxGemContain;
	private int m_nMaxRecipeContain;
	#endregion

	private CArtisan()
	{
	}

	#region Properties
	public JCharacter Character
	{
		get { return m_pCharacter; }
	}

	// Gems in the bag (not on a tablet)
	public int GemCount
	{
		get
		{
			CheckProfile();
			if (HasChangeGemCount > 0)
			{
				HasChangeGemCount = 0;
				m_nGemCount = CountInBag(MOBA.EItemType.gem);
			}
			return m_nGemCount;
		}
	}

	// Recipes in the bag (not on a tablet)
	public int RecipeCount
	{
		get
		{
			CheckProfile();
			if (HasChangeRecipeCount > 0)
			{
				HasChangeRecipeCount = 0;
				m_nRecipeCount = CountInBag(MOBA.EItemType.tablet);
			}
			return m_nRecipeCount;
		}
	}

	public int MaxGemContain
	{
		get
		{
			CheckProfile();
			if (HasChangeGemContain > 0)
			{
				HasChangeGemContain = 0;
				JVIPInfo info = GetVIPInfo();
				m_nMaxGemContain = (info != null) ? info.MaxGem : 0;
			}
			return m_nMaxGemContain;
		}
	}

	public int MaxRecipeContain
	{
		get
		{
			CheckProfile();
			if (HasChangeRecipeContain > 0)
			{
				HasChangeRecipeContain = 0;
				JVIPInfo info = GetVIPInfo();
				m_nMaxRecipeContain = (info != null) ? info.MaxRecipe : 0;
			}
			return m_nMaxRecipeContain;
		}
	}
	#endregion

	#region Public methods
	public void SelectCharacter(JCharacter character)
	{
		m_pCharacter = character;
	}

	// Puts a gem of the bag into a free slot (0..4) of the selected hero's tablet
	public void EquipGem(JGem gem, int slot)
	{
		if (gem == null || m_pCharacter == null || slot < 0)
		{
			Raise(m_OnEquipedGem, false);
			return;
		}

		SendAction(EOnlineAction.GemEquip, OnEquipGemComplete, "heroID", m_pCharacter._ID, "gemID", gem._ID, "slot", slot);
	}

	// Takes a gem off the selected hero's tablet back into the bag (the server takes the removing price)
	public void RemoveGem(JGem gem)
	{
		if (gem == null || m_pCharacter == null)
		{
			Raise(m_OnRemovedGem, false);
			return;
		}

		SendAction(EOnlineAction.GemRemove, OnRemoveGemComplete, "heroID", m_pCharacter._ID, "gemID", gem._ID);
	}

	// Puts a recipe of the bag into the recipe slot of the selected hero's tablet
	public void EquipRecipe(JRecipe recipe)
	{
		if (recipe == null || m_pCharacter == null)
		{
			Raise(m_OnEquipedRecipe, false);
			return;
		}

		SendAction(EOnlineAction.RecipeEquip, OnEquipRecipeComplete, "heroID", m_pCharacter._ID, "recipeID", recipe._ID);
	}

	// Takes the recipe off the selected hero's tablet back into the bag
	public void RemoveRecipe(JRecipe recipe)
	{
		if (recipe == null || m_pCharacter == null)
		{
			Raise(m_OnRemovedRecipe, false);
			return;
		}

		SendAction(EOnlineAction.RecipeRemove, OnRemoveRecipeComplete, "heroID", m_pCharacter._ID, "recipeID", recipe._ID);
	}

	// Feeds one gem to another; the server rolls the success and answers profile.m_Data.GemUpgradeRes
	public void UpgradeGem(JGem pickGem, JGem feedGem)
	{
		if (pickGem == null || feedGem == null)
		{
			Raise(m_OnUpgradedGem, false);
			return;
		}

		SendAction(EOnlineAction.GemUpgrade, OnUpgradeGemComplete, "gemID", pickGem._ID, "feedID", feedGem._ID);
	}

	// The caller takes the gem out of JUserProfile and adds its price itself
	public void SellGem(string gemID, Action<bool> callback)
	{
		SendAction(EOnlineAction.GemSell, callback, "gemID", gemID);

		HasChangeGemCount++;
	}

	// The caller takes the recipe out of JUserProfile and adds its price itself
	public void SellRecipe(string recipeID, Action<bool> callback)
	{
		SendAction(EOnlineAction.RecipeSell, callback, "recipeID", recipeID);

		HasChangeRecipeCount++;
	}
	#endregion

	#region Callbacks
	private void OnEquipGemComplete(bool result)
	{
		HasChangeGemCount++;
		Raise(m_OnEquipedGem, result);
	}

	private void OnRemoveGemComplete(bool result)
	{
		HasChangeGemCount++;
		Raise(m_OnRemovedGem, result);
	}

	private void OnEquipRecipeComplete(bool result)
	{
		HasChangeRecipeCount++;
		Raise(m_OnEquipedRecipe, result);
	}

	private void OnRemoveRecipeComplete(bool result)
	{
		HasChangeRecipeCount++;
		Raise(m_OnRemovedRecipe, result);
	}

	private void OnUpgradeGemComplete(bool result)
	{
		HasChangeGemCount++;
		Raise(m_OnUpgradedGem, result);
	}
	#endregion

	#region Private methods
	// Sends one action, its data given as name/value pairs, and flushes the batch to the server
	private void SendAction(EOnlineAction eAction, Action<bool> callback, params object[] nameValues)
	{
		JOnlineAction action = new JOnlineAction();
		action.Action = eAction;
		for (int i = 0; i + 1 < nameValues.Length; i += 2)
		{
			action.Data[(string)nameValues[i]] = nameValues[i + 1];
		}
		JAccount.Instance.AddOnlineAction(action);
		JAccount.Instance.FlushAction(callback);
	}

	private void Raise(Action<bool> handler, bool result)
	{
		if (handler != null)
		{
			handler(result);
		}
	}

	// Another account (or none) since the last read, or another VIP level: take everything again
	private void CheckProfile()
	{
		if (m_pProfile != JUserProfile.Instance)
		{
			m_pProfile = JUserProfile.Instance;
			HasChangeGemCount++;
			HasChangeRecipeCount++;
		}

		int vip = (m_pProfile != null) ? m_pProfile.VIP._VIP : -1;
		if (vip != m_nVIP)
		{
			m_nVIP = vip;
			HasChangeGemContain++;
			HasChangeRecipeContain++;
		}
	}

	private JVIPInfo GetVIPInfo()
	{
		if (m_pProfile == null)
			return null;

		return m_pProfile.VIP.Info;
	}

	private int CountInBag(MOBA.EItemType type)
	{
		if (m_pProfile == null)
			return 0;

		List<JItem> items = new List<JItem>();
		m_pProfile.FilterItemByType(items, type);

		int count = 0;
		for (int i = 0; i < items.Count; i++)
		{
			JItem item = items[i];
			if (item == null)
				continue;

			if (item.Quantity <= 0)
				continue;

			JGem gem = item as JGem;
			if (gem != null && gem.isEquiped)
				continue;

			JRecipe recipe = item as JRecipe;
			if (recipe != null && recipe.isEquiped)
				continue;

			count++;
		}
		return count;
	}
	#endregion
}
