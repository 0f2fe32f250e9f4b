/*
 * Holds the lookup keys for character behaviour text as static string fields, each set to a string
 * identical to its own field name, so code can name a text entry by identifier instead of by
 * literal. Divider comments split the fields into groups, and many keys come in pairs where a base
 * key such as Rest has a sibling ending in Desc. The class has no methods or other state, so
 * nothing depends on call order.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every member is static, so an instance of this class carries no data; callers read the
    /// fields through the type name.
    /// </summary>
    public class StringDB_CharaBeha_Keys
    {
        /// <summary>
        /// Because these fields are static readonly rather than const, their values are read from
        /// this class at run time instead of being copied into each calling assembly, so changing a
        /// value here takes effect without recompiling callers.
        /// </summary>
        public static readonly string AddStr_StopType_Never = "AddStr_StopType_Never";
        public static readonly string AddStr_StopType_Hit = "AddStr_StopType_Hit";
        public static readonly string AddStr_ApplyCharaFlag = "AddStr_ApplyCharaFlag";
        /// <summary>
        /// DisablePower has no Desc partner and sits in the opening group with the AddStr_ keys.
        /// </summary>
        public static readonly string DisablePower = "DisablePower";
        //-------------------------------
        public static readonly string AttackDesc = "AttackDesc";
        public static readonly string Attack = "Attack";
        //-------------------------------
        public static readonly string Shoot = "Shoot";
        public static readonly string ShootExplosion = "ShootExplosion";
        //-------------------------------
        public static readonly string Charge = "Charge";
        //-------------------------------
        public static readonly string Parabola = "Parabola";
        public static readonly string AddBlock = "AddBlock";
        public static readonly string LostBlock = "LostBlock";
        public static readonly string AddRadius = "AddRadius";
        public static readonly string AddBrokenDefStun = "AddBrokenDefStun";
        public static readonly string AddHp = "AddHp";
        public static readonly string AddHpLimit = "AddHpLimit";
        public static readonly string AddEnergy = "AddEnergy";
        //-------------------------------
        public static readonly string Rest = "Rest";
        public static readonly string RestDesc = "RestDesc";
        //-------------------------------
        public static readonly string StopPrepareAction = "StopPrepareAction";
        public static readonly string Struggle = "Struggle";
        public static readonly string StruggleDesc = "StruggleDesc";
        //-------------------------------
        public static readonly string Singing = "Singing";
        public static readonly string SingingDesc = "SingingDesc";
        public static readonly string Chear = "Chear";
        public static readonly string ChearDesc = "ChearDesc";
        /// <summary>
        /// The three PrepareAddDef variants share the single PrepareAddDefDesc key; the Strong and
        /// Blocker forms have no Desc of their own.
        /// </summary>
        public static readonly string PrepareAddDef = "PrepareAddDef";
        public static readonly string PrepareAddDefStrong = "PrepareAddDefStrong";
        public static readonly string PrepareAddDefStrong_Blocker = "PrepareAddDefStrong_Blocker";
        public static readonly string PrepareAddDefDesc = "PrepareAddDefDesc";
        //-------------------------------
        public static readonly string PustuleBomb = "PustuleBomb";
        public static readonly string PustuleBombDesc = "PustuleBombDesc";
        /// <summary>
        /// PustuleBomb, PrepareHeal and PrepareHealCircle each have a Desc key, while Reload does
        /// not.
        /// </summary>
        public static readonly string PrepareHeal = "PrepareHeal";
        public static readonly string PrepareHealDesc = "PrepareHealDesc";
        public static readonly string PrepareHealCircle = "PrepareHealCircle";
        public static readonly string PrepareHealCircleDesc = "PrepareHealCircleDesc";
        public static readonly string Reload = "Reload";
        //-------------------------------
        public static readonly string CursePower = "CursePower";
        public static readonly string CursePowerDesc = "CursePowerDesc";
        public static readonly string CallCurser = "CallCurser";
        public static readonly string CallCurserDesc = "CallCurserDesc";
        public static readonly string Sacrifice = "Sacrifice";
        public static readonly string SacrificeDesc = "SacrificeDesc";
        //-------------------------------
        public static readonly string Dodge = "Dodge";
        public static readonly string DirectSlash = "DirectSlash";
        public static readonly string DirectSlashDesc = "DirectSlashDesc";
        //-------------------------------
        public static readonly string SlimeSpawn = "SlimeSpawn";
        public static readonly string SlimeSpawnDesc = "SlimeSpawnDesc";
        public static readonly string SlimeMomSpawn = "SlimeMomSpawn";
        public static readonly string SlimeMomSpawnDesc = "SlimeMomSpawnDesc";
        public static readonly string SlimeReturnMom = "SlimeReturnMom";
        public static readonly string SlimeReturnMomDesc = "SlimeReturnMomDesc";
        //-------------------------------
        public static readonly string KnightCircleSlash = "KnightCircleSlash";
        public static readonly string KnightDoubleDirectSlash = "KnightDoubleDirectSlash";
        public static readonly string KnightDoubleDirectSlashDesc = "KnightDoubleDirectSlashDesc";
        public static readonly string KnightJudgment = "KnightJudgment";
        public static readonly string KnightJudgmentExecuteDesc = "KnightJudgmentExecuteDesc";
        public static readonly string KnightShieldCircleAtt = "KnightShieldCircleAtt";
        public static readonly string KnightFinalJudgment = "KnightFinalJudgment";
        //-------------------------------
        public static readonly string SelfBomb = "SelfBomb";
        public static readonly string SelfBombDesc = "SelfBombDesc";
        public static readonly string IgniteBurn = "IgniteBurn";
        public static readonly string Landmines = "Landmines";
        public static readonly string LandminesDesc = "LandminesDesc";
        public static readonly string FinalBossCenterAtt = "FinalBossCenterAtt";
        public static readonly string FinalBossCenterAttBig = "FinalBossCenterAttBig";
        public static readonly string FinalBossCenterAttBigDesc = "FinalBossCenterAttBigDesc";
        public static readonly string FinalBossPowerup = "FinalBossPowerup";
        public static readonly string FinalBossPowerupDesc = "FinalBossPowerupDesc";
        public static readonly string FinalBossLevelup = "FinalBossLevelup";
        public static readonly string FinalBossLevelupDesc = "FinalBossLevelupDesc";
        public static readonly string KageBunshin = "KageBunshin";
        public static readonly string KageBunshinDesc = "KageBunshinDesc";
        //-------------------------------
        public static readonly string PowerUp = "PowerUp";
        public static readonly string PowerUpDesc = "PowerUpDesc";
        public static readonly string MagicBall = "MagicBall";
        public static readonly string MagicBallDesc = "MagicBallDesc";
        /// <summary>
        /// MagicBall is the only base key with two description keys, MagicBallDesc and
        /// MagicBallDescSelected; MagicBalls is a separate key with its own Desc.
        /// </summary>
        public static readonly string MagicBallDescSelected = "MagicBallDescSelected";
        public static readonly string MagicBalls = "MagicBalls";
        public static readonly string MagicBallsDesc = "MagicBallsDesc";
        //-------------------------------
        public static readonly string FreezeBomb = "FreezeBomb";
        /// <summary>
        /// Only SpiderEggSpawn in this last group has a Desc key.
        /// </summary>
        public static readonly string ParabolaSplit = "ParabolaSplit";
        public static readonly string MonkSectorAtt = "MonkSectorAtt";
        public static readonly string MonkCleaveAtt = "MonkCleaveAtt";
        public static readonly string JumpAtt = "JumpAtt";
        public static readonly string BerserCircleAtt = "BerserCircleAtt";
        public static readonly string SpiderQueenSector = "SpiderQueenSector";
        public static readonly string SpiderQueenDirect = "SpiderQueenDirect";
        public static readonly string SpiderQueenSpawnEggs = "SpiderQueenSpawnEggs";
        public static readonly string SpiderEggSpawn = "SpiderEggSpawn";
        public static readonly string SpiderEggSpawnDesc = "SpiderEggSpawnDesc";
    }
}
