/*
 * Owns every character: it instantiates them, files each into the hero or enemy camp and a master
 * list, and runs per-round reset and flag passes over a camp, skipping inactive characters. Init
 * must run first, as creation reads the stored GamePlayController; it places the hero on the
 * center tile and loads hit points and equipment from the start setting for a new game or from
 * saved progress otherwise. Dead enemies leave in two steps: freed and parked in a pending list,
 * then destroyed once each reports isPrepareDestroy. The enemy camp's list order is the AI action
 * order.
 */
using System;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Survivor{
    public class CharacterBaseController : MonoBehaviour{
        /// <summary>
        /// Holds heroes, enemies and any character that is neither; Free walks only this list.
        /// </summary>
        public List<CharacterBase> allCharacters = new List<CharacterBase>();
        /// <summary>
        /// GetHero treats the first entry here as the hero.
        /// </summary>
        public CampGroup heroCamp = new CampGroup(GameTags.Hero);
        public CampGroup enemyCamp = new CampGroup(GameTags.Enemy);
        /// <summary>
        /// Characters already freed and taken out of the lists, waiting until their
        /// isPrepareDestroy flag lets DestroyPreDestroyCharacters destroy their objects.
        /// </summary>
        private List<CharacterBase> preDestroyCharacters = new List<CharacterBase>();

        private GamePlayController gamePlayCtrl;
        private List<CharacterBase> aiTempLastOrder;    // 강제로, AI 행동 순서를 지정. ResetAIOrder 를 통해, 일반적인 순서로 변경 가능

        public void Init(GamePlayController gamePlayCtrl, TileController tileCtrl, CardController cardCtrl, GameProgress gp, StartCharacterSetting characterSetting){
            // Must be stored before CreateCharacter below, which reads gamePlayCtrl.arenaInfo and
            // passes the controller to the character's AI.
            this.gamePlayCtrl = gamePlayCtrl;
            
            var heroTile = tileCtrl.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            var heroPrefab = characterSetting.prefab;
            var hero = this.CreateCharacter(heroPrefab, heroTile);
            
            // 게임 상황에 따라, 세팅 조정
            if(gp.status == GameProgressStatus.New){
                hero.SetHp(characterSetting.hp);
                hero.SetHpMax(characterSetting.hpMax);
                LoadEquipmentsFromCharacterSetting(hero, characterSetting);
            }else{
                // 새 게임 최초가 아니라 이어나가는 경우, gp의 파라미터를 따른다.
                hero.SetHp(gp.hp);
                hero.SetHpMax(gp.hpMax);
                LoadEquipmentsFromGameProgress(cardCtrl, hero, gp);
            }
            
            hero.UpdateHpViews(hero.hp);        // 최신 히어로 hp를 보여주기.
        }
        /// <summary>
        /// A null equipment entry leaves that hand's slot as the character created it. When the
        /// use-info flag is set, the setting's info object gets the item's name as its key before
        /// the Card is built, so that object is changed in place; otherwise the Card gets null
        /// info.
        /// </summary>
        private void LoadEquipmentsFromCharacterSetting(CharacterBase characterBase, StartCharacterSetting characterSetting){
            
            // 웨폰 데이터 할당 : 왼손
            var itemData = characterSetting.leftEquipment;
            if(itemData != null){
                CharacterEquipment equipment = characterBase.GetEquipment(CardAttackColor.Left);
                
                if(characterSetting.isUseLeftInfo){
                    characterSetting.leftInfo.key = itemData.name;
                    var newCardInfo = new Card(itemData, characterSetting.leftInfo);
                    equipment.SetCard(newCardInfo);
                }else{
                    var newCardInfo = new Card(itemData, null);
                    equipment.SetCard(newCardInfo);
                }
            }

            // 웨폰 데이터 할당 : 오른손
            itemData = characterSetting.rightEquipment;
            if(itemData != null){
                CharacterEquipment equipment = characterBase.GetEquipment(CardAttackColor.Right);
                
                if(characterSetting.isUseRightInfo){
                    characterSetting.rightInfo.key = itemData.name;
                    var newCardInfo = new Card(itemData, characterSetting.rightInfo);
                    equipment.SetCard(newCardInfo);
                }else{
                    var newCardInfo = new Card(itemData, null);
                    equipment.SetCard(newCardInfo);
                }
            }
        }
        /// <summary>
        /// Saved card i goes into GetEquipment(i); slots the character cannot return and empty
        /// saved entries are skipped, so those slots keep what they had.
        /// </summary>
        private void LoadEquipmentsFromGameProgress(CardController cardCtrl, CharacterBase characterBase, GameProgress gp){
            var equipmentCards = gp.GetEquipmentCardsFromDB(cardCtrl.itemDB);
              // 저장된 장비 카드 수만큼 반복
            for (int i = 0; i < equipmentCards.Length; i++)
            {
                var equipment = characterBase.GetEquipment(i);
                // 장비를 참조할 수 없으면, 반복문 건너뜀
                if(equipment == null){
                    continue;
                }
                
                // 장착되지 않으면(null), 반복문 건너뜀
                var equipmentCard = equipmentCards[i];
                if (equipmentCard == null){
                    continue;
                }

                equipment.SetCard(equipmentCard);
            }
        }

        /// <summary>
        /// Calls Free on each character and empties the lists, but destroys no game objects and
        /// leaves the pending-destroy list as it is.
        /// </summary>
        public void Free(){
            // 전체 캐릭터들의 해제
            foreach(var chara in allCharacters){
                chara.Free();
            }

            // 그룹에 속해 있던 캐릭터 해제
            heroCamp.characters.Clear();
            enemyCamp.characters.Clear();
            
            // 관리하던 캐릭터 목록 초기화
            allCharacters.Clear();
        }

        /// <summary>
        /// Returns null when the hero camp is empty.
        /// </summary>
        public CharacterBase GetHero(){
            if(heroCamp.characters.Count > 0){
                return heroCamp.characters[0];
            }
            return null;
        }

        /// <summary>
        /// Heroes are updated before enemies.
        /// </summary>
        public void UpdateAllCharacterFlags(VisualActionsCommand visualActCmd = null){
            UpdateCharacterFlags(heroCamp, visualActCmd);
            UpdateCharacterFlags(enemyCamp, visualActCmd);
        }
        private void UpdateCharacterFlags(CampGroup campGroup, VisualActionsCommand visualActCmd = null){
            for(int i = 0; i < campGroup.characters.Count; i++){
                CharacterBase character = campGroup.characters[i];
                
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                // visual cmd가 null이면, 그냥 업뎃하기
                if(visualActCmd == null){
                    character.UpdateFlagViews();
                }else{
                    // Queues the refresh as a coroutine step with a short wait instead of running
                    // it now; character is declared inside the loop, so each queued action updates
                    // its own character.
                    visualActCmd.Add(CoroutineExtension.YieldAction(()=>
                    {
                        character.UpdateFlagViews();
                    }), 0, CommandWaitRate.Short);
                }
            }
        }

        /// <summary>
        /// Unity names instantiated copies with a clone suffix, so the name is reset to the
        /// prefab's. The prefab must carry a CharacterBase component; a character that is neither
        /// hero nor enemy goes only into allCharacters.
        /// </summary>
        public CharacterBase CreateCharacter(GameObject prefab, TileUnit tile, bool isSpawn = false){
            // 신규 캐릭터 생성
            var charaObj = Instantiate(prefab, this.transform);
            var characterBase = charaObj.GetComponent<CharacterBase>();
            charaObj.name = prefab.name;

            // 캐릭터 초기화
            characterBase.Init(tile, gamePlayCtrl.arenaInfo.keepInfo.difficultyLevel);

            // CharacterAI의 초기화
            characterBase.InitAI(this.gamePlayCtrl, isSpawn);
                
            // 적/아군에 따라, 분류.
            if(characterBase.IsHero()){
                this.heroCamp.characters.Add(characterBase);
            }else if(characterBase.IsEnemy()){
                this.enemyCamp.characters.Add(characterBase);
            }
            this.allCharacters.Add(characterBase);
            return characterBase;
        }

        public void RemoveDeadCharactersFromCampGroupsWithoutHero(){
            // Walks backward so RemoveAt does not shift unvisited entries. A character is dropped
            // only when it is outside the hero camp, inactive and dead, so the hero is never
            // removed here.
            for(int i = this.allCharacters.Count-1; i >= 0; i--){
                var character = this.allCharacters[i];
                                
                // 사라진 예정인, 캐릭터라면
                if(!this.heroCamp.characters.Contains(character) && !character.isActive && character.isDead){
                    this.allCharacters.RemoveAt(i);
                    if(character != null && this.enemyCamp.characters.Contains(character)){
                        this.enemyCamp.characters.Remove(character);
                    }
                    // Freed now but destroyed later through the pending list.
                    character.Free();
                    this.preDestroyCharacters.Add(character);
                }
            }
        }
        public void DestroyPreDestroyCharacters(){
            // Walks backward for the same RemoveAt reason. Entries that compare equal to null, as
            // Unity objects do once destroyed, are dropped; entries not yet flagged
            // isPrepareDestroy stay for a later call.
            for(int i = this.preDestroyCharacters.Count-1; i >=0; i--){
                var chara = this.preDestroyCharacters[i];
                if(chara == null){
                    this.preDestroyCharacters.RemoveAt(i);
                    continue;
                }
                if(chara.isPrepareDestroy){
                    Destroy(chara.gameObject);
                    this.preDestroyCharacters.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Destroys every pending character regardless of isPrepareDestroy, then empties the list.
        /// </summary>
        public void DestroyAllPreDestroyCharacters(){
            foreach(var chara in this.preDestroyCharacters){
                if(chara == null) continue;
                Destroy(chara.gameObject);
            }
            this.preDestroyCharacters.Clear();
        }

        // 캐릭터들의 타일 위치에 따른 플래그들을 얻어, ShowSymbolTextInfos에 정보 저장
        public void UpdateAllCharaFlagsOfTile(ref ShowSymbolTextInfos symbolInfos){
            // Fills symbolInfos through ref, heroes first, then enemies, skipping inactive
            // characters.
            UpdateCharaFlagsOfTile(ref symbolInfos, this.heroCamp);
            UpdateCharaFlagsOfTile(ref symbolInfos, this.enemyCamp);
        }
        private void UpdateCharaFlagsOfTile(ref ShowSymbolTextInfos symbolInfos, CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.UpdateCharacterFlagsByLocationTile(ref symbolInfos);
            }
        }

        /// <summary>
        /// For each active character, in order: clear action-done, reset both equipment slots with
        /// changes locked when the character has DisableChangeEquipments, reset animation, drop
        /// block unless isKeepBlock, then apply flags and refresh visuals. Block loss is queued as
        /// a visual only when the cleared value was above zero.
        /// </summary>
        public void ResetInfoOfFightOnRoundEnter(ref ShowSymbolTextInfos symbolInfos, CampGroup campGroup, bool isKeepBlock, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem){
            
            var targetChara = (CharacterBase) null;
            // Counts active characters so LastOne applies only to a sole survivor; for example,
            // three enemies with two inactive give activeCnt 1 and targetChara set to the
            // remaining one.
            var activeCnt = 0;

            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;
                
                targetChara = character;
                activeCnt++;
                
                character.ResetIsActionDone();     // 행동한 여부 초기화
                var isForceDisableChange = character.usingCharaFlags.HasFlag(CharacterFlagType.DisableChangeEquipments);
                character.ResetEquipmentsPerRound(isForceDisableChange); // 사용불가 초기화: 라이트 + 레프트 아이템
                character.ResetAnimation();
                
                if(!isKeepBlock){
                    var bValue = character.ClearBlockValue();     // block의 스텍은 소멸
                    if(bValue > 0)
                        visualCmd.Add(exeSystem.PlayLoseBlock(character, bValue));
                }
                // Runs whether or not block was cleared, so the shown number matches blockValue
                // either way.
                character.UpdateBlockNum(character.blockValue);
                
                // characterFlags의 정보를 기준으로, symbols을 추가하기
                character.AddBornWithCharacterFlags(ref symbolInfos);

                // 턴이 종료 됨을 알리기.
                character.usingCharaFlags.UpdateOnRoundEnter(ref symbolInfos, visualCmd, exeSystem);

                // updateFlagViews로, characterFlags와 연동되는 시각적 요소를 보여주기.
                character.UpdateFlagViews();

                // 최종적으로 ... 캐릭터 비주얼 리셋하기
                character.ResetVisual();
            }

            // 캐릭터가 1명인 경우에는, LastOne 적용하기
            if(targetChara != null && activeCnt == 1){
                targetChara.AddLastOneWithCharacterFlags(ref symbolInfos);
                targetChara.UpdateFlagViews();
            }
        }
        /// <summary>
        /// Same skip-inactive loop as the others, handing the player-round-enter step to each
        /// character's flag collection.
        /// </summary>
        public void UpdateCharacterFlagsOnPlayerRoundEnter(ref ShowSymbolTextInfos symbolInfos, CampGroup campGroup, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.usingCharaFlags.UpdateOnPlayerRoundEnter(ref symbolInfos, visualCmd, exeSystem);
            }
        }
        /// <summary>
        /// Unlike the round-enter reset, this passes no lock flag to ResetEquipmentsPerRound and
        /// leaves block and flags untouched.
        /// </summary>
        public void ResetInfoOfFightOnRoundExit(CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.ResetIsActionDone();     // 행동한 여부 초기화
                character.ResetEquipmentsPerRound(); // 사용불가 초기화: 라이트 + 레프트 아이템
                character.ResetVisual();
            }
        }
        public void UpdateCharacterFlagsOnRoundExit(CampGroup campGroup, ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                // 턴이 종료 됨을 알리기.
                character.usingCharaFlags.UpdateOnRoundExit(ref symbolInfos, visualCmd, exeSystem);
                character.UpdateFlagViews();
            }
        }

        public void UpdateCharacterFlagsOnPlayerRoundExit(ref ShowSymbolTextInfos symbolInfos, CampGroup campGroup, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.usingCharaFlags.UpdateOnPlayerRoundExit(ref symbolInfos, visualCmd, exeSystem);
                character.UpdateFlagViews();
            }
        }
        /// <summary>
        /// Clears only isAddInPlayerRound on each flag of each active character; the exit version
        /// below also clears isAddInThisRound.
        /// </summary>
        public void UpdateAddingRoundFlagsOnPlayerRoundEnter(CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                foreach(var flagInfo in character.usingCharaFlags){
                    flagInfo.isAddInPlayerRound = false;
                }
            }
        }
        public void UpdateAddingRoundFlagsOnPlayerRoundExit(CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                foreach(var flagInfo in character.usingCharaFlags){
                    flagInfo.isAddInThisRound = false;
                    flagInfo.isAddInPlayerRound = false;
                }
            }
        }
        /// <summary>
        /// Marks each current flag of each active character as having passed an enemy round enter.
        /// </summary>
        public void UpdatePassedOnEnemyRoundEnter(CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                foreach(var flagInfo in character.usingCharaFlags){
                    flagInfo.isPassedEnemyRoundEnter = true;
                }
            }
            
        }

        /// <summary>
        /// Returns without adding when the character or its tile is null; the pair's key and value
        /// become the flag data and amount passed to AddInfo.
        /// </summary>
        private void AddShowSymbolTextInfo(ref ShowSymbolTextInfos infos, CharacterBase character, KeyValuePair<CharacterFlagData, int> updatedCharaFlag){
            if(character == null || character.locationTile == null)return;
            
            var flagData = updatedCharaFlag.Key;
            var flagValue = updatedCharaFlag.Value;

            infos.AddInfo(character, flagData, flagValue);
        }

        /// <summary>
        /// Fight-start reset for each active character: attack and damage state, flags and their
        /// views, round equipment locks, block value and its display, and symbol counts.
        /// </summary>
        public void ResetCharactersOnStartFight(CampGroup campGroup){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.ResetUnderAttackAndDamage();
                character.ClearUsingCharacterFlags();
                character.HideAllCharaFlags();

                character.ResetEquipmentsPerRound();

                character.ClearBlockValue();
                character.UpdateBlockNum(character.blockValue);

                character.ClearUsingSymbolCount();
            }
        }

        /// <summary>
        /// The parameter shadows the enemyCamp field and can be any camp. Each character is freed
        /// and destroyed at once, without the pending list, and the camp's list is cleared only
        /// after the loop so the collection being enumerated is not changed during it.
        /// </summary>
        public void ForceRemoveCharacters(CampGroup enemyCamp){
            foreach(var chara in enemyCamp.characters){
                if(allCharacters.Contains(chara)){
                    allCharacters.Remove(chara);
                }
                chara.Free();
                Destroy(chara.gameObject);
            }
            enemyCamp.characters.Clear();
        }

        /// <summary>
        /// Counts by isInit and isDead rather than the isActive check used by the round methods.
        /// </summary>
        public int GetLeftEnemyCnt(){
            var count = 0;
            foreach(var character in enemyCamp.characters){
                if(character.isInit && !character.isDead){
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns a new list in enemy camp order, keeping only active characters marked isAI;
        /// ResetAIOrder is what changes that order.
        /// </summary>
        public List<CharacterBase> GetAIActionOrderList(){
            var charaList = new List<CharacterBase>();
            for(int i = 0; i < enemyCamp.characters.Count; i++){
                var character = enemyCamp.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive || !character.isAI) continue;

                // 캐릭터 행동 순서에 따라, 리스트 삽입
                charaList.Add(character);
            }

            return charaList;
        }
        /// <summary>
        /// Returns true on the first initialized, living enemy whose block is above zero.
        /// </summary>
        public bool IsAnyEnemryHasBlock(){
            foreach(var character in enemyCamp.characters){
                if(character.isInit && !character.isDead){
                    if(character.blockValue > 0)return true;
                }
            }
            return false;
        }

        // 팀 대원의 캐릭터플래그가 발동시키는, [스스로에게 피해]를 체크해, 발동시키기
        public void ExecuteHurtSelfByCharacterFlagsOnPlayerRoundExit(CampGroup campGroup, VisualActionsCommand visualCmd, ref ShowSymbolTextInfos symbolTexts, CharacterExecuteSystem exeSystem){
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive) continue;

                character.usingCharaFlags.ExecuteHurtSelfOnPlayerRoundExit(visualCmd, ref symbolTexts, exeSystem);
            }
        }
        /// <summary>
        /// ValidateStrugglingTargets receives the list by ref and may create or fill it; if no
        /// active struggling character does, it stays null and nothing further runs. Each listed
        /// character then gets its visuals reset and its struggling symbols rechecked.
        /// </summary>
        public void UpdateStruggleStatusForSafe(CampGroup campGroup){
            // targetChara 리셋
            List<CharacterBase> updatedStrugglingTargets = null;
            for(int i = 0; i < campGroup.characters.Count; i++){
                var character = campGroup.characters[i];
                // 죽은 인원은 무시한다.
                if(!character.isActive || !character.IsStruggling()) continue;
                
                // 캐릭터가 컨트롤 중이면, 기록
                character.ValidateStrugglingTargets(ref updatedStrugglingTargets);
            }

            if(updatedStrugglingTargets == null) return;

            foreach(var character in updatedStrugglingTargets){
                character.ResetVisual();
                character.CheckRecycleStrugglingSymbols();
            }
        }
        /// <summary>
        /// Null is ignored; the list is created on first use and accepts duplicates.
        /// </summary>
        public void SetAIOrderToList(CharacterBase dstChar){
            if(dstChar == null)return;

            if(aiTempLastOrder == null){
                aiTempLastOrder = new List<CharacterBase>();
            }
            aiTempLastOrder.Add(dstChar);
        }
        /// <summary>
        /// Each listed character is removed from the enemy camp and appended again, so they end up
        /// last in the order they were listed. Example: camp [A, B, C] with list [C, A] becomes [B,
        /// C, A]. Characters no longer in the camp are skipped because Remove returns false. The
        /// list is then discarded.
        /// </summary>
        public void ResetAIOrder(){
            if(aiTempLastOrder == null) return;
            
            foreach(var chara in aiTempLastOrder){
                if(chara == null){
                    continue;
                }
                if(enemyCamp.characters.Remove(chara)){
                    enemyCamp.characters.Add(chara);
                }
            }
            aiTempLastOrder = null;
        }

        /// <summary>
        /// Looks the tile up through the stored controller, so Init must have run.
        /// </summary>
        private void DebugCreateAnyCharacter(GameObject spawnPrefab, Vector3Int hexpos){
            // 생성
            var centralTile = gamePlayCtrl.tileCtrl.GetTile(hexpos);
            CreateCharacter(spawnPrefab, centralTile);
        }
    }
    
}
