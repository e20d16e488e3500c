/*
 * Rebuilds a networked player's stats and renders them as rich-text panels. PlayerStats.SetStats
 * uses reflection over its own public fields. It resets flags and multipliers, then loads base
 * values from the Photon room's custom properties, keyed by the PhotonView id plus the field name.
 * It then applies every owned item from ItemList.Items and adds bonuses that read state from the
 * sibling Player component. For the local player it also builds two text versions:
 * FullPlayerStats, and FullPlayerStats_New, which marks changes against a snapshot kept in
 * OldStats. PoisonShots is a drifting cloud that damages a random nearby enemy on a fixed tick for
 * a few seconds.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Stats live as public fields so that SetStats can find them by name. Item data and room property
/// keys must use the same spelling as the field names, or the values are ignored.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Filled once, on the first SetStats call, with every public instance and static field of this
    /// type, and reused on later calls.
    /// </summary>
    FieldInfo[] Fields;

    #region Keep-up with Xml file
    /// <summary>
    /// Counts owned items whose Rarity is not 999. SetStats recomputes it from zero on every call.
    /// </summary>
    public int ItemsCount;

    /// <summary>
    /// Time of the last text rebuild. A new OldStats snapshot is only taken once more than 5.5
    /// seconds have passed since this time, so quick successive changes are all shown as deltas
    /// against one snapshot.
    /// </summary>
    public float ShowNewStatsTime;
    public Texture ActiveItemTex;
    /// <summary>
    /// A copy of ActiveItemTex scaled three times. It carries the same name so SetStats can tell
    /// when it must be rebuilt.
    /// </summary>
    public RenderTexture ActiveItemTex_Filtered;
    /// <summary>
    /// -1 means no active item. Otherwise it holds the ItemList index of the last owned item with
    /// Rarity 10.
    /// </summary>
    public int CurrentActiveItemID = -1;

    //Stats
    public int Health;
    /// <summary>
    /// Upper bound for Health. SetStats clamps Health into 0..HealthMax after applying items.
    /// </summary>
    public int HealthMax;
    public int Coins;
    public int Bombs;

    public float Damage;
    public float FireRate;
    public float ShotSpeed;
    public float CritChance;

    public float MoveSpeed;
    public float AirControl;
    #endregion

    #region Multipliers
    //Multipliers
    public float DamageMultiplier = 1;
    /// <summary>
    /// Any field whose name contains "Multiplier" is reset to 1 and then multiplied by item values,
    /// not added to. It is applied to its stat only after all additive bonuses.
    /// </summary>
    public float FireRateMultiplier = 1;
    #endregion

    #region Bools
    //Shot Type Abilities
    public bool PiercingShots;
    /// <summary>
    /// Each public bool below is forced to false by SetStats, then set again only from room
    /// properties or owned items, and gets an entry in AbilitiesCount.
    /// </summary>
    public bool SplitShots;
    public bool HomingShots;
    public bool TripleShots;
    public bool DoubleShots;
    public bool RandomShots;
    public bool BuffedShots;
    
    public bool InfinitySword;
    public bool ShortRangePowerShots;
    
    public bool ExplodingShots;
    public bool ShieldedShots;
    public bool StakeLauncher;
    public bool FastShots;
    public bool PlopShots;
    public bool BigShots;

    public bool KillsHeal;
    public bool ExtraHearts;
    public bool MoneyOnHit;
    public bool ProjectileShield;

    //General Abilities

    public bool SuperBombs;

    public bool Map;

    public bool StoreSale;

    public bool GoldenAmulet;

    public bool ExplosiveLove;

    public bool FireFeet;

    public bool Drone_001;
    public bool HomingMissile;
    public bool HomingMissile2;

    public bool ElectricField;
    public bool BombOnHit;
    public bool SpinningMace;
    public bool ExtraJump;

    public bool HoverPack;

    public bool SnowFlakes;
    public bool ExplodeOnKill;
    public bool GatlingGun;
    public bool MagicStick;

    public bool EmitSpikes;
    public bool SpikedBall;
    public bool Grenade;
    public bool SpikyJumpShots;

    public bool GlitchChests;

    public bool Drone_101;
    public bool Drone_113;
    public bool Drone_303;
    public bool MeleeDrone;
    public bool DroneUpgrade;

    public bool KamikazeBomb;

    public bool BurstShots;
    
    public bool JumpShots;
    public bool DeterminedShots;
    public bool ViralInfection;
    public bool SuperMissile;
    public bool BabyMissiles;
    public bool MimicsCurse;
    public bool MissileMadness;
    public bool CritRing;
    public bool LavaBoots;
    public bool BlastingBoots;
    public bool RainbowShots;
    public bool Dash;
    public bool SpikedPendant;
    public bool BoostedJumps;
    public bool LaserCannon;
    public bool HeadPlant;
    public bool LavaEruption;
    public bool SwirlShots;
    public bool MoneyPower;
    public bool TNT;
    public bool Furious;
    public bool ClusterBombs;
    public bool ExtraBombs;
    public bool HookRope;
    public bool WhimsicalStar;
    public bool ElectricShots;
    public bool PoisonShots;
    public bool ExtraShot;
    public bool SafetyBubble;
    public bool MasterKey;
    public bool SplashStomps;
    public bool ExplosiveSplashes;
    public bool ToughCoins;
    public bool Cacophony;
    public bool Masochism;
    public bool GlitchLaser;
    public bool SafetyDuck;
    public bool Multithreading;
    public bool CrazyBombs;
    public bool RandomUpgrade;
    public bool MissileBoots;
    public bool HealthShield;
    public bool HeavyHammer;
    public bool Death;
    public bool ExplosivePooper;
    public bool SomersaultShots;
    public bool IceCube;
    public bool DemonicScepter;
    public bool ElectricGun;
    public bool PlasmaGun;
    #endregion

    /// <summary>
    /// Field name to value snapshot, used to work out the green and red deltas in
    /// FullPlayerStats_New. Image and active-item fields and ItemsCount are left out of it.
    /// </summary>
    Dictionary<string, object> OldStats = new Dictionary<string, object>();
    /// <summary>
    /// Holds a key for every public bool field. The value counts how many owned items define that
    /// field, and it is shown as "xN" when above 1.
    /// </summary>
    public Dictionary<string, int> AbilitiesCount = new Dictionary<string, int>();//Includes only enabled Abilities

    /// <summary>
    /// Rich-text panel without change markers.
    /// </summary>
    public string FullPlayerStats = string.Empty;
    /// <summary>
    /// Same panel with green gains, red losses, newly gained abilities in green and removed ones in
    /// red.
    /// </summary>
    public string FullPlayerStats_New = string.Empty;

    public string CurrentActiveItem = string.Empty;

    /// <summary>
    /// Order matters: snapshot, reset, load base values, apply items, add bonuses, multiply, clamp,
    /// then build the text. Moving the multiplier step earlier would leave the additive bonuses
    /// unscaled. ShowAll brightens the panel and adds the ability list and other players' health.
    /// </summary>
    public void SetStats(bool ShowAll)
    {
        // Runs before ItemList.Items is read below.
        ItemList.SetCorruptItems();

        PhotonView _PhotonView = GetComponent<PhotonView>();

        if (Fields == null)
        {
            Fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);//Get All public instance&static Fields
        }

        // The snapshot is refreshed only when the last rebuild is older than 5.5 s. For example, a
        // rebuild at t=10 followed by another at t=12 still compares against the values captured
        // before t=10.
        if ((Time.time - 5.5f) > ShowNewStatsTime || OldStats == null)
        {
            OldStats.Clear();
            foreach (FieldInfo field in Fields)
            {
                // The same exclusion list is used again for the Hub_Character re-snapshot further
                // down, so the two must stay in step.
                if (field.Name != "Fields" && field.Name != "ActiveItemTex" && field.Name != "CurrentActiveItem" && field.Name != "CurrentActiveItemID" && field.Name != "ActiveItemTex_Filtered" && field.Name != "ItemsCount")
                {
                    OldStats.Add(field.Name, field.GetValue(this));
                }
            }
        }

        //Reset Bool Fields
        foreach (FieldInfo field in Fields)
        {
            // Type is matched by its full name string. Only fields whose declared type is bool are
            // affected, whatever their name.
            if (field.FieldType.ToString() == "System.Boolean")
                field.SetValue(this, false);
        }

        //Reset Multipliers
        foreach (FieldInfo field in Fields)
        {
            // Sets 1f through reflection, so every field whose name contains "Multiplier" must be
            // a float.
            if (field.Name.Contains("Multiplier"))
                field.SetValue(this, 1f);
        }

        //Reset AbilitiesCount
        foreach (FieldInfo field in Fields)
        {
            // Keys are added once and then zeroed. The dictionary therefore keeps a key for every
            // bool field, which the lookups in the text section rely on.
            if (field.FieldType.ToString() == "System.Boolean")
            {
                if (AbilitiesCount.ContainsKey(field.Name) == false)
                    AbilitiesCount.Add(field.Name, 0);

                AbilitiesCount[field.Name] = 0;
            }
        }

        // Active-item state is cleared because it is rederived from the item list below. If no
        // Rarity 10 item is owned, these values stay cleared.
        ActiveItemTex = null;
        CurrentActiveItem = string.Empty;
        CurrentActiveItemID = -1;
        ItemsCount = 0;

        // Collects every field that the room properties or an item set during this call. The
        // ability list and the removed-ability check read from it.
        Dictionary<string, object> Combined_Fields = new Dictionary<string, object>();
        //Load Base Stats
        foreach (FieldInfo field in Fields)
        {
            // Keys look like the view id followed by the field name, for example "1001Damage" for
            // a view with id 1001.
            if (PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + field.Name))
            {
                // Room floats are clamped to 0.25..999, so a stored 0 becomes 0.25.
                if (field.FieldType.ToString() == "System.Single")
                    field.SetValue(this, Mathf.Clamp((float)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + field.Name], 0.25f, 999f));
                // Negative room integers are raised to 0. Positive values pass through unchanged.
                if (field.FieldType.ToString() == "System.Int32")
                {
                    var _int = (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + field.Name];
                    if (_int <= 0)
                    {
                        _int = 0;
                    }
                    field.SetValue(this, _int);
                }
                // Room bools are copied as they are.
                if (field.FieldType.ToString() == "System.Boolean")
                    field.SetValue(this, ((bool)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + field.Name]));

                // Records the value left after clamping, not the raw room value.
                if (Combined_Fields.ContainsKey(field.Name))
                    Combined_Fields[field.Name] = field.GetValue(this);
                else
                    Combined_Fields.Add(field.Name, field.GetValue(this));
            }
        }

        // The item list is stored as a short[] of ItemList indices. Duplicates are applied once
        // each.
        if (PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + "ItemList"))
        {
            // Items are applied in array order, so for bools and the active item the later entry
            // wins.
            foreach (short TempItem_ID in (short[])PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "ItemList"])
            {
                foreach (FieldInfo field in Fields)
                {
                    // An item only affects fields whose exact name it contains as a key.
                    if (ItemList.Items[TempItem_ID].ContainsKey(field.Name))
                    {
                        decimal FieldValue_Decimal = 0;
                        // Only float and bool fields are changed by items. An int key on an item
                        // is recorded in Combined_Fields but does not alter the field.
                        if (field.FieldType.ToString() == "System.Single")
                        {
                            // Decimal is used for the sum to avoid float drift when adding values
                            // such as 0.1 repeatedly.
                            if (!field.Name.Contains("Multiplier"))
                            {
                                FieldValue_Decimal = (decimal)(float)field.GetValue(this) + (decimal)((float)ItemList.Items[TempItem_ID][field.Name]); 
                                // Floor of 0.25. For example, Damage 1.0 plus an item value of
                                // -1.0 gives 0, which is stored as 0.25.
                                if (FieldValue_Decimal <= 0.25m)
                                {
                                    FieldValue_Decimal = 0.25m;
                                }
                                field.SetValue(this, (float)FieldValue_Decimal);
                            }
                            else
                            { 
                                FieldValue_Decimal = (decimal)(float)field.GetValue(this) * (decimal)((float)ItemList.Items[TempItem_ID][field.Name]);
                                // Floor of 0.1. For example, 1 × 0.5 = 0.5, and a further × 0.1
                                // gives 0.05, which is raised to 0.1.
                                if (FieldValue_Decimal <= 0.1m)
                                {
                                    FieldValue_Decimal = 0.1m;
                                }
                                field.SetValue(this, (float)FieldValue_Decimal);
                            }
                        }

                        if (field.FieldType.ToString() == "System.Boolean")
                        {
                            // The flag takes the item's value, which can be false. A later item
                            // that defines the same key overwrites an earlier one.
                            field.SetValue(this, (bool)ItemList.Items[TempItem_ID][field.Name]);

                            // Counts every item defining the key, whether its value is true or
                            // false.
                            AbilitiesCount[field.Name] += 1;

                        }

                        if (Combined_Fields.ContainsKey(field.Name)) //Overwrite Shared with item value
                            Combined_Fields[field.Name] = field.GetValue(this);
                        else
                            Combined_Fields.Add(field.Name, field.GetValue(this));
                    }
                }

                // Rarity 10 marks the item that supplies the active-item icon and id.
                if ((int)ItemList.Items[TempItem_ID]["Rarity"] == 10)
                {
                    ActiveItemTex = (Texture)ItemList.Items[TempItem_ID]["IconTex"];
                    CurrentActiveItem = (string)ItemList.Items[TempItem_ID]["Icon"];
                    CurrentActiveItemID = TempItem_ID;
                }

                // Items with Rarity 999 are skipped in ItemsCount but still apply their stats.
                if ((int)ItemList.Items[TempItem_ID]["Rarity"] !=999)
                {
                    ItemsCount += 1;
                }
            }
        }

        Player _Player = GetComponent<Player>();

        if (Masochism)
        {
            // The bonus grows as health drops. For example, Health 1 of 4 gives Lerp(1, 0, 0.25) =
            // 0.75, so FireRate rises by 1.125. At full health it adds 0.
            FireRate += 1.5f * Mathf.Lerp(1, 0, Mathf.Clamp01((float)Health / (float)HealthMax));
        }

        if (CritRing)
        {
            FireRate += _Player.CritRing_FireRateScale;
        }

        // Each stack adds a flat 0.25 before the multiplier.
        Damage += _Player.FuriousStacks * 0.25f;
        Damage += _Player.ToughCoinsStacks * 0.25f;

        if (MoneyPower)
        {
            // Scales linearly up to 100 coins and is rounded to two decimals. For example, 37
            // coins gives 0.74, and 100 or more gives 2.
            Damage += Mathf.Round(2 * Mathf.Clamp01((float)Coins / 100) * 100) / 100;
        }

        // Matches exact strings on Player.RandomUpgradeWhat. Any other text adds nothing.
        if (RandomUpgrade)
        {
            if (_Player.RandomUpgradeWhat == "Damage Up")
            {
                Damage += 0.5f;
            }
            
            if (_Player.RandomUpgradeWhat == "FireRate Up")
            {
                FireRate += 0.5f;
            }
            
            if (_Player.RandomUpgradeWhat == "MoveSpeed Up")
            {
                MoveSpeed += 5f;
            }
            
            if (_Player.RandomUpgradeWhat == "CritChance Up")
            {
                CritChance += 30f;
            }
            
            if (_Player.RandomUpgradeWhat == "ShotSpeed Up")
            {
                ShotSpeed += 0.5f;
            }

            // Adds all five single bonuses at once.
            if (_Player.RandomUpgradeWhat == "All Stats Up!")
            {
                Damage += 0.5f;
                FireRate += 0.5f;
                MoveSpeed += 5f;
                CritChance += 30f;
                ShotSpeed += 0.5f;
            }
        }

        // Runs after all additive bonuses, so they are scaled too. For example, Damage 3 + 0.5
        // with DamageMultiplier 1.5 gives 5.25.
        Damage *= DamageMultiplier;
        FireRate *= FireRateMultiplier;
        // Health is clamped after items, so an item that lowers HealthMax also trims current
        // Health.
        Health = Mathf.RoundToInt(Mathf.Clamp(Health, 0, HealthMax));//Clamp Health

        // Only the local player's view gets the debug values, and they replace the computed ones.
        if (_PhotonView.isMine)
        {
            if (MainNetwork.DebugSuperStrong)
            {
                Damage = (20);
                FireRate = (20);
                ShotSpeed = (20);
            }
        }

        if (ActiveItemTex != null)
        {
            // The scaled copy is rebuilt only when the active item's texture name changes. The old
            // RenderTexture is destroyed first so it is not left allocated.
            if (ActiveItemTex_Filtered == null || ActiveItemTex_Filtered.name != ActiveItemTex.name)
            {
                Destroy(ActiveItemTex_Filtered);
                // Three times the source size with a 24-bit depth buffer. Blit copies and scales
                // the icon into it.
                ActiveItemTex_Filtered = new RenderTexture(Mathf.RoundToInt(ActiveItemTex.width * 3), Mathf.RoundToInt(ActiveItemTex.height * 3), 24, RenderTextureFormat.Default);
                ActiveItemTex_Filtered.name = ActiveItemTex.name;
                Graphics.Blit(ActiveItemTex, ActiveItemTex_Filtered);
            }
        }


        // During Hub_Character customization the snapshot is retaken after the new values are in
        // place, so FullPlayerStats_New shows no deltas there.
        if (MainNetwork.DoCustomize != null && MainNetwork.DoCustomizeWhat == "Hub_Character")
        {
            OldStats.Clear();
            foreach (FieldInfo field in Fields)
            {
                if (field.Name != "Fields" && field.Name != "ActiveItemTex" && field.Name != "CurrentActiveItem" && field.Name != "CurrentActiveItemID" && field.Name != "ActiveItemTex_Filtered" && field.Name != "ItemsCount")
                {
                    OldStats.Add(field.Name, field.GetValue(this));
                }
            }
        }

        // Text is built only for the local view, and only once a snapshot containing Coins exists.
        if (_PhotonView.isMine && OldStats.ContainsKey("Coins"))
        {
            FullPlayerStats = "<color=#" + ColorUtility.ToHtmlStringRGB(GetComponent<Player>()._Color) + "><size=30>" + gameObject.name + "</size></color>";
            FullPlayerStats_New = "<color=#" + ColorUtility.ToHtmlStringRGB(GetComponent<Player>()._Color) + "><size=30>" + gameObject.name + "</size></color>";

            FullPlayerStats += "<color=#9C9C9CB8><size=25> Stats</size></color>";
            FullPlayerStats_New += "<color=#9C9C9CB8><size=25> Stats</size></color>";

            FullPlayerStats += "\n\n\n\n";
            FullPlayerStats_New += "\n\n\n\n";

            // ShowAll picks the brighter colour set. The same tags are added to both strings so
            // they keep the same layout.
            if (ShowAll == false)
            {
                FullPlayerStats += "<color=#808080B8><size=27>";
                FullPlayerStats_New += "<color=#808080B8><size=27>";
            }
            else
            {
                FullPlayerStats += "<color=#D0D0D0B8><size=27>";
                FullPlayerStats_New += "<color=#D0D0D0B8><size=27>";
            }

            // Health is drawn as one ® per point, filled for current health and dark for missing
            // points up to HealthMax.
            FullPlayerStats += "\n<size=33>Health: ";
            FullPlayerStats_New += "\n<size=33>Health: ";

            if (ShowAll == false)
            {
                FullPlayerStats += "<color=#DD0000B8>";
                FullPlayerStats_New += "<color=#DD0000B8>";
            }
            else
            {
                FullPlayerStats += "<color=#FF0000C9>";
                FullPlayerStats_New += "<color=#FF0000C9>";
            }
            for (int i = 0; i < Health; i++)
            {
                FullPlayerStats += "®";
                FullPlayerStats_New += "®";
            }
            for (int i = 0; i < HealthMax - Health; i++)
            {
                FullPlayerStats += "<color=#130909ED>®</color>";
                FullPlayerStats_New += "<color=#130909ED>®</color>";
            }
            FullPlayerStats += "</color></size>";
            FullPlayerStats_New += "</color></size>";



            FullPlayerStats += "\nCoins: "+ Coins.ToString();
            FullPlayerStats_New += "\nCoins: " + Coins.ToString();
            // Coin and bomb deltas are whole numbers. A gain gets a "+" prefix, while a negative
            // number already carries its own minus sign.
            if ((Coins - (int)OldStats["Coins"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Coins - (int)OldStats["Coins"]).ToString() + "</color>";
            }
            if ((Coins - (int)OldStats["Coins"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Coins - (int)OldStats["Coins"]).ToString() + "</color>";
            }

            FullPlayerStats += "\nBombs: " + Bombs.ToString();
            FullPlayerStats_New += "\nBombs: " + Bombs.ToString();
            if (((int)Bombs - (int)OldStats["Bombs"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + ((int)Bombs - (int)OldStats["Bombs"]).ToString() + "</color>";
            }
            if (((int)Bombs - (int)OldStats["Bombs"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + ((int)Bombs - (int)OldStats["Bombs"]).ToString() + "</color>";
            }

            // The multiplier is shown rounded to two decimals. Its effect is already included in
            // the Damage value printed before it.
            FullPlayerStats += "\nDamage: " + Damage.ToString();
            FullPlayerStats_New += "\nDamage: " + Damage.ToString();
            if (DamageMultiplier != 1f)
            {
                FullPlayerStats += " (x" + (Mathf.Round(DamageMultiplier * 100f) / 100f).ToString() + ")";
                FullPlayerStats_New += " (x" + (Mathf.Round(DamageMultiplier * 100f) / 100f).ToString() + ")";
            }
            // Float deltas are rounded to five decimals. For example, Damage 3.5 against a
            // snapshot of 3 shows "+0.5".
            if ((Damage - (float)OldStats["Damage"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((Damage*100000) - ((float)OldStats["Damage"]*100000)) / 100000).ToString() + "</color>";
            }
            if ((Damage - (float)OldStats["Damage"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((Damage*100000) - ((float)OldStats["Damage"]*100000)) / 100000).ToString() + "</color>";
            }
            
            FullPlayerStats += "\nFireRate: " + FireRate.ToString();
            FullPlayerStats_New += "\nFireRate: " + FireRate.ToString();
            if (FireRateMultiplier != 1f)
            {
                FullPlayerStats += " (x" + (Mathf.Round(FireRateMultiplier * 100f) / 100f).ToString() + ")";
                FullPlayerStats_New += " (x" + (Mathf.Round(FireRateMultiplier * 100f) / 100f).ToString() + ")";
            }
            if ((FireRate - (float)OldStats["FireRate"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((FireRate * 100000) - ((float)OldStats["FireRate"] * 100000)) / 100000).ToString() + "</color>";
            }
            if ((FireRate - (float)OldStats["FireRate"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((FireRate * 100000) - ((float)OldStats["FireRate"] * 100000)) / 100000).ToString() + "</color>";
            }

            FullPlayerStats += "\nShotSpeed: " + ShotSpeed.ToString();
            FullPlayerStats_New += "\nShotSpeed: " + ShotSpeed.ToString();
            if ((ShotSpeed - (float)OldStats["ShotSpeed"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((ShotSpeed*100000) - ((float)OldStats["ShotSpeed"]*100000)) / 100000).ToString() + "</color>";
            }
            if ((ShotSpeed - (float)OldStats["ShotSpeed"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((ShotSpeed*100000) - ((float)OldStats["ShotSpeed"]*100000)) / 100000).ToString() + "</color>";
            }

            // CritChance is displayed clamped to 0..100%, while its delta uses the unclamped
            // values.
            FullPlayerStats += "\nCritChance: " + Mathf.Clamp(CritChance, 0f, 100f).ToString() + "%";
            FullPlayerStats_New += "\nCritChance: " + Mathf.Clamp(CritChance, 0f, 100f).ToString() + "%";
            if ((CritChance - (float)OldStats["CritChance"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((CritChance*100000) - ((float)OldStats["CritChance"]*100000)) / 100000).ToString() + "</color>";
            }
            if ((CritChance - (float)OldStats["CritChance"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((CritChance*100000) - ((float)OldStats["CritChance"]*100000)) / 100000).ToString() + "</color>";
            }

            FullPlayerStats += "\nMoveSpeed: " + MoveSpeed.ToString();
            FullPlayerStats_New += "\nMoveSpeed: " + MoveSpeed.ToString();
            if ((MoveSpeed - (float)OldStats["MoveSpeed"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((MoveSpeed*100000) - ((float)OldStats["MoveSpeed"]*100000)) / 100000).ToString() + "</color>";
            }
            if ((MoveSpeed - (float)OldStats["MoveSpeed"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((MoveSpeed*100000) - ((float)OldStats["MoveSpeed"]*100000)) / 100000).ToString() + "</color>";
            }

            FullPlayerStats += "\nAirControl: " + AirControl.ToString();
            FullPlayerStats_New += "\nAirControl: " + AirControl.ToString();
            if ((AirControl - (float)OldStats["AirControl"]) > 0f)
            {
                FullPlayerStats_New += "<color=#00CC00FF> +" + (Mathf.Round((AirControl*100000) - ((float)OldStats["AirControl"]*100000)) / 100000).ToString() + "</color>";
            }
            if ((AirControl - (float)OldStats["AirControl"]) < 0f)
            {
                FullPlayerStats_New += "<color=#CC0000FF> " + (Mathf.Round((AirControl*100000) - ((float)OldStats["AirControl"]*100000)) / 100000).ToString() + "</color>";
            }
            FullPlayerStats += "</size></color>";
            FullPlayerStats_New += "</size></color>";

            // The ability list and other players' health appear only when ShowAll is true.
            if (ShowAll == true)
            {
                FullPlayerStats += "<color=#D2D2D2B8><size=25>";
                FullPlayerStats_New += "<color=#D2D2D2B8><size=25>";

                //New ones to the Current list
                foreach (KeyValuePair<string, object> entry in Combined_Fields)//Running through: "Current ones that the user has that was not in the Last from the user" and adding them in color
                {
                    // Every bool entry in Combined_Fields is listed in FullPlayerStats, whatever
                    // its value.
                    if (entry.Value.GetType().ToString() == "System.Boolean")
                    {
                        FullPlayerStats += "\n";
                        FullPlayerStats += "+ " + entry.Key;
                        // Present for every bool key because of the reset loop above.
                        if (AbilitiesCount[entry.Key] > 1)
                        {
                            FullPlayerStats += " x" + AbilitiesCount[entry.Key].ToString();
                        }

                        // An unchanged flag is listed in normal colour in FullPlayerStats_New.
                        if ((bool)OldStats[entry.Key] == (bool)entry.Value)//If the users current get has that ability in common with last sent from the user, add the ability as normal color
                        {
                            FullPlayerStats_New += "\n";
                            FullPlayerStats_New += "+ " + entry.Key;

                            if (AbilitiesCount[entry.Key] > 1)
                            {
                                FullPlayerStats_New += " x" + AbilitiesCount[entry.Key].ToString();
                            }
                        }
                        else//If The Current Get has an ability that the last get does not and is enabled, add the ability in its own color
                        {
                            // A flag that went from false to true is listed in green. One that
                            // went from true to false is not listed here.
                            if ((bool)OldStats[entry.Key] == false && (bool)entry.Value == true)
                            {
                                FullPlayerStats_New += "\n";
                                FullPlayerStats_New += "<color=#00CC00FF><size=25>";
                                FullPlayerStats_New += "+ " + entry.Key;

                                if (AbilitiesCount[entry.Key] > 1)
                                {
                                    FullPlayerStats_New += " x" + AbilitiesCount[entry.Key].ToString();
                                }

                                FullPlayerStats_New += "</size></color>";
                            }
                        }
                    }
                }

                FullPlayerStats += "</size></color>";
                FullPlayerStats_New += "</size></color>";

                //Removed ones from the Old list
                if (OldStats != null)
                {
                    // Lists in red the flags that were true in the snapshot and that neither room
                    // properties nor items set on this call.
                    foreach (KeyValuePair<string, object> entry in OldStats)//Running through: "Last ones that the user had that are not in the current active list"
                    {
                        if (entry.Value.GetType().ToString() == "System.Boolean" && (bool)entry.Value == true && Combined_Fields.ContainsKey(entry.Key) != true)
                        {
                            FullPlayerStats_New += "\n";
                            FullPlayerStats_New += "<color=#CC0000FF><size=25>";
                            FullPlayerStats_New += "- " + entry.Key;
                            FullPlayerStats_New += "</size></color>";
                        }
                    }
                }
                FullPlayerStats += "\n\n";
                FullPlayerStats_New += "\n\n";

                // Other players' health is read from their own PlayerStats, as set by their most
                // recent SetStats.
                foreach (MyFunctions.PlayerComponents _PlayerComponents in MainNetwork.PlayersComponents)
                {
                    // The local player is skipped, since its health bar is already at the top.
                    if (!_PlayerComponents._PhotonView.isMine)
                    {
                        FullPlayerStats += "\n<size=33><color=#" + ColorUtility.ToHtmlStringRGB(_PlayerComponents._Player._Color) + ">" + _PlayerComponents._Transform.gameObject.name + ": </color>";
                        FullPlayerStats_New += "\n<size=33><color=#" + ColorUtility.ToHtmlStringRGB(_PlayerComponents._Player._Color) + ">" + _PlayerComponents._Transform.gameObject.name + ": </color>";
                        

                        FullPlayerStats += "<color=#FF0000C9>";
                        FullPlayerStats_New += "<color=#FF0000C9>";

                        for (int i2 = 0; i2 < _PlayerComponents._Player._PlayerStats.Health; i2++)
                        {
                            FullPlayerStats += "®";
                            FullPlayerStats_New += "®";
                        }
                        for (int i3 = 0; i3 < _PlayerComponents._Player._PlayerStats.HealthMax - _PlayerComponents._Player._PlayerStats.Health; i3++)
                        {
                            FullPlayerStats += "<color=#130909ED>®</color>";
                            FullPlayerStats_New += "<color=#130909ED>®</color>";
                        }

                        FullPlayerStats += "</color></size>";
                        FullPlayerStats_New += "</color></size>";
                    }
                }
            }
            // Starts a new 5.5 s window for the snapshot check at the start of the next call.
            ShowNewStatsTime = Time.time;
            IngameGui.PlayerStats_Rect.width = -1;
        }
    }
}
