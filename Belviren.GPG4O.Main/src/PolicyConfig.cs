/*
 * Exposes a fixed set of registry-backed policy settings, mostly boolean switches plus one text
 * value, each read from one of four policy key paths. Every setting object is created once, during
 * static initialization, from a key path and a value name looked up in StringTable. The getters
 * hand out those same fields to every caller. Key paths are built by appending a suffix to the
 * current policies path of Config.Instance, so that singleton must be usable before PolicyConfig
 * is first touched. One getter chooses between two root switches at call time instead of always
 * returning the same field.
 */
using Belviren.Tools;
using Microsoft.Win32;

/// <summary>
/// The field initializers run in textual order on first use of any member. A failure there, for
/// example in Config.Instance or StringTable, surfaces as a TypeInitializationException and leaves
/// the whole class unusable for the rest of the process.
/// </summary>
internal static class PolicyConfig
{
  /// <summary>
  /// Each path method runs once per field here, so every key path is fixed at type initialization.
  /// A later change to RegPathToCurrentPolicies does not move settings that already exist. The
  /// root-key switches are declared in two groups, here and at the end of the list, but the
  /// grouping has no effect on behavior.
  /// </summary>
  private static BoolConfigProperty rootPolicyFlagOne = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951919475), false);
  private static BoolConfigProperty tertiaryPolicyFlagOne = new BoolConfigProperty(string.Empty, PolicyConfig.GetTertiaryPolicyPath(), StringTable.GetString(951919382), false);
  private static BoolConfigProperty tertiaryPolicyFlagTwo = new BoolConfigProperty(string.Empty, PolicyConfig.GetTertiaryPolicyPath(), StringTable.GetString(951919406), false);
  /// <summary>
  /// This is the only text setting. It shares the tertiary key with the two switches above and
  /// passes RegistryValueKind.String, the plain registry string type, with an empty string where
  /// the switches pass false.
  /// </summary>
  private static StringConfigProperty tertiaryPolicyText = new StringConfigProperty(string.Empty, PolicyConfig.GetTertiaryPolicyPath(), StringTable.GetString(951919416), string.Empty, RegistryValueKind.String);
  private static BoolConfigProperty rootPolicyFlagTwo = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951921878), false);
  private static BoolConfigProperty rootPolicyFlagThree = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951921903), false);
  private static BoolConfigProperty denyRuleCreation = new BoolConfigProperty(string.Empty, PolicyConfig.GetSecondaryPolicyPath(), StringTable.GetString(951921912), false);
  private static BoolConfigProperty denyRuleModification = new BoolConfigProperty(string.Empty, PolicyConfig.GetSecondaryPolicyPath(), StringTable.GetString(951921809), false);
  private static BoolConfigProperty denyRuleDeletion = new BoolConfigProperty(string.Empty, PolicyConfig.GetSecondaryPolicyPath(), StringTable.GetString(951921846), false);
  /// <summary>
  /// These eighteen switches under the scoped key differ only in their StringTable value name.
  /// Adding one means a new field here and a matching getter below.
  /// </summary>
  private static BoolConfigProperty scopedFlag01 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921743), false);
  private static BoolConfigProperty scopedFlag02 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921767), false);
  private static BoolConfigProperty scopedFlag03 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921788), false);
  private static BoolConfigProperty scopedFlag04 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921681), false);
  private static BoolConfigProperty denyPublicKeyImport = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921719), false);
  private static BoolConfigProperty denyKeyPairImport = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922112), false);
  private static BoolConfigProperty scopedFlag07 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922136), false);
  private static BoolConfigProperty scopedFlag08 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922161), false);
  private static BoolConfigProperty scopedFlag09 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922057), false);
  private static BoolConfigProperty scopedFlag10 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922085), false);
  private static BoolConfigProperty scopedFlag11 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922111), false);
  private static BoolConfigProperty scopedFlag12 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921992), false);
  private static BoolConfigProperty scopedFlag13 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922016), false);
  private static BoolConfigProperty scopedFlag14 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922046), false);
  private static BoolConfigProperty scopedFlag15 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921943), false);
  private static BoolConfigProperty scopedFlag16 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951921967), false);
  private static BoolConfigProperty scopedFlag17 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922372), false);
  private static BoolConfigProperty scopedFlag18 = new BoolConfigProperty(string.Empty, PolicyConfig.GetScopedPolicyPath(), StringTable.GetString(951922396), false);
  private static BoolConfigProperty rootPolicyFlagFour = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951922417), false);
  /// <summary>
  /// This field has no getter of its own and is reached only through GetEffectiveRootPolicyFlag
  /// when rootPolicyFlagFour converts to false.
  /// </summary>
  private static BoolConfigProperty rootPolicyFallbackFlag = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951922322), false);
  private static BoolConfigProperty rootPolicyAltFlag = new BoolConfigProperty(string.Empty, PolicyConfig.GetRootPolicyPath(), StringTable.GetString(951922359), false);

  /// <summary>
  /// All four path builders share one prefix and differ only in the StringTable suffix; the two
  /// strings are joined as they are, with no separator added.
  /// </summary>
  private static string GetRootPolicyPath()
  {
    return Belviren.GPG4O.Main.Config.Config.Instance.RegPathToCurrentPolicies + StringTable.GetString(951922254);
  }

  private static string GetSecondaryPolicyPath()
  {
    return Belviren.GPG4O.Main.Config.Config.Instance.RegPathToCurrentPolicies + StringTable.GetString(951922270);
  }

  private static string GetScopedPolicyPath()
  {
    return Belviren.GPG4O.Main.Config.Config.Instance.RegPathToCurrentPolicies + StringTable.GetString(951922273);
  }

  private static string GetTertiaryPolicyPath()
  {
    return Belviren.GPG4O.Main.Config.Config.Instance.RegPathToCurrentPolicies + StringTable.GetString(951922290);
  }

  /// <summary>
  /// The getters add no logic of their own and only return the field created at type
  /// initialization; how and when the value is read is up to the property type.
  /// </summary>
  internal static BoolConfigProperty GetRootPolicyFlagOne()
  {
    return PolicyConfig.rootPolicyFlagOne;
  }

  internal static BoolConfigProperty GetTertiaryPolicyFlagOne()
  {
    return PolicyConfig.tertiaryPolicyFlagOne;
  }

  internal static BoolConfigProperty GetTertiaryPolicyFlagTwo()
  {
    return PolicyConfig.tertiaryPolicyFlagTwo;
  }

  internal static StringConfigProperty GetTertiaryPolicyText()
  {
    return PolicyConfig.tertiaryPolicyText;
  }

  internal static BoolConfigProperty GetRootPolicyFlagTwo()
  {
    return PolicyConfig.rootPolicyFlagTwo;
  }

  internal static BoolConfigProperty GetRootPolicyFlagThree()
  {
    return PolicyConfig.rootPolicyFlagThree;
  }

  internal static BoolConfigProperty GetDenyRuleCreation()
  {
    return PolicyConfig.denyRuleCreation;
  }

  internal static BoolConfigProperty GetDenyRuleModification()
  {
    return PolicyConfig.denyRuleModification;
  }

  internal static BoolConfigProperty GetDenyRuleDeletion()
  {
    return PolicyConfig.denyRuleDeletion;
  }

  internal static BoolConfigProperty GetScopedFlag01()
  {
    return PolicyConfig.scopedFlag01;
  }

  internal static BoolConfigProperty GetScopedFlag02()
  {
    return PolicyConfig.scopedFlag02;
  }

  internal static BoolConfigProperty GetScopedFlag03()
  {
    return PolicyConfig.scopedFlag03;
  }

  internal static BoolConfigProperty GetScopedFlag04()
  {
    return PolicyConfig.scopedFlag04;
  }

  internal static BoolConfigProperty GetDenyPublicKeyImport()
  {
    return PolicyConfig.denyPublicKeyImport;
  }

  internal static BoolConfigProperty GetDenyKeyPairImport()
  {
    return PolicyConfig.denyKeyPairImport;
  }

  internal static BoolConfigProperty GetScopedFlag07()
  {
    return PolicyConfig.scopedFlag07;
  }

  internal static BoolConfigProperty GetScopedFlag08()
  {
    return PolicyConfig.scopedFlag08;
  }

  internal static BoolConfigProperty GetScopedFlag09()
  {
    return PolicyConfig.scopedFlag09;
  }

  internal static BoolConfigProperty GetScopedFlag10()
  {
    return PolicyConfig.scopedFlag10;
  }

  internal static BoolConfigProperty GetScopedFlag11()
  {
    return PolicyConfig.scopedFlag11;
  }

  internal static BoolConfigProperty GetScopedFlag12()
  {
    return PolicyConfig.scopedFlag12;
  }

  internal static BoolConfigProperty GetScopedFlag13()
  {
    return PolicyConfig.scopedFlag13;
  }

  internal static BoolConfigProperty GetScopedFlag14()
  {
    return PolicyConfig.scopedFlag14;
  }

  internal static BoolConfigProperty GetScopedFlag15()
  {
    return PolicyConfig.scopedFlag15;
  }

  internal static BoolConfigProperty GetScopedFlag16()
  {
    return PolicyConfig.scopedFlag16;
  }

  internal static BoolConfigProperty GetScopedFlag17()
  {
    return PolicyConfig.scopedFlag17;
  }

  internal static BoolConfigProperty GetScopedFlag18()
  {
    return PolicyConfig.scopedFlag18;
  }

  internal static BoolConfigProperty GetRootPolicyFlagFour()
  {
    return PolicyConfig.rootPolicyFlagFour;
  }

  /// <summary>
  /// Decides afresh on every call which root switch object the caller gets. rootPolicyFlagFour wins
  /// when it converts to true; otherwise rootPolicyFallbackFlag is returned, whatever its own
  /// value.
  /// </summary>
  internal static BoolConfigProperty GetEffectiveRootPolicyFlag()
  {
    // This uses the explicit bool conversion of BoolConfigProperty. Example: if flag four is false
    // and the fallback is true, the fallback is returned and the caller sees true; if flag four is
    // true, flag four itself is returned. A caller that keeps the returned object will not switch
    // over if flag four changes later.
    if (!(bool) PolicyConfig.rootPolicyFlagFour)
      return PolicyConfig.rootPolicyFallbackFlag;
    return PolicyConfig.rootPolicyFlagFour;
  }

  /// <summary>
  /// This is read from the root key like the others but, unlike rootPolicyFlagFour, takes no part
  /// in the fallback choice above.
  /// </summary>
  internal static BoolConfigProperty GetRootPolicyAltFlag()
  {
    return PolicyConfig.rootPolicyAltFlag;
  }
}
