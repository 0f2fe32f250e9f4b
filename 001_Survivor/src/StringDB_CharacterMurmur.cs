/*
 * Defines a localization string database asset for character murmur lines, along with the key
 * names used to look up its entries. The static instance property works in two modes: outside play
 * mode it lazily fetches the asset through the base class's editor loader by name, while during
 * play it returns only what Init last stored. Init therefore has to run before any play-time read,
 * or callers get null. The companion Keys class holds static string fields whose values equal
 * their own names.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// CreateAssetMenu adds an entry under the given menu path in Unity's Assets &gt; Create menu,
    /// and fileName sets the default name of a new asset, which matches databaseName below.
    /// </summary>
    [CreateAssetMenu(fileName = "StringDB_CharacterMurmur", menuName = "DrabeVan/LocalizationStringDB/StringDB_CharacterMurmur")]
    public class StringDB_CharacterMurmur : DrabeVan.LocalizationStringDatabase
    {
        /// <summary>
        /// The editor loader receives this name, so it must match the name under which the base
        /// class finds this asset.
        /// </summary>
        private static string databaseName = "StringDB_CharacterMurmur";
        /// <summary>
        /// The field is static, so every StringDB_CharacterMurmur object shares it; it stays null
        /// until Init runs or the editor branch below loads it.
        /// </summary>
        private static DrabeVan.LocalizationStringDatabase _instance = null;
        public static DrabeVan.LocalizationStringDatabase instance
        {
            get
            {
                // Both conditions must hold. In play mode the loader is never called, even when
                // _instance is null, so a missing Init shows up as a null result. Outside play
                // mode a cached value is reused, and the loader runs again only while _instance is
                // null.
                if (!Application.isPlaying && _instance == null)
                {
                    _instance = DrabeVan.LocalizationStringDatabase.GetStringDBInstanceOnEditor(databaseName);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Init overrides the base class hook and registers this asset as the shared instance; if
        /// several assets of this type call it, the last call wins.
        /// </summary>
        public override void Init()
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Each field's string equals its field name, so the identifier in code and the lookup string
    /// match; renaming one without the other breaks that match.
    /// </summary>
    public class StringDB_CharacterMurmur_Keys
    {
        public static readonly string BigSword_Start = "BigSword_Start";
        public static readonly string BigSword_Powerup = "BigSword_Powerup";
        public static readonly string BigSword_Rest = "BigSword_Rest";
        public static readonly string Challenger_Start = "Challenger_Start";
        public static readonly string Challenger_UnderAtt = "Challenger_UnderAtt";
        public static readonly string Challenger_StartFight = "Challenger_StartFight";
        public static readonly string BigArcher_Start = "BigArcher_Start";
        public static readonly string BigArcher_PowerLineShoot = "BigArcher_PowerLineShoot";
        public static readonly string GreenBro_Start01 = "GreenBro_Start01";
        public static readonly string GreenBro_Start02 = "GreenBro_Start02";
        public static readonly string GreenBro_Start03 = "GreenBro_Start03";
        public static readonly string GreenBro_Heal = "GreenBro_Heal";
        public static readonly string Dissenter_Start = "Dissenter_Start";
        public static readonly string CurseOldMan_Start = "CurseOldMan_Start";
        public static readonly string CurseOldMan_Escapse = "CurseOldMan_Escapse";
        public static readonly string CurseOldMan_Scarifice = "CurseOldMan_Scarifice";
        public static readonly string CurseOldMan_ResumeBullets = "CurseOldMan_ResumeBullets";
        public static readonly string CurseOldMan_CircleAttack = "CurseOldMan_CircleAttack";
        public static readonly string CurseBigMan_Start = "CurseBigMan_Start";
        public static readonly string CurseBigMan_GrowHands = "CurseBigMan_GrowHands";
        public static readonly string CurseBigMan_Melee = "CurseBigMan_Melee";
        public static readonly string Priest_AddStrength = "Priest_AddStrength";
        public static readonly string Priest_Heal = "Priest_Heal";
        public static readonly string EmptyArmor_Start = "EmptyArmor_Start";
        public static readonly string EmptyArmor_PrepareDirectSlash = "EmptyArmor_PrepareDirectSlash";
        public static readonly string EmptyArmor_DirectSlash = "EmptyArmor_DirectSlash";
        public static readonly string Rocketer_Start = "Rocketer_Start";
        public static readonly string HeavyShield_Start = "HeavyShield_Start";
        public static readonly string Hummer_Start = "Hummer_Start";
        public static readonly string Archer_Shoot = "Archer_Shoot";
        public static readonly string Assassin_Start = "Assassin_Start";
        public static readonly string Assassin_FreezeShoot = "Assassin_FreezeShoot";
        public static readonly string Assassin_Melee = "Assassin_Melee";
        public static readonly string Assassin_SecondLevel = "Assassin_SecondLevel";
        public static readonly string Ninja_Start = "Ninja_Start";
        public static readonly string Ninja_KageBunshin = "Ninja_KageBunshin";
        public static readonly string Ninja_ShurikenSupport = "Ninja_ShurikenSupport";
        public static readonly string Ninja_Melee = "Ninja_Melee";
        public static readonly string Wizard_Start = "Wizard_Start";
        public static readonly string Wizard_MagicBalls = "Wizard_MagicBalls";
        public static readonly string Wizard_MagicBlock = "Wizard_MagicBlock";
        public static readonly string Rider_ChargeSlash = "Rider_ChargeSlash";
        public static readonly string Monk_CleaveAttack = "Monk_CleaveAttack";
        public static readonly string Monk_Powerup = "Monk_Powerup";
        public static readonly string JumpFat_JumpAttack = "JumpFat_JumpAttack";
        public static readonly string HumanPriest_LightingWeapon = "HumanPriest_LightingWeapon";
        public static readonly string HumanPriest_Heal = "HumanPriest_Heal";
        public static readonly string Berserket_Powerup = "Berserket_Powerup";
        public static readonly string Berserket_UnderAtt = "Berserket_UnderAtt";
        public static readonly string Knight_Start = "Knight_Start";
        public static readonly string Knight_DirectSlash = "Knight_DirectSlash";
        public static readonly string Knight_ShieldSlashStart = "Knight_ShieldSlashStart";
        public static readonly string Knight_ShieldSlash = "Knight_ShieldSlash";
        public static readonly string Knight_GotoLevelup = "Knight_GotoLevelup";
        public static readonly string Knight_FinalJudgmentStart = "Knight_FinalJudgmentStart";
        public static readonly string Knight_FinalJudgment = "Knight_FinalJudgment";
        public static readonly string Knight_FinalJudgmentAfter = "Knight_FinalJudgmentAfter";
        public static readonly string Beast_DirectAttack = "Beast_DirectAttack";
        public static readonly string Beastmaster_Start = "Beastmaster_Start";
        public static readonly string Beastrmaster_Heal = "Beastrmaster_Heal";
        public static readonly string Beastmaster_CallGo = "Beastmaster_CallGo";
        public static readonly string Beastmaster_Powerup = "Beastmaster_Powerup";
        public static readonly string BeastDog_NeedHeal = "BeastDog_NeedHeal";
        public static readonly string SpiderQueen_Start = "SpiderQueen_Start";
        public static readonly string SpiderQueen_DirectAtt = "SpiderQueen_DirectAtt";
        public static readonly string SpiderQueen_ShootEggs = "SpiderQueen_ShootEggs";
        public static readonly string SpiderQueen_SecondLevelup = "SpiderQueen_SecondLevelup";
    }

}
