using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gem operations all take their arguments as a string-keyed dictionary of string values.
/// </summary>
public class CJewellerController
{
    
    #region Attributes

    private List<CGem> m_plsGem;

    private List<CGemTablet> m_plsGemTablet;

    private List<CGemTabletPiece> m_plsGemTabletPiece;

    #endregion

    #region Methods

    // Use this for initialization
    public CJewellerController()
    {

    }

    // Upgrade a gem
    public void UpgradeGem( Dictionary<String, String> info )
    {
    }

    // Build a gem tablet
    public void BuildGemTablet( Dictionary<String, String> info )
    {
    }

    // Put a gem into a gem padlet
    public void EquipGem( Dictionary<String, String> info )
    {
    }

    /// <summary>
    /// Takes its arguments as string pairs, like the other gem operations.
    /// </summary>
    public void EquipGemTablet( Dictionary<String, String> info )
    {
    }

    // Get skill of gem
    public void GetSkillOfGem( Dictionary<String, String> info )
    {
    }

    // Get skill of gem tablet
    public void GetSkillOfGemTablet( Dictionary<String, String> info )
    {
    }

    // Active gem table
    public void ActiveGemTablet()
    { 
    }

    // Reshuffle skill ability
    public void ReshuffleSkillAbility()
    {
    }

    // Protect skill ability
    public void ProtectSkillAbility()
    { 
    }
    #endregion
}
